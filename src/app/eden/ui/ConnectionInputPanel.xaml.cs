/*
 * Edits one connection setting held in the Item dependency property, in a WPF user control.
 * Assigning Item copies its name and driver into the controls and rebuilds the parameter grid. The
 * grid's keys come from the selected provider's connection string builder, and its values come
 * from Item's ParameterMap. The driver list holds every provider that DbProviderFactories reports.
 * The test button connects with a temporary ConnectionInfo built from the grid, and the apply
 * button writes the grid back into Item.
 */
using jp.torlatix.app.eden.setting;
using jp.torlatix.ex;
using jp.torlatix.sql;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace jp.torlatix.app.eden.ui
{
    /// <summary>
    /// ConnectionInputPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class ConnectionInputPanel : UserControl
    {
        /// <summary>
        /// The ItemChanged callback makes each new assignment of Item refresh the name box, the
        /// driver selection and the parameter grid.
        /// </summary>
        public static DependencyProperty ItemProperty = DependencyProperty.Register(
            "Item",
            typeof(ConnectionSetting),
            typeof(ConnectionInputPanel),
            new PropertyMetadata(null, new PropertyChangedCallback(ItemChanged)));
        private static void ItemChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            var panel = (ConnectionInputPanel)target;
            var setting = e.NewValue as ConnectionSetting;
            if (setting == null)
            {
                panel.ConnectFor.Text = "";
                panel.DriverSelect.SelectedItem = null;
            }
            else
            {
                panel.ConnectFor.Text = setting.ConnectFor;
                // Changing the selection fires SelectionChanged, which already rebuilds the grid;
                // the explicit call below still matters when the driver stays the same and no
                // event fires.
                panel.DriverSelect.SelectedItem = setting.Driver;
            }
            panel.renewParameterMap();
        }
        public ConnectionSetting Item
        {
            get { return (ConnectionSetting)GetValue(ItemProperty); }
            set { SetValue(ItemProperty, value); }
        }

        public ConnectionInputPanel()
        {
            InitializeComponent();

            // GetFactoryClasses returns a table with one row per registered provider, and its Name
            // and InvariantName columns fill each Driver entry.
            var driverList = DbProviderFactories.GetFactoryClasses().Rows;
            var data = new List<Driver>();
            foreach (System.Data.DataRow row in driverList)
            {
                data.Add(new Driver() { Name = (string)row["Name"], Invariant = (string)row["InvariantName"] });
            }
            this.DriverSelect.ItemsSource = data;
            // The grid is rebuilt from Item's stored map, so values typed but not yet applied are
            // discarded when the driver changes.
            this.DriverSelect.SelectionChanged += (e, args) => { renewParameterMap(); };
        }

        private void renewParameterMap()
        {
            var driver = this.DriverSelect.SelectedItem as Driver;
            var data = new List<EKeyValuePair<string, string>>();
            // An empty list, not null, is assigned so that the grid is visibly cleared when there
            // is no driver or no item.
            if (driver == null || Item == null)
            {
                this.ParameterMapInput.ItemsSource = data;
                return;
            }
            var factory = DbProviderFactories.GetFactory(driver.Invariant);
            var builder = factory.CreateConnectionStringBuilder();
            // Every key the provider's builder exposes gets a row, and a key absent from
            // ParameterMap shows as an empty string.
            foreach (var key in builder.Keys)
            {
                var k = key.ToString();
                var v = Item.ParameterMap.ContainsKey(k) ? Item.ParameterMap[k] : "";
                var param = new EKeyValuePair<string, string>(k, v);
                data.Add(param);
            }
            //ODBCはUIDやPWDも追加する。
            if (driver.Invariant == "System.Data.Odbc")
            {
                var key = "UID";
                var v = Item.ParameterMap.ContainsKey(key) ? Item.ParameterMap[key] : "";
                var param = new EKeyValuePair<string, string>(key, v);
                // A pair is skipped when an equal one is already in the list, which avoids
                // duplicating UID or PWD rows.
                if (!data.Contains(param))
                {
                    data.Add(param);
                }
                key = "PWD";
                v = Item.ParameterMap.ContainsKey(key) ? Item.ParameterMap[key] : "";
                param = new EKeyValuePair<string, string>(key, v);
                if (!data.Contains(param))
                {
                    data.Add(param);
                }
            }
            this.ParameterMapInput.ItemsSource = data;
        }

        /// <summary>
        /// 入力されている情報を使って、テスト接続をします。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void テスト接続ボタン_Click(object sender, RoutedEventArgs e)
        {
            if (this.Item == null) return;
            var parameter = new Dictionary<string, string>();
            // Blank values are left out, so empty grid rows never reach the connection parameters.
            foreach (EKeyValuePair<string, string> param in this.ParameterMapInput.Items)
            {
                if (param.Value.Length == 0) continue;
                parameter[param.Key] = param.Value;
            }
            // The name comes from Item rather than the text box, and the driver is null if nothing
            // is selected.
            var info = new ConnectionInfo()
            {
                ConnectFor = this.Item.ConnectFor,
                Driver = (Driver)this.DriverSelect.SelectedItem,
                ParameterMap = parameter
            };
            // The failure text stays when connect returns without throwing but isConnected reports
            // false.
            var message = "テスト接続に失敗しました。";
            var manager = new DBManager(info);
            try
            {
                manager.connect();
                if (manager.isConnected())
                {
                    message = "テスト接続に成功しました。";
                }
            }
            catch (Exception ex)
            {
                message = ex.Message;
            }
            finally
            {
                // close runs after both success and an exception.
                manager.close();
            }
            MessageBox.Show(message);
        }

        /// <summary>
        /// 入力した値をIConnectionSettingに反映します。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void 反映ボタン_Click(object sender, RoutedEventArgs e)
        {
            if (this.Item == null) return;
            //ConnectForが重複していた場合は改名。
            this.ConnectFor.Text = TorlatixDBSetting.getInstance().reviseConnectFor(this.ConnectFor.Text, this.Item);

            this.Item.ConnectFor = this.ConnectFor.Text;
            this.Item.Driver = (Driver)this.DriverSelect.SelectedItem;
            // Clearing before refilling removes keys whose fields are now blank instead of keeping
            // their old values.
            this.Item.ParameterMap.Clear();
            foreach (EKeyValuePair<string, string> param in this.ParameterMapInput.Items)
            {
                if (param.Value.Length == 0) continue;
                this.Item.ParameterMap[param.Key] = param.Value;
            }
        }
    }
}
