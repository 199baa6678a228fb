/*
 * Per-instrument market parameters with change notification. Each property setter stores a value
 * only when it differs from the current one. It then raises PropertyChanged with the property's
 * name, so data bindings refresh only on real changes. Data keeps these rows in CurrentList and
 * finds them by Seccode, reading prices, lot size, step prices, class code and margin values from
 * them. Unset fields keep their defaults: 0 for numbers, null for strings and DateTime.MinValue
 * for times.
 */
using System.ComponentModel;

namespace RiskMan.DataClass.Models.Quik {
    /// <summary>
    /// Subscribers see individual field updates through this interface, while an
    /// ObservableCollection holding the rows reports only adds, removes and resets.
    /// </summary>
    public class CurrentParamModel : INotifyPropertyChanged {

        private string _seccode;
        private string _classCode;
        private int _accurasy;
        private double _stepPrice;
        private double _maxPrice;
        private double _minPrice;
        private double _lastPrice;
        private int _quantity;

        /// <summary>
        /// Every Data getter uses this as the lookup key, so changing it on a row already in
        /// CurrentList moves that row to another instrument for all lookups.
        /// </summary>
        public string Seccode {
            get { return _seccode; }
            set {
                if (_seccode != value) {
                    _seccode = value;
                    RaisePropertyChanged("Seccode");
                }
            }
        }

        public string ClassCode {
            get { return _classCode; }
            set {
                if (_classCode != value) {
                    _classCode = value;
                    RaisePropertyChanged("ClassCode");
                }
            }
        }

        /// <summary>
        /// Data.GetAccuraccy returns this as is. The notification string carries the same spelling,
        /// which bindings must match exactly.
        /// </summary>
        public int Accurasy {
            get { return _accurasy; }
            set {
                if (_accurasy != value) {
                    _accurasy = value;
                    RaisePropertyChanged("Accurasy");
                }
            }
        }
        public double StepPrice {
            get { return _stepPrice; }
            set {
                if (_stepPrice != value) {
                    _stepPrice = value;
                    RaisePropertyChanged("StepPrice");
                }
            }
        }
        public double MaxPrice {
            get { return _maxPrice; }
            set {
                if (_maxPrice != value) {
                    _maxPrice = value;
                    RaisePropertyChanged("MaxPrice");
                }
            }
        }
        public double MinPrice {
            get { return _minPrice; }
            set {
                if (_minPrice != value) {
                    _minPrice = value;
                    RaisePropertyChanged("MinPrice");
                }
            }
        }
        public double LastPrice {
            get { return _lastPrice; }
            set {
                if (_lastPrice != value) {
                    _lastPrice = value;
                    RaisePropertyChanged("LastPrice");
                }
            }
        }
        /// <summary>
        /// The lot size: Data.GetLots returns it, GetGO multiplies it by LastPrice, and
        /// GetPriceClose divides by it. A 0 here makes GetPriceClose compute 0/0 in double
        /// arithmetic, giving NaN.
        /// </summary>
        public int Quantity {
            get { return _quantity; }
            set {
                if (_quantity != value) {
                    _quantity = value;
                    RaisePropertyChanged("Quantity");
                }
            }
        }

        /// <summary>
        /// These back the session, settlement and margin properties below. GoSell is what
        /// Data.GetGO returns for the SPBFUT and SPBOPT class codes.
        /// </summary>
        private double _closePrice;
        private double _goSell;
        private double _goBuy;
        private double _stepPricet;
        private System.DateTime _tradeDateCode;
        private double _settlePirce;
        private string _tradingStatus;
        private string _clState;
        private System.DateTime _startTime;
        private System.DateTime _endTime;
        private System.DateTime _evenStartTime;
        private System.DateTime _evenEndTime;
        private System.DateTime _monStartTime;
        private System.DateTime _monEndTime;
        private string _status;
        private double _clPrice;

