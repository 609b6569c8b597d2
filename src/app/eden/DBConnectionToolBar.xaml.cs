/*
 * Toolbar that shows one button per DBManager in a DBManagerContainer and re-lays itself out
 * whenever that list changes. Pressing a button makes its manager the active one. Its context menu
 * connects or disconnects through EdenCommands, or closes and removes the manager on a background
 * worker. ActiveDBConverter marks the button whose manager equals the container's ActiveDB, and
 * StateLabelConverter turns a ConnectionState into a bracketed Japanese label.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Data;
using System.Data.Common;
using jp.torlatix.sql;

using System.ComponentModel;

using jp.torlatix.app.eden.command;

namespace jp.torlatix.app.eden
{
    /// <summary>DBへの接続・切断・生成・切り変えを行うコントロールです。</summary>
    public partial class DBConnectionToolBar : ToolBar
    {
        public DBManagerContainer DBManagerList
        {
            get { return _DBManagerList; }
            set 
            { 
                // The list may change on a thread other than the toolbar's, so the relayout is
                // sent through the toolbar's Dispatcher.
                value.ListChanged += (ss,ee)=>
                {
                    // 内容が変わると表示も変えなくてはいけない
                    this.Dispatcher.Invoke(new RepaintToolBar(()=>{this.InvalidateMeasure();}));

                };
                _DBManagerList = value;
                this.ItemsSource = value;
            }
        }
        private DBManagerContainer _DBManagerList;

        public DBConnectionToolBar()
        {
            // Assigned before InitializeComponent, so the list and its ListChanged handler are
            // already in place when the XAML loads.
            this.DBManagerList = new DBManagerContainer();
            InitializeComponent();
        }

        ///<summary>タブアイテムのdataContextからDBManagerする。ステータスの表示はWindowのStatusBarで行う。</summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            var item = (MenuItem)sender;
            var menu = ((ContextMenu)item.Parent).Items;
            var manager = (DBManager)item.DataContext;
            // The action is chosen by the MenuItem's Name as declared in XAML; the manager comes
            // from the item's DataContext.
            if (item.Name == "接続メニュー")
            {
                EdenCommands.ConnectCommand.Execute(manager, this);
                return;
            }
            else if (item.Name == "切断メニュー")
            {
                EdenCommands.DisconnectCommand.Execute(manager, this);
                return;
            }
            else if (item.Name == "削除メニュー")
            {
                // close is tried up to 10 times with a 500 ms pause after each failure; if all ten
                // fail, about 5 seconds pass before the loop gives up.
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += (s, ee) =>
                {
                    for (var count = 0; count < 10; count++)
                    {
                        try
                        {
                            manager.close();
                        }
                        catch (Exception)
                        {
                            System.Threading.Thread.Sleep(500);
                            continue;
                        }
                        break;
                    }
                };
                worker.RunWorkerCompleted += (s, ee) =>
                {
                    // Runs after the retry loop whether or not close succeeded, so the manager
                    // leaves the list in either case.
                    DBManagerList.remove(manager);
                };
                worker.RunWorkerAsync();
                return;
            }
            // Reached only when the item's Name matches none of the three menu names.
            MessageBox.Show("不明なメニュー項目が押されました。",
                "エラー",
                MessageBoxButton.OK,
                MessageBoxImage.Error);
            return;
        }

        private delegate void RepaintToolBar();

        private void ToggleButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var button = (System.Windows.Controls.Primitives.ToggleButton)sender;
            var manager = (DBManager)button.DataContext;
            // Marking the event handled stops the ToggleButton from processing the press and
            // toggling itself.
            DBManagerList.active(manager);
            e.Handled = true;
        }
    }

    public class ActiveDBConverter : IMultiValueConverter
    {
        /// <summary>
        /// value[0] is cast directly and must be a DBManager or null; value[1] becomes null if it
        /// is anything else. The result is true when both refer to the same manager.
        /// </summary>
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var current = (DBManager)value[0];
            var active = value[1] as DBManager;
            return current == active;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception("ActiveDBチェック変換の逆変換は出来ません。");
        }
    }

    [ValueConversion( typeof(ConnectionState), typeof(string) )]
    public class StateLabelConverter : IValueConverter
    {
        public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            // Any value that is not a ConnectionState yields an empty label.
            if ( value.GetType() != typeof(ConnectionState) ) return "";
            ConnectionState state = (ConnectionState)value;
            // For example Open gives "(接続済)"; all six ConnectionState members have entries in the
            // map.
            return "(" + StateLabelMap[state] + ")";
        }
        public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            throw new Exception("DB状態変換は逆変換できません。");
        }
        static Dictionary<ConnectionState, string> StateLabelMap = new Dictionary<ConnectionState, string>
        {
            {ConnectionState.Closed,    "未接続"},
            {ConnectionState.Open,      "接続済"},
            {ConnectionState.Connecting,"接続中"},
            {ConnectionState.Executing, "実行中"},
            {ConnectionState.Fetching,  "検索中"},
            {ConnectionState.Broken,    "エラー"},
        };
    }

    
}
