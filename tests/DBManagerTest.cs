/*
 * Drives DBManager through ODBC against a PostgreSQL DSN and a SQLite DSN. It checks schema and
 * column refresh, SQL results, primary-key detection, manual transactions, closing, and
 * DBManagerContainer activation. xUnit builds a new instance per test, so the constructor connects
 * and recreates eden.item empty every time. Dispose then closes the connection and puts the shared
 * isolation level back to 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using jp.torlatix.sql;
using jp.torlatix.app.eden.setting;
using Xunit;

namespace jp.torlatix.app.eden.tests
{
	/// <summary>
	/// tests/run-tests.sh が用意する PostgreSQL に、DSN「eden_login」で接続して試す。
	/// </summary>
	public class DBManagerTest : IDisposable
	{
		/// <summary>
		/// Owned by one test instance; Dispose is the only place it is closed, unless a test closes
		/// it first.
		/// </summary>
		private DBManager db;

		// DBConnectODBCAssistDialog が作る形の接続情報：ドライバのInvariantは空、DSNとログインはParameterMap
		private static ConnectionInfo odbcInfo(string dsn = "eden_login")
		{
			// The dsn defaults to the PostgreSQL DSN; the SQLite test passes its own DSN name
			// through the same shape.
			var info = new ConnectionInfo(dsn);
			info.Driver = new Driver();
			info.ParameterMap = new Dictionary<string, string>
			{
				{ "UID", "eden" }, { "PWD", "eden_pw" }, { "Dsn", dsn }, { "Driver", "" },
			};
			return info;
		}

		public DBManagerTest()
		{
			db = new DBManager(odbcInfo());
			// Must run before any executeSQL; a closed manager only records an error, as the close
			// test shows.
			db.connect();
			// ユーザー名と同じスキーマが既定のスキーマになる。
			run("CREATE SCHEMA IF NOT EXISTS eden");
			// Dropping and recreating gives each test an empty table, so the count assertions can
			// start from 0.
			run("DROP TABLE IF EXISTS eden.item");
			run("CREATE TABLE eden.item (id integer PRIMARY KEY, name varchar(20))");
		}

		public void Dispose()
		{
			// One test has already closed the manager, so close is only called while still
			// connected.
			if (db.isConnected())
			{
				db.close();
			}
			// One test sets IsolationLevel to 4 on the shared singleton; resetting it here keeps
			// later tests from starting transactions at that level.
			TorlatixDBSetting.getInstance().IsolationLevel = 0;
		}

		private ResultDataSet run(string sql)
		{
			db.executeSQL(sql);
			// The server message becomes the assertion text, so a failing statement shows why it
			// failed.
			Assert.False(db.ResultSet.isError, db.ResultSet.Message);
			return db.ResultSet;
		}

		private string itemCount()
		{
			// Cells come back as strings, which is why counts are compared with "0", "1" and "3".
			return (string)run("SELECT count(*) FROM eden.item").Rows[0][0];
		}

		// 接続後のテーブル一覧と、エディタ用の列一覧（既定スキーマの列も）
		[Fact]
		public void connect_then_refresh_fills_table_tree_and_editor_lists()
		{
			db.refreshSchemaList();
			db.refreshColumnList();
			Assert.False(db.isLocked());

			var schema = db.SchemaList.Single(s => s.Name == "eden");
			Assert.Contains(new Table() { Schema = "eden", Name = "item" }, schema.TableList);
			var name = new Column() { Schema = "eden", Table = "item", Name = "name" };
			Assert.Contains(name, db.ColumnList);
			Assert.Contains(name, db.DefaultSchemaColumnList);
			// Every entry must belong to the login's default schema, so columns of other schemas
			// never appear here.
			Assert.All(db.DefaultSchemaColumnList, column => Assert.Equal("eden", column.Schema));
			Assert.Contains("SELECT", db.KeywordList, StringComparer.OrdinalIgnoreCase);
		}

		// TABLE_SCHEM が NULL になるDB（SQLite）でもテーブルと列が並ぶ
		[Fact]
		public void refresh_lists_tables_and_columns_of_database_without_schemas()
		{
			// A second manager with its own connection; the finally block closes it because
			// Dispose only handles db.
			var sqlite = new DBManager(odbcInfo("eden_sqlite"));
			sqlite.connect();
			try
			{
				// IF NOT EXISTS, because this table is not dropped between runs.
				sqlite.executeSQL("CREATE TABLE IF NOT EXISTS item (id integer PRIMARY KEY, name varchar(20))");
				Assert.False(sqlite.ResultSet.isError, sqlite.ResultSet.Message);

				sqlite.refreshSchemaList();
				sqlite.refreshColumnList();

				// Tables without a schema are grouped under a schema whose Name is "", and their
				// own Schema is "" too.
				Assert.Contains(new Table() { Schema = "", Name = "item" }, sqlite.SchemaList.Single(s => s.Name == "").TableList);
				Assert.Contains(new Column() { Schema = "", Table = "item", Name = "name" }, sqlite.ColumnList);
			}
			finally
			{
				sqlite.close();
			}
		}

		[Fact]
		public void executeSQL_select_renames_repeated_column()
		{
			var result = run("SELECT 1 AS a, 'x' AS a");

			// The second duplicate name gets the suffix "(1)", and row values are then read
			// through that new name.
			Assert.Equal(new[] { "a", "a(1)" }, result.Fields.Cast<System.Data.DataColumn>().Select(c => c.ColumnName));
			Assert.Equal(1, result.RowCount);
			Assert.Equal("x", result.Rows[0]["a(1)"]);
		}

		[Fact]
		public void executeSQL_update_gives_affected_count_and_bad_sql_the_server_message()
		{
			run("INSERT INTO eden.item VALUES (1, 'a'), (2, 'b'), (3, 'c')");
			// For UPDATE, RowCount is the affected count: ids 2 and 3 satisfy id >= 2, so it is 2.
			Assert.Equal(2, run("UPDATE eden.item SET name = 'z' WHERE id >= 2").RowCount);

			db.executeSQL("SELEC 1");
			Assert.True(db.ResultSet.isError);
			Assert.Contains("SELEC", db.ResultSet.Message);
			// エラー後も次のSQLを実行できる
			Assert.Equal("3", itemCount());
		}

		[Fact]
		public void getColumnList_marks_primary_key_also_inside_manual_transaction()
		{
			var item = new Table() { Schema = "eden", Name = "item" };
			var columns = db.getColumnList(item);

			Assert.True(columns.Single(c => c.Name == "id").isPrimaryKey);
			Assert.False(columns.Single(c => c.Name == "name").isPrimaryKey);

			// The same lookup is repeated inside an open transaction; the rollback leaves nothing
			// behind for the next test.
			Assert.False(db.startManualTransaction().isError);
			Assert.True(db.getColumnList(item).Single(c => c.Name == "id").isPrimaryKey);
			db.rollbackManualTransaction();
		}

		[Fact]
		public void manual_transaction_rollback_commit_and_isolation_level()
		{
			TorlatixDBSetting.getInstance().IsolationLevel = 4;
			Assert.False(db.startManualTransaction().isError);
			// The test expects level 4 to start the transaction as serializable.
			Assert.Equal("serializable", run("SHOW transaction_isolation").Rows[0][0]);
			run("INSERT INTO eden.item VALUES (1, 'a')");
			Assert.False(db.rollbackManualTransaction().isError);
			Assert.Equal("0", itemCount());

			db.startManualTransaction();
			run("INSERT INTO eden.item VALUES (1, 'a')");
			Assert.False(db.commitManualTransaction().isError);
			// Commit clears Transaction, so the second commit at the end finds none and reports an
			// error instead of throwing.
			Assert.Null(db.Transaction);
			Assert.Equal("1", itemCount());

			Assert.True(db.commitManualTransaction().isError);
		}

		[Fact]
		public void close_disconnects_and_executeSQL_refuses()
		{
			db.close();

			Assert.False(db.isConnected());
			db.executeSQL("SELECT 1");
			Assert.True(db.ResultSet.isError);
			Assert.StartsWith("DBに接続されていません", db.ResultSet.Message);
		}

		[Fact]
		public void container_add_activates_and_remove_moves_to_first_left()
		{
			// add makes each newly added manager the active one; remove falls back to the first
			// remaining one, or null when none are left.
			var container = new DBManagerContainer();
			var first = new DBManager(odbcInfo());
			var second = new DBManager(odbcInfo());
			container.add(first);
			container.add(second);
			Assert.Same(second, container.ActiveDB);
			// 別々の辞書でも同じ接続先なら等しい
			Assert.Equal(first.info, second.info);
			Assert.Equal(first.info.GetHashCode(), second.info.GetHashCode());

			container.remove(second);
			Assert.Same(first, container.ActiveDB);
			container.remove(first);
			Assert.Null(container.ActiveDB);
		}
	}
}
