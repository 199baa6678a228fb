/*
 * Keeps three double values that can be bound to a view, namely Comis, FromComis and ToComis. Each
 * setter raises OnPropertyChanged from ViewModelBase with the property's name, and only when the
 * new value differs from the stored one, so assigning the same value again notifies no one. The
 * comparison uses double's != operator, so NaN never equals itself and assigning NaN notifies
 * every time.
 */
namespace RiskMan.DataClass.Models
{
    public class MMVBComisClass : ViewModelBase
    {
        public MMVBComisClass() { }

        private double _comis;
        private double _fromComis;
        private double _toComis;

        public double Comis
        {
            get
            {
                return _comis;
            }
            set
            {
                if (_comis != value)
                {
                    _comis = value;
                    OnPropertyChanged("Comis");
                }
            }
        }

        public double FromComis
        {
            get
            {
                return _fromComis;
            }
            set
            {
                if (_fromComis != value)
                {
                    _fromComis = value;
                    OnPropertyChanged("FromComis");
                }
            }
        }

        public double ToComis
        {
            get
            {
                return _toComis;
            }
            set
            {
                if (_toComis != value)
                {
                    _toComis = value;
                    OnPropertyChanged("ToComis");
                }
            }
        }
    }

}
