/*
 * Tests SQLHelper against a TDS server that TdsServer.start runs on local port 14331 over a
 * temporary database file. SqlServerFixture starts that server once for the "hosts" collection and
 * stops it after the collection's last test. Every class in the collection therefore shares one
 * database, and xUnit runs those classes one at a time. Each test opens its own SQLHelper and
 * creates tables under distinct names, since tables persist from test to test.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Net.Sockets;
using DAL_MinolinWS;
using SqlServer;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The SQL Server stand-in on the port that the encrypted setting in App.config names, over a
    /// fresh database file.
    /// </summary>
    public class SqlServerFixture : IDisposable
    {
        private readonly TcpListener listener;
        /// <summary>
        /// A new GUID per fixture keeps this file apart from those of other runs.
        /// </summary>
        private readonly string sDbFile = Path.Combine(Path.GetTempPath(), "minolin-tests-" + Guid.NewGuid() + ".db");

        public SqlServerFixture()
        {
            // Under Mono, once System.Web.Services has set up its web configuration, the test
            // domain's App.config is no longer read: read it first.
            System.Configuration.ConfigurationManager.AppSettings.Get("sqlkey");
            // The returned listener is kept so Dispose can stop the server.
            listener = TdsServer.start(14331, sDbFile);
        }

        public void Dispose()
        {
            listener.Stop();
            // Clearing the pools drops pooled connections to the stopped server, so later
            // SqlConnections in the process do not reuse them; the database file is deleted last.
            SqlConnection.ClearAllPools();
            File.Delete(sDbFile);
        }
    }

    /// <summary>
    /// The name ties this fixture to every class marked [Collection("hosts")], so it is built
    /// before the first of them runs and disposed after the last.
    /// </summary>
    [CollectionDefinition("hosts")]
    public class HostsCollection : ICollectionFixture<SqlServerFixture>
    {
    }

    [Collection("hosts")]
    public class SQLHelperTests
    {
        [Fact]
        public void OpensFromEncryptedSettingAndRunsCommands()
        {
            using (SQLHelper objHelper = new SQLHelper())
            {
                // The constructor opens sqlConnection itself, so no Open call precedes the
                // commands.
                Assert.Equal(ConnectionState.Open, objHelper.sqlConnection.State);
                objHelper.ExecuteNonQuery("CREATE TABLE branch (id INT, name NVARCHAR(40))", CommandType.Text, false);
                // The one-argument overload returns the rows affected, here the three inserted.
                Assert.Equal(3, objHelper.ExecuteNonQueries("INSERT INTO branch VALUES (1, 'Main'), (2, 'Dock'), (3, 'Hill')"));
                Assert.Equal(2, objHelper.ExecuteNonQueries("UPDATE branch SET name = 'X' WHERE id > 1", CommandType.Text, false));
                // A statement that changes no rows gives -1, as ADO.NET's ExecuteNonQuery reports
                // for statements other than INSERT, UPDATE and DELETE.
                Assert.Equal(-1, objHelper.ExecuteNonQueries("CREATE TABLE unused (id INT)", CommandType.Text, false));
                // COUNT(*) comes back boxed as a long, so the expected value must be 2L; an int 2
                // would not compare equal.
                Assert.Equal(2L, objHelper.ExecuteScalar("SELECT COUNT(*) FROM branch WHERE name = 'X'", CommandType.Text, false));
            }
        }

        [Fact]
        public void BindsParametersAndReadsThemBack()
        {
            using (SQLHelper objHelper = new SQLHelper())
            {
                objHelper.ExecuteNonQuery("CREATE TABLE txn (id INT, memo NVARCHAR(50), at DATETIME, amt DECIMAL(10,2))", CommandType.Text, false);
                DateTime dtAt = new DateTime(2026, 3, 1, 9, 30, 15);
                Assert.True(objHelper.AddParameter("@Id", SqlDbType.Int));
                Assert.True(objHelper.AddParameter("@Memo", SqlDbType.NVarChar, 50));
                Assert.True(objHelper.AddParameter("@At", SqlDbType.DateTime, 8, ParameterDirection.Input));
                Assert.True(objHelper.AddParameter("@Amt", SqlDbType.Decimal, 9, ParameterDirection.Input, 12.75m));
                // Names match regardless of case: @id sets the parameter added as @Id.
                Assert.True(objHelper.SetParameterValue("@id", 7));
                Assert.True(objHelper.SetParameterValue("@MEMO", "cash deposit"));
                Assert.True(objHelper.SetParameterValue("@at", dtAt));
                // The final true sends the helper's parameters with the command; @Amt already
                // carries 12.75 from AddParameter.
                objHelper.ExecuteNonQuery("INSERT INTO txn VALUES (@id, @memo, @at, @amt)", CommandType.Text, true);

                Assert.Equal("cash deposit", objHelper.GetParameterValue("@memo"));
                // An unknown name gives null rather than throwing.
                Assert.Null(objHelper.GetParameterValue("@never"));
                Assert.True(objHelper.RemoveParameter("@Memo"));
                Assert.Null(objHelper.GetParameterValue("@Memo"));
                // A second removal of the same name finds nothing and returns false.
                Assert.False(objHelper.RemoveParameter("@Memo"));

                // @id is still bound to 7 after the insert, so this query finds that row although
                // @Memo has been removed.
                DataRow objRow = objHelper.GetDataset("SELECT id, memo, at, amt FROM txn WHERE id = @id", CommandType.Text, true).Tables[0].Rows[0];
                Assert.Equal(7, objRow["id"]);
                Assert.Equal("cash deposit", objRow["memo"]);
                // A whole-second DATETIME round-trips exactly.
                Assert.Equal(dtAt, objRow["at"]);
                Assert.Equal(12.75m, objRow["amt"]);

                Assert.True(objHelper.ClearAllParameter());
                Assert.Null(objHelper.GetParameterValue("@id"));
                objHelper.AddParameter("@id", SqlDbType.Int, 4, ParameterDirection.Input, 99);
                // With false the command runs without the added @id, and the helper's parameter
                // list is emptied afterwards. With true, as above, the parameters stayed for the
                // next command.
                Assert.Equal(1L, objHelper.ExecuteScalar("SELECT COUNT(*) FROM txn", CommandType.Text, false));
                Assert.Null(objHelper.GetParameterValue("@id"));
            }
        }

        [Fact]
        public void ReadsSeveralTablesAndAReader()
        {
            using (SQLHelper objHelper = new SQLHelper())
            {
                objHelper.ExecuteNonQuery("CREATE TABLE device (serial NVARCHAR(20), kind NVARCHAR(10)); INSERT INTO device VALUES ('PB-1', 'printer'), ('PP-2', 'pinpad')", CommandType.Text, false);
                // Two statements in one batch give two tables, in order.
                DataSet objDs = objHelper.GetDataset("SELECT serial FROM device ORDER BY serial; SELECT kind, COUNT(*) AS n FROM device GROUP BY kind", CommandType.Text, false);
                Assert.Equal(2, objDs.Tables.Count);
                Assert.Equal("PP-2", objDs.Tables[0].Rows[1]["serial"]);
                Assert.Equal(2, objDs.Tables[1].Rows.Count);

                // ORDER BY serial yields PB-1 then PP-2, so a third Read returns false.
                using (SqlDataReader objReader = objHelper.GetDataReader("SELECT serial, kind FROM device ORDER BY serial", CommandType.Text, false))
                {
                    Assert.True(objReader.Read());
                    Assert.Equal("PB-1", objReader.GetString(0));
                    Assert.True(objReader.Read());
                    Assert.Equal("pinpad", objReader["kind"]);
                    Assert.False(objReader.Read());
                }
            }
        }

        [Fact]
        public void RollbackUndoesAndCommitKeeps()
        {
            using (SQLHelper objHelper = new SQLHelper())
            {
                objHelper.ExecuteNonQuery("CREATE TABLE ledger (id INT)", CommandType.Text, false);
                objHelper.BeginTransaction();
                objHelper.ExecuteNonQuery("INSERT INTO ledger VALUES (1)", CommandType.Text, false);
                // The failing insert throws but leaves the transaction open, so the rollback then
                // undoes row 1 and the count is zero.
                Assert.Throws<SqlException>(() => objHelper.ExecuteNonQuery("INSERT INTO nowhere VALUES (1)", CommandType.Text, false));
                objHelper.RollbackTransaction();
                Assert.Equal(0L, objHelper.ExecuteScalar("SELECT COUNT(*) FROM ledger", CommandType.Text, false));

                objHelper.BeginTransaction();
                objHelper.ExecuteNonQuery("INSERT INTO ledger VALUES (2)", CommandType.Text, false);
                objHelper.ExecuteNonQuery("INSERT INTO ledger VALUES (3)", CommandType.Text, false);
                objHelper.CommitTransaction();
                // Both committed rows persist, and the rolled-back row does not come back.
                Assert.Equal(2L, objHelper.ExecuteScalar("SELECT COUNT(*) FROM ledger", CommandType.Text, false));
            }
        }

        [Fact]
        public void BadSqlThrowsAndTheHelperGoesOn()
        {
            using (SQLHelper objHelper = new SQLHelper())
            {
                SqlException ex = Assert.Throws<SqlException>(() => objHelper.ExecuteNonQuery("SELEC 1", CommandType.Text, false));
                // The server's message text is passed through. The same helper then runs a further
                // query on its connection.
                Assert.Contains("syntax error", ex.Message);
                Assert.Equal(1L, objHelper.ExecuteScalar("SELECT 1", CommandType.Text, false));
            }
        }

        [Fact]
        public void GivesOutAConnectionOfItsOwn()
        {
            using (SQLHelper objHelper = new SQLHelper())
            using (SqlConnection objConn = objHelper.GetDataBaseConnection())
            {
                Assert.Equal(ConnectionState.Open, objConn.State);
                // GetDataBaseConnection opens a separate connection for the caller to own and
                // dispose, leaving the helper's own untouched.
                Assert.NotSame(objHelper.sqlConnection, objConn);
                Assert.Equal(5L, new SqlCommand("SELECT 5", objConn).ExecuteScalar());
            }
        }
    }
}
