/*
 * Holds one set of money and deal limits for an account and client code, as a record that can be
 * bound to a view and saved. It carries a selection flag, the account and client code with their
 * candidate lists, a run flag, and double and int limit fields. Each setter stores a new value
 * only when it differs from the old one and then raises PropertyChanged with the property's name.
 * The ISerializable pair writes and reads the same fifteen string keys, so a saved object comes
 * back with every property restored by name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Runtime.Serialization;

namespace RiskMan.DataClass.Models
{
    /// <summary>
    /// With ISerializable, the formatter calls GetObjectData to write and the (SerializationInfo,
    /// StreamingContext) constructor to read, instead of copying fields on its own.
    /// </summary>
    [Serializable]
    public class LimitMoneyAndDealsModel : ISerializable, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the event to a local before the null check, so a handler removed between the
        /// check and the call cannot leave a null delegate to invoke.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region Properties

        private bool _check;
        public bool Check
        {
            get { return _check; }
            set
            {
                // The guard means assigning the current value again raises no notification; only a
                // real change reaches bound views.
                if (_check != value)
                {
                    _check = value;
                    this.RaisePropertyChanged("Check");
                }
            }
        }

        private string _Account;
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

        /// <summary>
        /// List setters compare by reference: adding to or removing from the same list instance
        /// raises nothing, and only assigning a different list notifies.
        /// </summary>
        private List<string> _AccountList;
        public List<string> AccountList
        {
            get
            {
                return _AccountList;
            }
            set
            {
                if (_AccountList != value)
                {
                    _AccountList = value;
                    this.RaisePropertyChanged("AccountList");
                }
            }
        }

        private string _ClientCode;
        public string ClientCode
        {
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

        private List<string> _ClientCodeList;
        public List<string> ClientCodeList
        {
            get
            {
                return _ClientCodeList;
            }
            set
            {
                if (_ClientCodeList != value)
                {
                    _ClientCodeList = value;
                    this.RaisePropertyChanged("ClientCodeList");
                }
            }
        }

        private bool _isRun;
        public bool IsRun
        {
            get
            {
                return _isRun;
            }
            set
            {
                if (_isRun != value)
                {
                    _isRun = value;
                    this.RaisePropertyChanged("IsRun");
                }
            }
        }

        private double _limitMoney;
        public double LimitMoney
        {
            get
            {
                return _limitMoney;
            }
            set
            {
                // Double comparison with != is true for NaN against NaN, so assigning NaN raises
                // PropertyChanged every time, even if the field already holds NaN.
                if (_limitMoney != value)
                {
                    _limitMoney = value;
                    this.RaisePropertyChanged("LimitMoney");
                }
            }
        }

        /// <summary>
        /// The property, its notification string and its serialization key are all spelled
        /// LimiMoneyType, so bindings and stored data must use that exact spelling.
        /// </summary>
        private string _limiMoneyType;
        public string LimiMoneyType
        {
            get
            {
                return _limiMoneyType;
            }
            set
            {
                if (_limiMoneyType != value)
                {
                    _limiMoneyType = value;
                    RaisePropertyChanged("LimiMoneyType");
                }
            }
        }

        private int _limitDeals;
        public int LimitDeals
        {
            get
            {
                return _limitDeals;
            }
            set
            {
                if (_limitDeals != value)
                {
                    _limitDeals = value;
                    RaisePropertyChanged("LimitDeals");
                }
            }
        }

        private int _seriesLossDeals;
        public int SeriesLossDeals
        {
            get
            {
                return _seriesLossDeals;
            }
            set
            {
                if (_seriesLossDeals != value)
                {
                    _seriesLossDeals = value;
                    RaisePropertyChanged("SeriesLossDeals");
                }
            }
        }

        private int _timePause;
        public int TimePause
        {
            get
            {
                return _timePause;
            }
            set
            {
                if (_timePause != value)
                {
                    _timePause = value;
                    RaisePropertyChanged("TimePause");
                }
            }
        }

        private double _lossAtInterval;
        public double LossAtInterval
        {
            get
            {
                return _lossAtInterval;
            }
            set
            {
                if (_lossAtInterval != value)
                {
                    _lossAtInterval = value;
                    RaisePropertyChanged("LossAtInterval");
                }
            }
        }

        private int _interval;
        public int Interval
        {
            get
            {
                return _interval;
            }
            set
            {
                if (_interval != value)
                {
                    _interval = value;
                    RaisePropertyChanged("Interval");
                }
            }
        }

        private int _dealsLossAtPeriod;
        public int DealsLossAtPeriod
        {
            get
            {
                return _dealsLossAtPeriod;
            }
            set
            {
                if (_dealsLossAtPeriod != value)
                {
                    _dealsLossAtPeriod = value;
                    RaisePropertyChanged("DealsLossAtPeriod");
                }
            }
        }

        private int _periodLossDeals;
        public int PeriodLossDeals
        {
            get
            {
                return _periodLossDeals;
            }
            set
            {
                if (_periodLossDeals != value)
                {
                    _periodLossDeals = value;
                    RaisePropertyChanged("PeriodLossDeals");
                }
            }
        }

        #endregion
        
        /// <summary>
        /// Leaves strings and lists null, numbers zero and both flags false until the caller sets
        /// them.
        /// </summary>
        public LimitMoneyAndDealsModel()
        {
        }

        /// <summary>
        /// Restores through the public setters; no handler can be subscribed yet, so no
        /// PropertyChanged fires. Each GetX call throws SerializationException if its key is
        /// absent, so a stream must carry all fifteen keys.
        /// </summary>
        public LimitMoneyAndDealsModel(SerializationInfo info, StreamingContext context)
        {
            this.Check = info.GetBoolean("Check");
            this.Account = info.GetString("Account");
            // GetValue returns object, so the stored list is cast back to List<string> and becomes
            // the new AccountList instance.
            this.AccountList = (List<string>)info.GetValue("AccountList", typeof(List<string>));
            this.ClientCode = info.GetString("ClientCode");
            this.ClientCodeList = (List<string>)info.GetValue("ClientCodeList", typeof(List<string>));
            this.IsRun = info.GetBoolean("IsRun");

            // Reads are looked up by key, not by position, so their order here need not match the
            // order in GetObjectData.
            this.LimitMoney = info.GetDouble("LimitMoney");
            this.LimiMoneyType = info.GetString("LimiMoneyType");
            this.LimitDeals = info.GetInt32("LimitDeals");
            this.SeriesLossDeals = info.GetInt32("SeriesLossDeals");
            this.TimePause = info.GetInt32("TimePause");
            this.LossAtInterval = info.GetDouble("LossAtInterval");
            this.Interval = info.GetInt32("Interval");
            this.DealsLossAtPeriod = info.GetInt32("DealsLossAtPeriod");
            this.PeriodLossDeals = info.GetInt32("PeriodLossDeals");
        }

        /// <summary>
        /// Writes every property under its own name; any key added here must also be read in the
        /// constructor above, and the reverse.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Check", this.Check);
            info.AddValue("Account", this.Account);
            info.AddValue("AccountList", this.AccountList);
            info.AddValue("ClientCode", this.ClientCode);
            info.AddValue("ClientCodeList", this.ClientCodeList);
            info.AddValue("IsRun", this.IsRun);

            info.AddValue("LimitMoney", this.LimitMoney);
            info.AddValue("LimiMoneyType", this.LimiMoneyType);
            info.AddValue("LimitDeals", this.LimitDeals);
            info.AddValue("SeriesLossDeals", this.SeriesLossDeals);
            info.AddValue("TimePause", this.TimePause);
            info.AddValue("LossAtInterval", this.LossAtInterval);
            info.AddValue("Interval", this.Interval);
            info.AddValue("DealsLossAtPeriod", this.DealsLossAtPeriod);
            info.AddValue("PeriodLossDeals", this.PeriodLossDeals);
        }
    }
}
