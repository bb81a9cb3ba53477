/*
 * Checks how GenerateCadSqlDB writes conversion rows to SQLite, driven by the shared static fields
 * in CV. NewOutput sets those fields and creates the tables; AddCommandTextDB takes no path, yet
 * its rows appear in that file, so every test calls NewOutput first. Query reads rows back over a
 * separate connection as pipe-joined strings.
 */
using accoreconsole;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Xunit;
using CV = accoreconsole.Tools.CommonVariables;

namespace Tests
{
    public class SqliteTests
    {
        private static string NewOutput(bool cesium, int paper)
        {
            string outPath = Path.Combine(Path.GetTempPath(), "sqlite-" + Guid.NewGuid().ToString("N"));
            CV.EntityInfo = Directory.CreateDirectory(Path.Combine(outPath, "ids"));
            CV.dwgFileName = "plan";
            // The flags pick the table set: cesium gives model_ tables, otherwise CADmodel_ ones,
            // and paper 1 adds model_space.
            CV.cadIsWriteDB = true;
            CV.cadisCesiumDB = cesium;
            CV.cadIsPaper = paper;
            string dbPath = Path.Combine(outPath, "plan.db");
            GenerateCadSqlDB.NewTable(dbPath);
            return dbPath;
        }

        private static List<string> Query(string dbPath, string sql)
        {
            var rows = new List<string>();
            using (var connection = new SQLiteConnection("data source=" + dbPath))
            {
                connection.Open();
                using (var reader = new SQLiteCommand(sql, connection).ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var values = new object[reader.FieldCount];
                        reader.GetValues(values);
                        // Null columns join as empty text.
                        rows.Add(string.Join("|", values));
                    }
                }
            }
            return rows;
        }

        [Theory]
        [InlineData(false, "CADmodel_property", "CADmodel_tree")]
        [InlineData(true, "model_property", "model_tree")]
        public void RowsWithQuotesAndSemicolonsLandInTheTableSet(bool cesium, string propertyTable, string treeTable)
        {
            string dbPath = NewOutput(cesium, 0);
            int rows = GenerateCadSqlDB.AddCommandTextDB(new List<string>
            {
                GenerateCadSqlDB.addCADmodel_propertyModel("2A", "name", "it's a;b", "Layer 0"),
                GenerateCadSqlDB.addCADmodel_treeModel("2A", "10", "Layer'0"),
            });

            // The return value is 2 for the two single-row inserts.
            Assert.Equal(2, rows);
            Assert.Equal("name|it's a\\u003Bb", Query(dbPath, "select propertyname, value from " + propertyTable).Single());
            // The tree row gets level 2 though no level was passed.
            Assert.Equal("2A|10|2|Layer'0", Query(dbPath, "select glid, pGlid, level, groupname from " + treeTable).Single());
            // No model_space table is created when paper is 0.
            Assert.Empty(Query(dbPath, "select name from sqlite_master where name = 'model_space'"));
        }

        [Fact]
        public void PaperModeAddsModelSpaceRows()
        {
            string dbPath = NewOutput(false, 1);
            GenerateCadSqlDB.AddCommandTextDB(new List<string> { GenerateCadSqlDB.addCADmodel_spaceModel("Layout1", "2A#2B") });

            Assert.Equal("Layout1|2A#2B", Query(dbPath, "select modelname, externalId from model_space").Single());
        }

        [Fact]
        public void AFailingStatementRollsBackItsBatch()
        {
            string dbPath = NewOutput(false, 0);
            var batch = new List<string>
            {
                GenerateCadSqlDB.addCADmodel_treeModel("2A", "10", "0"),
                "insert into no_such_table values (1);",
            };

            // The bad insert throws, and the valid tree insert before it in the same batch is gone
            // too, so a batch is kept only when every statement succeeds.
            Assert.ThrowsAny<SQLiteException>(() => GenerateCadSqlDB.AddCommandTextDB(batch));
            Assert.Empty(Query(dbPath, "select glid from CADmodel_tree"));
        }
    }
}
