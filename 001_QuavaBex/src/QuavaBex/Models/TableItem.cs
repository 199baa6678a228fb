/*
 * Bindable row of a level-based order table. Each property setter stores the value and raises
 * PropertyChanged only when it differs, so a bound UI refreshes only on real changes. CheckLevels
 * compares the current price with the level, activation price and cancel threshold of a buy or
 * sell row and returns a Sended code. IsSended looks only at the attached order's status.
 * Operation must equal Config.BUY or Config.SELL for CheckLevels to act, and the Order field is a
 * plain field that raises no notification.
 */
using RiskMan.Models;
using System.ComponentModel;
using TheControllerRisk.Settings;

namespace QuavaBex.Models
{
    public class TableItem:INotifyPropertyChanged
    {
        /// <summary>
        /// Running flag; StopItem.Checking only matches rows where it is true.
        /// </summary>
        public bool isRun
        {
            get
            {
                return _isRun;
            }
            set
            {
                // Every setter follows this pattern and skips notification when the value is
                // unchanged. For doubles, NaN never equals itself, so assigning NaN raises the
                // event every time.
                if (_isRun != value)
                {
                    _isRun = value;
                    this.RaisePropertyChanged("isRun");
                }
            }
        }
        private bool _isRun;

        public string ClientCode { 

            get
            {
                return _ClientCode;
            }
            set
            {
                if (_ClientCode != value)
                {
                    _ClientCode = value;
                    this.RaisePropertyChanged("ClientCode");
                }
            }
        }
        private string _ClientCode;

        public string Account
        {
            get
            {
                return _Account;
            }
            set
            {
                if (_Account != value)
                {
                    _Account = value;
                    this.RaisePropertyChanged("Account");
                }
            }
        }
        private string _Account;

        public string Seccode
        {
            get
            {
                return _Seccode;
            }
            set
            {
                if (_Seccode != value)
                {
                    _Seccode = value;
                    this.RaisePropertyChanged("Seccode");
                }
            }
        }
        private string _Seccode;

        /// <summary>
        /// Current instrument price; CheckLevels compares it with Level, PriceActivated and
        /// OtstCancel.
        /// </summary>
        public double Price
        {
            get
            {
                return _Price;
            }
            set
            {
                if (_Price != value)
                {
                    _Price = value;
                    this.RaisePropertyChanged("Price");
                }
            }
        }
        private double _Price;

        /// <summary>
        /// Trigger level: a buy row sends when the price is at or below it, a sell row when the
        /// price is at or above it.
        /// </summary>
        public double Level
        {
            get
            {
                return _Level;
            }
            set
            {
                if (_Level != value)
                {
                    _Level = value;
                    this.RaisePropertyChanged("Level");
                }
            }
        }
        private double _Level;


        

        public int CountWorked
        {
            get
            {
                return _CountWorked;
            }
            set
            {
                if (_CountWorked != value)
                {
                    _CountWorked = value;
                    this.RaisePropertyChanged("CountWorked");
                }
            }
        }
        private int _CountWorked;


        public int CurWorkedLevel
        {
            get
            {
                return _CurWorkedLevel;
            }
            set
            {
                if (_CurWorkedLevel != value)
                {
                    _CurWorkedLevel = value;
                    this.RaisePropertyChanged("CurWorkedLevel");
                }
            }
        }
        private int _CurWorkedLevel;

        /// <summary>
        /// Cancel threshold: a buy row cancels when the price rises above it, a sell row when the
        /// price falls below it, unless the send condition matched first.
        /// </summary>
        public double OtstCancel
        {
            get
            {
                return _OtstCancel;
            }
            set
            {
                if (_OtstCancel != value)
                {
                    _OtstCancel = value;
                    this.RaisePropertyChanged("OtstCancel");
                }
            }
        }
        private double _OtstCancel;

        /// <summary>
        /// Compared by string value with Config.BUY and Config.SELL; any other value makes
        /// CheckLevels return NULL.
        /// </summary>
        public string Operation
        {
            get
            {
                return _Operation;
            }
            set
            {
                if (_Operation != value)
                {
                    _Operation = value;
                    this.RaisePropertyChanged("Operation");
                }
            }
        }
        private string _Operation;

        public double Otstup
        {
            get
            {
                return _Otstup;
            }
            set
            {
                if (_Otstup != value)
                {
                    _Otstup = value;
                    this.RaisePropertyChanged("Otstup");
                }
            }
        }
        private double _Otstup;

        public double Volume
        {
            get
            {
                return _Volume;
            }
            set
            {
                if (_Volume != value)
                {
                    _Volume = value;
                    this.RaisePropertyChanged("Volume");
                }
            }
        }
        private double _Volume;

