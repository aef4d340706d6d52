/*
 * Holds one column's name, a visibility flag and a string hide marker, and raises PropertyChanged
 * whenever a setter actually changes a value so bound views can refresh.
 */
namespace FlashOrderBox.Views
{
    public class ColumnData : System.ComponentModel.INotifyPropertyChanged
    {
        private bool _Visible;
        public bool Visible
        {
            get { return _Visible; }
            set
            {
                // Equal values return early, so repeated assignments raise no redundant change
                // notifications.
                if (_Visible == value) return;
                _Visible = value;
                Notify("Visible");
            }
        }

        private string _Name;
        public string Name
        {
            get { return _Name; }
            set
            {
                if (_Name == value) return;
                _Name = value;
                Notify("Name");
            }
        }

        /// <summary>
        /// Starts as "0" and is kept apart from Visible; nothing here keeps the two in step.
        /// </summary>
        private string _IsHide = "0";
        public string IsHide
        {
            get { return _IsHide; }
            set
            {
                if (_IsHide == value) return;
                _IsHide = value;
                Notify("IsHide");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void Notify(string propName)
        {
            // With no subscribers the event is null, and invoking it would throw.
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propName));
            }
        }

        public ColumnData(string strName, bool bVisible)
        {
            // Writing the backing fields directly means construction raises no PropertyChanged
            // events.
            this._Name = strName;
            this._Visible = bVisible;
        }
    }
}
