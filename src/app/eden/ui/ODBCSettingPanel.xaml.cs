/*
 * Panel whose XAML bindings resolve against the shared TorlatixDBSetting instance, set here as its
 * DataContext.
 */
using System.Windows;
using System.Windows.Controls;

using jp.torlatix.app.eden.setting;

namespace jp.torlatix.app.eden.ui {
  /// <summary>
  /// ODBCSettingPanel.xaml の相互作用ロジック
  /// </summary>
  public partial class ODBCSettingPanel : UserControl {

    public ODBCSettingPanel() {
      InitializeComponent();

      this.DataContext = TorlatixDBSetting.getInstance();
    }
  }
}
