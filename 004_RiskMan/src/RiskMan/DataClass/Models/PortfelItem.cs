/*
 * Holds two model classes for risk data. PortfelItem is a plain container of per-client portfolio
 * figures: string identifiers and double amounts, each behind a property whose setter stores a
 * value only when it differs and raises no notification. LimitStockModel holds one stock-limit
 * entry. Each of its properties raises PropertyChanged with its own name, and only when the stored
 * value actually changes. It also implements ISerializable: GetObjectData writes every property
 * under a string key, and the matching constructor reads the same keys back, so the two key lists
 * must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Text;
using RiskMan.DataClass;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace RiskMan.DataClass.Models
{
    /// <summary>
    /// Has no logic of its own; other code fills and reads these values. Because it does not
    /// implement INotifyPropertyChanged, WPF bindings to an instance are not told when a setter
    /// changes a value.
    /// </summary>
    public class PortfelItem
    {

        /// <summary>
        /// String fields stay null until something assigns them; nothing here supplies a default.
        /// </summary>
        private string _Firm;

        public string Firm
        {
            get { return _Firm; }
            // The inequality check only skips assigning an equal value; since no event follows,
            // callers see the same result whether or not the assignment happens.
            set { if (_Firm != value) _Firm = value; }
        }
        private string _CodeClient;

        public string CodeClient
        {
            get { return _CodeClient; }
            set { if (_CodeClient != value) _CodeClient = value; }
        }
        private string _BigestLevelRisk;

        public string BigestLevelRisk
        {
            get { return _BigestLevelRisk; }
            set { if (_BigestLevelRisk != value) _BigestLevelRisk = value; }
        }
         
        private string _TypeClient;

        public string TypeClient
        {
            get { return _TypeClient; }
            set { if (_TypeClient != value) _TypeClient = value; }
        }
        private string _SrochAccount;

        public string SrochAccount
        {
            get { return _SrochAccount; }
            set { if (_SrochAccount != value) _SrochAccount = value; }
        }

        /// <summary>
        /// Double fields start at 0.0, so a fresh item reports zero for every amount rather than an
        /// unset marker.
        /// </summary>
        private double _EnterActive;

        public double EnterActive
        {
            get { return _EnterActive; }
            // != on double compares exactly, so 0.1 + 0.2 and 0.3 count as different and the new
            // value is stored. NaN never equals itself, so assigning NaN always stores it.
            set { if (_EnterActive != value) _EnterActive = value; }
        }

        private double _Laverage;

        public double Laverage
        {
            get { return _Laverage; }
            set { if (_Laverage != value) _Laverage = value; }
        }

        
        private double _EnterLimite;

        public double EnterLimite
        {
            get { return _EnterLimite; }
            set { if (_EnterLimite != value) _EnterLimite = value; }
        }
        /// <summary>
        /// Like the amounts above, these are only stored here and never derived from one another;
        /// any relation between them has to be kept by the code that sets them.
        /// </summary>
        private double _Short;

        public double Short
        {
            get { return _Short; }
            set { if (_Short != value) _Short = value; }
        }
        private double _Long;

        public double Long
        {
            get { return _Long; }
            set { if (_Long != value) _Long = value; }
        }
        private double _LongMO;

        public double LongMO
        {
            get { return _LongMO; }
            set { if (_LongMO != value) _LongMO = value; }
        }
        private double _LongO;

        public double LongO
        {
            get { return _LongO; }
            set { if (_LongO != value) _LongO = value; }
        }


        /// <summary>
        /// Current-state figures sit alongside the entry figures above as separate fields; nothing
        /// in this class recomputes one from the other.
        /// </summary>
        private double _CurrentActives;

        public double CurrentActives
        {
            get { return _CurrentActives; }
            set { if (_CurrentActives != value) _CurrentActives = value; }
        }

        private double _CurrentLaverage;

        public double CurrentLaverage
        {
            get { return _CurrentLaverage; }
            set { if (_CurrentLaverage != value) _CurrentLaverage = value; }
        }
        private double _LevelMarga;

        public double LevelMarga
        {
            get { return _LevelMarga; }
            set { if (_LevelMarga != value) _LevelMarga = value; }
        }


        private double _CurrentLimite;

        public double CurrentLimite
        {
            get { return _CurrentLimite; }
            set { if (_CurrentLimite != value) _CurrentLimite = value; }
        }

        private double _DostCurrentLimite;

        public double DostCurrentLimite
        {
            get { return _DostCurrentLimite; }
            set { if (_DostCurrentLimite != value) _DostCurrentLimite = value; }
        }

        /// <summary>
        /// The block amounts are independent fields; SummBlock further down is not summed from them
        /// inside this class.
        /// </summary>
        private double _BlockBuy;

        public double BlockBuy
        {
            get { return _BlockBuy; }
            set { if (_BlockBuy != value) _BlockBuy = value; }
        }

        private double _BlockBuyMo;

        public double BlockBuyMo
        {
            get { return _BlockBuyMo; }
            set { if (_BlockBuyMo != value) _BlockBuyMo = value; }
        }
        private double _BlockBuyO;

        public double BlockBuyO
        {
            get { return _BlockBuyO; }
            set { if (_BlockBuyO != value) _BlockBuyO = value; }
        }
        private double _BlockBuyNoMarge;

        public double BlockBuyNoMarge
        {
            get { return _BlockBuyNoMarge; }
            set { if (_BlockBuyNoMarge != value) _BlockBuyNoMarge = value; }
        }

        private double _BlockSell;

        public double BlockSell
        {
            get { return _BlockSell; }
            set { if (_BlockSell != value) _BlockSell = value; }
        }

        /// <summary>
        /// Starts at 0.0 like every other amount; reading it before it is assigned gives zero, not
        /// an error.
        /// </summary>
        private double _EnterSredstva;

        public double EnterSredstva
        {
            get { return _EnterSredstva; }
            set { if (_EnterSredstva != value) _EnterSredstva = value; }
        }

        private double _CurrentSredstva;

        public double CurrentSredstva
        {
            get { return _CurrentSredstva; }
            set { if (_CurrentSredstva != value) _CurrentSredstva = value; }
        }
        private double _ProfitLoss;


        public double ProfitLoss
        {
            get { return _ProfitLoss; }
            set { if (_ProfitLoss != value) _ProfitLoss = value; }
        }
        private double _PersentChange;


        public double PersentChange
        {
            get { return _PersentChange; }
            set { if (_PersentChange != value) _PersentChange = value; }
        }

        private double _OnBuy;

        public double OnBuy
        {
            get { return _OnBuy; }
            set { if (_OnBuy != value) _OnBuy = value; }
        }
        private double _OnSell;

        public double OnSell
        {
            get { return _OnSell; }
            set { if (_OnSell != value) _OnSell = value; }
        }

        private double _OnBuyNoMarge;

        public double OnBuyNoMarge
        {
            get { return _OnBuyNoMarge; }
            set { if (_OnBuyNoMarge != value) _OnBuyNoMarge = value; }
        }
        private double _OnBuyObesp;

        public double OnBuyObesp
        {
            get { return _OnBuyObesp; }
            set { if (_OnBuyObesp != value) _OnBuyObesp = value; }
        }
        /// <summary>
        /// Same store-if-different pattern as the rest; no rounding or range check is applied to
        /// the value.
        /// </summary>
        private double _GOPositions;

        public double GOPositions
        {
            get { return _GOPositions; }
            set { if (_GOPositions != value) _GOPositions = value; }
        }
        private double _GOOrders;

        public double GOOrders
        {
            get { return _GOOrders; }
            set { if (_GOOrders != value) _GOOrders = value; }
        }
        private double _VariableMarg;

        public double VariableMarg
        {
            get { return _VariableMarg; }
            set { if (_VariableMarg != value) _VariableMarg = value; }
        }
        private double _ActivedOnGO;

        public double ActivedOnGO
        {
            get { return _ActivedOnGO; }
            set { if (_ActivedOnGO != value) _ActivedOnGO = value; }
        }

        /// <summary>
        /// Another stored-only total; it is not calculated from the neighbouring fields here.
        /// </summary>
        private double _SummMoneyOstatoc;

        public double SummMoneyOstatoc
        {
            get { return _SummMoneyOstatoc; }
            set { if (_SummMoneyOstatoc != value) _SummMoneyOstatoc = value; }
        }

        private double _SummBlock;

        public double SummBlock
        {
            get { return _SummBlock; }
            set { if (_SummBlock != value) _SummBlock = value; }
        }

        /// <summary>
        /// Kept as a single string; this class neither parses nor validates its content.
        /// </summary>
        private string _ParametersRaschet;

        public string ParametersRaschet
        {
            get { return _ParametersRaschet; }
            set { if (_ParametersRaschet != value) _ParametersRaschet = value; }
        }
    }
    
    /// <summary>
    /// With [Serializable] plus ISerializable, the formatter calls GetObjectData and the
    /// (SerializationInfo, StreamingContext) constructor instead of copying the fields itself.
    /// </summary>
    [Serializable]
    public class LimitStockModel : ISerializable, INotifyPropertyChanged
    {
        private bool _check;

        public bool Check
        {
            get { return _check; }
            // Setting Check to true twice in a row raises PropertyChanged once, because the second
            // assignment finds an equal value.
            set
            {
                if (_check != value)
                {
                    _check = value;

                    RaisePropertyChanged("Check");
                }
            }
        }

        /// <summary>
        /// Backing field for Account; its property is declared further down.
        /// </summary>
        private string _Account;

        private DateTime _startTimeClose;

        /// <summary>
        /// DateTime != compares ticks only and ignores Kind, so a Local and a Utc value with the
        /// same ticks count as equal and raise nothing.
        /// </summary>
        public DateTime StartTimeClose
        {
            get { return _startTimeClose; }
            set
            {
                if (_startTimeClose != value)
                {
                    _startTimeClose = value;

                    RaisePropertyChanged("StartTimeClose");
                }
            }
        }
        private DateTime _endTimeClose;

        public DateTime EndTimeClose
        {
            get { return _endTimeClose; }
            set { 
                if (_endTimeClose != value)
                {
                _endTimeClose = value;
                
                    RaisePropertyChanged("EndTimeClose");
                }
            }
        }



        public string Account
        {
            get { return _Account; }
            set
            {
                if (_Account != value)
                {
                    _Account = value;

                    RaisePropertyChanged("Account");
                }
            }
        }
        /// <summary>
        /// Backing fields for the properties below; strings and lists start null, ints 0, bools
        /// false and DateTime MinValue.
        /// </summary>
        private List<string> _AccountList;
        private bool _isRun;
        
        private string _ClientCode;
        private List<string> _ClientCodeList;
        private bool _isAllowClose;

        private string _Seccode;
        private string _regim;
        private List<string> _SeccodeList;
        private int _currentPos;
        private int _limitStock;
        private string _status;
        private int _ID;
        private DateTime _timeSend;


        /// <summary>
        /// Lists are compared by reference. Assigning a new list with the same contents raises
        /// AccountList; calling Add or Remove on the current list raises nothing, because
        /// List&lt;string&gt; has no change notification.
        /// </summary>
        public List<string> AccountList
        {
            get { return _AccountList; }
            set
            {
                if (_AccountList != value)
                {
                    _AccountList = value;

                    RaisePropertyChanged("AccountList");
                }
            }
        }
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
        
        /// <summary>
        /// Notifies under the name "IsAllowClose", which must match the property name for bindings
        /// to pick up the change.
        /// </summary>
        public bool IsAllowClose
        {
            get { return _isAllowClose; }
            set
            {
                if (_isAllowClose != value)
                {
                    _isAllowClose = value;

                    RaisePropertyChanged("IsAllowClose");
                }
            }
        }
        public string Seccode
        {
            get { return _Seccode; }
            set { if (_Seccode != value)
            {
                _Seccode = value;

                RaisePropertyChanged("Seccode");
            }
            }
        }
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
        /// <summary>
        /// CurrentPos and LimitStock are separate ints; this class sets neither from the other.
        /// </summary>
        public int CurrentPos
        {
            get { return _currentPos; }
            set { if (_currentPos != value)
            {
                _currentPos = value;

                RaisePropertyChanged("CurrentPos");
            }
            }
        }
        public int LimitStock
        {
            get { return _limitStock; }
            set { if (_limitStock != value)
            {
                _limitStock = value;

                RaisePropertyChanged("LimitStock");
            }
            }
        }
        public bool IsRun
        {
            get { return _isRun; }
            set { if (_isRun != value)
            {
                _isRun = value;

                RaisePropertyChanged("IsRun");
            }
            }
        }
        public string Regim
        {
            get { return _regim; }
            set
            {
                if (_regim != value)
                {
                    _regim = value;

                    RaisePropertyChanged("Regim");
                }
            }
        }
        /// <summary>
        /// Status is a free string here, not the StatusEnum type.
        /// </summary>
        public string Status
        {
            get { return _status; }
            set { if (_status != value)
            {
                _status = value;

                RaisePropertyChanged("Status");
            }
            }
        }

        /// <summary>
        /// ID is stored and serialized like any other value; nothing here makes it unique.
        /// </summary>
        public int ID
        {
            get { return _ID; }
            set {
                if (_ID != value)
                {
                    _ID = value;

                    RaisePropertyChanged("ID");
                }
            }
        }
        public DateTime TimeSend
        {
            get { return _timeSend; }
            set { if (_timeSend != value)
            {
                _timeSend = value;

                RaisePropertyChanged("TimeSend");
            }
            }
        }


        #region Serialize

        /// <summary>
        /// Stays null until a handler subscribes, which is why RaisePropertyChanged tests it first.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Property names are passed as literal strings, so renaming a property also needs its
        /// literal changed; otherwise listeners are told about a name that no longer exists.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }


        /// <summary>
        /// Leaves every field at its default: null strings and lists, false, 0 and
        /// DateTime.MinValue.
        /// </summary>
        public LimitStockModel()
        {
            
        }

        /// <summary>
        /// Restores through the property setters. No handler can be subscribed to an object still
        /// being built, so no notification goes out. SerializationInfo throws
        /// SerializationException for any key that was not written.
        /// </summary>
        public LimitStockModel(SerializationInfo info, StreamingContext context)
        {
            Check = info.GetBoolean("Check");
            Account = info.GetString("Account");
            // GetValue returns object, so each list is cast back to List<string>.
            AccountList = (List<string>)info.GetValue("AccountList", typeof(List<string>));
            ClientCode = info.GetString("ClientCode");
            ClientCodeList = (List<string>)info.GetValue("ClientCodeList", typeof(List<string>));
            Seccode = info.GetString("Seccode");
            SeccodeList = (List<string>)info.GetValue("SeccodeList", typeof(List<string>));
            CurrentPos = info.GetInt32("CurrentPos");
            LimitStock = info.GetInt32("LimitStock");
            IsRun = info.GetBoolean("IsRun");
            Regim = info.GetString("Regim");
            IsAllowClose = info.GetBoolean("IsAllowClose");
            Status = info.GetString("Status");
            ID = info.GetInt32("ID");
            TimeSend = info.GetDateTime("TimeSend");
            StartTimeClose = info.GetDateTime("StartTimeClose");
            EndTimeClose = info.GetDateTime("EndTimeClose");


        }


        /// <summary>
        /// Writes every property under its own name. Lookup on read is by name, so the order here
        /// need not match the constructor's.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Check", Check);
            info.AddValue("Account", Account);
            info.AddValue("AccountList", AccountList);
            info.AddValue("ClientCode", ClientCode);
            info.AddValue("ClientCodeList", ClientCodeList);
            info.AddValue("Seccode", Seccode);
            info.AddValue("SeccodeList", SeccodeList);
            info.AddValue("CurrentPos", CurrentPos);
            info.AddValue("LimitStock", LimitStock);
            info.AddValue("IsRun", IsRun);
            info.AddValue("Regim", Regim);
            // Writes the field directly; this is the same value the IsAllowClose getter returns.
            info.AddValue("IsAllowClose", _isAllowClose);
            info.AddValue("Status", Status);
            info.AddValue("ID", ID);
            info.AddValue("TimeSend", TimeSend);
            info.AddValue("StartTimeClose", StartTimeClose);
            info.AddValue("EndTimeClose", EndTimeClose);
        }

        #endregion
    }

}
