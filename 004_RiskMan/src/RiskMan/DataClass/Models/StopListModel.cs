/*
 * Holds one row of a stop list for code that listens through INotifyPropertyChanged: every
 * property setter stores the new value and calls RaisePropertyChanged only when the value differs
 * from the stored one. Persistence goes through ISerializable. GetObjectData writes all 22
 * properties under their own names, and the (SerializationInfo, StreamingContext) constructor
 * reads the same names back through the setters. The two option lists for stop type and
 * calculation type start out filled from Settings.cfg. A deserialized instance replaces them with
 * whatever list was stored.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Text;
using TheControllerRisk;
namespace RiskMan.DataClass.Models
{
    /// <summary>
    /// The attribute is required alongside ISerializable, because serialization formatters refuse
    /// types not marked serializable before they ever call GetObjectData or the serialization
    /// constructor.
    /// </summary>
    [Serializable]
    public class StopListModel : INotifyPropertyChanged, ISerializable
    {
        private bool _check;
        public bool Check
        {
            get { return _check; }
            set
            {
                // Every setter below uses this same guard. Assigning the value already held raises
                // no PropertyChanged, so repeated writes of an unchanged value cause no refresh in
                // subscribers.
                if (_check != value)
                {
                    _check = value;
                    RaisePropertyChanged("Check");
                }
            }
        }

        private string _Account;
        public string Account
        {
            get { return _Account; }
            set
            {
                // String inequality compares contents, not references, so assigning a different
                // string instance with the same text raises no notification.
                if (_Account != value)
                {
                    _Account = value;
                    RaisePropertyChanged("Account");
                }
            }
        }

        private List<string> _AccountList;
        public List<string> AccountList
        {
            get { return _AccountList; }
            set
            {
                // List inequality compares references only. Assigning a new list with identical
                // items still notifies, while adding to or removing from the current list notifies
                // nothing, because the setter is never reached.
                if (_AccountList != value)
                {
                    _AccountList = value;
                    RaisePropertyChanged("AccountList");
                }
            }
        }
        /// <summary>
        /// Backing field for IsStart, whose property is declared further down.
        /// </summary>
        private bool _isStart;

        private string _ClientCode;
        public string ClientCode
        {
            get { return _ClientCode; }
            set
            {
                if (_ClientCode != value)
                {
                    _ClientCode = value;
                    RaisePropertyChanged("ClientCode");
                }
            }
        }

        private List<string> _ClientCodeList;
        public List<string> ClientCodeList
        {
            get { return _ClientCodeList; }
            set
            {
                if (_ClientCodeList != value)
                {
                    _ClientCodeList = value;
                    RaisePropertyChanged("ClientCodeList");
                }
            }
        }

        private string _Seccode;
        public string Seccode
        {
            get { return _Seccode; }
            set
            {
                if (_Seccode != value)
                {
                    _Seccode = value;
                    RaisePropertyChanged("Seccode");
                }
            }
        }
        private string _ClassCode;
        public string ClassCode
        {
            get { return _ClassCode; }
            set
            {
                if (_ClassCode != value)
                {
                    _ClassCode = value;
                    RaisePropertyChanged("ClassCode");
                }
            }
        }

        private List<string> _SeccodeList;
        public List<string> SeccodeList
        {
            get { return _SeccodeList; }
            set
            {
                if (_SeccodeList != value)
                {
                    _SeccodeList = value;
                    RaisePropertyChanged("SeccodeList");
                }
            }
        }

        private int _currentPos;
        public int CurrentPos
        {
            get { return _currentPos; }
            set
            {
                if (_currentPos != value)
                {
                    _currentPos = value;
                    RaisePropertyChanged("CurrentPos");
                }
            }
        }

        private double _currentPrice;
        public double CurrentPrice
        {
            get { return _currentPrice; }
            set
            {
                // Double comparison follows IEEE rules: NaN never equals itself, so assigning NaN
                // notifies on every write, even when NaN is already stored.
                if (_currentPrice != value)
                {
                    _currentPrice = value;
                    RaisePropertyChanged("CurrentPrice");
                }
            }
        }
        public bool IsStart
        {
            get { return _isStart; }
            set
            {
                if (_isStart != value)
                {
                    _isStart = value;
                    RaisePropertyChanged("IsStart");
                }
            }
        }
        
        private string _TypeStop;
        public string TypeStop
        {
            get { return _TypeStop; }
            set
            {
                if (_TypeStop != value)
                {
                    _TypeStop = value;
                    RaisePropertyChanged("TypeStop");
                }
            }
        }

        private string _TypeRasch;
        public string TypeRasch
        {
            get { return _TypeRasch; }
            set
            {
                if (_TypeRasch != value)
                {
                    _TypeRasch = value;
                    RaisePropertyChanged("TypeRasch");
                }
            }
        }

        private double _StopOtst;
        public double StopOtst
        {
            get { return _StopOtst; }
            set
            {
                if (_StopOtst != value)
                {
                    _StopOtst = value;
                    RaisePropertyChanged("StopOtst");
                }
            }
        }

        private double _StopSprd;
        public double StopSprd
        {
            get { return _StopSprd; }
            set
            {
                if (_StopSprd != value)
                {
                    _StopSprd = value;
                    RaisePropertyChanged("StopSprd");
                }
            }
        }

        private double _TakeOtst;
        public double TakeOtst
        {
            get { return _TakeOtst; }
            set
            {
                if (_TakeOtst != value)
                {
                    _TakeOtst = value;
                    RaisePropertyChanged("TakeOtst");
                }
            }
        }

        private double _TakeSprd;
        public double TakeSprd
        {
            get { return _TakeSprd; }
            set
            {
                if (_TakeSprd != value)
                {
                    _TakeSprd = value;
                    RaisePropertyChanged("TakeSprd");
                }
            }
        }

        
        private double _TakePrAc;
        public double TakePrAc
        {
            get { return _TakePrAc; }
            set
            {
                if (_TakePrAc != value)
                {
                    _TakePrAc = value;
                    RaisePropertyChanged("TakePrAc");
                }
            }
        }

        /// <summary>
        /// Public field initialized per instance before any constructor body runs, so instances
        /// never share one list. Assigning the field directly bypasses the TypeStopList setter and
        /// raises no notification. Its first entry is Settings.cfg.UNKNOWN, followed by five other
        /// stop kinds.
        /// </summary>
        public List<string> _TypeStopList = new List<string>()
                                                            {
                                                              Settings.cfg.UNKNOWN,
                                                              Settings.cfg.STOP_LIMIT,
                                                              Settings.cfg.TAKE_PROFIT,
                                                              Settings.cfg.STOP_TAKE_ORDER,
                                                              Settings.cfg.LINKED_ORDER,
                                                              Settings.cfg.TAKE_PROFIT_LIMIT_ORDER
                                                            };
        public List<string> TypeStopList
        {
            get { return _TypeStopList; }
            set
            {
                if (_TypeStopList != value)
                {
                    _TypeStopList = value;
                    RaisePropertyChanged("TypeStopList");
                }
            }
        }

        /// <summary>
        /// Same pattern as _TypeStopList, with three choices for the calculation type and UNKNOWN
        /// first.
        /// </summary>
        public List<string> _TypeRaschList = new List<string>()
                                                             {
                                                               Settings.cfg.UNKNOWN,
                                                               Settings.cfg.VALUT_PRICE,
                                                               Settings.cfg.PERSENT
                                                             };
        public List<string> TypeRaschList
        {
            get { return _TypeRaschList; }
            set
            {
                if (_TypeRaschList != value)
                {
                    _TypeRaschList = value;
                    RaisePropertyChanged("TypeRaschList");
                }
            }
        }

        private double _Lossless;
        public double Lossless
        {
            get { return _Lossless; }
            set
            {
                if (_Lossless != value)
                {
                    _Lossless = value;
                    RaisePropertyChanged("Lossless");
                }
            }
        }
        private double _PriceDeal;
        public double PriceDeal
        {
            get { return _PriceDeal; }
            set
            {
                if (_PriceDeal != value)
                {
                    _PriceDeal = value;
                    RaisePropertyChanged("PriceDeal");
                }
            }
        }
        /// <summary>
        /// Subscribers are not part of the serialized data, because GetObjectData writes only
        /// property values. A deserialized instance therefore starts with no handlers attached.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first means a handler removed on another thread
            // between the null check and the call cannot turn the invocation into a call on null.
            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Leaves all strings and the account, client code and security lists null, numbers at zero
        /// and flags false. Only the two option lists hold their initializer values.
        /// </summary>
        public StopListModel() { }
        /// <summary>
        /// Field initializers have already filled the two option lists at this point, and the
        /// stored lists then overwrite them, even when a stored list is null. Values pass through
        /// the setters, but no handler can be attached yet, so the notifications reach no one.
        /// SerializationInfo throws SerializationException when a requested name is absent, so a
        /// stream written without any one of these keys cannot be loaded.
        /// </summary>
        public StopListModel(SerializationInfo info, StreamingContext context)
        {
            this.Check = info.GetBoolean("Check");
            this.Account = info.GetString("Account");
            this.AccountList = (List<string>)info.GetValue("AccountList", typeof(List<string>));
            this.ClientCode = info.GetString("ClientCode");
            this.ClientCodeList = (List<string>)info.GetValue("ClientCodeList", typeof(List<string>));
            this.Seccode = info.GetString("Seccode");
            this.SeccodeList = (List<string>)info.GetValue("SeccodeList", typeof(List<string>));
            this.TypeStop = info.GetString("TypeStop");
            this.TypeStopList = (List<string>)info.GetValue("TypeStopList", typeof(List<string>));
            this.TypeRasch = info.GetString("TypeRasch");
            this.TypeRaschList = (List<string>)info.GetValue("TypeRaschList", typeof(List<string>));
            this.IsStart = info.GetBoolean("IsStart");
            this.StopOtst = info.GetDouble("StopOtst");
            this.StopSprd = info.GetDouble("StopSprd");
            this.TakeOtst = info.GetDouble("TakeOtst");
            this.TakeSprd = info.GetDouble("TakeSprd");
            this.TakePrAc = info.GetDouble("TakePrAc");
            this.CurrentPos = info.GetInt32("CurrentPos");
            this.CurrentPrice = info.GetDouble("CurrentPrice");
            this.Lossless = info.GetDouble("Lossless");
            this.PriceDeal = info.GetDouble("PriceDeal");
            this.ClassCode = info.GetString("ClassCode");
        }
        /// <summary>
        /// Key names and value types here must match the reads in the serialization constructor
        /// exactly. For example, CurrentPos is added as an int and read back with GetInt32. A new
        /// property therefore needs a line in both places, or it will silently revert to its
        /// default after a round trip.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Check", this.Check);
            info.AddValue("Account", this.Account);
            // The list itself is handed to the formatter, which writes its items, so later changes
            // to the list before the stream is flushed are not guarded against here.
            info.AddValue("AccountList", this.AccountList);
            info.AddValue("ClientCode", this.ClientCode);
            info.AddValue("ClientCodeList", this.ClientCodeList);
            info.AddValue("Seccode", this.Seccode);
            info.AddValue("SeccodeList", this.SeccodeList);
            info.AddValue("TypeStop", this.TypeStop);
            info.AddValue("TypeStopList", this.TypeStopList);
            info.AddValue("TypeRasch", this.TypeRasch);
            info.AddValue("TypeRaschList", this.TypeRaschList);
            info.AddValue("IsStart", this.IsStart);
            info.AddValue("StopOtst", this.StopOtst);
            info.AddValue("StopSprd", this.StopSprd);
            info.AddValue("TakeOtst", this.TakeOtst);
            info.AddValue("TakeSprd", this.TakeSprd);
            info.AddValue("TakePrAc", this.TakePrAc);
            info.AddValue("CurrentPos", this.CurrentPos);
            info.AddValue("CurrentPrice", this.CurrentPrice);
            info.AddValue("Lossless", this.Lossless);
            info.AddValue("PriceDeal", this.PriceDeal);
            // ClassCode is written last, but order is irrelevant, because the constructor looks
            // each value up by name.
            info.AddValue("ClassCode", this.ClassCode);
        }
    }
}
