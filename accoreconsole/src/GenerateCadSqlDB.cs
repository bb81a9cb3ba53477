/*
 * Builds a SQLite file for CAD drawing data. NewTable creates the tables, and the add… methods
 * turn drawing items into insert statements that AddCommandTextDB runs as a list. Static flags in
 * CommonVariables steer every step: cadisCesiumDB picks between the model_* and CADmodel_* table
 * pairs, and cadIsPaper == 1 adds model_space. The flags must therefore hold the same values when
 * tables are created and when inserts are built. Statements are plain text with single quotes
 * doubled, not parameters.
 */
using System;
using System.Data.SQLite;
using System.Collections.Generic;
using Tools;
using static accoreconsole.Tools;

namespace accoreconsole
{
    public class GenerateCadSqlDB
    {
        /// <summary>
        /// 创建数据库表
        /// </summary>
        public static void NewTable(string dbPath)
        {
            SQLiteHelper.Conn = null;
            SQLiteHelper.ConnectionString = "data source=" + dbPath;
            SQLiteHelper.Conn.Open();

            // When cadIsWriteDB is false, the connection is still opened and closed, but no table
            // is created.
            if (CommonVariables.cadIsWriteDB)
            {
                if (CommonVariables.cadIsPaper == 1)
                {
                    SQLiteHelper.ExecuteNonQuery("CREATE TABLE   model_space (id integer primary key autoincrement not null,modelname varchar,externalId  varchar)");
                }
                // This flag must match the one read later by addCADmodel_propertyModel and
                // addCADmodel_treeModel, or the inserts target tables that were never created.
                if (CommonVariables.cadisCesiumDB)
                {
                    SQLiteHelper.ExecuteNonQuery("CREATE TABLE   model_property (id integer primary key autoincrement not null,glid varchar,externalId  varchar,propertyTypeName varchar,propertySetName varchar, propertyname  varchar,ifcurl varchar, value  varchar,modelName  varchar,groupname  varchar)");

                    SQLiteHelper.ExecuteNonQuery("CREATE TABLE   model_tree (id integer primary key autoincrement not null,glid varchar,pGlid  varchar,level  integer,name  varchar,externalId  varchar,groupname  varchar)");
                }
                else
                {
                    SQLiteHelper.ExecuteNonQuery("CREATE TABLE  CADmodel_property (id integer primary key autoincrement not null,glid varchar,externalId  varchar,propertyname  varchar,value  varchar,modelName  varchar,groupname  varchar)");

                    SQLiteHelper.ExecuteNonQuery("CREATE TABLE  CADmodel_tree (id integer primary key autoincrement not null,glid varchar,pGlid  varchar,level  integer,name  varchar,externalId  varchar,groupname  varchar,modelName varchar)");
                }

            }

            SQLiteHelper.Conn.Close();
        }

        /// <summary>
        /// 封装Property语句
        /// </summary>
        internal static string addCADmodel_propertyModel(string Glid, string Propertyname, string Value,string Groupname)
        {
            if (CommonVariables.cadisCesiumDB)
            {
                return string.Format("insert into model_property(glid,externalId,propertyTypeName,propertySetName,propertyname,value,modelName,groupname) values('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}');",
                           EscapeSql(Glid), EscapeSql(Glid), "property", EscapeSql(Groupname), EscapeSql(Propertyname), Value.Replace("'", "''").Replace(";", "\\u003B"), EscapeSql(CommonVariables.dwgFileName), EscapeSql(Groupname));
            }
            else
            {
                // This row keeps only the shared columns, with modelName taken from the current
                // drawing file name.
                return string.Format("insert into CADmodel_property(glid,externalId,propertyname,value,modelName,groupname) values('{0}','{1}','{2}','{3}','{4}','{5}');",
                           EscapeSql(Glid), EscapeSql(Glid), EscapeSql(Propertyname), Value.Replace("'", "''").Replace(";", "\\u003B"), EscapeSql(CommonVariables.dwgFileName), EscapeSql(Groupname));
            }
        }

        /// <summary>
        /// 封装Model语句
        /// </summary>
        internal static string addCADmodel_treeModel(string glid, string layerId, string layerName)
        {
            if (CommonVariables.cadisCesiumDB)
            {
                return string.Format("insert into model_tree(glid,pGlid,level,name,externalId,groupname) values('{0}','{1}',{2},'{3}','{4}','{5}');",
                       glid.Replace(";", "\\u003B").Replace("'", "''"), layerId.Replace(";", "\\u003B").Replace("'", "''"), 2, glid.Replace(";", "\\u003B").Replace("'", "''"), glid.Replace(";", "\\u003B").Replace("'", "''"),layerName.Replace(";", "\\u003B").Replace("'", "''"));
            }
            else
            {
                // Unlike model_tree, CADmodel_tree also records modelName.
                return string.Format("insert into CADmodel_tree(glid,pGlid,level,name,externalId,groupname,modelName) values('{0}','{1}',{2},'{3}','{4}','{5}','{6}');",
                       glid.Replace(";", "\\u003B").Replace("'", "''"), layerId.Replace(";", "\\u003B").Replace("'", "''"), 2, glid.Replace(";", "\\u003B").Replace("'", "''"), glid.Replace(";", "\\u003B").Replace("'", "''"), layerName.Replace(";", "\\u003B").Replace("'", "''"), EscapeSql(CommonVariables.dwgFileName));
            
            }
        }


        /// <summary>
        /// 封装图纸数据
        /// </summary>
        internal static string addCADmodel_spaceModel(string modelname, string Handles)
        {
            // When cadIsPaper is not 1, an empty string is returned, matching NewTable, which
            // makes model_space only in that case.
            if (CommonVariables.cadIsPaper == 1)
            {
                return string.Format("insert into model_space(modelname,externalId) values('{0}','{1}');",
                          EscapeSql(modelname), EscapeSql(Handles));
            }
            return string.Empty;
        }

        /// <summary>
        /// 批量添加数据 -- 使用事物批量语法执行插入语句
        /// </summary>
        /// <example>
        /// 例如 GenerateCadSqlDB.AddCommandTextDB(sqlCommandText);
        /// </example>
        /// <param name="CommandText">要执行的命令集合</param>
        /// <returns>返回执行结果</returns>
        internal static int AddCommandTextDB(List<string> CommandText)
        {
            // The database sits beside the drawing's folder under the drawing name: a parent
            // folder out and dwgFileName plan give out\plan.db. This must be the path NewTable was
            // given, for the inserts to find their tables.
            string dbPath = CommonVariables.EntityInfo.Parent.FullName + "\\" + CommonVariables.dwgFileName + ".db";
            SQLiteHelper.ConnectionString = "data source=" + dbPath;
            return SQLiteHelper.ExecuteNonQuery2(CommandText);
        }

        private static string EscapeSql(string text)
        {
            // A null input stays null, which string.Format writes as empty, giving '' in the
            // statement. Otherwise it's becomes it''s.
            return text == null ? null : text.Replace("'", "''");
        }

    }
}
