/*
 * Lets the user add, reorder and remove entries of the shared TorlatixDBSetting connection list
 * through a ListBox bound one-way to it. Edits go straight to the BindingList, whose change
 * notifications refresh the list. The current choice is mirrored into the SelectedItem dependency
 * property for outer bindings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;

using jp.torlatix.app.eden.setting;

namespace jp.torlatix.app.eden.ui {
  /// <summary>
  /// ConnectionListPanel.xaml の相互作用ロジック
  /// </summary>
  public partial class ConnectionListPanel : UserControl {

    public ConnectionSetting SelectedItem {
      get { return (ConnectionSetting)GetValue(SelectedItemProperty); }
      set { SetValue(SelectedItemProperty, value); }
    }

    public static DependencyProperty SelectedItemProperty = DependencyProperty.Register(
      "SelectedItem"
      , typeof(ConnectionSetting)
      , typeof(ConnectionListPanel)
      , new PropertyMetadata(null)
    );

    public ConnectionListPanel() {
      InitializeComponent();
      Binding Bind = new Binding("ConnectionSettingList");
      Bind.Source = TorlatixDBSetting.getInstance();
      Bind.Mode = BindingMode.OneWay;
      接続リスト.SetBinding(ListBox.ItemsSourceProperty, Bind);
    }

    private void 接続リスト_SelectionChanged(object sender, SelectionChangedEventArgs e) {
      SelectedItem = 接続リスト.SelectedItem as ConnectionSetting;
    }

    /// <summary>
    /// Contains uses ConnectionSetting equality. The loop tries 新しい接続, then 新しい接続-1, -2 and so on
    /// until no entry is equal, then selects the new entry.
    /// </summary>
    private void Append_Click(object sender, RoutedEventArgs e) {
      BindingList<ConnectionSetting> List = TorlatixDBSetting.getInstance().ConnectionSettingList;
      string Name = "新しい接続";
      ConnectionSetting Source = new ConnectionSetting() {
        ConnectFor = Name
      };
      int Count = 1;
      while (List.Contains(Source)) {
        Source.ConnectFor = Name + "-" + Count;
        ++Count;
      }
      List.Add(Source);
      接続リスト.SelectedItem = Source;
    }

    private void MoveUp_Click(object sender, RoutedEventArgs e) {
      BindingList<ConnectionSetting> List = TorlatixDBSetting.getInstance().ConnectionSettingList;
      ConnectionSetting Source = (ConnectionSetting)接続リスト.SelectedItem;
      if (Source == null) {
        return;
      }
      // Clamping to 0 leaves the first item in place. Removing and reinserting also drops the
      // selection, so it is set again.
      int NewIndex = 接続リスト.SelectedIndex - 1;
      if (NewIndex < 0) {
        NewIndex = 0;
      }
      List.Remove(Source);
      List.Insert(NewIndex, Source);
      接続リスト.SelectedItem = Source;
    }

    private void MoveDown_Click(object sender, RoutedEventArgs e) {
      BindingList<ConnectionSetting> List = TorlatixDBSetting.getInstance().ConnectionSettingList;
      ConnectionSetting Source = (ConnectionSetting)接続リスト.SelectedItem;
      if (Source == null) {
        return;
      }
      // Computed before removal: with 3 items and index 1 the target is 2, and since the list then
      // holds 2 items, Insert(2) appends. In the same way, the last item stays last.
      int NewIndex = 接続リスト.SelectedIndex + 1;
      if (NewIndex > List.Count - 1) {
        NewIndex = List.Count - 1;
      }
      List.Remove(Source);
      List.Insert(NewIndex, Source);
      接続リスト.SelectedItem = Source;
    }

    private void Remove_Click(object sender, RoutedEventArgs e) {
      BindingList<ConnectionSetting> List = TorlatixDBSetting.getInstance().ConnectionSettingList;
      if (接続リスト.SelectedItem == null) {
        return;
      }
      // Clamped to Count-2 so the selection moves to the item now in the same slot, or to the new
      // last one. Removing index 2 of 3 selects 1, and removing the only item gives -1, which
      // clears the selection.
      int NewIndex = 接続リスト.SelectedIndex;
      if (NewIndex > List.Count - 2) {
        NewIndex = List.Count - 2;
      }
      List.Remove((ConnectionSetting)接続リスト.SelectedItem);
      接続リスト.SelectedIndex = NewIndex;
    }
  }
}
