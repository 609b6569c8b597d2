/*
 * User control showing the RotateSetList of the shared TorlatixDBSetting instance's
 * ComplementSetting in a ListBox. The list's selection is mirrored into the SelectedItem
 * dependency property for outside binding. The buttons add, reorder and remove entries directly in
 * that shared BindingList, and the ListBox picks up those changes through its binding.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using jp.torlatix.app.eden.setting;
using System.ComponentModel;
using jp.torlatix.app.eden.complement;
using System.Windows.Data;

namespace jp.torlatix.app.eden.ui
{
	public partial class ComplementSetListPanel : UserControl
    {
        // 依存プロパティーＳｅｌｅｃｔｅｄＩｔｅｍを用意する
        public static DependencyProperty SelectedItemProperty = DependencyProperty.Register
        (
    		"SelectedItem",
    		typeof( ComplementSet),
    		typeof( ComplementSetListPanel),
    		new PropertyMetadata( null)
		);
        // このパネルで選択されたＩｔｅｍを示す依存プロパティー
        public ComplementSet SelectedItem
        {
        	get{ return (ComplementSet) GetValue( SelectedItemProperty);}
        	set{ SetValue( SelectedItemProperty, value);}
        }
        
		public ComplementSetListPanel()
        {
			InitializeComponent();

			var binding = new Binding( "ComplementSetting.RotateSetList");
			binding.Source = TorlatixDBSetting.getInstance();
			// OneWay means the UI never replaces the list object itself; every edit goes through
			// the BindingList.
			binding.Mode = BindingMode.OneWay;
			this.補完セットリスト.SetBinding( ListBox.ItemsSourceProperty, binding);
		}
        private void 補完セットリスト_SelectionChanged( object sender, SelectionChangedEventArgs e)
        {
        	this.SelectedItem = this.補完セットリスト.SelectedItem as ComplementSet;
        }

        private void Append_Click( object sender, RoutedEventArgs e)
        {
        	BindingList<ComplementSet> list = TorlatixDBSetting.getInstance().ComplementSetting.RotateSetList;

			string name = "新しい候補セット";
			var newItem = new ComplementSet{ Name = name};
			var count = 1;
			// The name gets the suffix -1, -2 and so on until list.Contains no longer reports a
			// match. For example, if the base name and -1 already exist, the new set becomes -2.
			while( list.Contains( newItem))
			{
				newItem.Name = name + "-" + count;
				count ++;
			}
			list.Add( newItem);
			this.補完セットリスト.SelectedItem = newItem;
        }
        private void MoveUp_Click( object sender, RoutedEventArgs e)
        {
			BindingList<ComplementSet> list = TorlatixDBSetting.getInstance().ComplementSetting.RotateSetList;
			
        	var selected = (ComplementSet) this.補完セットリスト.SelectedItem;
			if ( selected == null)
			{
				return;
			}

        	// The target is one above the current position, clamped to 0 so the top item stays
        	// put. For example, an item at 2 is removed and reinserted at 1.
        	int index = this.補完セットリスト.SelectedIndex - 1;
			if ( index < 0)
			{
				index = 0;
			}

			list.Remove( selected);
			list.Insert( index, selected);

			// Removing the item drops it from the ListBox selection, so it is selected again here.
			this.補完セットリスト.SelectedItem = selected;
        }
        private void MoveDown_Click( object sender, RoutedEventArgs e)
        {
			BindingList<ComplementSet> list = TorlatixDBSetting.getInstance().ComplementSetting.RotateSetList;
			
        	var selected = (ComplementSet) this.補完セットリスト.SelectedItem;
			if ( selected == null)
			{
				return;
			}

        	// The target is clamped to Count-1 as measured before removal, which equals the end of
        	// the shortened list. With 3 items, an item at 1 goes to 2 (the end), and an item at 2
        	// stays at the end.
        	int index = this.補完セットリスト.SelectedIndex + 1;
			if ( index > list.Count - 1)
			{
				index = list.Count - 1;
			}

			list.Remove( selected);
			list.Insert( index, selected);

			this.補完セットリスト.SelectedItem = selected;
        }
        private void Remove_Click( object sender, RoutedEventArgs e)
        {
			BindingList<ComplementSet> list = TorlatixDBSetting.getInstance().ComplementSetting.RotateSetList;
			if ( this.補完セットリスト.SelectedItem == null)
			{
				return;
			}

			int index = this.補完セットリスト.SelectedIndex;
			// Count-2 is the last index after removal, so the selection moves to the following
			// item or the new last one. Removing the only item gives -1, which clears the
			// selection.
			if ( index > list.Count - 2)
			{
				index = list.Count - 2;
			}
			
        	list.Remove( (ComplementSet) this.補完セットリスト.SelectedItem);

			this.補完セットリスト.SelectedIndex = index;
        }
	}
}
