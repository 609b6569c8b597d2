/*
 * A named completion set holding a default selection type and a list of type names, raising
 * PropertyChanged on each property set so bound views refresh.
 */
using System.ComponentModel;

namespace jp.torlatix.app.eden.complement
{
	public class ComplementSet : INotifyPropertyChanged
	{
		private string _Name = "";
		public string Name
		{
			get
			{
				return this._Name;
			}
			set
			{
				this._Name = value;
				this.OnPropertyChanged("Name");
			}
		}

		/// <summary>
		/// New sets start with SELECT_GUESS until the setter is used.
		/// </summary>
		private SelectionType _DefaultSelectionType = SelectionType.SELECT_GUESS;
		public SelectionType DefaultSelectionType
		{
			get
			{
				return this._DefaultSelectionType;
			}
			set
			{
				this._DefaultSelectionType = value;
				this.OnPropertyChanged("DefaultSelectionType");
			}
		}

		private BindingList<string> _TypeList = new BindingList<string>();
		public BindingList<string> TypeList
		{
			get
			{
				return this._TypeList;
			}
			// Replacing the list raises "TypeList"; adding or removing items in the existing
			// BindingList does not go through this setter.
			set
			{
				this._TypeList = value;
				this.OnPropertyChanged("TypeList");
			}
		}

		/// <summary>
		/// Equality uses Name only, so two sets with the same name but different lists or default
		/// types count as equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (this == obj)
				return true;
			var ins = obj as ComplementSet;
			if (ins != null && Name == ins.Name)
				return true;
			return false;
		}

		public override int GetHashCode()
		{
			// It matches Equals by hashing only Name, and throws if Name has been set to null.
			return Name.GetHashCode();
		}

		public event PropertyChangedEventHandler PropertyChanged;
		private void OnPropertyChanged(string propertyName)
		{
			// With no subscribers the event is null, so this check avoids a null call.
			if (this.PropertyChanged != null)
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
