/*
 * Drives a completion popup. An IComplementStrategy supplies the candidate list, the set name and
 * the default selection rule, and the popup shows them, moves the selection and hands the chosen
 * candidate back to the strategy. Single-step and page moves wrap at both ends, and page moves
 * measure the visible rows by hit-testing the list. A value converter adds a type suffix to each
 * candidate, and the same suffix feeds the minimum-width estimate. Two text formatting helpers
 * supply a plain run of text using a new TextBlock's properties.
 */
using jp.torlatix.app.eden.complement;
using jp.torlatix.app.eden.setting;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;

namespace jp.torlatix.app.eden.ui
{
  public partial class CCPopup : Popup
  {
    /// <summary>
    /// The refresh methods and CalculateMinWidth read this without a null check, so it must be
    /// assigned before start, refresh or refreshNext is called.
    /// </summary>
    public IComplementStrategy ComplementStrategy { get; set; }

    public CCPopup()
    {
      InitializeComponent();
    }

    public void selectNext()
    {
      // At the last item the selection wraps to index 0. With no selection, -1 is incremented and
      // also lands on 0.
      if (this.補完候補ListBox.SelectedIndex >= this.補完候補ListBox.Items.Count - 1)
      {
        this.補完候補ListBox.SelectedIndex = 0;
      }
      else
      {
        this.補完候補ListBox.SelectedIndex += 1;
      }
      this.補完候補ListBox.ScrollIntoView(this.補完候補ListBox.SelectedItem);
    }

    public void selectNextPage()
    {
      // With no selection there is no row to measure, so this falls back to a single step.
      Candidate selectedItem = (Candidate)補完候補ListBox.SelectedItem;
      if (selectedItem == null)
      {
        this.selectNext();
        return;
      }
      FrameworkElement selectedElement = this.補完候補ListBox.ItemContainerGenerator.ContainerFromItem(selectedItem) as FrameworkElement;
      // The top visible row is found by hit-testing the center of the first row slot, taking the
      // selected row's size as the size of every row.
      FrameworkElement firstVisibleElement = this.補完候補ListBox.InputHitTest(new System.Windows.Point(selectedElement.ActualWidth / 2, selectedElement.ActualHeight / 2)) as FrameworkElement;
      int firstVisibleIndex = this.補完候補ListBox.Items.IndexOf(firstVisibleElement.DataContext);
      int lastVisibleIndex = -1;
      int i = 0;
      // Probes row centers upward from the bottom edge. With list height 200 and row height 20 the
      // points are 190, 170, 150 and so on, until the hit element's DataContext is found among the
      // items.
      while (lastVisibleIndex == -1)
      {
        FrameworkElement lastVisibleElement = this.補完候補ListBox.InputHitTest(new System.Windows.Point(selectedElement.ActualWidth / 2, this.補完候補ListBox.ActualHeight - selectedElement.ActualHeight * (2 * i + 1) / 2)) as FrameworkElement;
        if (lastVisibleElement != null)
        {
          lastVisibleIndex = this.補完候補ListBox.Items.IndexOf(lastVisibleElement.DataContext);
        }
        i++;
      }
      // The step is the distance between the first and last visible rows; for example, rows 5 to
      // 14 give a step of 9.
      int pageIndex = lastVisibleIndex - firstVisibleIndex;
      // At the last item the selection wraps to 0. A step that would overrun stops at the last
      // item instead: with 12 items, a step of 9 from index 5 lands on 11, and only the next page
      // move wraps.
      if (this.補完候補ListBox.SelectedIndex == this.補完候補ListBox.Items.Count - 1)
      {
        this.補完候補ListBox.SelectedIndex = 0;
      }
      else if (this.補完候補ListBox.SelectedIndex + pageIndex > this.補完候補ListBox.Items.Count - 1)
      {
        this.補完候補ListBox.SelectedIndex = this.補完候補ListBox.Items.Count - 1;
      }
      else
      {
        this.補完候補ListBox.SelectedIndex += pageIndex;
      }
      this.補完候補ListBox.ScrollIntoView(this.補完候補ListBox.SelectedItem);
    }

