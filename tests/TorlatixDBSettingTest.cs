/*
 * Covers persistence and editing of the settings singleton. That includes an XML round trip, empty
 * entries being skipped, defaults for missing files, and the order of the completion history. It
 * also covers snapshot, rollback and commit, equality of list entries, and unique connection
 * names. Every test works in its own temp folder, which Dispose deletes only if a save created it.
 * Because the singleton keeps values between tests, the constructor empties its connection list,
 * rotate sets and tabs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using jp.torlatix.ex;
using jp.torlatix.sql;
using jp.torlatix.app.eden.complement;
using jp.torlatix.app.eden.setting;
using Xunit;

namespace jp.torlatix.app.eden.tests
{
	public class TorlatixDBSettingTest : IDisposable
	{
		/// <summary>
		/// A GUID makes the folder unique per instance; nothing creates it up front.
		/// </summary>
		private DirectoryInfo folder = new DirectoryInfo(Path.Combine(Path.GetTempPath(), "eden-test-" + Guid.NewGuid()));
		private TorlatixDBSetting setting = TorlatixDBSetting.getInstance();

		public TorlatixDBSettingTest()
		{
			setting.ConnectionSettingList = new BindingList<ConnectionSetting>();
			setting.ComplementSetting.RotateSetList = new BindingList<ComplementSet>();
			setting.TabInfoList = new List<TabInfo>();
		}

		public void Dispose()
		{
			if (folder.Exists)
			{
				folder.Delete(true);
			}
		}

		private FileInfo file(string name)
		{
			// 保存先のフォルダはまだない（初回起動と同じ）
			return new FileInfo(Path.Combine(folder.FullName, "Setting", name));
		}

		private static ConnectionSetting connection(string connectFor)
		{
			// System.Data.Odbc is the ADO.NET invariant name of the ODBC provider.
			var cs = new ConnectionSetting() { ConnectFor = connectFor, Driver = new Driver() { Name = "ODBC", Invariant = "System.Data.Odbc" } };
			cs.ParameterMap["Dsn"] = "eden";
			cs.ParameterMap["UID"] = "user";
			return cs;
		}

		[Fact]
		public void save_then_load_round_trips_each_part()
		{
			// The file is never created; only its path is stored and compared.
			var sqlFile = new FileInfo(Path.Combine(Path.GetTempPath(), "query.sql"));
			setting.WindowStateName = "Maximized";
			setting.isAutoSwitchResult = true;
			setting.IsolationLevel = 3;
			setting.ConnectionSettingList.Add(connection("db"));
			setting.ODBCSetting = new jp.torlatix.app.eden.setting.ODBCSetting() { isDisplayUserDSN = false, isDisplaySystemDSN = true };
			setting.ComplementSetting.RotateSetList.Add(new ComplementSet() { Name = "set", DefaultSelectionType = SelectionType.SELECT_FIRST, TypeList = new BindingList<string>() { "SQL", "Table" } });
			setting.FontMap[FontFor.Editor].Size = 13.5;
			// The second tab has no file and must come back with a null FileInfo.
			setting.TabInfoList = new List<TabInfo>() { new TabInfo("", sqlFile), new TabInfo() };
			var info = file("Setting.xml");
			setting.save(info);

			// Every saved part is overwritten with a different value, so each assertion after load
			// proves that the part was read back.
			setting.WindowStateName = "Normal";
			setting.isAutoSwitchResult = false;
			setting.IsolationLevel = 0;
			setting.ConnectionSettingList = new BindingList<ConnectionSetting>();
			setting.ODBCSetting = new jp.torlatix.app.eden.setting.ODBCSetting();
			setting.ComplementSetting.RotateSetList = new BindingList<ComplementSet>();
			setting.FontMap[FontFor.Editor].Size = null;
			setting.TabInfoList = new List<TabInfo>();
			setting.load(info);

			Assert.Equal("Maximized", setting.WindowStateName);
			Assert.True(setting.isAutoSwitchResult);
			Assert.Equal(3, setting.IsolationLevel);
			var cs = Assert.Single(setting.ConnectionSettingList);
			Assert.Equal("db", cs.ConnectFor);
			Assert.Equal("System.Data.Odbc", cs.Driver.Invariant);
			// Compared by content against a freshly built map.
			Assert.Equal(connection("db").ParameterMap, cs.ParameterMap);
			Assert.False(setting.ODBCSetting.isDisplayUserDSN);
			Assert.True(setting.ODBCSetting.isDisplaySystemDSN);
			var set = Assert.Single(setting.ComplementSetting.RotateSetList);
			Assert.Equal("set", set.Name);
			Assert.Equal(SelectionType.SELECT_FIRST, set.DefaultSelectionType);
			Assert.Equal(new[] { "SQL", "Table" }, set.TypeList);
			Assert.Equal(13.5, setting.FontMap[FontFor.Editor].Size);
			Assert.Equal(new[] { sqlFile.FullName, null }, setting.TabInfoList.Select(tab => tab.FileInfo?.FullName));
		}

		// 空の Entry は読み飛ばす
		[Fact]
		public void load_skips_empty_entries()
		{
			var info = file("Setting.xml");
			info.Directory.Create();
			// Both maps contain an empty Entry next to a filled one; load must ignore the empty
			// one and still read the other.
			File.WriteAllText(info.FullName, "<TorlatixDBSetting><ConnectionSettingList><ConnectionSetting ConnectFor=\"db\"><ParameterMap><Entry /><Entry><string>Dsn</string><string>db</string></Entry></ParameterMap></ConnectionSetting></ConnectionSettingList><FontMap><Entry /><Entry><FontFor>Editor</FontFor><FontSetting For=\"Editor\" Size=\"12\" /></Entry></FontMap></TorlatixDBSetting>");

			setting.load(info);

			Assert.Equal("db", Assert.Single(setting.ConnectionSettingList).ParameterMap["Dsn"]);
			Assert.Equal(12, setting.FontMap[FontFor.Editor].Size);
		}

		// 一覧や選択の処理は、null や別の型の項目とも比べ、名称のない項目もハッシュする
		[Fact]
		public void entries_compare_with_null_other_types_and_unset_names()
		{
			// Four unrelated types, each of which must answer false for null and for a string.
			foreach (object entry in new object[] { connection("db"), new ComplementSet() { Name = "set" }, new EKeyValuePair<string, string>("Dsn", "db"), new ConnectionInfo("db") })
			{
				Assert.False(entry.Equals(null));
				Assert.False(entry.Equals("db"));
			}
			Assert.Equal(new ConnectionInfo("db"), new ConnectionInfo("db"));
			// Two unnamed settings must hash equally without failing on the null name.
			Assert.Equal(new ConnectionSetting().GetHashCode(), new ConnectionSetting().GetHashCode());
		}

		[Fact]
		public void missing_files_give_the_defaults()
		{
			// A separate instance, not the singleton, so the defaults come only from the
			// constructor.
			var fresh = new TorlatixDBSetting();
			// Loading a missing history file must drop this existing entry.
			fresh.ComplementHistoryCandidateList.AddFirst(new Candidate() { Word = "old", Type = "SQL" });

			fresh.load(file("Setting.xml"));
			fresh.loadComplementHistory(file("ComplementHistory.xml"));

			Assert.Equal("Normal", fresh.WindowStateName);
			Assert.Empty(fresh.ConnectionSettingList);
			Assert.Empty(fresh.TabInfoList);
			Assert.Null(fresh.FontMap[FontFor.Editor].Size);
			Assert.Empty(fresh.ComplementHistoryCandidateList);
		}

		[Fact]
		public void complement_history_keeps_its_order()
		{
			var history = setting.ComplementHistoryCandidateList;
			history.Clear();
			history.AddLast(new Candidate() { Word = "b", Type = "Table" });
			history.AddLast(new Candidate() { Word = "a", Type = "SQL" });
			var info = file("ComplementHistory.xml");
			setting.saveComplementHistory(info);
			// Cleared after saving, so only loadComplementHistory can refill the list.
			history.Clear();

			setting.loadComplementHistory(info);

			// 補完機能が参照しているリストそのものに読み込む
			Assert.Same(history, setting.ComplementHistoryCandidateList);
			// Entries come back in saved order, not reversed.
			Assert.Equal(new[] { "b", "a" }, history.Select(c => c.Word));
		}

		[Fact]
		public void rollback_restores_each_part_where_the_bindings_see_it()
		{
			setting.ConnectionSettingList.Add(connection("db"));
			setting.ComplementSetting.RotateSetList.Add(new ComplementSet() { Name = "set" });
			setting.ODBCSetting.isDisplaySystemDSN = false;
			var font = setting.FontMap[FontFor.Editor];
			font.Size = 10;
			// The snapshot records the state that the following changes are rolled back to.
			setting.snapshot();

			// The changes reach nested objects too: a renamed item, a map value, an added item, a
			// TypeList entry, a flag, and a size on the same font object.
			setting.ConnectionSettingList[0].ConnectFor = "renamed";
			setting.ConnectionSettingList[0].ParameterMap["UID"] = "other";
			setting.ConnectionSettingList.Add(connection("added"));
			setting.ComplementSetting.RotateSetList[0].TypeList.Add("SQL");
			setting.ODBCSetting.isDisplaySystemDSN = true;
			font.Size = 20;
			var complement = setting.ComplementSetting;
			var changed = new List<string>();
			// Subscribed after the changes, so only notifications raised by rollback are captured.
			complement.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

			setting.rollback();

			var cs = Assert.Single(setting.ConnectionSettingList);
			Assert.Equal("db", cs.ConnectFor);
			Assert.Equal("user", cs.ParameterMap["UID"]);
			// Rollback restores values into the existing objects, and views bound to them receive
			// the RotateSetList notification.
			Assert.Same(complement, setting.ComplementSetting);
			Assert.Contains("RotateSetList", changed);
			Assert.Empty(Assert.Single(setting.ComplementSetting.RotateSetList).TypeList);
			Assert.False(setting.ODBCSetting.isDisplaySystemDSN);
			Assert.Same(font, setting.FontMap[FontFor.Editor]);
			Assert.Equal(10, font.Size);

			// 適用（commit）した後の取消は、適用した内容に戻す
			setting.ConnectionSettingList.Add(connection("applied"));
			// commit replaces the snapshot, so the next rollback returns to the committed list,
			// "applied" included.
			setting.commit();
			setting.ConnectionSettingList.Clear();
			setting.rollback();
			Assert.Equal(new[] { "db", "applied" }, setting.ConnectionSettingList.Select(c => c.ConnectFor));
		}

		[Fact]
		public void addConnectionSetting_makes_the_name_unique()
		{
			setting.ConnectionSettingList.Add(connection("db"));
			// Its name "db" collides with the existing setting.
			var info = new ConnectionInfo("db") { Driver = new Driver(), ParameterMap = new Dictionary<string, string>() { { "Dsn", "db" } } };

			// Each add finds the next free numeric suffix: "db-1", then "db-2".
			setting.addConnectionSetting(info);
			setting.addConnectionSetting(info);

			Assert.Equal(new[] { "db", "db-1", "db-2" }, setting.ConnectionSettingList.Select(c => c.ConnectFor));
			// The new setting carries the parameters given in info.
			Assert.Equal("db", setting.ConnectionSettingList[2].ParameterMap["Dsn"]);
			// 自分自身の名称は重複とみなさない
			Assert.Equal("db-1", setting.reviseConnectFor("db-1", setting.ConnectionSettingList[1]));
		}
	}
}
