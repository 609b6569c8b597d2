/*
 * Edits a ComplementSet through a form. Assigning Item clears every control, then loads the set's
 * name, default selection type and type list into them. The apply button writes the controls back
 * into that same set object. Each type check box holds its type string in DataContext, set in the
 * constructor. Both directions use those strings to match check boxes to TypeList entries.
 */
using System.Windows;
using System.Windows.Controls;
using jp.torlatix.app.eden.complement;

namespace jp.torlatix.app.eden.ui
{
    public partial class ComplementSetInputPanel : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// The default is null, and ItemChanged runs only when the value actually changes, so
        /// assigning the same set instance again does not reload the controls.
        /// </summary>
        public static DependencyProperty ItemProperty = DependencyProperty.Register("Item", typeof(ComplementSet), typeof(ComplementSetInputPanel),
            new PropertyMetadata(null, ItemChanged));
        public ComplementSet Item
        {
            get { return (ComplementSet)GetValue(ItemProperty); }
            set { SetValue(ItemProperty, value); }
        }
        private static void ItemChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            ComplementSetInputPanel panel = (ComplementSetInputPanel)target;
            ComplementSet set = e.NewValue as ComplementSet;
            // Every control is reset first, so a null set leaves an empty form and a box whose
            // type is absent from the set stays unchecked.
            panel.NameTextBox.Text = "";
            panel.SelectGuessRadio.IsChecked = false;
            panel.SelectFirstRadio.IsChecked = false;
            panel.SelectNoneRadio.IsChecked = false;
            panel.SQLTypeCheckBox.IsChecked = false;
            panel.DBTypeCheckBox.IsChecked = false;
            panel.SchemaTypeCheckBox.IsChecked = false;
            panel.TableTypeCheckBox.IsChecked = false;
            panel.ColumnTypeCheckBox.IsChecked = false;
            panel.AllColumnTypeCheckBox.IsChecked = false;
            if (set != null)
            {
                panel.NameTextBox.Text = set.Name;
                // A value other than these three cases leaves all three radios unchecked.
                switch (set.DefaultSelectionType)
                {
                    case SelectionType.SELECT_GUESS: panel.SelectGuessRadio.IsChecked = true; break;
                    case SelectionType.SELECT_FIRST: panel.SelectFirstRadio.IsChecked = true; break;
                    case SelectionType.SELECT_NONE: panel.SelectNoneRadio.IsChecked = true; break;
                }
                // Entries matching none of the six strings are ignored, and a duplicate entry just
                // checks the same box again.
                foreach (var type in set.TypeList)
                {
                    if (type == panel.SQLTypeCheckBox.DataContext as string) { panel.SQLTypeCheckBox.IsChecked = true; }
                    else if (type == panel.DBTypeCheckBox.DataContext as string) { panel.DBTypeCheckBox.IsChecked = true; }
                    else if (type == panel.SchemaTypeCheckBox.DataContext as string) { panel.SchemaTypeCheckBox.IsChecked = true; }
                    else if (type == panel.TableTypeCheckBox.DataContext as string) { panel.TableTypeCheckBox.IsChecked = true; }
                    else if (type == panel.ColumnTypeCheckBox.DataContext as string) { panel.ColumnTypeCheckBox.IsChecked = true; }
                    else if (type == panel.AllColumnTypeCheckBox.DataContext as string) { panel.AllColumnTypeCheckBox.IsChecked = true; }
                }
            }
        }
        public ComplementSetInputPanel()
        {
            this.InitializeComponent();
            // These strings are the values stored in TypeList. ItemChanged compares entries
            // against them and the apply handler copies them back, so changing one changes both
            // what is read and what is written.
            this.SQLTypeCheckBox.DataContext = "SQL";
            this.DBTypeCheckBox.DataContext = "DB";
            this.SchemaTypeCheckBox.DataContext = "Schema";
            this.TableTypeCheckBox.DataContext = "Table";
            this.ColumnTypeCheckBox.DataContext = "Column";
            this.AllColumnTypeCheckBox.DataContext = "All Column";
        }
        private void 反映ボタン_Click(object sender, RoutedEventArgs e)
        {
            // Item must be non-null here. The set is changed in place, so ItemChanged does not
            // run. If no radio is checked, DefaultSelectionType keeps its previous value.
            this.Item.Name = this.NameTextBox.Text;
            if (this.SelectGuessRadio.IsChecked == true) { this.Item.DefaultSelectionType = SelectionType.SELECT_GUESS; }
            else if (this.SelectFirstRadio.IsChecked == true) { this.Item.DefaultSelectionType = SelectionType.SELECT_FIRST; }
            else if (this.SelectNoneRadio.IsChecked == true) { this.Item.DefaultSelectionType = SelectionType.SELECT_NONE; }
            var list = new CheckBox[] { this.SQLTypeCheckBox, this.DBTypeCheckBox, this.SchemaTypeCheckBox, this.TableTypeCheckBox, this.ColumnTypeCheckBox, this.AllColumnTypeCheckBox };
            // The list is rebuilt in fixed box order. For example, checking Table and SQL yields
            // "SQL" then "Table", and any entries no box represents are dropped.
            this.Item.TypeList.Clear();
            foreach (var check in list) { if (check.IsChecked == true) { this.Item.TypeList.Add((string)check.DataContext); } }
        }
    }
}
