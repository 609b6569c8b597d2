/*
 * Dialog for editing one connection: the initial values are copied into Result, and the installed
 * ADO.NET provider factories are listed in DriverSelect. Each driver selection rebuilds a grid of
 * label/text box rows from that provider's connection string builder keys, and each text box is
 * bound to an entry of Result.ParameterMap. Deciding trims the map and sets isDecided before
 * closing; cancelling only closes. Callers read isDecided and Result after the window closes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using jp.torlatix.sql;

namespace jp.torlatix.app.eden
{
    /// <summary>
    /// 接続情報をサポートするダイアログ
    /// </summary>
    public partial class DBConnectAssistDialog : Window
    {
        /// <summary>
        /// 決定されたかどうか。
        /// </summary>
        public bool isDecided { get; set; }

        /// <summary>
        /// 決定された接続情報。
        /// </summary>
        public ConnectionInfo Result { get; set; }

        /// <summary>
        /// パラメーターの表示ラベル群と、対応するパラメータ名の対応。
        /// 表示順の決定に使用される。
        /// </summary>
        private Dictionary<string, Label> ParameterLabelMap { get; set; }
        /// <summary>
        /// パラメーターの入力TextBox群と、対応するパラメータ名の対応。
        /// 表示順の決定に使用される。
        /// </summary>
        private Dictionary<string, TextBox> ParameterInputMap { get; set; }

        /// <summary>
        /// のんぱら・コンストラクタ
        /// </summary>
        public DBConnectAssistDialog() : this("", null, null) { }

        /// <summary>
        /// 初期接続情報を指定してインスタンスを作成する
        /// </summary>
        /// <param name="connectFor">接続を開始する先の情報</param>
        /// <param name="Driver">接続先のドライバー</param>
        /// <param name="parameterMap">パラメーターの初期値</param>
        public DBConnectAssistDialog(string connectFor, Driver Driver, IDictionary<string, string> parameterMap)
        {
            isDecided = false;

            // The driver's Name and Invariant and each parameter entry are copied into new
            // objects, so edits in the dialog change only Result and not the caller's objects.
            Result = new ConnectionInfo(connectFor);
            Result.Driver = new Driver();
            Result.ParameterMap = new Dictionary<string, string>();

            if (Driver != null)
            {
                Result.Driver.Name = Driver.Name;
                Result.Driver.Invariant = Driver.Invariant;
            }
            if (parameterMap != null)
            {
                foreach (var key in parameterMap.Keys)
                {
                    Result.ParameterMap.Add(key, parameterMap[key]);
                }
            }

            // The named XAML elements used below (DriverSelect, InputGrid, ConnectFor) exist only
            // after this call.
            InitializeComponent();

            ParameterLabelMap = new Dictionary<string, Label>();
            ParameterInputMap = new Dictionary<string, TextBox>();

            var providerTable = DbProviderFactories.GetFactoryClasses().Rows;
            var driverList = new List<Driver>();

            // Each provider row yields one Driver, built from its Name and InvariantName columns.
            foreach (DataRow row in providerTable)
            {
                driverList.Add(new Driver()
                {
                    Name = (string)row["Name"],
                    Invariant = (string)row["InvariantName"]
                });
            }
            DriverSelect.ItemsSource = driverList;
            DriverSelect.DataContext = Result;

            // The handler is attached before any selection is made, so the initial selection below
            // fires it and builds the first set of inputs.
            DriverSelect.SelectionChanged += delegate(object sender, SelectionChangedEventArgs e)
            {
                renewParameterInput();
            };

            // The list holds new Driver instances, so the given driver is matched by Invariant
            // rather than by reference.
            if (Driver != null)
            {
                foreach (var item in driverList)
                {
                    if (item.Invariant == Driver.Invariant)
                    {
                        DriverSelect.SelectedItem = item;
                        break;
                    }
                }
            }
            // If no driver was given or none matched, the first provider is selected.
            if (DriverSelect.SelectedItem == null)
            {
                DriverSelect.SelectedIndex = 0;
            }

            this.ConnectFor.DataContext = this.Result;
        }

        /// <summary>
        /// 入力画面を更新した接続情報に合わせて更新する。
        /// </summary>
        private void renewParameterInput()
        {
            var driver = (Driver)DriverSelect.SelectedItem;
            var factory = DbProviderFactories.GetFactory(driver.Invariant);
            var parameterList = new List<string>();
            // The keys of a fresh connection string builder define which parameters the selected
            // provider accepts.
            foreach (var item in factory.CreateConnectionStringBuilder().Keys)
            {
                parameterList.Add(item.ToString());
            }

            foreach (var item in parameterList)
            {
                // An empty entry is added so that the "[key]" indexer binding below always finds a
                // value to read and write.
                if (!Result.ParameterMap.ContainsKey(item))
                {
                    Result.ParameterMap.Add(item, "");
                }
                // Labels and text boxes are cached per key across driver changes, so a key shared
                // by two providers keeps its control and its typed value.
                if (!ParameterLabelMap.ContainsKey(item))
                {
                    var label = new Label();
                    label.Content = item;
                    ParameterLabelMap.Add(item, label);
                }
                if (!ParameterInputMap.ContainsKey(item))
                {
                    var textBox = new TextBox();
                    // The path "[key]" binds through the dictionary indexer; TextBox.Text binds
                    // two-way by default, so typing writes back into ParameterMap.
                    var binding = new Binding("[" + item + "]");
                    binding.Source = Result.ParameterMap;
                    textBox.SetBinding(TextBox.TextProperty, binding);

                    ParameterInputMap.Add(item, textBox);
                }
            }

            var children = this.InputGrid.Children;

            //全て剥がして、次に配置し直す。
            children.Clear();

            // Rows are only ever added, never removed; after switching to a provider with fewer
            // keys, the extra rows simply stay empty.
            while (this.InputGrid.RowDefinitions.Count < parameterList.Count)
            {
                var auto = new RowDefinition();
                auto.Height = GridLength.Auto;
                this.InputGrid.RowDefinitions.Add(auto);
            }
            // Row i holds parameter i, with the label in column 0 and its input in column 1.
            for (int i = 0; i < parameterList.Count; i++)
            {
                var key = parameterList[i];

                var label = ParameterLabelMap[key];
                children.Add(label);
                Grid.SetRow(label, i);
                Grid.SetColumn(label, 0);

                var textBox = ParameterInputMap[key];
                children.Add(textBox);
                Grid.SetRow(textBox, i);
                Grid.SetColumn(textBox, 1);
            }
        }

        /// <summary>
        /// 決定。読み取った結果を確定し、ダイアログを終了する。
        /// </summary>
        /// <param name="sender">イベントの送り主</param>
        /// <param name="e">イベントパラメーター</param>
        private void decide(object sender, RoutedEventArgs e)
        {
            var driver = (Driver)DriverSelect.SelectedItem;
            var factory = DbProviderFactories.GetFactory(driver.Invariant);
            var parameterList = new List<string>();
            foreach (var item in factory.CreateConnectionStringBuilder().Keys)
            {
                parameterList.Add(item.ToString());
            }
            // The keys are copied first, because removing entries while enumerating the live key
            // collection would throw.
            var removeCheckList = new List<string>(Result.ParameterMap.Keys);
            foreach (var item in removeCheckList)
            {
                // Entries left over from previously selected providers are dropped, and so are
                // blank values. For example, with {Data Source="x", Password=""} and both keys
                // valid, only Data Source remains.
                if (!parameterList.Contains(item))
                {
                    Result.ParameterMap.Remove(item);
                    continue;
                }

                if (Result.ParameterMap[item] == "")
                {
                    Result.ParameterMap.Remove(item);
                }
            }

            // isDecided becomes true only here; closing by any other route leaves it false.
            this.isDecided = true;
            this.Close();
        }

        /// <summary>
        /// キャンセルする。
        /// </summary>
        /// <param name="sender">イベントの送り主</param>
        /// <param name="e">イベントパラメーター</param>
        private void cancel(object sender, RoutedEventArgs e)
        {
            // Result keeps whatever was typed and any entries added while editing, so callers must
            // check isDecided before using it.
            this.Close();
        }
    }
}
