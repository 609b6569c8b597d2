/*
 * Serializable completion setting that holds a bindable list of ComplementSet rotation sets and
 * announces a change when the whole list is replaced.
 */
using jp.torlatix.app.eden.complement;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace jp.torlatix.app.eden.setting {
  [XmlRoot("ComplementSetting")]
  public class ComplementSetting : INotifyPropertyChanged {

    private BindingList<ComplementSet> _RotateSetList = new BindingList<ComplementSet>();
    public BindingList<ComplementSet> RotateSetList {
      get { return _RotateSetList; }
      set { _RotateSetList = value; OnPropertyChanged("RotateSetList"); }
    }

    /// <summary>
    /// Builds new ComplementSet objects carrying Name, DefaultSelectionType and a fresh copy of
    /// TypeList, so editing the clone's lists leaves this instance unchanged. Only those three
    /// members are carried over.
    /// </summary>
    public ComplementSetting Clone() {
      BindingList<ComplementSet> List = new BindingList<ComplementSet>();
      foreach (ComplementSet Iter in RotateSetList) {
        ComplementSet Set = new ComplementSet() {
          Name = Iter.Name,
          DefaultSelectionType = Iter.DefaultSelectionType,
          TypeList = new BindingList<string>(new List<string>(Iter.TypeList))
        };
        List.Add(Set);
      }
      return new ComplementSetting() {
        RotateSetList = List
      };
    }

    /// <summary>
    /// Starts as a no-op so OnPropertyChanged needs no null check.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged = (sender, e) => { };
    private void OnPropertyChanged(string propertyName) {
      PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
