/*
 * Drives manual transactions on the active database from a toolbar. A toggle button and three menu
 * items call start, commit or rollback on DBManagerList.ActiveDB, then pass the returned message
 * list to EdenCommands.MessageCommand. If no database is active, each transaction handler unchecks
 * the button and returns. TransactionCheckedConverter sets the button's checked state by testing
 * whether the first bound value is a DbTransaction, and its ConvertBack never changes that source.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;

using System.Data.Common;
using jp.torlatix.sql;
using jp.torlatix.util;

using Microsoft.Win32;
using jp.torlatix.app.eden.command;


namespace jp.torlatix.app.eden
{
	/// <summary>
	/// DBSettingToolBar.xaml の相互作用ロジック
	/// </summary>
	public partial class DBSettingToolBar : ToolBar
	{
		private DBManagerContainer _DBManagerList;
		public DBManagerContainer DBManagerList
		{
			get
			{
				return this._DBManagerList;
			}
			set
			{
				this._DBManagerList = value;
			}
		}



		public DBSettingToolBar()
		{
			// Each toolbar starts with its own empty container, and every handler reads ActiveDB
			// from it, so assigning another container through DBManagerList changes which database
			// the handlers act on.
			this.DBManagerList = new DBManagerContainer();
			this.InitializeComponent();
		}


		private void IsolationLevelButton_Click(object sender, RoutedEventArgs e)
		{
			this.IsolationLevelSliderPopup.IsOpen = true;
		}

		private void TransactionButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Handling the preview event keeps the ToggleButton from toggling itself on click, so
			// IsChecked still shows the state from before the click and the handler decides the
			// action from it.
			e.Handled = true;

			DBManager manager = this.DBManagerList.ActiveDB;

			// 接続がおわっていないのぱにっ
			if (manager == null)
			{
				// Without an active database the toggle is forced back to unchecked, so it never
				// shows a transaction as open.
				this.TransactionButton.IsChecked = false;
				return;
			}

			// Checked means a transaction is open, so a click commits it; unchecked means none is
			// open, so a click starts one.
			bool commit = this.TransactionButton.IsChecked.Value;

			if (commit)
			{
				TransitoryMessage<DbTransaction> message = manager.commitManualTransaction();
				// The message list becomes the command parameter, and this toolbar is the target
				// the routed command starts from.
				EdenCommands.MessageCommand.Execute(message.MessageList, this);
			}
			else
			{
				TransitoryMessage<DbTransaction> message = manager.startManualTransaction();
				EdenCommands.MessageCommand.Execute(message.MessageList, this);
			}
		}

		private void トランザクション開始MenuItem_Click(object sender, RoutedEventArgs e)
		{
			// Unlike the toggle, the menu items act without looking at the button's state.
			DBManager manager = this.DBManagerList.ActiveDB;

			// 接続がおわっていないのぱにっ
			if (manager == null)
			{
				this.TransactionButton.IsChecked = false;
				return;
			}

			TransitoryMessage<DbTransaction> message = manager.startManualTransaction();
			EdenCommands.MessageCommand.Execute(message.MessageList, this);
		}

		private void トランザクションコミットMenuItem_Click(object sender, RoutedEventArgs e)
		{
			DBManager manager = this.DBManagerList.ActiveDB;

			// 接続がおわっていないのぱにっ
			if (manager == null)
			{
				this.TransactionButton.IsChecked = false;
				return;
			}

			TransitoryMessage<DbTransaction> message = manager.commitManualTransaction();
			EdenCommands.MessageCommand.Execute(message.MessageList, this);
		}

		private void トランザクションロールバックMenuItem_Click(object sender, RoutedEventArgs e)
		{
			DBManager manager = this.DBManagerList.ActiveDB;

			// 接続がおわっていないのぱにっ
			if (manager == null)
			{
				this.TransactionButton.IsChecked = false;
				return;
			}

			// Rollback can be reached only from the menu, because the toggle button only starts or
			// commits.
			TransitoryMessage<DbTransaction> message = manager.rollbackManualTransaction();
			EdenCommands.MessageCommand.Execute(message.MessageList, this);
		}

	}

	/// <summary>手動トランザクションを開始しているかをボタンの状態にします。</summary>
	public class TransactionCheckedConverter : IMultiValueConverter
	{
		public object Convert(object[] value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Only value[0] is read. A DbTransaction gives true; null or any other object gives
			// false.
			return value[0] is DbTransaction;
		}

		public object[] ConvertBack(object value, System.Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			//ボタンの状態からトランザクションは変えない。
			return new object[] { Binding.DoNothing };
		}
	}

}