    public void selectPreviousPage()
    {
      Candidate selectedItem = (Candidate)補完候補ListBox.SelectedItem;
      if (selectedItem == null)
      {
        this.selectPrevious();
        return;
      }
      FrameworkElement selectedElement = this.補完候補ListBox.ItemContainerGenerator.ContainerFromItem(selectedItem) as FrameworkElement;
      FrameworkElement firstVisibleElement = this.補完候補ListBox.InputHitTest(new System.Windows.Point(selectedElement.ActualWidth / 2, selectedElement.ActualHeight / 2)) as FrameworkElement;
      int firstVisibleIndex = this.補完候補ListBox.Items.IndexOf(firstVisibleElement.DataContext);
      int lastVisibleIndex = -1;
      int i = 0;
      while (lastVisibleIndex == -1)
      {
        FrameworkElement lastVisibleElement = this.補完候補ListBox.InputHitTest(new System.Windows.Point(selectedElement.ActualWidth / 2, this.補完候補ListBox.ActualHeight - selectedElement.ActualHeight * (2 * i + 1) / 2)) as FrameworkElement;
        if (lastVisibleElement != null)
        {
          lastVisibleIndex = this.補完候補ListBox.Items.IndexOf(lastVisibleElement.DataContext);
        }
        i++;
      }
      // The step is measured as in selectNextPage. Index 0 wraps to the last item, and a step that
      // would go below 0 stops at 0; for example, a step of 9 from index 4 lands on 0.
      int pageIndex = lastVisibleIndex - firstVisibleIndex;
      if (this.補完候補ListBox.SelectedIndex == 0)
      {
        this.補完候補ListBox.SelectedIndex = this.補完候補ListBox.Items.Count - 1;
      }
      else if (this.補完候補ListBox.SelectedIndex - pageIndex < 0)
      {
        this.補完候補ListBox.SelectedIndex = 0;
      }
      else
      {
        this.補完候補ListBox.SelectedIndex -= pageIndex;
      }
      this.補完候補ListBox.ScrollIntoView(this.補完候補ListBox.SelectedItem);
    }

    public void selectPrevious()
    {
      // Index 0, or no selection (-1), wraps to the last item.
      if (this.補完候補ListBox.SelectedIndex <= 0)
      {
        this.補完候補ListBox.SelectedIndex = this.補完候補ListBox.Items.Count - 1;
      }
      else
      {
        this.補完候補ListBox.SelectedIndex -= 1;
      }
      this.補完候補ListBox.ScrollIntoView(this.補完候補ListBox.SelectedItem);
    }

    public Candidate selectPoint(System.Windows.Point p)
    {
      // p is in 補完セットコンテナ coordinates. The candidate comes from the hit element's DataContext, so
      // a click on any child of a row resolves to that row's item.
      FrameworkElement element = this.補完セットコンテナ.InputHitTest(p) as FrameworkElement;
      if (element == null)
      {
        return null;
      }
      Candidate candidate = element.DataContext as Candidate;
      if (candidate == null)
      {
        return null;
      }
      // A click on the already selected candidate commits it through decide, so the first click
      // selects and the second applies. Either way, the clicked candidate is returned.
      if (candidate == this.補完候補ListBox.SelectedItem as Candidate)
      {
        this.decide();
      }
      else
      {
        this.補完候補ListBox.SelectedItem = candidate;
      }
      return candidate;
    }

    public Candidate decide()
    {
      // Only a selected candidate is passed to reflectComplement. The popup closes in both cases,
      // and null is returned when nothing was selected.
      Candidate candidate = this.補完候補ListBox.SelectedItem as Candidate;
      if (candidate != null)
      {
        ComplementStrategy.reflectComplement(candidate);
      }
      this.IsOpen = false;
      return candidate;
    }

    public void start()
    {
      // The strategy is refreshed before its name and list are read. CalculateMinWidth and
      // selectFirst run after the new list is assigned because both read the strategy's current
      // list.
      this.ComplementStrategy.refreshFirst();
      this.補完セット名TextBlock.Text = this.ComplementStrategy.getComplementSetName();
      this.IsOpen = true;
      this.DataContext = this.ComplementStrategy.listCandidate();
      this.CalculateMinWidth();
      this.selectFirst();
    }

