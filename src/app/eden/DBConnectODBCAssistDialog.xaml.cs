/*
 * Dialog that collects an ODBC-style connection into a new ConnectionInfo. The constructor copies
 * the given driver and parameters into Result, fills the driver list from the registered provider
 * factories, and preselects the given driver by invariant name. decide writes UID, PWD, Dsn and
 * Driver into Result.ParameterMap, sets isDecided and closes; cancel only closes. After the dialog
 * closes, the caller reads isDecided to tell the two apart and takes Result.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace jp.torlatix.app.eden
{
    /// <summary>DB情報はこれで取得します。</summary>
    public partial class DBConnectODBCAssistDialog : Window
    {
        public bool isDecided { get; set; }
        public ConnectionInfo Result { get; set; }

        public DBConnectODBCAssistDialog(string ConnectFor, jp.torlatix.sql.Driver Driver, IDictionary<string, string> ParameterMap)
        {
            isDecided = false;
            // Result gets its own Driver and map, so edits in the dialog never touch the objects
            // the caller passed in.
            Result = new ConnectionInfo(ConnectFor);
            Result.Driver = new jp.torlatix.sql.Driver();
            Result.ParameterMap = new Dictionary<string, string>();
            if (Driver != null)
            {
                Result.Driver.Name = Driver.Name;
                Result.Driver.Invariant = Driver.Invariant;
            }
            if (ParameterMap != null)
            {
                foreach (var key in ParameterMap.Keys)
                {
                    Result.ParameterMap.Add(key, ParameterMap[key]);
                }
            }
            InitializeComponent();
            {
                var rows = DbProviderFactories.GetFactoryClasses().Rows;
                {
                    var provider_list = new List<jp.torlatix.sql.Driver>();
                    foreach (DataRow row in rows)
                    {
                        // Each row of the factory table becomes a Driver built from its Name and
                        // InvariantName columns.
                        provider_list.Add(new jp.torlatix.sql.Driver() { Name = (string)row["Name"], Invariant = (string)row["InvariantName"] });
                    }
                    DriverSelect.ItemsSource = provider_list;
                    DriverSelect.DataContext = Result;
                    if (Driver != null)
                    {
                        foreach (var p in provider_list)
                        {
                            // Matching is by invariant name only; two providers with the same
                            // display name cannot be confused.
                            if (p.Invariant == Driver.Invariant)
                            {
                                DriverSelect.SelectedItem = p;
                                break;
                            }
                        }
                    }
                    // Reached when no driver was given or its invariant is not registered; the
                    // first provider is then preselected.
                    if (DriverSelect.SelectedItem == null)
                    {
                        DriverSelect.SelectedIndex = 0;
                    }
                    this.ConnectFor.Text = Result.ConnectFor;
                    UserInput.DataContext = Result;
                    PasswordInput.DataContext = Result;
                }
            }
        }
        public DBConnectODBCAssistDialog(string ConnectFor) : this(ConnectFor, null, null) { }
        public DBConnectODBCAssistDialog(string ConnectFor, jp.torlatix.sql.Driver Driver) : this(ConnectFor, Driver, null) { }
        public DBConnectODBCAssistDialog(ConnectionInfo connectionInfo) : this(connectionInfo.ConnectFor, connectionInfo.Driver, connectionInfo.ParameterMap) { }

        private void decide(object sender, RoutedEventArgs e)
        {
            isDecided = true;
            // An empty box keeps any UID or PWD copied from the incoming map instead of blanking
            // it.
            if (UserInput.Text.Length > 0)
            {
                Result.ParameterMap["UID"] = UserInput.Text;
            }
            if (PasswordInput.Text.Length > 0)
            {
                Result.ParameterMap["PWD"] = PasswordInput.Text;
            }
            // Dsn is always overwritten with the ConnectFor text, even when that text is empty.
            Result.ParameterMap["Dsn"] = ConnectFor.Text;
            var provider = DriverSelect.SelectedItem as jp.torlatix.sql.Driver;
            if (provider != null)
            {
                // The Driver parameter receives the provider's display name, not its invariant
                // name.
                Result.ParameterMap["Driver"] = provider.Name;
            }
            this.Close();
        }

        /// <summary>
        /// isDecided stays false, which the caller reads as a cancel.
        /// </summary>
        private void cancel(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
