/*
 * Holds the application-wide settings as one shared instance, raises PropertyChanged from each
 * property setter and persists itself as XML. load deserializes a separate object and copies its
 * values into the shared instance through the setters, so subscribers keep the same object; save
 * writes the whole instance. The completion history lives in its own file through a separate
 * serializer. rollback needs a prior snapshot or commit, since Snapshot stays null until then;
 * commit and rollback both end by taking a fresh snapshot.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;

using jp.torlatix.ex;
using jp.torlatix.app.eden.complement;


namespace jp.torlatix.app.eden.setting
{
	/// <summary>
	/// Eden全体の設定です。
	/// </summary>
	[XmlRoot("TorlatixDBSetting")]
	public class TorlatixDBSetting : INotifyPropertyChanged
	{
		/// <summary>
		/// Created during type initialization; getInstance returns this object, while the public
		/// constructor still lets XmlSerializer build separate copies such as the one in load.
		/// </summary>
		private static readonly TorlatixDBSetting Instance = new TorlatixDBSetting();

		public static TorlatixDBSetting getInstance()
		{
			return Instance;
		}

		/// <summary>
		/// Reused for every history load and save; it writes and expects a ComplementHistory root
		/// element holding a Candidate list.
		/// </summary>
		private static XmlSerializer HistorySerializer = new XmlSerializer(typeof(List<Candidate>), new XmlRootAttribute("ComplementHistory"));

		/// <summary>設定画面を開いたとき（又は反映したとき）の設定です。</summary>
		private TorlatixDBSetting Snapshot;


		private string _WindowStateName = "Normal";
		/// <summary>ウィンドウの状態を名称で保持します。</summary>
		[XmlElement("WindowState")]
		public string WindowStateName
		{
			get { return this._WindowStateName; }
			// Notifies under the name WindowState, so bindings to the enum-typed property refresh
			// when the stored name changes.
			set { this._WindowStateName = value; this.OnPropertyChanged("WindowState"); }
		}

		[XmlIgnore]
		public WindowState WindowState
		{
			// Enum.Parse throws when WindowStateName is not a WindowState member name, for example
			// a value edited by hand in the file.
			get { return (WindowState)Enum.Parse(typeof(WindowState), this.WindowStateName); }
			set { this.WindowStateName = Enum.GetName(typeof(WindowState), value); }
		}

		private bool _isAutoSwitchResult;
		public bool isAutoSwitchResult
		{
			get { return this._isAutoSwitchResult; }
			set { this._isAutoSwitchResult = value; this.OnPropertyChanged("isAutoSwitchResult"); }
		}

		private int _IsolationLevel;
		public int IsolationLevel
		{
			get { return this._IsolationLevel; }
			set { this._IsolationLevel = value; this.OnPropertyChanged("IsolationLevel"); }
		}

		private BindingList<ConnectionSetting> _ConnectionSettingList = new BindingList<ConnectionSetting>();
		public BindingList<ConnectionSetting> ConnectionSettingList
		{
			get { return this._ConnectionSettingList; }
			set { this._ConnectionSettingList = value; this.OnPropertyChanged("ConnectionSettingList"); }
		}

		private ODBCSetting _ODBCSetting = new ODBCSetting();
		public ODBCSetting ODBCSetting
		{
			get { return this._ODBCSetting; }
			set { this._ODBCSetting = value; this.OnPropertyChanged("ODBCSetting"); }
		}

		private ComplementSetting _ComplementSetting = new ComplementSetting();
		public ComplementSetting ComplementSetting
		{
			get { return this._ComplementSetting; }
			set { this._ComplementSetting = value; this.OnPropertyChanged("ComplementSetting"); }
		}

		/// <summary>
		/// Seeded with an Editor entry so FontMap[FontFor.Editor] exists before any file is loaded;
		/// load replaces the whole map.
		/// </summary>
		private ESortedDictionary<FontFor, FontSetting> _FontMap = new ESortedDictionary<FontFor, FontSetting>() { { FontFor.Editor, new FontSetting() { For = FontFor.Editor } } };
		public ESortedDictionary<FontFor, FontSetting> FontMap
		{
			get { return this._FontMap; }
			set { this._FontMap = value; this.OnPropertyChanged("FontMap"); }
		}

		private List<TabInfo> _TabInfoList = new List<TabInfo>();
		/// <summary>
		/// Not serialized directly; it is written and restored through TabFileList below.
		/// </summary>
		[XmlIgnore]
		public List<TabInfo> TabInfoList
		{
			get { return this._TabInfoList; }
			set { this._TabInfoList = value; this.OnPropertyChanged("TabInfoList"); }
		}

		/// <summary>入力タブの復元に使うファイルのパスです。ファイルのないタブは空文字です。</summary>
		[XmlArray("TabInfoList"), XmlArrayItem("File")]
		public string[] TabFileList
		{
			// Each tab becomes its file's full path, or an empty string when it has no file, so
			// the array keeps one entry per tab in tab order.
			get { return this.TabInfoList.Select(info => info.FileInfo != null ? info.FileInfo.FullName : "").ToArray(); }
			// Reverses the getter: non-empty paths become FileInfo objects and empty ones null,
			// and the whole TabInfoList is replaced rather than appended to.
			set { this.TabInfoList = value.Select(path => new TabInfo("", path.Length > 0 ? new FileInfo(path) : null)).ToList(); }
		}

		/// <summary>補完の選択履歴です。</summary>
		[XmlIgnore]
		public LinkedList<Candidate> ComplementHistoryCandidateList { get; private set; }


		public TorlatixDBSetting()
		{
			// Created here because the property is XmlIgnore and filled only by
			// loadComplementHistory.
			this.ComplementHistoryCandidateList = new LinkedList<Candidate>();
		}


		public void load(FileInfo file)
		{
			// A missing file leaves every current value as it is.
			if (!File.Exists(file.FullName))
			{
				return;
			}
			TorlatixDBSetting loaded;
			using (var reader = new StreamReader(file.FullName))
			{
				loaded = (TorlatixDBSetting)new XmlSerializer(typeof(TorlatixDBSetting)).Deserialize(reader);
			}
			// Copied through the setters so each raises PropertyChanged on the shared instance;
			// TabInfoList takes the tabs the serializer rebuilt via TabFileList.
			this.WindowStateName = loaded.WindowStateName;
			this.isAutoSwitchResult = loaded.isAutoSwitchResult;
			this.IsolationLevel = loaded.IsolationLevel;
			this.ConnectionSettingList = loaded.ConnectionSettingList;
			this.ODBCSetting = loaded.ODBCSetting;
			this.ComplementSetting = loaded.ComplementSetting;
			this.FontMap = loaded.FontMap;
			this.TabInfoList = loaded.TabInfoList;
		}

		public void save(FileInfo file)
		{
			// Creates the folder when absent and overwrites any existing file; the private
			// Snapshot field is not written.
			file.Directory.Create();
			using (var writer = new StreamWriter(file.FullName))
			{
				new XmlSerializer(typeof(TorlatixDBSetting)).Serialize(writer, this);
			}
		}

		public void loadComplementHistory(FileInfo file)
		{
			// Cleared first, so a missing file leaves an empty history rather than the old
			// entries.
			this.ComplementHistoryCandidateList.Clear();
			if (!File.Exists(file.FullName))
			{
				return;
			}
			using (var reader = new StreamReader(file.FullName))
			{
				foreach (Candidate candidate in (List<Candidate>)HistorySerializer.Deserialize(reader))
				{
					this.ComplementHistoryCandidateList.AddLast(candidate);
				}
			}
		}

		public void saveComplementHistory(FileInfo file)
		{
			file.Directory.Create();
			using (var writer = new StreamWriter(file.FullName))
			{
				// Copied into a List because the serializer was built for List<Candidate>; file
				// order follows the linked list from first to last.
				HistorySerializer.Serialize(writer, new List<Candidate>(this.ComplementHistoryCandidateList));
			}
		}


		/// <summary>
		/// 接続情報を接続設定として追加します。接続先名称が重複する場合は改名します。
		/// </summary>
		public void addConnectionSetting(ConnectionInfo info)
		{
			var setting = new ConnectionSetting();
			// setting is passed as self but is not yet in the list, so every existing entry counts
			// as a clash.
			setting.ConnectFor = this.reviseConnectFor(info.ConnectFor, setting);
			setting.Driver = info.Driver;
			setting.ParameterMap = new EDictionary<string, string>(info.ParameterMap);
			this.ConnectionSettingList.Add(setting);
		}

		/// <summary>
		/// 自分以外の接続設定と接続先名称が重複する場合は、「-1」「-2」…を付けた名称を返します。
		/// </summary>
		public string reviseConnectFor(string connectFor, ConnectionSetting self)
		{
			string result = connectFor;
			int count = 1;
			// Example: with entries named db and db-1, the name db is taken, then db-1 is taken,
			// so db-2 is returned; suffixes always attach to the original name and never stack
			// into db-1-1.
			while (this.ConnectionSettingList.Any(setting => !object.ReferenceEquals(setting, self) && setting.ConnectFor == result))
			{
				result = connectFor + "-" + count;
				count++;
			}
			return result;
		}


		/// <summary>設定画面で編集する設定の複製を保持します。</summary>
		public void snapshot()
		{
			// Builds a new object holding clones of the connection, ODBC and completion settings
			// and fresh copies of each font; window state, isolation level, tabs and history are
			// not captured.
			this.Snapshot = new TorlatixDBSetting();
			foreach (ConnectionSetting setting in this.ConnectionSettingList)
			{
				this.Snapshot.ConnectionSettingList.Add(setting.Clone());
			}
			this.Snapshot.ODBCSetting = this.ODBCSetting.Clone();
			this.Snapshot.ComplementSetting = this.ComplementSetting.Clone();
			foreach (FontSetting font in this.FontMap.Values)
			{
				this.Snapshot.FontMap[font.For] = new FontSetting() { For = font.For, Family = font.Family, Size = font.Size };
			}
		}

		/// <summary>編集した設定を確定します。</summary>
		public void commit()
		{
			// The current values simply become the new point that rollback returns to.
			this.snapshot();
		}

		/// <summary>編集した設定を、複製を保持した時点の設定に戻します。</summary>
		public void rollback()
		{
			// The snapshot's own connection and ODBC objects are handed over; the snapshot call at
			// the end clones them again, so later edits cannot alter the stored copy.
			this.ConnectionSettingList = this.Snapshot.ConnectionSettingList;
			this.ODBCSetting = this.Snapshot.ODBCSetting;
			//補完機能は補完設定のインスタンスを監視しているため、中身を戻す。
			this.ComplementSetting.RotateSetList = this.Snapshot.ComplementSetting.RotateSetList;
			//エディタのフォントはフォント設定のインスタンスにバインドしているため、中身を戻す。
			foreach (FontSetting font in this.Snapshot.FontMap.Values)
			{
				this.FontMap[font.For].Family = font.Family;
				this.FontMap[font.For].Size = font.Size;
			}
			this.snapshot();
		}


		#region INotifyPropertyChanged メンバ

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		private void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
