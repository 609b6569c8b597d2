/*
 * Wraps one ADO.NET connection. connect builds a connection string from a ConnectionInfo through a
 * provider factory, using ODBC when no invariant name is given, opens it, and then loads reserved
 * words, a type ID-to-name map, metadata collection names and the product name. Schema and column
 * lists are exposed as BindingLists that are refilled in bulk, and executeSQL places each
 * statement's outcome in ResultSet. connect, close, executeSQL and the manual-transaction methods
 * share a one-slot semaphore that is tried without waiting, so an overlapping call fails at once
 * instead of queueing. Property setters raise PropertyChanged, and connection state changes are
 * relayed as State.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Threading;
using System.ComponentModel;
using Microsoft.Win32;
using jp.torlatix.sql;
using jp.torlatix.util;
using jp.torlatix.app.eden.setting;

namespace jp.torlatix.app.eden
{
	/// <summary>
	/// DB接続を一時的に維持して、接続先情報の照会やクエリの実行を行うクラス。
	/// 
	/// 一時的に何度か接続を開くだけだが、Commonパッケージに含まれるIConnectionクラスと
	/// 別管理しているのは、このクラスが接続先を変更したり、SQLを実行するスレッドを複数単位
	/// で管理したりするところにある。
	/// 
	/// 全てパブリックメソッドはスレッドに対して安全である。
	/// </summary>
	public class DBManager : IDisposable, INotifyPropertyChanged
	{
		//------------------------------------------------------------
		#region 定数(Consts)

		public const int RecordsAffected_SELECT = -1;

		/// <summary>
		/// Turns the integer isolation setting into an ADO.NET level; for example 2 gives
		/// ReadCommitted. A value with no entry, such as the constructor's default 0, makes
		/// startTransaction call BeginTransaction with no level, so the provider's default applies.
		/// </summary>
		public static Dictionary<int, System.Data.IsolationLevel> IsolationLevelMap = new Dictionary<int, System.Data.IsolationLevel>
		{
			{ 1, System.Data.IsolationLevel.ReadUncommitted },
			{ 2, System.Data.IsolationLevel.ReadCommitted },
			{ 3, System.Data.IsolationLevel.RepeatableRead },
			{ 4, System.Data.IsolationLevel.Serializable },
		};

		/// <summary>
		/// Opened under either HKEY_CURRENT_USER or HKEY_LOCAL_MACHINE. Each value name under it is
		/// a DSN, and that value's data is the driver name.
		/// </summary>
		private const string ODBCDataSourcesKeyPath = @"Software\ODBC\ODBC.INI\ODBC Data Sources\";

		/// <summary>
		/// refreshColumnList tries these in order and does not stop at a hit, so the last one
		/// present wins. With both "User ID" and "Uid" set, the value of "Uid" is used.
		/// </summary>
		private static string[] UserIDKeys = { "User ID", "UID", "Uid" };

		#endregion 定数(Consts)
		//------------------------------------------------------------
		#region 変数/プロパティ(Member Variable/Property)

		//------------------------------------------------------------
		#region 制御管理(Control Management)

		#region DB情報管理

		/// <summary>
		/// DBの接続先情報
		/// </summary>
		public ConnectionInfo info { get; private set; }
		/// <summary>
		/// 対象のデータベースの製品名
		/// </summary>
		private string Product = null;
		/// <summary>
		/// 接続に使用するプロバイダのファクトリ
		/// </summary>
		private DbProviderFactory Factory;

		#endregion

		#region 接続情報管理

		/// <summary>
		/// 接続済みか否かを返す
		/// </summary>
		/// <returns></returns>
		public bool isConnected()
		{
			// Executing and Fetching also count as connected, so a connection that is busy with a
			// command is not reported as closed.
			return (Connection.State == ConnectionState.Open ||
				Connection.State == ConnectionState.Executing ||
				Connection.State == ConnectionState.Fetching);
		}

		#endregion

		#region DB移行制御

		/// <summary>
		/// Reads straight from the current connection. Change notifications for it come from the
		/// StateChange handler that the Connection setter attaches.
		/// </summary>
		public ConnectionState State
		{
			get
			{
				return Connection.State;
			}
			private set
			{
				throw new Exception("状態は外部から設定することはできません。");
			}
		}


		#endregion

		#region トランザクション

		/// <summary>
		/// Non-null only between startManualTransaction and a commit, a rollback or a failed
		/// executeSQL. While it is set, executeSQL and the primary-key lookup run inside it instead
		/// of inside an implicit transaction per statement.
		/// </summary>
		public DbTransaction Transaction
		{
			get
			{
				return _Transaction;
			}
			private set
			{
				this._Transaction = value;
				OnPropertyChanged("Transaction");
			}
		}
		private DbTransaction _Transaction = null;

		/// <summary>
		/// トランザクションを手動制御の対象とするトランザクションを開始する。
		/// このメソッドでトランザクションを開始した場合は、
		/// SQLの自動実行が完了してもトランザクションはコミットされず、
		/// commitManualTransactionメソッドが呼ばれるかDisposeが行われるまで、
		/// トランザクションは残り続ける。
		/// 
		/// </summary>
		/// <returns></returns>
		public TransitoryMessage<DbTransaction> startManualTransaction()
		{
			// The handle is tried without waiting, so this returns an error message at once while
			// another guarded operation holds it.
			if (!lockHandle())
			{
				return new TransitoryMessage<DbTransaction>(new TorlatixDBException("接続中か、SQLを実行中です。"));
			}
			try
			{
				if (this.Transaction != null)
				{
					return new TransitoryMessage<DbTransaction>("既にトランザクションは開始されています。");
				}
				// Takes its level from the shared TorlatixDBSetting. The IsolationLevel property
				// of this instance is used only for implicit transactions.
				var message = startTransaction(Connection, TorlatixDBSetting.getInstance().IsolationLevel);
				if (!message.isError)
				{
					// Stored only on success, so a failed start leaves no manual transaction and
					// later statements keep using implicit ones.
					this.Transaction = message.Result;
				}
				return message;
			}
			finally
			{
				unlockHandle();
			}
		}

		/// <summary>
		/// トランザクションを開始する。
		/// </summary>
		/// <param name="con">対象とする接続</param>
		/// <returns></returns>
		private static TransitoryMessage<DbTransaction> startTransaction(DbConnection con, int level)
		{
			// Any state other than Open, such as Closed, comes back as an error message naming
			// that state instead of letting BeginTransaction throw.
			if (con.State != ConnectionState.Open)
			{
				var message = "トランザクションが開始できる状態ではありませんでした。[" + con.State + "]";
				return new TransitoryMessage<DbTransaction>(new TorlatixDBException(message));
			}
			DbTransaction t;
			// For example, level 4 gives Serializable, while level 0 or 7 falls through to
			// BeginTransaction with no argument.
			if (IsolationLevelMap.ContainsKey(level))
			{
				t = con.BeginTransaction(IsolationLevelMap[level]);
			}
			else
			{
				t = con.BeginTransaction();
			}
			return new TransitoryMessage<DbTransaction>(t, "トランザクションを開始しました。");
		}

		/// <summary>
		/// 手動コミットトランザクションが実行中の場合は、対象のトランザクションをコミットする。
		/// トランザクションが開始していない場合はエラーとなる。
		/// </summary>
		/// <returns></returns>
		public TransitoryMessage<DbTransaction> commitManualTransaction()
		{
			if (!lockHandle())
			{
				var message = "接続中か、SQLを実行中です。";
				return new TransitoryMessage<DbTransaction>(new TorlatixDBException(message));
			}
			try
			{
				if (this.Transaction != null)
				{
					var currentTrans = this.Transaction;
					//nullにしておかないとCommit時のエラーで戻すときにロールバックが実行されてしまう。
					this.Transaction = null;
					try
					{
						// The success message carries no transaction object, because the
						// transaction is finished and Transaction has already been cleared.
						currentTrans.Commit();
						var message = "トランザクションをコミットしました。";
						return new TransitoryMessage<DbTransaction>(message);
					}
					catch (Exception ex)
					{
						// The rollback is best effort: its own failure is swallowed, so the caller
						// receives the original commit exception.
						try
						{ 
							currentTrans.Rollback();
						}
						catch (Exception)
						{
						}
						var message = "トランザクションのコミットに失敗しました。";
						return new TransitoryMessage<DbTransaction>(message, ex);
					}
				}
				else
				{
					var message = "トランザクションは開始されていません。";
					return new TransitoryMessage<DbTransaction>(new TorlatixDBException(message));
				}
			}
			finally
			{
				unlockHandle();
			}
		}

		/// <summary>
		/// 手動コミットトランザクションが実行中の場合は、対象のトランザクションをロールバックする。
		/// トランザクションが開始していない場合はエラーとなる。
		/// </summary>
		/// <returns></returns>
		public TransitoryMessage<DbTransaction> rollbackManualTransaction()
		{
			if (!lockHandle())
			{
				var message = "接続中か、SQLを実行中です。";
				return new TransitoryMessage<DbTransaction>(new TorlatixDBException(message));
			}
			try
			{
				if (this.Transaction != null)
				{
					var currentTrans = this.Transaction;
					//nullにしておかないとロールバック時のエラーで戻すときにロールバックが実行されてしまう。
					this.Transaction = null;
					try
					{
						// Transaction was cleared beforehand, so even a failed rollback leaves no
						// manual transaction, and the next executeSQL opens an implicit one.
						currentTrans.Rollback();
						var message = "トランザクションをロールバックしました。";
						return new TransitoryMessage<DbTransaction>(message);
					}
					catch (Exception ex)
					{
						var message = "トランザクションのロールバックに失敗しました。";
						return new TransitoryMessage<DbTransaction>(message, ex);
					}
				}
				else
				{
					var message = "トランザクションは開始されていません。";
					return new TransitoryMessage<DbTransaction>(new TorlatixDBException(message));
				}
			}
			finally
			{
				unlockHandle();
			}
		}

		/// <summary>
		/// 暗黙的トランザクションの分離レベル
		/// </summary>
		public int IsolationLevel { get; set; }

		#endregion

		#region データ

		/// <summary>
		/// Maps a provider type ID to a type name. initializeDataTypes refills it on each connect,
		/// and getColumnList reads it when the Columns schema gives only a numeric type.
		/// </summary>
		private Dictionary<int, string> DataTypeMap = new Dictionary<int, string>();

		#endregion

		#region スキーマ

		private BindingList<Schema> _SchemaList = null;
		private BindingList<Column> _DefaultSchemaColumnList = null;
		private BindingList<Column> _ColumnList = null;

		/// <summary>
		/// This instance, like the other lists, is created only in the constructor. Refreshes clear
		/// and refill it, so bound controls keep the same object.
		/// </summary>
		public BindingList<Schema> SchemaList
		{
			get
			{
				return _SchemaList;
			}
			private set
			{
				this._SchemaList = value;
				OnPropertyChanged("SchemaList");
			}
		}
		public BindingList<Column> DefaultSchemaColumnList
		{
			get
			{
				return _DefaultSchemaColumnList;
			}
			private set
			{
				this._DefaultSchemaColumnList = value;
				OnPropertyChanged("DefaultSchemaColumnList");
			}
		}
		public BindingList<Column> ColumnList
		{
			get
			{
				return _ColumnList;
			}
			private set
			{
				this._ColumnList = value;
				OnPropertyChanged("ColumnList");
			}
		}

		#endregion

		#region メタデータ

		/// <summary>
		/// Holds the collection names the provider reports in MetaDataCollections, refilled on each
		/// connect.
		/// </summary>
		private List<string> MetaDataCollectionNameList = new List<string>();

		#endregion

		#region キーワード

		private BindingList<string> _KeywordList = null;

		public BindingList<string> KeywordList
		{
			get
			{
				return _KeywordList;
			}
			private set
			{
				this._KeywordList = value;
				OnPropertyChanged("KeywordList");
			}
		}

		#endregion

		#region SQL・実行結果

		private string ScheduledSQL;
		private ResultDataSet _ResultSet;
		/// <summary>
		/// executeSQL sets this to null when it starts and to the finished result when it ends, so
		/// listeners see two changes per call.
		/// </summary>
		public ResultDataSet ResultSet
		{
			get
			{
				return _ResultSet;
			}
			private set
			{
				this._ResultSet = value;
				OnPropertyChanged("ResultSet");
			}
		}
		private string _ExecutedSQL;
		/// <summary>
		/// 実行中のSQL
		/// </summary>
		public string ExecutedSQL
		{
			get
			{
				return _ExecutedSQL;
			}
			private set
			{
				this._ExecutedSQL = value;
				OnPropertyChanged("ExecutedSQL");
			}
		}

		#endregion

		#endregion 制御管理(Control Management)

		#region 接続(Connection)

		#region 接続設定情報管理(ConnectionInfo Management)

		/// <summary>
		/// 現在（または直近の）接続に関しての設定情報
		/// </summary>
		public string Name
		{
			get
			{
				return _Name;
			}
			private set
			{
				this._Name = value;
				OnPropertyChanged("Name");
			}
		}
		private string _Name;

		#endregion

		#region コネクション管理(Connection Management)

		/// <summary>
		/// Each assignment attaches a StateChange handler to the new connection. The initial
		/// OdbcConnection from the field initializer does not pass through this setter, so it
		/// raises no State notifications.
		/// </summary>
		public DbConnection Connection
		{
			get
			{
				return _Connection;
			}
			private set
			{
				this._Connection = value;
				_Connection.StateChange += (object sender, StateChangeEventArgs e) =>
				{
					OnPropertyChanged("State");
				};
				OnPropertyChanged("State");
			}
		}
		private DbConnection _Connection = new OdbcConnection();

		#endregion

		#region 排他手続き

		/// <summary>
		/// 接続、切断、SQL実行のそれぞれの処理は、何れか一つの処理しか
		/// 動いてはいけない。そういったスレッド作業を直列化するオレオレハンドル。
		/// スレッドセーフ。
		/// </summary>
		private Semaphore HandleLock = new Semaphore(initialCount:1, maximumCount:1);
		/// <summary>
		/// ハンドルの占有を試みる。占有できた場合はtrueを返す。
		/// </summary>
		private bool lockHandle()
		{
			// A timeout of 0 makes this a try-lock: it returns false immediately instead of
			// blocking while another operation holds the single slot.
			return HandleLock.WaitOne(millisecondsTimeout: 0);
		}

		/// <summary>
		/// ロックハンドルがロックされているかを返す。
		/// 
		/// 調査を実行する間、排他処理が走らないように調整されるので、
		/// コールした後、てすとあんどせっとすると不可能な可能性があることには注意。
		/// </summary>
		/// <returns></returns>
		public bool isLocked()
		{
			// The monitor on the semaphore object only serialises concurrent isLocked probes;
			// lockHandle and unlockHandle do not take it.
			lock (HandleLock)
			{
				// Taking the slot succeeds only when no operation holds it. It is released at
				// once, so the probe itself never keeps another operation out.
				var result = HandleLock.WaitOne(millisecondsTimeout: 0);
				if (result)
				{
					HandleLock.Release();
					return false;
				}
				return true;
			}
		}

		/// <summary>
		/// 占有しているハンドルを解放する。
		/// </summary>
		private void unlockHandle()
		{
			HandleLock.Release();
		}

		#endregion

		#endregion 接続(Connection)

		#endregion 変数/プロパティ(Memver Variable/Property)

		//------------------------------------------------------------
		#region 公開メソッド(Public Methods)

		#region コンストラクタ(Constructor)

		public DBManager()
		{
			//接続を拡張した項目の初期化
			IsolationLevel = 0;
			// These lists are created once, here. Later refreshes fill them in place rather than
			// replacing them.
			KeywordList = new BindingList<string>();
			SchemaList = new BindingList<Schema>();
			ColumnList = new BindingList<Column>();
			DefaultSchemaColumnList = new BindingList<Column>();
		}
		public DBManager(ConnectionInfo info)
			: this()
		{
			this.info = info;
		}

		#endregion

		#region システム設定状態取得(SystemSetting getter)

		/// <summary>
		/// レジストリに設定されているユーザーDSN一覧を取得する。
		/// </summary>
		/// <returns></returns>
		public static List<ODBCSetting> getUserDSNList()
		{
			return getDSNList(Registry.CurrentUser);
		}
		/// <summary>
		/// レジストリに設定されているシステムDSN一覧を取得する。
		/// </summary>
		/// <returns></returns>
		public static List<ODBCSetting> getSystemDSNList()
		{
			return getDSNList(Registry.LocalMachine);
		}

		/// <summary>
		/// 引数のレジストリキーからODBCのDSN情報を取得する。
		/// 
		/// ※ ODBC.INI\ODBC 32bit Data Sources\配下にDSN情報を登録する場合、
		/// HKEY_CURRENT_USER配下に32bitアプリから接続を行わせるには、
		/// ODBC.INI\ODBC 32bit Data Sources\ODBC Data Sources\配下に
		/// DSN情報を追加する必要があるように見受けられる。
		/// 最低追加情報:
		/// ・Driver　バイナリ(16進数)　00(0)(例）00506ef90100
		/// ・Setup　文字列　"Driver C Informix ODBC Driver 32-Bit.dll"
		/// </summary>
		/// <param name="registryKey"></param>
		/// <returns></returns>
		private static List<ODBCSetting> getDSNList(RegistryKey registryKey)
		{
			var result = new List<ODBCSetting>();

			// A missing key yields an empty list rather than an error.
			var key = registryKey.OpenSubKey(ODBCDataSourcesKeyPath);
			if (key != null)
			{
				var KeyValues = key.GetValueNames();
				foreach (var keyVal in KeyValues)
				{
					// A value with no data falls back to an empty driver name.
					var driver = key.GetValue(keyVal, "").ToString();
					var setting = new ODBCSetting() { DSN = keyVal, Driver = driver };
					result.Add(setting);
				}
			}
			return result;
		}

		#endregion

		#region DB Connection(Execute) etc

		#region 接続制御

		/// <summary>
		/// このアプリケーションの構築に依存する接続先情報より接続を行う。
		/// 既に他のコネクションを保持している場合は、コネクションは閉じられる。
		/// </summary>
		public void connect()
		{
			// Connects to the info given to the constructor, or to the one set by the last
			// connect.
			connect(info);
		}

		/// <summary>
		/// 指定の接続先情報より、DBへの接続を行う。
		/// 既に他のコネクションを保持している場合は、コネクションは閉じられる。
		/// </summary>
		/// <param name="connectionInfo">接続先情報</param>
		public void connect(ConnectionInfo connectionInfo)
		{
			//再接続するし、いったん切断
			close();

			// close runs first and releases the handle before it is taken here. The semaphore is
			// not reentrant, so close could not acquire it if it were called inside this block.
			if (!lockHandle())
			{
				throw new TorlatixDBException("既に接続中か、SQLを実行中です。");
			}
			try
			{
				this.info = connectionInfo;
				Name = connectionInfo.ConnectFor;
				//プロバイダ情報でコネクションを作成
				if (connectionInfo.Driver.Invariant == "")
				{
					// An empty invariant name selects the ODBC provider. Any other name is looked
					// up among the registered provider factories.
					Factory = OdbcFactory.Instance;
				}
				else
				{
					Factory = DbProviderFactories.GetFactory(connectionInfo.Driver.Invariant);
				}
				// A fresh builder starts with the provider's default keys. They are recorded below
				// and decide which key names receive the target, the user and the password.
				var cb = Factory.CreateConnectionStringBuilder();
				//コネクションオブジェクトの再構築は下手に使い回すと、
				//接続キャッシュの問題が発生する。
				Connection = Factory.CreateConnection();
				//現在のコネクション文字列の構成を把握しておく。
				var builderKeys = new List<string>();
				foreach (var k in cb.Keys)
				{
					var key = k.ToString();
					builderKeys.Add(key);
				}
				//ODBCとOLEで分ける
				if (connectionInfo.isODBC)
				{
					// For ODBC, Dsn is filled when the builder knows that key. The target name
					// then goes to the first of Database, Initial Catalog and Data Source the
					// builder knows, and Connect Timeout is set to 60 when available.
					foreach (var keys in builderKeys)
					{
						//現在のコネクションビルダの構成を確認して、
						//接続先DB文字列のキーの名称を構築する。
						if (builderKeys.Contains("Dsn"))
						{
							cb.Add("Dsn", connectionInfo.ConnectFor);
							cb.Add("Uid", connectionInfo.ParameterMap["User ID"]);
							cb.Add("Pwd", connectionInfo.ParameterMap["Password"]);
							cb.Add("Driver", connectionInfo.Driver.Name);
						}

						if (builderKeys.Contains("Database"))
						{
							cb.Add("Database", connectionInfo.ConnectFor);
						}
						else if (builderKeys.Contains("Initial Catalog"))
						{
							cb.Add("Initial Catalog", connectionInfo.ConnectFor);
						}
						else if (builderKeys.Contains("Data Source"))
						{
							cb.Add("Data Source", connectionInfo.ConnectFor);
						}

						if (builderKeys.Contains("User ID"))
						{
							cb.Add("User ID", connectionInfo.ParameterMap["User ID"]);
						}
						else if (builderKeys.Contains("UID"))
						{
							cb.Add("UID", connectionInfo.ParameterMap["User ID"]);
						}
						if (builderKeys.Contains("Password"))
						{
							cb.Add("Password", connectionInfo.ParameterMap["Password"]);
						}
						else if (builderKeys.Contains("PWD"))
						{
							cb.Add("PWD", connectionInfo.ParameterMap["Password"]);
						}
						if (builderKeys.Contains("Connect Timeout"))
						{
							cb.Add("Connect Timeout", "60");
						}
					}
				}
				else
				{
					// For other providers, every ParameterMap entry is copied into the builder
					// under its own key.
					foreach (var keys in connectionInfo.ParameterMap.Keys)
					{
						if (connectionInfo.ParameterMap.ContainsKey(keys))
						{
							cb.Add(keys, connectionInfo.ParameterMap[keys]);
						}
					}
				}

				//接続開始
				Connection.ConnectionString = cb.ConnectionString;
				// Opened before the lookups below, because GetSchema reads from the open
				// connection.
				Connection.Open();

				//補足情報の取得
				initializeKeywords();
				// These lookups run in this order on every connect. An exception from any of them
				// leaves connect after the handle is released, with the connection still open.
				initializeDataTypes();
				initializeMetaData();

				try
				{
					// Any failure here is ignored and leaves Product at its earlier value.
					// getColumnList compares Product with "Oracle", and executeSQL compares it
					// with "MySQL".
					this.Product = Connection.GetSchema("DataSourceInformation").Rows[0]["DataSourceProductName"].ToString();
				}
				catch (Exception)
				{
				}
			}
			finally
			{
				unlockHandle();
			}
		}

		/// <summary>
		/// DBからの切断を行う。
		/// </summary>
		public void close()
		{
			if (!lockHandle())
			{
				throw new TorlatixDBException("現在接続中か、既に別のSQLを実行中です。");
			}
			try
			{
				// Only the connection is closed. A manual transaction held in Transaction is left
				// in place.
				Connection.Close();
			}
			finally
			{
				unlockHandle();
			}
		}

		/// <summary>
		/// 現在の接続を一時切断して、再接続を行う。
		/// </summary>
		public void reconnect()
		{
			// Reuses info, so it reconnects to the last target given or connected.
			close();
			connect(info);
		}

		#region internal

		/// <summary>
		/// MetaData情報を整理する
		/// </summary>
		private void initializeMetaData()
		{
			MetaDataCollectionNameList.Clear();
			DataTable resultSchema = Connection.GetSchema("MetaDataCollections");
			foreach (DataRow codeRow in resultSchema.Rows)
			{
				string key = codeRow["CollectionName"].ToString();
				MetaDataCollectionNameList.Add(key);
			}
		}

		/// <summary>
		/// データタイプ情報を整理する
		/// </summary>
		private void initializeDataTypes()
		{
			// Cleared first so that types from a previous connection never mix with those of the
			// new one.
			DataTypeMap.Clear();
			try
			{
				DataTable dt = Connection.GetSchema("DataTypes");
				string typenameColumnName = null;
				string typeIDColumnName = null;
				foreach (DataColumn dc in dt.Columns)
				{
					// Providers name these columns differently. If several recognised names
					// appear, the last one in column order wins.
					switch (dc.ColumnName)
					{
						case "SQL_TYPE_NAME":
						case "TypeName":
							typenameColumnName = dc.ColumnName;
							break;
						case "ProviderDbType":
						case "SQL_TYPE":
						case "SQLType":
							typeIDColumnName = dc.ColumnName;
							break;
					}
				}
				if (typenameColumnName == null)
				{
					throw new Exception("DBの持つデータ型の名称が取得できませんでした。");
				}
				if (typeIDColumnName == null)
				{
					throw new Exception("DBの持つデータ型のID（数値）が取得できませんでした。");
				}

				int typeID;
				string typeName;
				foreach (DataRow row in dt.Rows)
				{
					// IDs arrive as short or int depending on the provider. Any other type aborts
					// the whole lookup.
					typeName = (string)row[typenameColumnName];
					var obj = row[typeIDColumnName];
					if (obj is short)
					{
						typeID = (short)obj;
					}
					else if (obj is int)
					{
						typeID = (int)obj;
					}
					else
					{
						throw new Exception(@"想定外のデータ型情報が取得されました。[" + row[typenameColumnName] + "," + row[typeIDColumnName] + "]");
					}
					// When several names share an ID, the first row's name is kept. For example,
					// rows (4,"INTEGER") and then (4,"INT") map 4 to "INTEGER".
					if (!DataTypeMap.ContainsKey(typeID))
					{
						DataTypeMap.Add(typeID, typeName);
					}
				}
			}
			catch (Exception e)
			{
				// Every failure, including the missing-column checks above, reaches connect
				// wrapped in this one exception.
				throw new Exception("対象DBの持つデータ型の確認に失敗しました。", e);
			}
		}

		/// <summary>
		/// キーワード情報を整理する
		/// </summary>
		private void initializeKeywords()
		{
			// Notifications are suspended during the refill. The single ResetBindings in the
			// finally block tells bound views to reload, even when reading fails.
			KeywordList.RaiseListChangedEvents = false;
			try
			{
				try
				{
					KeywordList.Clear();
					DataTable resultSchema = Connection.GetSchema("ReservedWords");
					foreach (DataRow codeRow in resultSchema.Rows)
					{
						string key = codeRow["ReservedWord"].ToString();
						KeywordList.Add(key);
					}
				}
				catch (Exception e)
				{
					throw new Exception("対象DBの持つキーワード情報の確認に失敗しました。", e);
				}
			}
			finally
			{
				KeywordList.RaiseListChangedEvents = true;
				KeywordList.ResetBindings();
			}
		}

		#endregion

		#endregion

		#region スキーマ・テーブル(列)取得メソッド

		/// <summary>
		/// スキーマ一覧を取得する
		/// </summary>
		public void refreshSchemaList()
		{
			SchemaList.RaiseListChangedEvents = false;
			try
			{
				try
				{
					SchemaList.Clear();
					// Groups tables by schema name. SchemaList gets each schema once, in the order
					// it first appears among the Tables rows.
					var schemaMap = new Dictionary<string, Schema>();
					DataTable schemaTable = Connection.GetSchema("Tables");
					string schemaCName = null;
					string tableCName = null;
					foreach (DataColumn column in schemaTable.Columns)
					{
						if (column.ColumnName == "TABLE_SCHEMA")
						{
							schemaCName = column.ColumnName;
						}
						else if (column.ColumnName == "TABLE_SCHEM")
						{
							schemaCName = column.ColumnName;
						}
						else if (column.ColumnName == "OWNER")
						{
							schemaCName = column.ColumnName;
						}
						else if (column.ColumnName == "TABLE_NAME")
						{
							tableCName = column.ColumnName;
						}
					}
					//名称が取れなくても値順を見れば大抵わかる。
					if (schemaCName == null && schemaTable.Columns.Count >= 2)
					{
						schemaCName = schemaTable.Columns[1].ColumnName;
					}
					if (tableCName == null && schemaTable.Columns.Count >= 3)
					{
						tableCName = schemaTable.Columns[2].ColumnName;
					}
					string schemaName;
					string tableName;
					foreach (DataRow row in schemaTable.Rows)
					{
						// DBNull or a missing schema becomes "", so tables without a schema are
						// grouped under a schema with an empty name.
						schemaName = (schemaCName != null ? row[schemaCName] : "") as string ?? "";
						tableName = (string)(tableCName != null ? row[tableCName] : "");
						if (!schemaMap.ContainsKey(schemaName))
						{
							schemaMap.Add(schemaName, new Schema() { Name = schemaName });
							SchemaList.Add(schemaMap[schemaName]);
						}
						var schema = schemaMap[schemaName];
						var table = new Table() { Schema = schemaName, Name = tableName};
						schema.TableList.Add(table);
					}
				}
				catch (Exception e)
				{
					throw new Exception("対象DBのテーブル一覧の取得に失敗しました。", e);
				}
			}
			finally
			{
				SchemaList.RaiseListChangedEvents = true;
				SchemaList.ResetBindings();
			}
		}

		/// <summary>
		/// 列リストを取得する
		/// </summary>
		public void refreshColumnList()
		{
			// An empty restriction array asks for every column of every table. Primary keys are
			// not looked up, so isPrimaryKey stays false in these lists.
			var resultList = getColumnList(new string[0], isLoadDetailInfo: false);
			string userSchema = null;
			foreach (var keyValue in UserIDKeys)
			{
				if (info.ParameterMap.ContainsKey(keyValue))
				{
					userSchema = info.ParameterMap[keyValue];
				}
			}

			ColumnList.RaiseListChangedEvents = false;
			try
			{
				ColumnList.Clear();
				foreach (var column in resultList)
				{
					ColumnList.Add(column);
				}
			}
			finally
			{
				ColumnList.RaiseListChangedEvents = true;
				ColumnList.ResetBindings();
			}

			DefaultSchemaColumnList.RaiseListChangedEvents = false;
			try
			{
				DefaultSchemaColumnList.Clear();
				foreach (var column in resultList)
				{
					// With no user name, every column counts as part of the default schema;
					// otherwise only exact matches are added.
					if (userSchema == null || userSchema == column.Schema)
					{
						DefaultSchemaColumnList.Add(column);
					}
				}
				// For example, user "scott" against the Oracle schema "SCOTT" matches nothing
				// exactly, so this case-insensitive second pass fills the list.
				if (DefaultSchemaColumnList.Count == 0)
				{
					foreach (var column in resultList)
					{
						if (userSchema != null && column.Schema != null && userSchema.ToUpper() == column.Schema.ToUpper())
						{
							DefaultSchemaColumnList.Add(column);
						}
					}
				}
			}
			finally
			{
				DefaultSchemaColumnList.RaiseListChangedEvents = true;
				DefaultSchemaColumnList.ResetBindings();
			}
		}

		/// <summary>
		/// テーブルの持つ列リストを取得する
		/// </summary>
		/// <param name="targetTable">対象のテーブル</param>
		/// <returns></returns>
		public List<Column> getColumnList(Table targetTable)
		{
			// A null table returns an empty list without querying.
			if (targetTable == null)
			{
				return new List<Column>();
			}
			string[] restrictions;
			// Oracle's Columns restrictions start at the owner. For other products the first slot
			// is the catalog, left null so any catalog matches.
			if (Product == "Oracle")
			{
				restrictions = new string[] { targetTable.Schema, targetTable.Name };
			}
			else
			{
				restrictions = new string[] {	null/*catalog*/,targetTable.Schema,targetTable.Name };
			}
			return getColumnList(restrictions, isLoadDetailInfo: true);
		}
		
		/// <summary>
		/// 制限条件に合致する列一覧を取得する
		/// </summary>
		/// <param name="restrictions"></param>
		/// <param name="isLoadDetailInfo">列の詳細情報を読込むかを指定する</param>
		/// <returns></returns>
		private List<Column> getColumnList(string[] restrictions, bool isLoadDetailInfo)
		{
			var result = new List<Column>();
			//リスト取得
			DataTable columnsInformation = Connection.GetSchema("Columns", restrictions);
			string schemaColumnName = null;
			string tableColumnName = null;
			string columnColumnName = null;
			string dataTypeIDColumnName = null;
			string dataTypenameColumnName = null;
			string sizeColumnName = null;
			string nullableColumnName = null;
			// Maps each needed value to whichever column name this provider uses. A value whose
			// column is not found falls back to "" or null below.
			foreach (DataColumn dataColumn in columnsInformation.Columns)
			{
				if (dataColumn.ColumnName == "TABLE_SCHEMA")
				{
					schemaColumnName = dataColumn.ColumnName;
				}
				else if (dataColumn.ColumnName == "TABLE_SCHEM")
				{
					schemaColumnName = dataColumn.ColumnName;
				}
				else if (dataColumn.ColumnName == "OWNER")
				{
					schemaColumnName = dataColumn.ColumnName;
				}
				else if (dataColumn.ColumnName == "TABLE_NAME")
				{
					tableColumnName = dataColumn.ColumnName;
				}
				else if (dataColumn.ColumnName == "COLUMN_NAME")
				{
					columnColumnName = dataColumn.ColumnName;
				}
				else if (dataColumn.ColumnName == "SQL_DATA_TYPE")
				{
					dataTypeIDColumnName = dataColumn.ColumnName;
				}
				else if (dataColumn.ColumnName == "DATATYPE")
				{
					dataTypeIDColumnName = dataColumn.ColumnName;
				}
				else if (dataColumn.ColumnName == "DATA_TYPE")
				{
					dataTypeIDColumnName = dataColumn.ColumnName;
				}
				else if (dataColumn.ColumnName == "COLUMN_SIZE")
				{
					sizeColumnName = dataColumn.ColumnName;
				}
				else if (dataColumn.ColumnName == "LENGTH")
				{
					sizeColumnName = dataColumn.ColumnName;
				}
				else if (dataColumn.ColumnName == "IS_NULLABLE")
				{
					nullableColumnName = dataColumn.ColumnName;
				}
				else if (dataColumn.ColumnName == "NULLABLE")
				{
					nullableColumnName = dataColumn.ColumnName;
				}
				else if (dataColumn.ColumnName == "DATA_TYPE_NAME")
				{
					dataTypenameColumnName = dataColumn.ColumnName;
				}
				else if (dataColumn.ColumnName == "TYPE_NAME")
				{
					dataTypenameColumnName = dataColumn.ColumnName;
				}
			}
			//取得した結果から欲しい情報だけを纏め上げる
			foreach (DataRow dataRow in columnsInformation.Rows)
			{
				var sch = schemaColumnName != null ? dataRow[schemaColumnName] : "";
				string schema;
				// Non-string schema values, such as DBNull, become "".
				if (sch is string)
				{
					schema = (string)sch;
				}
				else
				{
					schema = "";
				}
				string table = (string)(tableColumnName != null ? dataRow[tableColumnName] : "");
				string column = (string)(columnColumnName != null ? dataRow[columnColumnName] : "");
				string dataTypeName;
				// A type-name column is preferred. Otherwise the value is used directly if it is a
				// string, or a short or int ID is translated through DataTypeMap; unknown IDs give
				// "".
				if (dataTypenameColumnName != null)
				{
					dataTypeName = (string)dataRow[dataTypenameColumnName];
				}
				else if (dataTypeIDColumnName == null)
				{
					dataTypeName = "";
				}
				else
				{
					object typeObj = dataRow[dataTypeIDColumnName];
					if (typeObj is string)
					{
						dataTypeName = (string)typeObj;
					}
					else if (typeObj is short)
					{
						var typeID = (short)typeObj;
						if (DataTypeMap.ContainsKey(typeID))
						{
							dataTypeName = DataTypeMap[typeID];
						}
						else
						{
							dataTypeName = "";
						}
					}
					else if (typeObj is int)
					{
						var typeID = (int)typeObj;
						if (DataTypeMap.ContainsKey(typeID))
						{
							dataTypeName = DataTypeMap[typeID];
						}
						else
						{
							dataTypeName = "";
						}
					}
					else
					{
						dataTypeName = "";
					}
				}
				Decimal? fixedLength = null;
				// Size is kept as a decimal. Int values are converted, and any other type,
				// including DBNull, leaves Size null.
				if (sizeColumnName != null)
				{
					object obj = dataRow[sizeColumnName];
					if (obj is Decimal)
					{
						fixedLength = obj as Decimal?;
					}
					else {
						var objInt = obj as Int32?;
						if (objInt.HasValue)
						{
							fixedLength = new Decimal(objInt.Value);
						}
					}
				}
				// The nullable flag keeps the provider's own string; non-string values become "".
				var isNullable = (nullableColumnName != null ? dataRow[nullableColumnName] : "") as string ?? "";

				result.Add(new Column()
				{
					Schema = schema,
					Table = table,
					Name = column,
					Type = dataTypeName,
					Size = fixedLength,
					isNullable = isNullable,
					isPrimaryKey = false
				});
			}

			if (isLoadDetailInfo)
			{
				//詳細情報を取得
				var tables = new List<Table>();
				// Collects one entry per distinct table from the column rows, so each table is
				// queried only once.
				foreach (var column in result)
				{
					var table = new Table() { Schema = column.Schema, Name = column.Table };
					if (!tables.Contains(table))
					{
						tables.Add(table);
					}
				}
				foreach (var table in tables)
				{
					var command = Connection.CreateCommand();
					// Joins the manual transaction when one is open. When Transaction is null, the
					// command runs outside any transaction.
					command.Transaction = Transaction;
					var owner = table.Schema;
					var tableName = table.Name;
					string name;
					if (owner == null || owner.Length == 0)
					{
						name = tableName;
					}
					else
					{
						name = owner + "." + tableName;
					}
					// Qualified as owner.table when a schema is known, for example "HR.EMP".
					// Otherwise only the table name is used.
					command.CommandText = "SELECT * FROM " + name;

					DbDataAdapter da = Factory.CreateDataAdapter();
					da.MissingSchemaAction = MissingSchemaAction.AddWithKey;
					da.SelectCommand = command;
					var ds = new DataSet();
					// FillSchema reads only the shape of the result, not its rows. AddWithKey, set
					// above, makes it fill PrimaryKey.
					da.FillSchema(ds, SchemaType.Mapped);
					foreach (DataTable dataTable in ds.Tables)
					{
						//PrimaryKeyを調べる
						var cursorColumn = new Column();
						foreach (DataColumn primary in dataTable.PrimaryKey)
						{
							cursorColumn.Schema = owner;
							cursorColumn.Table = tableName;
							cursorColumn.Name = primary.ColumnName;
							// The probe Column carries the schema, table and key column name, and
							// IndexOf locates the matching entry in result so it can be flagged.
							result[result.IndexOf(cursorColumn)].isPrimaryKey = true;
						}
					}
				}
			}
			return result;
		}

		#endregion

		#region 実行(Execute)

		/// <summary>
		/// SQLを実行するスレッドを作成し、SQLを実行させる。
		/// 一つのスレッドで実行させる構造のため、並行して別のSQLを実行すると、
		/// 後に実行したほうが、先に実行しだそうとしていた方を蹴散らす。
		/// </summary>
		/// <param name="SQL"></param>
		public void executeSQL(string SQL)
		{
			ScheduledSQL = SQL;
			var result = new ResultDataSet();
			// Cleared first so that listeners see the previous result disappear before the new one
			// arrives.
			this.ResultSet = null;
			ExecutedSQL = ScheduledSQL;
			//簡易チェック
			if (!isConnected())
			{
				// Problems found before the handle is taken come back through ResultSet as an
				// error result, without throwing.
				result.isError = true;
				result.Message = "DBに接続されていません。接続してからSQLを実行してください。";
				this.ResultSet = result;
				return;
			}
			// While any other guarded operation holds the handle, this returns immediately with an
			// error result.
			if (!lockHandle())
			{
				result.isError = true;
				result.Message = "既に別のSQLを実行中です。";
				this.ResultSet = result;
				return;
			}
			try
			{
				var cmd = Connection.CreateCommand();
				cmd.CommandText = SQL;

				//Transaction利用
				DbTransaction currentTrans;
				if (Transaction != null)
				{
					currentTrans = Transaction;
				}
				else
				{
					// Without a manual transaction, each call gets its own implicit transaction at
					// this instance's IsolationLevel. If that cannot start, the exception leaves
					// executeSQL after the handle is released, and ResultSet stays null.
					var message = DBManager.startTransaction(Connection, IsolationLevel);
					if (message.isError)
					{
						throw message.Exception;
					}
					currentTrans = message.Result;
				}

				DbDataReader r = null;
				try
				{
					cmd.Transaction = currentTrans;
					r = cmd.ExecuteReader();
					// A RecordsAffected value of -1 marks a statement that returned rows.
					bool selected = r.RecordsAffected == RecordsAffected_SELECT;
					// For other statements, and always for MySQL, a non-empty schema table still
					// marks the statement as returning rows.
					if (!selected || Product == "MySQL")
					{
						if (r.GetSchemaTable() != null && r.GetSchemaTable().Rows.Count > 0)
						{
							selected = r.GetSchemaTable().Rows.Count > 0;
						}
					}
					if (selected)
					{
						var schemaTable = r.GetSchemaTable();
						if (schemaTable != null)
						{
							foreach (DataRow schemaRow in schemaTable.Rows)
							{
								string baseName = (string)schemaRow["ColumnName"];
								string currentName = baseName;
								var exchangeCount = 0;
								// Duplicate column names get numbered suffixes. For example, ID,
								// ID, ID become ID, ID(1), ID(2).
								while (result.Fields.Contains(currentName))
								{
									exchangeCount++;
									currentName = baseName + "(" + exchangeCount + ")";
								}
								result.Fields.Add(new DataColumn(currentName));
							}
							int rowCount = 0;
							while (r.Read())
							{
								rowCount++;
								var row = result.Table.NewRow();
								for (int i = 0; i < r.FieldCount; i++)
								{
									// Fields were added in reader order, so index i of Fields
									// matches ordinal i of the reader.
									row[result.Fields[i]] = r.GetValue(i);
								}
								result.Rows.Add(row);
							}
							result.RowCount = rowCount;
							result.ColumnCount = r.FieldCount;
						}
					}
					else
					{
						// For a statement without rows, RowCount holds the affected count instead.
						result.RowCount = r.RecordsAffected;
					}

					// Closed before the commit, because an open reader keeps the connection busy.
					r.Close();
					if (Transaction == null)
					{
						//暗黙的トランザクションならコミット
						currentTrans.Commit();
					}
				}
				catch (Exception e)
				{
					try
					{
						// A failure also drops the manual transaction and rolls it back together
						// with the statement, so later calls run in implicit transactions. Errors
						// from closing the reader and from the rollback are ignored, so the
						// statement's original message is reported.
						this.Transaction = null;
						if (r != null)
						{
							r.Close();
						}
						currentTrans.Rollback();
					}
					catch (Exception)
					{
					}
					result.isError = true;
					result.Message = e.Message;
				}
			}
			finally
			{
				unlockHandle();
			}
			// Assigned after the handle has been released, in both the success and error cases.
			this.ResultSet = result;
		}

		#endregion

		#endregion

		#region IDisposable 実装

		/// <summary>
		/// Delegates to close, so it throws while another guarded operation holds the handle, and
		/// it does not end a manual transaction.
		/// </summary>
		public void Dispose()
		{
			//Closeだけで十分だと踏んでる。
			close();
		}

		#endregion

		#region INotifyPropertyChanged 実装

		public event PropertyChangedEventHandler PropertyChanged;
		private void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion

		#endregion 公開メソッド(Public Methods)
	}
}
