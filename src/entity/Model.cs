/*
 * Keeps ten string values for a data-bound view and tells listeners when any of them is replaced.
 * Each property setter stores the new value in its backing field and then calls
 * NotifyPropertyChanged with the property's own name. Bound controls use that name to refresh the
 * matching display. A second event, PropertyChanging, is raised through its own helper in the same
 * way.
 */
using System;
using System.ComponentModel;

namespace LORVILIA.Code.entity
{
    /// <summary>
    /// The two interfaces let binding code subscribe to PropertyChanged and PropertyChanging. Each
    /// handler is told which property was affected by name.
    /// </summary>
    public class Model : INotifyPropertyChanged, INotifyPropertyChanging
    {   
        private string _SetTitle;
        public string SetTitle
        {
            get
            {
                return _SetTitle;
            }
            set
            {
                // The setter raises the event even when the new value equals the old one, so
                // assigning the same title again still refreshes listeners.
                _SetTitle = value;
                // The string must match the property name exactly, case included. A binding on
                // SetTitle does not refresh if the names differ.
                this.NotifyPropertyChanged("SetTitle");
            }
        }
        private string _SetTitleHelp;
        public string SetTitleHelp
        {
            get
            {
                return _SetTitleHelp;
            }
            set
            {
                _SetTitleHelp = value;
                this.NotifyPropertyChanged("SetTitleHelp");
            }
        }
        private string _SearchStockName;
        public string SearchStockName
        {
            get
            {
                return _SearchStockName;
            }
            set
            {
                _SearchStockName = value;
                this.NotifyPropertyChanged("SearchStockName");
            }
        }
        private string _SearchStockNode;
        public string SearchStockNode
        {
            get
            {
                return _SearchStockNode;
            }
            set
            {
                _SearchStockNode = value;
                this.NotifyPropertyChanged("SearchStockNode");
            }
        }
        private string _SearchInfoFirstTitle;
        public string SearchInfoFirstTitle
        {
            get
            {
                return _SearchInfoFirstTitle;
            }
            set
            {
                _SearchInfoFirstTitle = value;
                this.NotifyPropertyChanged("SearchInfoFirstTitle");
            }
        }
        private string _SearchInfoSecondTitle;
        public string SearchInfoSecondTitle
        {
            get
            {
                return _SearchInfoSecondTitle;
            }
            set
            {
                _SearchInfoSecondTitle = value;
                this.NotifyPropertyChanged("SearchInfoSecondTitle");
            }
        }
        private string _SearchInfoThreeTitle;
        public string SearchInfoThreeTitle
        {
            get
            {
                return _SearchInfoThreeTitle;
            }
            set
            {
                _SearchInfoThreeTitle = value;
                this.NotifyPropertyChanged("SearchInfoThreeTitle");
            }
        }
        private string _DeepDataTitle;
        public string DeepDataTitle
        {
            get
            {
                return _DeepDataTitle;
            }
            set
            {
                _DeepDataTitle = value;
                this.NotifyPropertyChanged("DeepDataTitle");
            }
        }
        private string _F10DataTitle;
        public string F10DataTitle
        {
            get
            {
                return _F10DataTitle;
            }
            set
            {
                _F10DataTitle = value;
                this.NotifyPropertyChanged("F10DataTitle");
            }
        }
        private string _searchImagePath;
        /// <summary>
        /// This property name starts with a lower-case letter. Bindings, and the string passed to
        /// NotifyPropertyChanged below, must use that exact casing.
        /// </summary>
        public string searchImagePath
        {
            get
            {
                return _searchImagePath;
            }
            set
            {
                _searchImagePath = value;
                this.NotifyPropertyChanged("searchImagePath");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The event field is checked for null first because it stays null until a handler
        /// subscribes. With no handler attached, a set only stores the value.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            if (null != PropertyChanged)
            {
                // The sender is this model and the arguments carry the property name. A listener
                // watching several properties can therefore tell which one changed.
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public event PropertyChangingEventHandler PropertyChanging;
        /// <summary>
        /// Follows the same pattern as NotifyPropertyChanged, but raises PropertyChanging with a
        /// PropertyChangingEventArgs.
        /// </summary>
        private void NotifyPropertyChanging(String propertyName)
        {
            if (null != PropertyChanging)
            {
                PropertyChanging(this, new PropertyChangingEventArgs(propertyName));
            }
        }
    }
}