        /// <summary>
        /// Stored as a double here, whereas StopItem keeps its own balance as an int.
        /// </summary>
        public double CurOstatok
        {
            get
            {
                return _CurOstatok;
            }
            set
            {
                if (_CurOstatok != value)
                {
                    _CurOstatok = value;
                    this.RaisePropertyChanged("CurOstatok");
                }
            }
        }
        private double _CurOstatok;

        /// <summary>
        /// Strict lower bound for a buy send and strict upper bound for a sell send in CheckLevels;
        /// StopItem.Checking also requires it to be nonzero.
        /// </summary>
        public double PriceActivated
        {
            get
            {
                return _PriceActivated;
            }
            set
            {
                if (_PriceActivated != value)
                {
                    _PriceActivated = value;
                    this.RaisePropertyChanged("PriceActivated");
                }
            }
        }
        private double _PriceActivated;

        /// <summary>
        /// Must be nonzero, together with PriceActivated and Profit, for StopItem.Checking to match
        /// this row.
        /// </summary>
        public double PricePerformed
        {
            get
            {
                return _PricePerformed;
            }
            set
            {
                if (_PricePerformed != value)
                {
                    _PricePerformed = value;
                    this.RaisePropertyChanged("PricePerformed");
                }
            }
        }
        private double _PricePerformed;

        /// <summary>
        /// Must be nonzero for StopItem.Checking to match this row.
        /// </summary>
        public double Profit
        {
            get
            {
                return _Profit;
            }
            set
            {
                if (_Profit != value)
                {
                    _Profit = value;
                    this.RaisePropertyChanged("Profit");
                }
            }
        }
        private double _Profit;


        public double PrevPrice
        {
            get
            {
                return _PrevPrice;
            }
            set
            {
                if (_PrevPrice != value)
                {
                    _PrevPrice = value;
                    this.RaisePropertyChanged("PrevPrice");
                }
            }
        }
        private double _PrevPrice;


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Checks for subscribers first, because invoking an event with no handlers attached would
        /// throw.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Order sent for this row; IsSended treats null as not yet sent, and StopItem.IsSend sets
        /// it to null after the linked order executes.
        /// </summary>
        public OrderModel Order;


        /// <summary>
        /// Send checks come before cancel checks, so a price meeting both returns SENDING. Buy
        /// example with Level 100, PriceActivated 95 and OtstCancel 105: price 98 gives SENDING,
        /// 106 gives CANCEL, and both 102 and 94 give WAITING.
        /// </summary>
        public Sended CheckLevels()
        {
            var send = Sended.NULL;

            if (_Operation == Config.BUY)//КУПЛЯ
            {
                //Условие срабатывания открытия заявки на покупку 
                // Если цена инструмента меньше или равно цене уровня, записанного в колонки,
                //то отправляем в торговую систему заявку//
                if (_Price <= _Level && _Price > _PriceActivated)
                {
                    send = Sended.SENDING;
                    return send;
                }
                //Если цена инструмента больше, то отменяем заявку
                if (_Price > _OtstCancel)
                {
                    send = Sended.CANCEL;
                    return send;
                }

                send = Sended.WAITING;
                return send;
            }

            // Mirror of the buy case. Sell example with Level 100, PriceActivated 105 and
            // OtstCancel 95: price 102 gives SENDING, 94 gives CANCEL, and both 98 and 106 give
            // WAITING.
            if (_Operation == Config.SELL)//ПРОДАЖА
            {
                //Условие срабатывания открытия заявки на продажу 
                // Если цена инструмента больше или равно цене уровня, записанного в колонки,
                //то отправляем в торговую систему заявку//
                if (_Price >= _Level && _Price < _PriceActivated)
                {
                    send = Sended.SENDING;
                    return send;
                }
                //Если цена инструмента меньше, то отменяем заявку
                if (_Price < _OtstCancel)
                {
                    send = Sended.CANCEL;
                    return send;
                }

                send = Sended.WAITING;
                return send;
            }

            // Reached only when Operation is neither the buy nor the sell string.
            return send;
        }

        /// <summary>
        /// A missing or cancelled order means the order should be sent again; any other status,
        /// including active or performed, means wait.
        /// </summary>
        public Sended IsSended()
        {
            var sended = Sended.NULL;
            if (Order != null)
            {
                if (Order.Status == Config.CANCEL)
                {
                    sended = Sended.SENDING;
                    return sended;
                }
                else
                {
                    sended = Sended.WAITING;
                    return sended;
                }
            }
            else
            {
                sended = Sended.SENDING;
                return sended;
            }

        }

    }
}
