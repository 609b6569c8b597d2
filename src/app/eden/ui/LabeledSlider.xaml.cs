/*
 * User control that pairs a slider with a column of text labels. The slider's Value is bound to
 * the SelectedValue dependency property. LabelList, the control's XAML content, collects
 * SliderLabel items. Each label added becomes a TextBlock in the LabelContainer grid, with
 * star-height spacer rows between labels. Rows are reassigned so that the first label sits at the
 * bottom and the last at the top. CountIndexConverter shifts between an item count and the last
 * index.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace jp.torlatix.app.eden.ui
{
    [ContentProperty("LabelList")]
    public partial class LabeledSlider : UserControl
    {
        public static DependencyProperty LabelListProperty
            = DependencyProperty.Register("LabelList", typeof(ObservableCollection<SliderLabel>), typeof(LabeledSlider), new PropertyMetadata(new ObservableCollection<SliderLabel>()));

        public ObservableCollection<SliderLabel> LabelList
        {
            get { return (ObservableCollection<SliderLabel>)GetValue(LabelListProperty); }
            set { SetValue(LabelListProperty, value); }
        }

        public static DependencyProperty SelectedValueProperty
            = DependencyProperty.Register("SelectedValue", typeof(int), typeof(LabeledSlider), new PropertyMetadata(0));

        public int SelectedValue
        {
            get { return (int)GetValue(SelectedValueProperty); }
            set { SetValue(SelectedValueProperty, value); }
        }


        public LabeledSlider()
        {
            InitializeComponent();

            {
                var binding = new Binding("SelectedValue");
                binding.Source = this;
                // Slider.Value binds two-way by default, so moving the slider updates
                // SelectedValue, and setting SelectedValue moves the slider.
                Slider.SetBinding(Slider.ValueProperty, binding);
            }
            // Each instance gets its own collection rather than the metadata default, which would
            // be one object shared by every LabeledSlider; the handler below is attached to this
            // collection.
            SetValue(LabelListProperty, new ObservableCollection<SliderLabel>());
            LabelList.CollectionChanged += delegate(object sender, NotifyCollectionChangedEventArgs e)
            {
                switch (e.Action)
                {
                    // Only additions are handled; removing or resetting items leaves the grid
                    // unchanged.
                    case NotifyCollectionChangedAction.Add:
                        foreach (SliderLabel newItem in e.NewItems)
                        {
                            var label = new TextBlock();
                            label.Text = newItem.Text;
                            // Every label after the first also adds a star spacer, and both rows
                            // go in at the top, so n labels give 2n-1 rows in the order auto,
                            // star, auto and so on.
                            if (LabelContainer.RowDefinitions.Count > 0)
                            {
                                var star = new RowDefinition();
                                star.Height = new GridLength(1, GridUnitType.Star);
                                LabelContainer.RowDefinitions.Insert(0, star);
                            }
                            var auto = new RowDefinition();
                            auto.Height = GridLength.Auto;
                            LabelContainer.RowDefinitions.Insert(0, auto);

                            Grid.SetColumn(label, 0);
                            LabelContainer.Children.Add(label);
                        }
                        break;
                }
                for (int i = 0; i < LabelContainer.Children.Count; i++)
                {
                    var element = LabelContainer.Children[i];
                    // Child i goes to row (Count-1-i)*2, landing on auto rows only. With 3 labels,
                    // children 0, 1 and 2 go to rows 4, 2 and 0.
                    Grid.SetRow(element, (LabelContainer.Children.Count - (i + 1)) * 2);
                }
            };
        }
    }

    /// <summary>
    /// Text is the content property, so text written inside a SliderLabel element in XAML sets
    /// Text.
    /// </summary>
    [ContentProperty("Text")]
    public class SliderLabel : DependencyObject
    {
        public static DependencyProperty TextProperty
            =
            DependencyProperty.Register("Text", typeof(string), typeof(SliderLabel), new PropertyMetadata(""));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
    }

    /// <summary>
    /// カウント数でインデックスを作成するコンバーター
    /// </summary>
    [ValueConversion(typeof(int), typeof(int))]
    public class CountIndexConverter : IValueConverter
    {
        /// <summary>
        /// Converts a count to the last index, for example 5 to 4; ConvertBack adds one back. The
        /// value must be a boxed int, otherwise the cast throws.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var count = (int)value;
            return count - 1;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var index = (int)value;
            return index + 1;
        }
    }
}
