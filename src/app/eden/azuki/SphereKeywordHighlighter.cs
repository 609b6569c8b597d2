/*
 * Wraps Azuki's KeywordHighlighter and keeps keyword sets per CharClass, so they can be replaced
 * one class at a time. Each keyword change rebuilds the inner highlighter's keyword sets in
 * ApplyOrderList order. Enclosures, line highlights and the Highlight calls pass straight through.
 */
using Sgry.Azuki;
using Sgry.Azuki.Highlighter;
using System;
using System.Collections.Generic;
using System.Linq;

namespace jp.torlatix.app.eden.azuki {
  public class SphereKeywordHighlighter : IHighlighter {

    /// <summary>
    /// Only classes listed here reach the inner highlighter, and an edit to this list takes effect
    /// at the next setKeywords or clear call.
    /// </summary>
    public List<CharClass> ApplyOrderList { get; set; }

    private KeywordHighlighter DelegateHihlighter = new KeywordHighlighter();
    private Dictionary<CharClass, string[]> KeywordMap = new Dictionary<CharClass, string[]>();
    private Dictionary<CharClass, bool> IgnoreCaseMap = new Dictionary<CharClass, bool>();

    public SphereKeywordHighlighter() {
      ApplyOrderList = new List<CharClass>();
    }

    public void setKeywords(CharClass keywordType, IEnumerable<string> keywordList) {
      setKeywords(keywordType, keywordList, false);
    }

    /// <summary>
    /// Copies and sorts the words, replacing any earlier set and case flag for that class.
    /// </summary>
    public void setKeywords(CharClass keywordType, IEnumerable<string> keywordList, bool isIgnoreCase) {
      List<string> List = new List<string>(keywordList);
      List.Sort();
      KeywordMap[keywordType] = List.ToArray();
      IgnoreCaseMap[keywordType] = isIgnoreCase;
      refreshKeyword();

    }

    /// <summary>
    /// Case flags stay in IgnoreCaseMap; only the word sets are dropped.
    /// </summary>
    public void clearKeywordAll() {
      KeywordMap.Clear();
      refreshKeyword();
    }

    public void clearKeywords(CharClass keywordType) {
      KeywordMap.Remove(keywordType);
      refreshKeyword();
    }

    /// <summary>
    /// Clears the inner keyword sets and re-adds each stored set, so the order of ApplyOrderList
    /// sets the order of the AddKeywordSet calls.
    /// </summary>
    private void refreshKeyword() {
      DelegateHihlighter.ClearKeywords();
      foreach (CharClass Iter in ApplyOrderList) {
        if (KeywordMap.ContainsKey(Iter)) {
          DelegateHihlighter.AddKeywordSet(KeywordMap[Iter], Iter, IgnoreCaseMap[Iter]);
        }
      }
    }

    public void addEnclosure(CharClass keywordType, string openPattern, string closePattern) {
      DelegateHihlighter.AddEnclosure(openPattern, closePattern, keywordType);
    }

    public void addLineHighlight(CharClass keywordType, string openPattern) {
      DelegateHihlighter.AddLineHighlight(openPattern, keywordType);
    }

    public void clearEnclosureAll() {
      DelegateHihlighter.ClearEnclosures();
    }

    public void clearLineHighlightAll() {
      DelegateHihlighter.ClearLineHighlight();
    }

    public void Highlight(Document doc, ref int dirtyBegin, ref int dirtyEnd) {
      DelegateHihlighter.Highlight(doc, ref dirtyBegin, ref dirtyEnd);
    }

    public void Highlight(Document doc) {
      DelegateHihlighter.Highlight(doc);
    }
  }
}
