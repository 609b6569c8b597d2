/*
 * Main window of a database client: it holds one DBManagerContainer whose ActiveDB drives the
 * schema tree, the result grid, the transaction button and the editor's completion lists through
 * bindings on paths like ActiveDB.SchemaList. Connecting and single SQL runs go through a
 * BackgroundWorker: the DoWork handler calls the DBManager, and the completion handler reports
 * back through addConsole and addlineInfo. SQL input tabs and the setting's TabInfoList are kept
 * in the same order, so a tab's index is also its TabInfo's index; every add and remove must touch
 * both. Menus are rebuilt from the setting singleton, and a class-wide copy handler formats
 * clipboard text for tree, list and column views.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Input;
using System.ComponentModel;
using jp.torlatix.app.eden.ui;
using jp.torlatix.sql;
using Table = jp.torlatix.sql.Table;
using jp.torlatix.ex;
using jp.torlatix.app.eden.setting;
using jp.torlatix.app.eden.command;

namespace jp.torlatix.app.eden
{
    public partial class TorlatixDBWindow : Window
    {
        /// <summary>
        /// Win32 vertical scroll message id; WndProc logs it a second time when it arrives.
        /// </summary>
        private const int WM_VSCROLL = 0x115;
        /// <summary>
        /// Class command bindings apply to every TreeViewItem, ListView and ListBox in the process,
        /// not just this window's. That includes the column ListBox that displayColumnsInfo creates
        /// inside a popup.
        /// </summary>
        static TorlatixDBWindow()
        {
            //表示欄に対するコピーの割り込み
            CommandManager.RegisterClassCommandBinding(typeof(TreeViewItem),
            new CommandBinding(ApplicationCommands.Copy, copy));
            CommandManager.RegisterClassCommandBinding(typeof(ListView),
            new CommandBinding(ApplicationCommands.Copy, copy));
            CommandManager.RegisterClassCommandBinding(typeof(ListBox),
            new CommandBinding(ApplicationCommands.Copy, copy));
        }
        //表示欄に対するコピーの割り込みを実現するメソッド
        private static void copy(Object sender, ExecutedRoutedEventArgs e)
        {
            //表示欄の中身を取得
            if (sender is TreeViewItem)
            {
                // Only Schema and Table headers produce text. For any other header the method
                // returns without setting Handled, so the default copy behaviour still runs.
                string clipboardText;
                TreeViewItem tvi = (TreeViewItem)sender;
                if (tvi.Header is Schema)
                {
                    Schema schema = (Schema)tvi.Header;
                    clipboardText = schema.Name;
                }
                else if (tvi.Header is Table)
                {
                    Table table = (Table)tvi.Header;
                    clipboardText = table.Name;
                }
                else
                {
                    return;
                }
                Clipboard.SetText(clipboardText);
                e.Handled = true;
                return;
            }
            else if (sender is ListView)
            {
                // ListView derives from ListBox, so this branch must stay ahead of the ListBox
                // branch; otherwise ListView rows would reach the Column cast below.
                ListView lv = (ListView)sender;
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                //選択された順番にコピー結果を並びなおす
                List<int> indexList = new List<int>();
                foreach (var i in lv.SelectedItems)
                {
                    int index = lv.Items.IndexOf(i);
                    indexList.Add(index);
                }
                indexList.Sort();
                foreach (int index in indexList)
                {
                    Row data = (Row)lv.Items[index];
                    var enumerator = data.Columns.GetEnumerator();
                    int columnIndex = 0;
                    while (enumerator.MoveNext())
                    {
                        // The tab goes before every column except the first, so a row of values a,
                        // b, c becomes "a\tb\tc" followed by CRLF. That is a tab-separated line
                        // that spreadsheets split into cells.
                        if (columnIndex++ > 0)
                        {
                            sb.Append("\t");
                        }
                        sb.Append(enumerator.Current);
                    }
                    sb.Append("\r\n");
                }
                Clipboard.SetText(sb.ToString());
                e.Handled = true;
                return;
            }
            else if (sender is ListBox)
            {
                // Reached for plain ListBoxes such as the column popup; each item must be a
                // Column, and only its Name is copied, one per line.
                ListBox lb = (ListBox)sender;
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                //選択された順番にコピー結果を並びなおす
                List<int> indexList = new List<int>();
                foreach (var i in lb.SelectedItems)
                {
                    int index = lb.Items.IndexOf(i);
                    indexList.Add(index);
                }
                indexList.Sort();
                foreach (int index in indexList)
                {
                    Column data = (Column)lb.Items[index];
                    sb.Append(data.Name);
                    sb.Append("\r\n");
                }
                Clipboard.SetText(sb.ToString());
                e.Handled = true;
            }
        }
        public static RoutedCommand DisplayColumnsInfo = new RoutedCommand();
        /// <summary>
        /// Shared with the connection palette, the connection toolbar and every ActiveDB binding,
        /// so all of them see the same list and the same active connection.
        /// </summary>
        private DBManagerContainer DBManagerList;
        private List<DataTemplate> 結果テーブルセルテンプレートList = new List<DataTemplate>();
        public TorlatixDBWindow()
        {
            // The container is created before InitializeComponent, but it can only be handed to
            // the palette and toolbar afterwards, because those named elements do not exist until
            // InitializeComponent has run.
            DBManagerContainer dbList = new DBManagerContainer();
            this.DBManagerList = dbList;

            InitializeComponent();

            //データバインディングの関係で送るインスタンスを直接注入
            DB接続状態パレット.DBManagerList = dbList;
            DB接続設定ToolBar.DBManagerList = dbList;

            //かなり上の方に置いても、window_Loadedのタイミングだとうまくならないから、再度コンストラクタに置く
            this.DataContext = TorlatixDBSetting.getInstance();

            initializeBinding();

        }
        private void initializeBinding()
        {
            //自動切替フラグ設定のバインディング
            var binding = new Binding("isAutoSwitchResult");
            // TwoWay keeps the auto-switch toggle and the setting's isAutoSwitchResult flag in
            // step in both directions. executeSQL and executeSQLFinish read the button's IsChecked
            // to decide whether to change the info tab.
            binding.Source = TorlatixDBSetting.getInstance();
            binding.Mode = BindingMode.TwoWay;
            this.AutoSwitchResultButton.SetBinding(ToggleButton.IsCheckedProperty, binding);

            //分離レベルの設定のバインディング
            int value = TorlatixDBSetting.getInstance().IsolationLevel;
            var isolationLevelBinding = new Binding("IsolationLevel");
            isolationLevelBinding.Source = TorlatixDBSetting.getInstance();
            isolationLevelBinding.Mode = BindingMode.OneWayToSource;

            // The slider lives as a resource of the toolbar, so it is fetched with TryFindResource
            // and not by name. A missing resource would leave slider null here.
            LabeledSlider slider = (LabeledSlider)DB接続設定ToolBar.TryFindResource("IsolationLevelSlider");
            slider.SetBinding(LabeledSlider.SelectedValueProperty, isolationLevelBinding);
            slider.SelectedValue = value;

            //テーブル情報のバインディング
            Binding schemaListBinding = new Binding("ActiveDB.SchemaList");
            // Because the source is the container and the path goes through ActiveDB, the tree
            // shows the schemas of whichever connection is active at the time.
            schemaListBinding.Source = DBManagerList;
            schemaListBinding.Mode = BindingMode.OneWay;
            this.テーブル一覧表示欄.SetBinding(ItemsControl.ItemsSourceProperty, schemaListBinding);

            //結果欄のバインディング
            Binding resultTableBinding = new Binding("ActiveDB.ResultSet.Table");
            resultTableBinding.Source = DBManagerList;
            resultTableBinding.Mode = BindingMode.OneWay;
            this.結果テーブルグリッド.SetBinding(ItemsControl.ItemsSourceProperty, resultTableBinding);

            //トランザクション状態のバインディング（未接続時にボタンの値を設定されても外れないよう双方向）
            Binding transactionStateBinding = new Binding("ActiveDB.Transaction");
            transactionStateBinding.Source = DBManagerList;
            transactionStateBinding.Mode = BindingMode.OneWay;
            // The single OneWay inner binding is wrapped in a TwoWay MultiBinding, so what reaches
            // the button and what happens when it is clicked both depend on
            // TransactionCheckedConverter.
            MultiBinding transactionBinding = new MultiBinding();
            transactionBinding.Bindings.Add(transactionStateBinding);
            transactionBinding.Mode = BindingMode.TwoWay;
            transactionBinding.Converter = new TransactionCheckedConverter();
            DB接続設定ToolBar.TransactionButton.SetBinding(ToggleButton.IsCheckedProperty, transactionBinding);
        }
        #region 内部セットアップ
        //画面の設定を終えた後呼び出す
        private void initialize(object sender, RoutedEventArgs e)
        {
        }
        //WindowのWndProc
        private void initializeWndProc()
        {
            var helper = new WindowInteropHelper(this);
            var source = HwndSource.FromHwnd(helper.Handle);
        }
        //「ファイル」メニューの初期化
        private void initializeFileMenuList(object sender, EventArgs e)
        {
            // Each call appends both items again. Clicking "新規入力タブ" adds an empty tab, and
            // clicking "ファイルを開く" opens files into new tabs; both also register the tab in
            // TabInfoList.
            MenuItem item = new MenuItem();
            item.Header = "新規入力タブ";
            item.Click += (s, ea) =>
                        {
                            this.createNewInputTab();
                        };
            this.ファイルメニュー.Items.Add(item);

            item = new MenuItem();
            item.Header = "ファイルを開く";
            item.Click += (x, y) =>
                        {
                            this.openInputTab();
                        };
            this.ファイルメニュー.Items.Add(item);
        }
        //入力タブの初期化
        private void initializeInputTabList(object sender, EventArgs e)
        {
            TorlatixDBSetting setting = TorlatixDBSetting.getInstance();
            List<TabInfo> infoList = setting.TabInfoList;
            // With no saved tabs, one empty tab is created and appended to TabInfoList. Saved tabs
            // are only recreated, because their TabInfo objects are already in the list in the
            // same order as the new tabs.
            if (infoList.Count == 0)
            {
                this.createNewInputTab();
            }
            else
            {
                foreach (TabInfo info in infoList)
                {
                    this.createInputTab(info);
                }
            }
        }
        //「接続」メニューの初期化
        private void initializeConnectionMenuList(object sender, EventArgs e)
        {
            // The menu is cleared and rebuilt on every call. Its order is: saved connections,
            // separator, "新規", then the ODBC submenu when enabled, a separator and "切断".
            this.接続メニュー.Items.Clear();
            TorlatixDBSetting setting = TorlatixDBSetting.getInstance();
            DataTemplate headerDataTemplate = (DataTemplate)this.接続メニュー.TryFindResource("接続DataTemplate");

            //保存済みの接続設定
            foreach (ConnectionSetting cs in setting.ConnectionSettingList)
            {
                MenuItem item = new MenuItem();
                item.HeaderTemplate = headerDataTemplate;
                item.Header = cs.ConnectFor;
                if (item.Items.Count == 0)
                {
                    // Each handler captures its own copy of the setting, so a click connects with
                    // that entry. connect(ConnectionSetting) then clones it before use.
                    ConnectionSetting csHolder = cs;
                    item.Click += (ck, ea) =>
                                {
                                    this.connect(csHolder);
                                };
                }
                this.接続メニュー.Items.Add(item);
            }
            //残りの項目
            if (this.接続メニュー.Items.Count > 0)
            {
                this.接続メニュー.Items.Add(new Separator());
            }
            MenuItem assistItem = new MenuItem();
            assistItem.HeaderTemplate = headerDataTemplate;
            assistItem.Header = "新規";
            assistItem.Click += (ck, ea) =>
                        {
                            this.connectWithAssist();
                        };
            this.接続メニュー.Items.Add(assistItem);


            bool displayUserDSN = TorlatixDBSetting.getInstance().ODBCSetting.isDisplayUserDSN;
            bool displaySystemDSN = TorlatixDBSetting.getInstance().ODBCSetting.isDisplaySystemDSN;

            // The ODBC submenu is built only when user or system DSNs are to be shown. It lists
            // user DSNs, then system DSNs, with a separator only when both groups have entries.
            if (displayUserDSN || displaySystemDSN)
            {

                MenuItem assistForODBCItem = new MenuItem();
                assistForODBCItem.HeaderTemplate = headerDataTemplate;
                assistForODBCItem.Header = "新規（ODBC）";
                //ユーザーDSN
                if (displayUserDSN)
                {
                    List<ODBCSetting> userDSNList = DBManager.getUserDSNList();

                    foreach (ODBCSetting odbcSetting in userDSNList)
                    {
                        // The DSN is taken into a local string so each click handler passes its
                        // own DSN name. Driver and parameters are null, which always routes to the
                        // ODBC assist dialog.
                        string connectFor = odbcSetting.DSN;
                        MenuItem connectItem = new MenuItem();
                        connectItem.HeaderTemplate = headerDataTemplate;
                        connectItem.DataContext = odbcSetting;
                        Binding binding = new Binding("DSN");
                        connectItem.SetBinding(MenuItem.HeaderProperty, binding);
                        connectItem.Click += (ck, ea) =>
                        {
                            this.connectWithAssist(connectFor, null, null);
                        };
                        assistForODBCItem.Items.Add(connectItem);
                    }
                }
                //システムDSN
                if (displaySystemDSN)
                {
                    List<ODBCSetting> systemDSNList = DBManager.getSystemDSNList();
                    //ユーザーDSNとシステムDSNの両方がある場合は区切り線を入れる
                    if (assistForODBCItem.Items.Count > 0 && systemDSNList.Count > 0)
                    {
                        assistForODBCItem.Items.Add(new Separator());
                    }

                    foreach (ODBCSetting odbcSetting in systemDSNList)
                    {
                        string connectFor = odbcSetting.DSN;
                        MenuItem connectItem = new MenuItem();
                        connectItem.HeaderTemplate = headerDataTemplate;
                        connectItem.DataContext = odbcSetting;
                        Binding binding = new Binding("DSN");
                        connectItem.SetBinding(MenuItem.HeaderProperty, binding);
                        connectItem.Click += (ck, ea) =>
                        {
                            this.connectWithAssist(connectFor, null, null);
                        };
                        assistForODBCItem.Items.Add(connectItem);
                    }
                }

                if (this.接続メニュー.Items.Count > 0)
                {
                    this.接続メニュー.Items.Add(new Separator());
                }
                this.接続メニュー.Items.Add(assistForODBCItem);
                // The submenu stays in the menu even when no DSNs were found, but it is disabled
                // so it cannot be opened empty.
                if (assistForODBCItem.Items.Count > 0)
                {
                    assistForODBCItem.IsEnabled = true;
                }
                else
                {
                    assistForODBCItem.IsEnabled = false;
                }
            }

            //切断

            if (this.接続メニュー.Items.Count > 0)
            {
                this.接続メニュー.Items.Add(new Separator());
            }
            MenuItem disconnectItem = new MenuItem();
            disconnectItem.HeaderTemplate = headerDataTemplate;
            disconnectItem.Header = "切断";
            disconnectItem.Click += (ck, ea) =>
                        {
                            this.disconnect();
                        };
            this.接続メニュー.Items.Add(disconnectItem);

        }
        #endregion

        #region メソッド
        //新規接続を開始するメソッド
        private void connectWithAssist()
        {
            ConnectionInfo info;
            DBConnectAssistDialog dialog = new DBConnectAssistDialog();
            dialog.ShowDialog();
            // On confirm, the new setting is saved and ConnectionSettingListChangedCommand is
            // raised, which rebuilds the connection menu so the entry appears there. Cancelling
            // returns without connecting.
            if (dialog.isDecided)
            {
                info = dialog.Result;
                TorlatixDBSetting.getInstance().addConnectionSetting(info);
                EdenCommands.ConnectionSettingListChangedCommand.Execute(null, this);
            }
            else
            {
                return;
            }
            this.connect(info);
        }
        private void connectWithAssist(string connectFor, Driver driver, IDictionary<string, string> parameterMap)
        {
            ConnectionInfo info;
            // If either the driver or the parameter map is missing, the ODBC dialog gathers the
            // rest and the result is saved as a setting. With both given, the connection is made
            // directly and nothing is saved.
            if (driver == null || parameterMap == null)
            {
                DBConnectODBCAssistDialog dialog = new DBConnectODBCAssistDialog(connectFor, driver, parameterMap);
                dialog.ShowDialog();
                if (dialog.isDecided)
                {
                    info = dialog.Result;
                    TorlatixDBSetting.getInstance().addConnectionSetting(info);
                    EdenCommands.ConnectionSettingListChangedCommand.Execute(null, this);
                }
                else
                {
                    return;
                }
            }
            else
            {
                info = new ConnectionInfo();
                info.ConnectFor = connectFor;
                info.Driver = driver;
                info.ParameterMap = parameterMap;
            }

            this.connect(info);
        }
        //既存の設定から接続を開始するメソッド
        private void connect(ConnectionSetting cs)
        {
            //参照渡しの防止のための複製
            ConnectionInfo info = new ConnectionInfo();
            info.ConnectFor = cs.ConnectFor;
            info.Driver = cs.Driver;
            info.ParameterMap = new Dictionary<string, string>(cs.ParameterMap);

            this.connect(info);
        }
        //新たなDBに接続を開始するメソッド
        private void connect(ConnectionInfo info)
        {
            // The manager is added to the container before connecting, so it shows up in the
            // palette immediately. The connect itself then runs on a worker thread, and
            // connectFinish runs when it ends.
            DBManager db = new DBManager(info);
            DBManagerList.add(db);
            addlineInfo("接続を開始しました。");

            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(connectStart);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(connectFinish);
            worker.RunWorkerAsync(db);
        }
        /// <summary>
        /// Runs on the worker thread. Result is set before connecting so the completion handler can
        /// reach the manager. A failure is rethrown with a message naming the target and the
        /// original exception as InnerException, which connectFinish prints as the second line.
        /// </summary>
        private static void connectStart(object sender, DoWorkEventArgs e)
        {
            DBManager db = (DBManager)e.Argument;
            e.Result = db;

            try
            {
                db.connect();
            }
            catch (Exception ext)
            {
                throw new Exception(db.info.ConnectFor + "への接続に失敗しました。", ext);
            }
        }
        /// <summary>
        /// The BackgroundWorker was started from the UI thread, so this runs there and can touch
        /// controls. After a successful connect it loads the schema and column lists. If that load
        /// throws, the success message is replaced by a retrieval-failure message and the exception
        /// text.
        /// </summary>
        private void connectFinish(object sender, RunWorkerCompletedEventArgs e)
        {
            bool isError = (e.Error != null);
            bool isSuccess;
            string mainMessage = "";
            string extMessage = "";
            try
            {
                if (isError)
                {
                    isSuccess = false;
                    mainMessage = e.Error.Message;
                    extMessage = e.Error.InnerException.Message;
                }
                else
                {
                    isSuccess = true;
                    DBManager db = (DBManager)e.Result;
                    ConnectionInfo info = db.info;
                    mainMessage = info.ConnectFor + "に接続しました。";
                }

                if (isSuccess)
                {
                    DBManager db = (DBManager)e.Result;
                    db.refreshSchemaList();
                    db.refreshColumnList();
                }
            }
            catch (Exception ext)
            {
                DBManager db = (DBManager)e.Result;
                ConnectionInfo info = db.info;
                mainMessage = info.ConnectFor + "からの情報取得に失敗しました。";
                extMessage = ext.Message;
            }
            addlineInfo(mainMessage);
            addConsole(mainMessage);
            if (extMessage.Length > 0)
            {
                addConsole(extMessage);
            }
        }

        //切断動作開始するメソッド
        private void disconnect()
        {
            DBManager db = DBManagerList.ActiveDB;
            this.disconnect(db);
        }
        /// <summary>
        /// A null manager is reported rather than closed. If close throws, the failure and the
        /// exception message are shown and the success message is skipped.
        /// </summary>
        private void disconnect(DBManager manager)
        {
            if (manager == null)
            {
                string msg = "対象となる接続がありません。";
                addConsole(msg);
                addlineInfo(msg);
                return;
            }
            try
            {
                manager.close();
            }
            catch (Exception e)
            {
                string msg;
                msg = "接続を切断できませんでした。";
                this.addlineInfo(msg);
                this.addConsole(msg);
                this.addConsole(e.Message);
                return;
            }
            string message = "接続を切断しました。";
            this.addlineInfo(message);
            this.addConsole(message);
        }
        //新規の入力タブを追加するメソッド
        private TabItem createInputTab(TabInfo info)
        {
            TabItem item = new TabItem();
            item.ContextMenu = (ContextMenu)this.テキスト入力タブ.FindResource("InputTabContextMenu");
            Binding binding;
            //閉じるボタンやタブ名
            binding = new Binding("DisplayTitle");
            binding.Mode = BindingMode.OneWay;
            binding.Converter = (IValueConverter)this.テキスト入力タブ.FindResource("InputTabTitleConverter");
            item.SetBinding(TabItem.HeaderProperty, binding);
            item.DataContext = info;

            string inputStr = "";
            //既存ファイルがあるときは内容を読み込み
            if (info.FileInfo != null)
            {
                FileInfo fileInfo = info.FileInfo;
                if (!fileInfo.Exists)
                {
                    info.State = TabState.UnlinkWithFile;
                }
                else
                {
                    FileStream stream = null;
                    try
                    {
                        // FileShare.Read lets other programs keep reading the file while it is
                        // open; the stream is closed in finally whether or not the read succeeds.
                        stream = fileInfo.Open(FileMode.Open, FileAccess.Read, FileShare.Read);
                        StreamReader reader = new StreamReader(stream);
                        inputStr = reader.ReadToEnd();
                        info.State = TabState.LinkedWithFile;
                    }
                    catch (Exception ext)
                    {
                        MessageBox.Show("SQLファイルの読み込みに失敗しました。[" + ext.Message + "]");
                        info.State = TabState.UnlinkWithFile;
                    }
                    finally
                    {
                        if (stream != null)
                        {
                            stream.Close();
                        }
                    }
                }
            }
            else
            {
                info.State = TabState.OnlyTab;
            }

            //入力タブ
            SQLTextBox sqlEditor = new SQLTextBox();
            // The editor calls back into this window: entrySQL runs the selected SQL through
            // executeSQL, and save stores the current tab through saveTab.
            sqlEditor.entrySQL = this.executeSQL;
            sqlEditor.save = this.saveTab;
            // OneWayToSource pushes the editor's changed state into the TabInfo's isChanged.
            // saveTab then reads that flag when deciding whether to show the save dialog.
            var bind = new Binding("isChanged");
            bind.Mode = BindingMode.OneWayToSource;
            sqlEditor.SetBinding(SQLTextBox.isContentsChangedProperty, bind);
            sqlEditor.DataContext = info;

            //アクティブなDBの情報に追従させる
            binding = new Binding("ActiveDB.KeywordList");
            binding.Source = DBManagerList;
            binding.Mode = BindingMode.OneWay;
            sqlEditor.SetBinding(SQLTextBox.DBKeywordListProperty, binding);

            binding = new Binding("ActiveDB.SchemaList");
            binding.Source = DBManagerList;
            binding.Mode = BindingMode.OneWay;
            sqlEditor.SetBinding(SQLTextBox.SchemaListProperty, binding);

            binding = new Binding("ActiveDB.ColumnList");
            binding.Source = DBManagerList;
            binding.Mode = BindingMode.OneWay;
            sqlEditor.SetBinding(SQLTextBox.ColumnListProperty, binding);

            binding = new Binding("ActiveDB.DefaultSchemaColumnList");
            binding.Source = DBManagerList;
            binding.Mode = BindingMode.OneWay;
            sqlEditor.SetBinding(SQLTextBox.DefaultSchemaColumnListProperty, binding);

            sqlEditor.Text = inputStr;
            sqlEditor.isCheckChanging = true;

            item.Content = sqlEditor;
            this.テキスト入力タブ.Items.Add(item);

            sqlEditor.KeyFocus();

            return item;
        }
        //ファイルをオープンして新規の入力タブに追加するメソッド
        private void openInputTab()
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.CheckPathExists = true;
            dialog.AddExtension = true;
            // Multiselect opens each chosen file in its own tab. Each TabInfo is appended right
            // after its tab is created, which keeps the index pairing with TabInfoList.
            dialog.Multiselect = true;
            dialog.Filter = "SQLファイル（*.sql）|*.sql|テキストファイル（*.txt）|*.txt|すべてのファイル|*.*";
            if (dialog.ShowDialog(this) == true)
            {
                foreach (string path in dialog.FileNames)
                {
                    TabInfo info = new TabInfo();
                    info.FileInfo = new System.IO.FileInfo(path);
                    this.createInputTab(info);
                    TorlatixDBSetting.getInstance().TabInfoList.Add(info);
                }
            }
        }
        private TabItem createNewInputTab()
        {
            TabInfo info = new TabInfo();
            TabItem item = createInputTab(info);
            TorlatixDBSetting.getInstance().TabInfoList.Add(info);
            return item;
        }



        //補助系レイアウトの対応
        private void AssistGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            //横幅が変化したときだけ第二列に追従させる
            if (e.WidthChanged)
            {
                // The assist tab's width is scaled by the same ratio as the grid. For example, a
                // grid growing from 800 to 1000 gives a ratio of 1.25, so a 200-wide tab becomes
                // 250.
                double wc = e.NewSize.Width / e.PreviousSize.Width;
                this.AssistSectionTab.Width *= wc;
            }
        }
        private void InfoGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            //縦幅が変化したときだけ第二列に追従させる
            if (e.HeightChanged && e.PreviousSize.Height > 0)
            {
                double hc = e.NewSize.Height / e.PreviousSize.Height;
                this.InfoSectionTab.Height *= hc;
            }
        }
        private void AssistGridSplitter_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            //割り込んでいた幅制御を元に戻す
            AssistSectionTab.Width = AssistSectionTab.ActualWidth;
            AssistSectionGridColumn.Width = GridLength.Auto;
            AssistSectionExpander.Width = double.NaN;
        }
        private void AssistGridSplitter_DragStarted(object sender, DragStartedEventArgs e)
        {
            //ドラッグ中は列幅を固定値にし、本体の幅は自動にする
            AssistSectionGridColumn.Width = new GridLength(AssistSectionGridColumn.ActualWidth);
            AssistSectionTab.Width = double.NaN;
        }
        private void InfoGridSplitter_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            //割り込んでいた幅制御を元に戻す
            InfoSectionTab.Height = InfoSectionTab.ActualHeight;
            InfoSectionGridRow.Height = GridLength.Auto;
        }
        private void InfoGridSplitter_DragStarted(object sender, DragStartedEventArgs e)
        {
            //ドラッグ中は行の高さを固定値にし、本体の高さは自動にする
            InfoSectionGridRow.Height = new GridLength(InfoSectionGridRow.ActualHeight);
            InfoSectionTab.Height = double.NaN;
        }

        private void AssistGirdSplitter_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            //本体を元の大きさに戻してから、幅を測り、最適なサイズに調整する
            AssistSectionTab.Width = double.NaN;
            AssistSectionExpander.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            AssistSectionTab.Width = AssistSectionTab.DesiredSize.Width;
            AssistSectionExpander.Width = AssistSectionExpander.DesiredSize.Width;
        }
        private void AssistGridSplitter_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            //スペースの調整のため、影響度が偏っているため、expanderから調整してあげる
            AssistSectionExpander.Width = double.NaN;
        }
        //テーブルの再取得
        private void refreshTableList()
        {
            // Requires an active connection; ActiveDB is dereferenced without a null check.
            DBManagerList.ActiveDB.refreshSchemaList();
        }
        #endregion

        #region SQL実行
        /// <summary>
        /// Runs on the UI thread, which is why the message warns that the window cannot be used
        /// until it finishes; every ';' in the selected text ends a statement.
        /// </summary>
        private void executeSQLAsBatch()
        {
            DBManager db = DBManagerList.ActiveDB;
            if (db == null)
            {
                string msg = "アクティブなDBがありません。接続してください。";
                this.addConsole(msg);
                this.addlineInfo(msg);
                return;
            }

            MessageBox.Show("バッチ実行を開始します。バッチ実行中は操作できなくなります（[;]で強制的に区切って実行します）。");

            //入力内容の取得
            SQLTextBox tab = (SQLTextBox)this.テキスト入力タブ.SelectedContent;
            string input = tab.SelectedText;
            //パーサー
            string[] spl = input.Split(';');
            bool isError = false;
            foreach (string st in spl)
            {
                string sql = st.Trim();
                // Each piece is trimmed, and pieces of zero or one character are skipped. For
                // example, "select 1; ;x" runs only "select 1": the empty piece and the
                // one-character "x" are dropped.
                if (sql.Length > 1)
                {
                    db.executeSQL(sql);
                    // ResultSet holds only the latest statement's outcome, so it is checked after
                    // each run. One failure anywhere sets isError, and the remaining statements
                    // still run.
                    if (db.ResultSet.isError)
                    {
                        isError = true;
                    }
                }
            }

            if (isError)
            {
                MessageBox.Show("バッチ実行が完了しました。エラーがどこかで発生しています。");
            }
            else
            {
                MessageBox.Show("バッチ実行が完了しました。エラーはありませんでした。");
            }
        }
        private void executeSQL()
        {
            var focusedPane = (SQLTextBox)テキスト入力タブ.SelectedContent;
            var sql = focusedPane.SelectedText;
            var db = DBManagerList.ActiveDB;
            // When auto-switch is on, the info tabs move to index 0 as execution starts.
            // executeSQLFinish later moves them to 1 when rows came back.
            if (true == AutoSwitchResultButton.IsChecked && DBManagerList.ActiveDB == db)
            {
                InfoSectionTab.SelectedIndex = 0;
            }


            if (sql.Length == 0)
            {
                string msg = "実行するSQLが選択されていません。";
                this.addConsole(msg);
                this.addlineInfo(msg);
                return;
            }
            // The empty-selection check comes first, so with nothing selected that message is
            // shown even if no database is connected.
            if (db == null)
            {
                string msg = "アクティブなDBがありません。接続してください。";
                this.addConsole(msg);
                this.addlineInfo(msg);
                return;
            }

            string beginningMessage = "[" + sql.Trim() + "]の実行を開始しました。";
            this.addConsole(beginningMessage);
            this.addlineInfo(beginningMessage);

            //結果を取得
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(executeSQLStart);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(executeSQLFinish);
            // The manager and the SQL are passed as one pair, so the worker runs against the
            // connection that was active when the command was issued, even if the active
            // connection changes meanwhile.
            EKeyValuePair<DBManager, string> argument = new EKeyValuePair<DBManager, string>();
            argument.Key = db;
            argument.Value = sql;
            worker.RunWorkerAsync(argument);
        }
        private void executeSQLStart(object sender, DoWorkEventArgs e)
        {
            EKeyValuePair<DBManager, string> argument = (EKeyValuePair<DBManager, string>)e.Argument;
            DBManager db = argument.Key;
            string sql = argument.Value;

            // Result is set before executing, so the completion handler reports on the manager
            // that ran the SQL. Its outcome is read from that manager's ResultSet.
            e.Result = db;

            db.executeSQL(sql);
        }
        private void executeSQLFinish(object sender, RunWorkerCompletedEventArgs e)
        {
            var db = (DBManager)e.Result;
            ResultDataSet resultSet = db.ResultSet;

            //結果の判別
            if (resultSet.isError)
            {
                addConsole("実行に失敗しました。");
                string errorMessage = resultSet.Message;
                addConsole(errorMessage);
                this.addlineInfo(errorMessage);
            }
            else
            {
                string complateMessage = "";
                // A RowCount of zero or more is shown as a count. A negative RowCount gets the
                // generic success message. Tab switching uses the number of rows actually held,
                // not RowCount.
                if (resultSet.RowCount >= 0)
                {
                    complateMessage = "結果件数：[" + resultSet.RowCount + "]件です。";
                }
                else
                {
                    complateMessage = "SQLの実行に成功しました。";
                }
                addConsole(complateMessage);
                this.addlineInfo(complateMessage);
                int dataRowCount = resultSet.Rows.Count;

                //自動切り替え
                if (true == AutoSwitchResultButton.IsChecked && DBManagerList.ActiveDB == db)
                {
                    if (dataRowCount >= 1)
                    {
                        InfoSectionTab.SelectedIndex = 1;
                    }
                    else
                    {
                        InfoSectionTab.SelectedIndex = 0;
                    }
                }
            }
        }
        #endregion
        #region 入力タブ関連機能
        //入力方法タブの保存を行う
        public void saveTab()
        {
            bool flag = true;
            var sqlEditor = (SQLTextBox)this.テキスト入力タブ.SelectedContent;
            int index = this.テキスト入力タブ.SelectedIndex;
            // The selected tab's index is used to find its TabInfo, so this relies on TabInfoList
            // having the same order as the tabs.
            TabInfo info = TorlatixDBSetting.getInstance().TabInfoList[index];
            //参照がない場合は参照を取る
            if (info.FileInfo == null || !info.isChanged)
            {
                var dialog = new Microsoft.Win32.SaveFileDialog();
                if (info.FileInfo != null)
                {
                    dialog.FileName = info.FileInfo.FullName;
                }
                dialog.CheckPathExists = true;
                dialog.AddExtension = true;
                dialog.Filter = "SQLファイル（*.sql）|*.sql|テキストファイル（*.txt）|*.txt";
                bool result = (dialog.ShowDialog(this) == true);
                if (result)
                {
                    info.FileInfo = new FileInfo(dialog.FileName);
                }
                else
                {
                    flag = false;
                }
            }
            if (flag)
            {
                StreamWriter stream = null;
                try
                {
                    // FileMode.Create truncates an existing file before writing. A success marks
                    // the tab LinkedWithFile; any exception marks it UnlinkWithFile and shows the
                    // error in a message box.
                    stream = new StreamWriter(info.FileInfo.Open(FileMode.Create, FileAccess.Write));
                    stream.Write(sqlEditor.Text);
                    stream.Flush();
                    info.State = TabState.LinkedWithFile;

                    this.addlineInfo(string.Format("{0}タブの入力情報を[{1}]に保存しました。",info.Title , info.FileInfo.Name));
                }
                catch (Exception ext)
                {
                    info.State = TabState.UnlinkWithFile;
                    MessageBox.Show(this, ext.Message, "ファイルの保存エラー");
                    this.addlineInfo(string.Format("{0}タブの入力情報の保存に失敗しました。", info.Title));
                }
                finally
                {
                    if (stream != null)
                    {
                        stream.Close();
                    }
                }


            }
            sqlEditor.KeyFocus();
        }
        //入力タブを閉じる
        public void closeInputTab(TabItem item)
        {
            // The TabInfo at the tab's index is removed, so this relies on the list and the tabs
            // staying in the same order. Remove takes out the first matching entry.
            int index = this.テキスト入力タブ.Items.IndexOf(item);
            TabInfo info = TorlatixDBSetting.getInstance().TabInfoList[index];
            TorlatixDBSetting.getInstance().TabInfoList.Remove(info);
            this.テキスト入力タブ.Items.Remove(item);
        }
        #endregion
        #region 一行情報とコンソールへの表示
        //コンソール表示欄にログを追加
        protected void addConsole(string msg)
        {
            // Each message ends with a carriage return and the box scrolls to the end, so the
            // newest line stays visible.
            this.コンソール表示欄.AppendText(msg + "\r");
            this.コンソール表示欄.ScrollToEnd();
        }
        //一行情報欄に情報を追加
        protected void addlineInfo(string msg)
        {
            // CR and LF are removed so a multi-line message fits the single-line field. The time
            // is shown in 24-hour form such as (14:05:09), and the tooltip holds the same stripped
            // text.
            string m = msg.Replace("\r", "").Replace("\n", "");
            this.一行情報.Text = m;
            this.一行情報更新時刻.Text = DateTime.Now.ToString("'('HH':'mm':'ss')'");
            this.一行情報欄.ToolTip = this.一行情報.Text;
        }
        #endregion
        #region WndProc＋スクロールイベントの受付
        //WndProc処理
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Every message is written to the console. WM_VSCROLL is written a second time,
            // handled is never set, and IntPtr.Zero is returned.
            System.Console.WriteLine(msg + ":" + wParam + ":" + lParam);
            if (!handled)
            {
                switch (msg)
                {
                    case WM_VSCROLL:
                        System.Console.WriteLine(msg + ":" + wParam + ":" + lParam);
                        break;
                    default:
                        break;
                }
            }
            return IntPtr.Zero;
        }
        #endregion

        #region タブ / 入力エリアGUIイベント
        //[コンテキストメニュー]入力タブの[閉じる]を押下
        private void InpuTabCloseMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The menu item belongs to the tab's ContextMenu; PlacementTarget gives the tab the
            // menu was opened on, and that tab is closed.
            ContextMenu popup = (ContextMenu)ItemsControl.ItemsControlFromItemContainer((MenuItem)e.OriginalSource);
            var item = (TabItem)popup.PlacementTarget;
            this.closeInputTab(item);

        }
        #endregion
        #region AssistInfoGUIイベント
        /// <summary>
        /// Marking the press as handled stops it from bubbling up to parent elements.
        /// </summary>
        private void DoNothing_MouseDown(object sender, MouseButtonEventArgs e)
        {
            //イベントを処理済みにする
            e.Handled = true;
        }

        //テーブルの右クリックメニュー
        private void displayColumnsInfo(object sender, RoutedEventArgs e)
        {
            var pane = new ListBox();
            var table = (Table)テーブル一覧表示欄.SelectedItem;
            // Requires an active connection, since isConnected is called on ActiveDB. The columns
            // of the selected table are shown in a multi-select ListBox, so the class copy handler
            // puts the selected column names on the clipboard, one per line.
            if (!DBManagerList.ActiveDB.isConnected())
            {
                MessageBox.Show("DBに接続されていません。");
                return;
            }
            var columnList = DBManagerList.ActiveDB.getColumnList(table);
            pane.SelectionMode = System.Windows.Controls.SelectionMode.Extended;
            pane.VerticalContentAlignment = System.Windows.VerticalAlignment.Stretch;
            pane.ItemTemplate = (DataTemplate)テーブル一覧表示欄.TryFindResource("ColumnDataTemplate");
            pane.ItemsSource = columnList;

            Popup pop = new Popup();
            pop.Placement = PlacementMode.Mouse;
            pop.Child = pane;
            // StaysOpen false closes the popup on the next click outside it; it is placed at the
            // mouse position.
            pop.StaysOpen = false;
            pop.IsOpen = true;
        }
        #endregion
        #region メニュー / ツールバー / ステータスバーなどからの各種イベントの受け取り
        private void ConnectCommand_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            // The target is chosen in this order: a ConnectionInfo parameter becomes a new manager
            // added to the container, then a DBManager parameter, then the DataContext of the
            // element that raised the command, then the active connection. It then connects
            // through the same worker path as connect.
            var db = e.Parameter as DBManager;
            if (e.Parameter is ConnectionInfo)
            {
                var info = (ConnectionInfo)e.Parameter;
                db = new DBManager(info);
                this.DBManagerList.add(db);
            }
            else if (db == null)
            {
                var fe = (FrameworkElement)e.OriginalSource;
                db = (DBManager)(fe.DataContext);
            }

            if (db == null)
            {
                db = DBManagerList.ActiveDB;
            }


            addlineInfo("接続を開始しました。");

            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(connectStart);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(connectFinish);
            worker.RunWorkerAsync(db);

        }
        private void DisconnectCommand_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            // Same lookup as ConnectCommand_Executed minus the ConnectionInfo case. If all of them
            // give null, disconnect reports that there is no connection.
            var db = e.Parameter as DBManager;
            if (db == null)
            {
                var fe = (FrameworkElement)e.OriginalSource;
                db = (DBManager)(fe.DataContext);
            }

            if (db == null)
            {
                db = DBManagerList.ActiveDB;
            }

            this.disconnect(db);
        }
        private void ExecuteSQLCommand_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            this.executeSQL();
        }
        private void ExecuteSQLAsBatchCommand_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            this.executeSQLAsBatch();
        }
        //初期設定の変更の開始
        private void StartSettingCommand_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            var settingInstance = TorlatixDBSetting.getInstance();
            // A snapshot is taken before the modal setting window opens. The window gets the
            // singleton itself as DataContext, so its bindings work on the live setting.
            settingInstance.snapshot();

            var settingWindow = new SettingWindow();
            settingWindow.Owner = this;
            settingWindow.DataContext = settingInstance;
            settingWindow.ShowDialog();
        }
        private void ReloadDBInfomationCommand_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            this.addlineInfo("DB情報を再取得しました。");
        }
        //内部的なメッセージをコンソールに流したいときのためのコマンド
        private void MessageCommand_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            // Anything other than a List<string> parameter is ignored. The first message goes to
            // the one-line field and every message, the first included, goes to the console.
            var messageList = e.Parameter as List<string>;
            if (messageList == null)
            {
                return;
            }
            if (messageList.Count >= 1)
            {
                addlineInfo(messageList[0]);
            }
            foreach (string msg in messageList)
            {
                this.addConsole(msg);
            }

        }

        //コンソールエリアに表示されているログクリア
        private void ClearLogCommand_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            this.コンソール表示欄.Clear();
            this.addlineInfo("コンソールログの内容をクリアしました。");
        }

        //右クリック時に、対象のテーブルを選択状態にするイベント用メソッド
        private void テーブル名TextBlock_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var fe = (TextBlock)(sender);
            var table = (Table)(fe.DataContext);
            // A new Schema carrying only the table's schema name is used to find the schema's tree
            // container by item lookup. The table's own container inside it is then selected so
            // the context menu acts on it.
            var schemaFake = new Schema();
            schemaFake.Name = table.Schema;
            var container = (TreeViewItem)this.テーブル一覧表示欄.ItemContainerGenerator.ContainerFromItem(schemaFake);
            var item = (TreeViewItem)container.ItemContainerGenerator.ContainerFromItem(table);
            item.IsSelected = true;
        }

        private void ConnectionSettingListChangedCommand_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            // Raised after a new connection setting is saved; the whole connection menu is rebuilt
            // from the setting.
            initializeConnectionMenuList(sender, e);
        }

        #endregion
    }
}