        /// <summary>
        /// Data.GetPriceClose halves this value and rounds it down to the lot grid.
        /// </summary>
        public double ClosePrice {
            get { return _closePrice; }
            set {
                if (_closePrice != value) {
                    _closePrice = value;
                    RaisePropertyChanged("ClosePrice");
                }
            }
        }
        public double GoSell {
            get { return _goSell; }
            set {
                if (_goSell != value) {
                    _goSell = value;
                    RaisePropertyChanged("GoSell");
                }
            }
        }
        public double GoBuy {
            get { return _goBuy; }
            set {
                if (_goBuy != value) {
                    _goBuy = value;
                    RaisePropertyChanged("GoBuy");
                }
            }
        }
        /// <summary>
        /// A value separate from StepPrice, read only by Data.GetStepPricet.
        /// </summary>
        public double StepPricet {
            get { return _stepPricet; }
            set {
                if (_stepPricet != value) {
                    _stepPricet = value;
                    RaisePropertyChanged("StepPricet");
                }
            }
        }
        /// <summary>
        /// DateTime != compares ticks only, so a value that differs only in Kind counts as
        /// unchanged and is neither stored nor announced.
        /// </summary>
        public System.DateTime TradeDateCode {
            get { return _tradeDateCode; }
            set {
                if (_tradeDateCode != value) {
                    _tradeDateCode = value;
                    RaisePropertyChanged("TradeDateCode");
                }
            }
        }
        /// <summary>
        /// The property and its notification string share this spelling, and bindings must use it.
        /// </summary>
        public double SettlePirce {
            get { return _settlePirce; }
            set {
                if (_settlePirce != value) {
                    _settlePirce = value;
                    RaisePropertyChanged("SettlePirce");
                }
            }
        }

        public string TradingStatus {
            get { return _tradingStatus; }
            set {
                if (_tradingStatus != value) {
                    _tradingStatus = value;
                    RaisePropertyChanged("TradingStatus");
                }
            }
        }
        public string ClState {
            get { return _clState; }
            set {
                if (_clState != value) {
                    _clState = value;
                    RaisePropertyChanged("ClState");
                }
            }
        }

        public System.DateTime StartTime {
            get { return _startTime; }
            set {
                if (_startTime != value) {
                    _startTime = value;
                    RaisePropertyChanged("StartTime");
                }
            }
        }
        public System.DateTime EndTime {
            get { return _endTime; }
            set {
                if (_endTime != value) {
                    _endTime = value;
                    RaisePropertyChanged("EndTime");
                }
            }
        }
        public System.DateTime EvenStartTime {
            get { return _evenStartTime; }
            set {
                if (_evenStartTime != value) {
                    _evenStartTime = value;
                    RaisePropertyChanged("EvenStartTime");
                }
            }
        }
        public System.DateTime EvenEndTime {
            get { return _evenEndTime; }
            set {
                if (_evenEndTime != value) {
                    _evenEndTime = value;
                    RaisePropertyChanged("EvenEndTime");
                }
            }
        }
        public System.DateTime MonStartTime {
            get { return _monStartTime; }
            set {
                if (_monStartTime != value) {
                    _monStartTime = value;
                    RaisePropertyChanged("MonStartTime");
                }
            }
        }
        public System.DateTime MonEndTime {
            get { return _monEndTime; }
            set {
                if (_monEndTime != value) {
                    _monEndTime = value;
                    RaisePropertyChanged("MonEndTime");
                }
            }
        }

        public string Status {
            get { return _status; }
            set {
                if (_status != value) {
                    _status = value;
                    RaisePropertyChanged("Status");
                }
            }
        }
        public double ClPrice {
            get { return _clPrice; }
            set {
                if (_clPrice != value) {
                    _clPrice = value;
                    RaisePropertyChanged("ClPrice");
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event only when at least one handler is attached. Each change allocates new
        /// event args carrying the name passed by the setter.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
