/*
 * Lets the user pick the editor font family and size. Both combo boxes are bound two-way to the
 * Editor entry of the shared TorlatixDBSetting font map, and the sample text follows the stored
 * size through a one-way binding. Converters translate the stored size into the box text and the
 * preview size, and a validation rule checks typed sizes.
 */
using jp.torlatix.app.eden.setting;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace jp.torlatix.app.eden.ui
{
    /// <summary>
    /// FontSettingPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class FontSettingPanel : UserControl
    {
        public FontSettingPanel()
        {
            InitializeComponent();

            //フォントファミリーのコンボボックスを初期化
            this.FontFamily入力.ItemsSource = System.Drawing.FontFamily.Families;
            // This initial selection from the sample text is replaced once the binding below
            // pushes the stored Family into SelectedItem.
            this.FontFamily入力.SelectedItem = this.サンプルテキスト.FontFamily;
            var ffbinding = new Binding("Family");
            ffbinding.Source = TorlatixDBSetting.getInstance().FontMap[FontFor.Editor];
            ffbinding.Mode = BindingMode.TwoWay;
            this.FontFamily入力.SetBinding(Selector.SelectedItemProperty, ffbinding);

            //フォントサイズのコンボボックスを初期化
            var baseSizes = new float[] { 8, 9, 10, 11, 12, 13, 14, 15, 16, 18, 20, 24, 32, 40 };
            this.FontSize入力.ItemsSource = baseSizes;
            // The cast matters because the items are floats while FontSize is a double, so an
            // uncast value would match no item.
            this.FontSize入力.SelectedItem = (float)this.サンプルテキスト.FontSize;
            //TorlatixDBSettingの内容を強制的にテキストボックスにロードする。
            var fsbinding = new Binding("Size");
            fsbinding.Source = TorlatixDBSetting.getInstance().FontMap[FontFor.Editor];
            fsbinding.Mode = BindingMode.TwoWay;
            fsbinding.Converter = new DrawingFontSizeSettingToStringConverter();
            fsbinding.ValidationRules.Add(new StringToDrawingFontSizeRule());
            this.FontSize入力.SetBinding(ComboBox.TextProperty, fsbinding);

            //プレビュー・テキストへのバインドを作成する。
            var pbinding = new Binding("Size");
            pbinding.Source = TorlatixDBSetting.getInstance().FontMap[FontFor.Editor];
            pbinding.Mode = BindingMode.OneWay;
            pbinding.Converter = new DrawingFontSizeSettingToMediaFontSizeConverter();
            pbinding.ValidationRules.Add(new StringToDrawingFontSizeRule());
            this.サンプルテキスト.SetBinding(TextBlock.FontSizeProperty, pbinding);
        }

        private void リセットボタン_Click(object sender, RoutedEventArgs e)
        {
            // Both controls are bound two-way, so these values flow into the Editor font setting
            // through the bindings and their converter and rule.
            this.FontFamily入力.SelectedItem = null;
            this.FontSize入力.Text = "";
        }
    }
}
