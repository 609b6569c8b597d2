/*
 * Stores a font choice as a System.Drawing family and an optional size, written as XML attributes,
 * and bridges it to WPF through one-way converters and a validation rule. FontSetting reads and
 * writes For, Family and Size itself. The converters turn a missing or non-positive size into an
 * empty string or the default TextBlock size, and a null family into a default media family.
 * StringToDrawingFontSizeRule and the string converter's ConvertBack agree that empty text means
 * no size.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using System.Windows;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Controls;

namespace jp.torlatix.app.eden.setting {
  [XmlRoot("FontSetting")]
  public class FontSetting : IXmlSerializable, INotifyPropertyChanged {
    public FontFor For { get; set; }
    private System.Drawing.FontFamily _Family = null;
    public System.Drawing.FontFamily Family {
      get { return _Family; }
      set { _Family = value; OnPropertyChanged("Family"); OnPropertyChanged("ForWinFormFont"); }
    }
    private double? _Size = null;
    public double? Size {
      get { return _Size; }
      set { _Size = value; OnPropertyChanged("Size"); OnPropertyChanged("ForWinFormFont"); }
    }
    /// <summary>
    /// Returns the object itself and is raised as changed along with Family and Size, so a binding
    /// on it re-runs its converter when either part changes.
    /// </summary>
    public FontSetting ForWinFormFont {
      get { return this; }
      private set { }
    }

    public XmlSchema GetSchema() {
      return null;
    }

    public void ReadXml(XmlReader reader) {
      // For is required: Enum.Parse throws if it is absent or not a FontFor name. Family and Size
      // stay null when their attributes are missing.
      For = (FontFor)Enum.Parse(typeof(FontFor), reader.GetAttribute("For"));
      string Family = reader.GetAttribute("Family");
      if (Family != null) {
        this.Family = new System.Drawing.FontFamily(Family);
      }
      string Size = reader.GetAttribute("Size");
      if (Size != null) {
        this.Size = Size.parseFloat();
      }
      // The whole element must be consumed so the serializer continues at the next node; a
      // non-empty element is expected to hold no content before its end tag.
      if (reader.IsEmptyElement) {
        reader.ReadStartElement();
        return;
      }
      reader.ReadStartElement();

      reader.ReadEndElement();
    }

    /// <summary>
    /// The serializer writes the element itself, so only attributes are added here. Unset values
    /// are omitted, which makes ReadXml leave them null.
    /// </summary>
    public void WriteXml(XmlWriter writer) {
      writer.WriteAttributeString("For", Enum.GetName(typeof(FontFor), For));
      if (Family != null) {
        writer.WriteAttributeString("Family", Family.Name);
      }
      if (Size != null) {
        writer.WriteAttributeString("Size", Size.ToString());
      }
    }

    public event PropertyChangedEventHandler PropertyChanged = (sender, e) => { };
    private void OnPropertyChanged(string propertyName) {
      PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }
  }
  [ValueConversion(typeof(System.Drawing.FontFamily), typeof(System.Windows.Media.FontFamily))]
  public class DrawingToMediaFontFamilyConverter : IValueConverter {

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
      System.Drawing.FontFamily WindowsFormsFont = (System.Drawing.FontFamily)value;
      if (WindowsFormsFont == null) {
        return new System.Windows.Media.FontFamily();
      }
      return new System.Windows.Media.FontFamily(WindowsFormsFont.Name);
    }

    /// <summary>
    /// The binding is one-way only; pushing a value back throws.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
      throw new Exception("フォント変換は逆変換できません。");
    }
  }

  [ValueConversion(typeof(double?), typeof(string))]
  public class DrawingFontSizeSettingToStringConverter : IValueConverter {

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
      double? Size = (double?)value;
      if (Size == null) {
        return "";
      }
      if (Size <= 0) {
        return "";
      }
      return Size.Value.ToString();
    }

    /// <summary>
    /// Empty text, and any parsed value of zero or below, becomes null, which the Size property
    /// treats as unset.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
      string Text = value as string;
      if (Text == null || Text.Length == 0) {
        return null;
      }
      double Result = Text.parseDouble(-1);
      if (Result <= 0) {
        return null;
      }
      return Result;
    }
  }

  [ValueConversion(typeof(double?), typeof(double))]
  public class DrawingFontSizeSettingToMediaFontSizeConverter : IValueConverter {

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
      double? Size = (double?)value;
      if (Size == null) {
        // Falls back to a new TextBlock's FontSize, the WPF default text size.
        return new TextBlock().FontSize;
      }
      if (Size <= 0) {
        return new TextBlock().FontSize;
      }
      return Size.Value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
      throw new Exception("フォントサイズ変換は逆変換できません。");
    }
  }

  public class StringToDrawingFontSizeRule : ValidationRule {
    public override ValidationResult Validate(object value, CultureInfo cultureInfo) {
      string Text = value as string;
      // Empty input is valid because it clears the size.
      if (Text == null || Text.Length == 0) {
        return new ValidationResult(true, null);
      }
      if (Text.parseDouble(-1) <= 0) {
        return new ValidationResult(false, "サイズが不正です");
      }
      return new ValidationResult(true, null);
    }

  }
}
