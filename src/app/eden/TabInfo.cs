/*
 * Describes one editor tab for data binding: its title, backing file, unsaved-change flag and
 * TabState, plus a DisplayTitle that each setter announces as changed.
 */
using System.ComponentModel;
using System.IO;

namespace jp.torlatix.app.eden {
  public class TabInfo : INotifyPropertyChanged {
    private string title;
    private FileInfo fileInfo;
    private bool _isChanged;

    /// <summary>
    /// Prefers Title, falls back to the file name, and marks unsaved tabs; for example, Title "",
    /// file a.sql and isChanged true give a.sql*. An empty result gets no star.
    /// </summary>
    public string DisplayTitle {
      get {
        string Title = this.Title != "" ? this.Title : (FileInfo != null ? FileInfo.Name : "");
        if (Title.Length != 0 && isChanged) {
          Title += "*";
        }
        return Title;
      }
    }
    public string Title {
      get { return title; }
      set {
        title = value;
        propertyChanged(this, new PropertyChangedEventArgs("DisplayTitle"));
      }
    }
    public FileInfo FileInfo {
      get { return fileInfo; }
      set {
        fileInfo = value;
        propertyChanged(this, new PropertyChangedEventArgs("DisplayTitle"));
      }
    }

    public bool isChanged {
      get { return _isChanged; }
      set {
        _isChanged = value;
        propertyChanged(this, new PropertyChangedEventArgs("DisplayTitle"));
      }
    }

    public TabState State { get; set; }

    /// <summary>
    /// Starts as a no-op handler so the setters can raise it, including from the constructor,
    /// without a null check.
    /// </summary>
    private PropertyChangedEventHandler propertyChanged = (object sender, PropertyChangedEventArgs e) => { };

    public TabInfo(string title, FileInfo fileInfo) {
      Title = title;
      FileInfo = fileInfo;
      isChanged = false;
      State = TabState.OnlyTab;
    }

    public TabInfo() : this("", null)
    { }

    public event PropertyChangedEventHandler PropertyChanged {
      add { propertyChanged += value; }
      remove { propertyChanged -= value; }
    }
  }
}
