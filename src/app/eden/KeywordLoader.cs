/*
 * Holds named keyword lists read from XML in one shared instance; each document is a Keywords root
 * element with a Name attribute and Keyword children. loadDefault parses the embedded SQL99
 * resource, and load(DirectoryInfo) parses every top-level .xml file in a folder. Both empty the
 * map first, so the latest call replaces all earlier lists. Every public overload funnels into
 * load(XmlTextReader), which adds one map entry per document.
 */
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace jp.torlatix.app.eden {
  public class KeywordLoader {
    private static readonly KeywordLoader Instance = new KeywordLoader();

    private Dictionary<string, Keywords> KeywordsMap;

    public static KeywordLoader getInstance() {
      return Instance;
    }

    private KeywordLoader() {
      KeywordsMap = new Dictionary<string, Keywords>();
    }

    /// <summary>
    /// Returns the stored list object itself, so a caller that edits it changes the loader's copy;
    /// an unknown name gives null.
    /// </summary>
    public List<string> getKeywords(string name) {
      if (KeywordsMap.ContainsKey(name)) {
        return KeywordsMap[name].KeywordList;
      }
      return null;
    }

    /// <summary>
    /// Concatenates every list in dictionary enumeration order, so a word present in two lists
    /// appears twice.
    /// </summary>
    public List<string> getAllKeywords() {
      List<string> Result = new List<string>();
      foreach (Keywords Iter in KeywordsMap.Values) {
        Result.AddRange(Iter.KeywordList);
      }
      return Result;
    }

    public void loadDefault() {
      KeywordsMap.Clear();
      load(new StringReader(Properties.Resources.SQL99));
    }

    public void load(DirectoryInfo targetDirectory) {
      KeywordsMap.Clear();
      // A missing folder leaves the map empty rather than throwing.
      if (!targetDirectory.Exists) {
        return;
      }
      var FileList = targetDirectory.GetFiles("*.xml", SearchOption.TopDirectoryOnly);
      foreach (var Iter in FileList) {
        load(Iter.OpenRead());
      }
    }

    private void load(Stream stream) {
      using (var Reader = new XmlTextReader(stream)) {
        load(Reader);
      }
    }

    private void load(TextReader reader) {
      load(new XmlTextReader(reader));
    }

    /// <summary>
    /// A document whose root is not Keywords is skipped, and a Name already in the map makes
    /// Dictionary.Add throw. With XmlResolver set to null, external resources such as DTDs are not
    /// fetched.
    /// </summary>
    private void load(XmlTextReader reader) {
      reader.XmlResolver = null;
      if (reader.IsStartElement("Keywords")) {
        string Name = reader.GetAttribute("Name");
        List<string> List = new List<string>();
        // An empty <Keywords/> still gets an entry, with an empty list.
        if (reader.IsEmptyElement) {
          reader.ReadStartElement("Keywords");
        } else {
          reader.ReadStartElement("Keywords");
          while (reader.IsStartElement("Keyword")) {
            reader.ReadStartElement("Keyword");
            string Source = reader.ReadContentAsString();
            List.Add(Source);
            reader.ReadEndElement();
          }
          reader.ReadEndElement();
        }
        KeywordsMap.Add(Name, new Keywords() {
          Name = Name,
          KeywordList = List
        });
      }
    }

    private class Keywords {
      public string Name { get; set; }
      public List<string> KeywordList { get; set; }
    }
  }
}