    public void refresh()
    {
      this.ComplementStrategy.refresh();
      this.補完セット名TextBlock.Text = this.ComplementStrategy.getComplementSetName();
      this.DataContext = this.ComplementStrategy.listCandidate();
      this.CalculateMinWidth();
      // Unlike start, refresh and refreshNext leave IsOpen unchanged and only reselect when
      // candidates exist.
      if (this.ComplementStrategy.listCandidate().Count > 0)
      {
        this.selectFirst();
      }
    }

    public void refreshNext()
    {
      // Same sequence as refresh, but the strategy is asked for refreshNext and the resulting set
      // name is shown.
      this.ComplementStrategy.refreshNext();
      this.補完セット名TextBlock.Text = this.ComplementStrategy.getComplementSetName();
      this.DataContext = this.ComplementStrategy.listCandidate();
      this.CalculateMinWidth();
      if (this.ComplementStrategy.listCandidate().Count > 0)
      {
        this.selectFirst();
      }
    }

    private void CalculateMinWidth()
    {
      // 最長の候補を求める //
      Candidate probable = new Candidate() { Word = "", Type = "" };
      // The converter is fetched from resources by key and called directly here, outside any
      // binding.
      CandidateTypeDisplayConverter converter = (CandidateTypeDisplayConverter)this.TryFindResource("CandidateTypeDisplayConverter");
      List<Candidate> candidates = this.ComplementStrategy.listCandidate();
      // The winner has the most characters in Word plus the converted type suffix. Ties keep the
      // earlier candidate, and because probable starts empty, any candidate with a longer combined
      // text replaces it.
      foreach (Candidate candidate in candidates)
      {
        string candidateType = (string)converter.Convert(candidate.Type, null, null, null);
        string probableType = (string)converter.Convert(probable.Type, null, null, null);
        if (candidate.Word.Length + candidateType.Length > probable.Word.Length + probableType.Length)
        {
          probable = candidate;
        }
      }
      // 最低幅の計算 //
      if (probable.Word.Length > 0)
      {
        // Width is measured with a new TextBlock's font settings, then 30 is added; for example,
        // Word "count" with Type "int" is measured as "count  -  (int)".
        TextBlock temp = new TextBlock();
        double fontSize = temp.FontSize;
        Typeface typeface = new Typeface(temp.FontFamily, temp.FontStyle, temp.FontWeight, temp.FontStretch);
        string addTypeName = (string)converter.Convert(probable.Type, null, null, null);
        double width = new FormattedText(probable.Word + addTypeName, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, fontSize, Brushes.Transparent).Width;
        this.MinWidth = width + 30;
      }
      else
      {
        // When no candidate has a non-empty Word, MinWidth is reset to 0, so the previous list's
        // width no longer applies.
        this.MinWidth = 0;
      }
    }

    public void cancel()
    {
      // Closes without passing anything to the strategy.
      this.IsOpen = false;
    }

    private void selectFirst()
    {
      // An empty list clears the selection.
      if (this.ComplementStrategy.listCandidate().Count == 0)
      {
        this.補完候補ListBox.SelectedItem = null;
      }
      else
      {
        // SELECT_GUESS prefers the strategy's guess and falls back to index 0 when the guess is
        // null; SELECT_FIRST always takes index 0.
        SelectionType selectionType = this.ComplementStrategy.getComplementSetDefaultSelectionType();
        if (selectionType == SelectionType.SELECT_GUESS)
        {
          Candidate guessResult = this.ComplementStrategy.guessCandidate();
          if (guessResult == null)
          {
            this.補完候補ListBox.SelectedIndex = 0;
          }
          else
          {
            this.補完候補ListBox.SelectedItem = guessResult;
          }
          this.補完候補ListBox.ScrollIntoView(this.補完候補ListBox.SelectedItem);
        }
        else if (selectionType == SelectionType.SELECT_FIRST)
        {
          this.補完候補ListBox.SelectedIndex = 0;
          this.補完候補ListBox.ScrollIntoView(this.補完候補ListBox.SelectedItem);
        }
        else
        {
          // Any other selection type scrolls to the top and then clears the selection, so the list
          // starts at its head with nothing chosen.
          this.補完候補ListBox.SelectedIndex = 0;
          this.補完候補ListBox.ScrollIntoView(this.補完候補ListBox.SelectedItem);
          this.補完候補ListBox.SelectedItem = null;
        }
      }
    }

