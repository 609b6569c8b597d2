/*
 * Settings window whose tree comes from the embedded SettingTree resource. Selecting a node
 * creates its view control once by reflection from the node's View type name, caches it and shows
 * only the selected view. Finish commits, Rollback and any other close roll back, and Commit
 * applies without closing. Every close also fires ConnectionSettingListChangedCommand on the owner
 * window.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using jp.torlatix.app.eden.setting;

using jp.torlatix.app.eden.command;

namespace jp.torlatix.app.eden.ui
{
    public partial class SettingWindow : Window
    {
        Dictionary<SettingNode, UIElement> SettingViewMap = new Dictionary<SettingNode, UIElement>();
        /// <summary>
        /// Defaults to true, so closing through the title bar rolls the settings back.
        /// </summary>
        bool isRollbackRequired = true;

        public SettingWindow()
        {
            InitializeComponent();

            設定ツリー.DataContext = SettingTree.load(new System.IO.StringReader(Properties.Resources.SettingTree));
            isRollbackRequired = true;
            this.Closing += (ss, ee) =>
            {
                if (isRollbackRequired)
                {
                    TorlatixDBSetting.getInstance().rollback();
                }
                else
                {
                    TorlatixDBSetting.getInstance().commit();
                }
                // Fires after both commit and rollback, so the owner refreshes either way.
                EdenCommands.ConnectionSettingListChangedCommand.Execute(null, this.Owner);
            };
        }

        private void FinishSettingCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            isRollbackRequired = false;
            this.Close();
        }

        private void CommitSettingCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Commits without closing; later changes can still be rolled back or committed on
            // close.
            TorlatixDBSetting.getInstance().commit();
            EdenCommands.ConnectionSettingListChangedCommand.Execute(null, this.Owner);
        }

        private void RollbackSettingCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            isRollbackRequired = true;
            this.Close();
        }

        private void 設定ツリー_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if(e.Handled)return;

            var node = e.NewValue as SettingNode;
            // Nodes without a usable view are cached as null, so reflection is tried only once per
            // node.
            if(!SettingViewMap.ContainsKey(node))
            {
                var cls = Type.GetType(node.View ?? "");
                UserControl control = null;
                if(cls != null)
                {
                    var ctor = cls.GetConstructor(new Type[]{});
                    var instance = ctor.Invoke(new Type[]{});
                    // A type that is not a UserControl yields null and nothing is added to the
                    // container.
                    control = instance as UserControl;
                }
                if(control != null)
                {
                    // Every view sits in row 1 of the container grid, collapsed until its node is
                    // selected.
                    Grid.SetRow(control, 1);
                    control.Visibility = Visibility.Collapsed;
                    設定コンテナ.Children.Add(control);

                }
                SettingViewMap[node] = control;
            }
            var old_node = e.OldValue as SettingNode;
            // The previous node may be null or have no view; only an existing cached control is
            // hidden.
            if(old_node != null && SettingViewMap.ContainsKey(old_node) && SettingViewMap[old_node] != null)
            {
                SettingViewMap[old_node].Visibility = Visibility.Collapsed;
            }
            var new_node = e.NewValue as SettingNode;
            // The title is set before the new view is shown.
            設定タイトル.Text = new_node.Title;
            if(new_node != null && SettingViewMap.ContainsKey(new_node) && SettingViewMap[new_node] != null)
            {
                SettingViewMap[new_node].Visibility = Visibility.Visible;
            }
        }
    }
}
