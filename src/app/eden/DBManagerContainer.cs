/*
 * Bindable list of DBManagers that also tracks a single ActiveDB and raises
 * PropertyChanged("ActiveDB") so bindings can follow it. add appends a manager only if it is
 * absent and then activates it. remove drops a manager and, if it was active, moves activity to
 * the first remaining entry, or clears it when the list is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Data.Common;


namespace jp.torlatix.app.eden
{
    ///<summary>同時にひとつのDBだけが触られるよう、編集対象を管理するクラスです。</summary>

    public class DBManagerContainer : BindingList<DBManager>, INotifyPropertyChanged
    {
        /// <summary>
        /// One slot, so concurrent calls to active set ActiveDB one at a time.
        /// </summary>
        Semaphore ActiveDBLock = new Semaphore(1,1);
        private DBManager _ActiveDB; public DBManager ActiveDB { get { return _ActiveDB; } set { _ActiveDB = value; OnPropertyChanged("ActiveDB"); } }

        public void add(DBManager manager)
        {
            if (!this.Contains(manager))
                this.Add(manager);
            active(manager);
        }

        public void active(DBManager manager)
        {
            ActiveDBLock.WaitOne();
            try
            {
                ActiveDB = manager;
            }
            finally 
            { 
                ActiveDBLock.Release(); 
            }
        }

        public void remove(DBManager manager)
        {
            this.Remove(manager);
            // Example: with [A, B] and A active, removing A leaves [B] and B becomes active;
            // removing B as well sets ActiveDB to null.
            if (ActiveDB == manager)
            {
                if (this.Count == 0)
                {
                    ActiveDB = null;
                }
                else
                {
                    ActiveDB = this[0];
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string propertyName)
        {
            if(PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
