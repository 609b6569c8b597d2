/*
 * Hosts a connection list and an input panel, passing the selected list entry to the panel's Item.
 */
using System.Windows;
using System.Windows.Controls;

namespace jp.torlatix.app.eden.ui
{
    public partial class ConnectSettingPanel : UserControl
    {
        public ConnectSettingPanel()
        {
            this.InitializeComponent();
        }
        private void リセットボタン_Click(object sender, RoutedEventArgs e)
        {
        }
        private void 接続リスト_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // When the selection is cleared, SelectedItem is null and null is passed on.
            this.接続設定入力.Item = this.接続リスト.SelectedItem;
        }
    }
}
