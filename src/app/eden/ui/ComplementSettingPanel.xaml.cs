/*
 * Code-behind for the completion settings panel that only loads its XAML-defined user interface.
 */
using System.Windows;
using System.Windows.Controls;

using jp.torlatix.app.eden.complement;

namespace jp.torlatix.app.eden.ui {
  /// <summary>
  /// ComplementSettingPanel.xaml の相互作用ロジック
  /// </summary>
  public partial class ComplementSettingPanel : UserControl {

    public ComplementSettingPanel() {
      InitializeComponent();
    }

    private void リセットボタン_Click(object sender, RoutedEventArgs e) {
    }
  }
}