    public void reLayout(FrameworkElement parent, double x, double y)
    {
      // Anchors the popup to parent at offsets x and y, and caps its size at the parent's current
      // actual size.
      this.PlacementTarget = parent;
      this.MaxHeight = parent.ActualHeight;
      this.MaxWidth = parent.ActualWidth;
      this.HorizontalOffset = x;
      this.VerticalOffset = y;
    }
  }

  [System.Windows.Data.ValueConversion(typeof(string), typeof(string))]
  public class CandidateTypeDisplayConverter : System.Windows.Data.IValueConverter
  {
    /// <summary>
    /// Turns a type name into a display suffix; for example, "int" becomes "  -  (int)". Null or
    /// empty input gives an empty string, so untyped candidates show only their word.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      string type = (string)value;
      if (type == null || type.Length == 0)
      {
        return "";
      }
      return "  -  (" + type + ")";
    }

    /// <summary>
    /// The conversion is one-way, and any attempt to convert back throws.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new Exception("候補タイプ情報は逆変換できません。");
    }
  }

  /// <summary>
  /// Feeds one string to the WPF text formatter as a single run from the requested index to the
  /// end, then an end-of-line run.
  /// </summary>
  internal class TextBlockLineSource : TextSource
  {
    public string SourceText { get; set; }

    public TextRunProperties TextProperties { get; set; }

    public TextBlockLineSource()
    {
      this.TextProperties = new DefaultTextBlockProperties();
    }

    public override TextRun GetTextRun(int textSourceCharacterIndex)
    {
      // For index 3 of "abcdef" the run is "def". At or past the end, a TextEndOfLine of length 0
      // is returned.
      if (textSourceCharacterIndex < this.SourceText.Length)
      {
        int runLength = this.SourceText.Length - textSourceCharacterIndex;
        return new TextCharacters(this.SourceText.Substring(textSourceCharacterIndex, runLength), this.TextProperties);
      }
      return new TextEndOfLine(0);
    }

    /// <summary>
    /// Preceding text and text-effect index mapping are not provided.
    /// </summary>
    public override TextSpan<CultureSpecificCharacterBufferRange> GetPrecedingText(int textSourceCharacterIndexLimit)
    {
      throw new NotSupportedException();
    }

    public override int GetTextEffectCharacterIndexFromTextSourceCharacterIndex(int textSourceCharacterIndex)
    {
      throw new NotSupportedException();
    }
  }

  /// <summary>
  /// Each property reads its value from a TextBlock created with this object, so runs take that
  /// TextBlock's background, foreground, font size, decorations and effects, while culture follows
  /// the current culture.
  /// </summary>
  internal class DefaultTextBlockProperties : TextRunProperties
  {
    private TextBlock original = new TextBlock();

    public override Brush BackgroundBrush
    {
      get
      {
        return this.original.Background;
      }
    }

    public override System.Globalization.CultureInfo CultureInfo
    {
      get
      {
        return System.Globalization.CultureInfo.CurrentCulture;
      }
    }

    public override double FontHintingEmSize
    {
      get
      {
        return this.original.FontSize;
      }
    }

    public override double FontRenderingEmSize
    {
      get
      {
        return this.original.FontSize;
      }
    }

    public override Brush ForegroundBrush
    {
      get
      {
        return this.original.Foreground;
      }
    }

    public override TextDecorationCollection TextDecorations
    {
      get
      {
        return this.original.TextDecorations;
      }
    }

    public override TextEffectCollection TextEffects
    {
      get
      {
        return this.original.TextEffects;
      }
    }

    public override Typeface Typeface
    {
      get
      {
        return null;
      }
    }
  }
}
