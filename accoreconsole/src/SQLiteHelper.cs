using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;

namespace Tools
{
    /// <summary>
    /// SQLite 数据库操作
    /// </summary>
    public static class SQLiteHelper
    {
        private static SQLiteConnection _conn;
        private static string _connectionString;

        /// <summary>
        /// The native library opens the path itself, outside Mono's MONO_IOMAP mapping, so on a
        /// '/' system the callers' backslashes are turned into '/'.
        /// </summary>
        public static string ConnectionString
        {
            get { return _connectionString; }
            set { _connectionString = Path.DirectorySeparatorChar == '/' ? value?.Replace('\\', '/') : value; }
        }

        /// <summary>
        /// When null, a new connection is made from ConnectionString; it is not opened here.
        /// </summary>
        public static SQLiteConnection Conn
        {
            get
            {
                if (_conn == null)
                {
                    _conn = new SQLiteConnection(ConnectionString);
                }
                return _conn;
            }
            set { _conn = value; }
        }

        /// <summary>
        /// 在已打开的 Conn 上执行一条语句
        /// </summary>
        public static int ExecuteNonQuery(string commandText)
        {
            using (SQLiteCommand command = new SQLiteCommand(commandText, Conn))
            {
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 在一个事务中执行一批语句，返回受影响的行数。任一语句失败时整批回滚并抛出异常。
        /// </summary>
        public static int ExecuteNonQuery2(List<string> commandTexts)
        {
            int rows = 0;
            using (SQLiteConnection connection = new SQLiteConnection(ConnectionString))
            {
                connection.Open();
                using (SQLiteTransaction transaction = connection.BeginTransaction())
                {
                    foreach (string commandText in commandTexts)
                    {
                        using (SQLiteCommand command = new SQLiteCommand(commandText, connection, transaction))
                        {
                            rows += command.ExecuteNonQuery();
                        }
                    }
                    transaction.Commit();
                }
            }
            return rows;
        }
    }
}
