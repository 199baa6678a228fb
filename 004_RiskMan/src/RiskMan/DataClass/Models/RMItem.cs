/*
 * Models one risk-control row for an account and client code, as a bindable record that can be
 * saved and restored. Most setters store a value only when it changes and then raise
 * PropertyChanged. ConsiderVMND, ComisBlock and RunComicBlock store without notifying. Three
 * choice lists start filled, one from cfg constants and literals, and the selected values start
 * null. The ISerializable pair writes and reads twenty-two keys, including those lists, while the
 * IsShowMessage field is not saved.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Runtime.Serialization;
using RiskMan.DataClass;
using TheControllerRisk.Settings;

namespace RiskMan.DataClass.Models
{
    /// <summary>
    /// The formatter uses GetObjectData and the matching constructor below rather than copying
    /// fields directly.
    /// </summary>
    [Serializable]
    public class RMItem : INotifyPropertyChanged, ISerializable
    {
        public event PropertyChangedEventHandler PropertyChanged;
  
        protected void RaisePropertyChanged(string propertyName)
        {
            // Taking a local copy first keeps the null check and the call on the same delegate
            // instance.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// A plain field, so it raises no PropertyChanged and is not written by GetObjectData;
        /// after deserialization its initializer leaves it false.
        /// </summary>
        public bool IsShowMessage = false;
  


        /// <summary>
        /// These three properties assign without a change check or notification, so a bound control
        /// does not see values set from code until it reads them again.
        /// </summary>
        private bool _considerVMND = false;
        public bool ConsiderVMND { get { return _considerVMND; } set { _considerVMND = value; } }
        private double _comisBlock = 0;
        public double ComisBlock { get { return _comisBlock; } set { _comisBlock = value; } }
        private bool _runComicBlock;
        public bool RunComicBlock { get { return _runComicBlock; } set { _runComicBlock = value; } }
        private bool _checked = false;
        public bool Check
        {
            get
            {
                return _checked;
            }
            set
            {
                if (_checked != value)
                {
                    _checked = value;
                    RaisePropertyChanged("Check");
                }
            }
        }

        private bool _isRun = false;
        /// <summary>
        /// This property is named isRun in lowercase, and the same string is its notification name
        /// and serialization key, so bindings must match that case.
        /// </summary>
        public bool isRun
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
                    RaisePropertyChanged("isRun");
                }
            }
        }

        private bool _isBlock = false;
        public bool IsBlock
        {
            get
            {
                return _isBlock;
            }
            set
            {
                if (_isBlock != value)
                {
                    _isBlock = value;
                    RaisePropertyChanged("IsBlock");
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
                if (_Account !=value )
                {
                    _Account = value;
                    RaisePropertyChanged("Account");
                }
            } 
        }

        private double _profitBlock;
        public double ProfitBlock { 
            get
            {
                return _profitBlock;
            }
            set
            {
                if (_profitBlock !=value)
                {
                    _profitBlock = value;
                    RaisePropertyChanged("ProfitBlock");
                }
            }
        }



        /// <summary>
        /// Compared by reference: changing the contents of the current list raises nothing.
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
                    RaisePropertyChanged("AccountList");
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
                    RaisePropertyChanged("ClientCode");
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
                    RaisePropertyChanged("ClientCodeList");
                }
            }
        }

        private int _kGO;
        public int kGO
        {
            get
            {
                return _kGO;
            }
            set
            {
                if (_kGO != value)
                {
                    _kGO = value;
                    RaisePropertyChanged("kGO");
                }
            }
        }

        /// <summary>
        /// Starts with cfg.UNKNOWN followed by three mode constants; Variable itself starts null
        /// and is not preset to any entry.
        /// </summary>
        private List<string> _VariableList = new List<string>() { cfg.UNKNOWN, cfg.MODE_0, cfg.MODE_1, cfg.MODE_2 };

        private string _Variable;
        public string Variable
        {
            get
            {
                return _Variable;
            }
            set
            { 
                if (_Variable !=value)
                {
                    _Variable = value;
                    RaisePropertyChanged("Variable");
                }
            }
        }

        public List<string> VariableList
        {
            get
            {
                return _VariableList;
            }
            set
            {
                if (_VariableList!=value)
                {
                    _VariableList = value;
                    RaisePropertyChanged("VariableList");
                }
            }
        }

        private double _DrowDown;
        public double DrowDown
        {
            get
            { 
                return _DrowDown;
            }
            set
            {
                if (_DrowDown != value)
                {
                    _DrowDown = value;
                    RaisePropertyChanged("DrowDown");
                }
            }
        }

        /// <summary>
        /// Choices for TypeRasch are cfg.UNKNOWN, cfg.PERSENT and cfg.RUB; TypeRasch starts null.
        /// </summary>
        private List<string> _TypeRaschList = new List<string>() { cfg.UNKNOWN, cfg.PERSENT, cfg.RUB };
        private string _TypeRasch;
        public string TypeRasch
        {
            get
            {
                return _TypeRasch;
            }
            set
            {
                if (_TypeRasch != value)
                {
                    _TypeRasch = value;
                    RaisePropertyChanged("TypeRasch");
                }
            }
        }

        public List<string> TypeRaschList
        {
            get
            {
                return _TypeRaschList;
            }
            set
            {
                if (_TypeRaschList != value)
                {
                    _TypeRaschList = value;
                    RaisePropertyChanged("TypeRaschList");
                }
            }
        }


        /// <summary>
        /// Two entries are literal strings, not cfg constants, so a TypeEnterLimite value picked
        /// from this list equals one of those literals.
        /// </summary>
        private List<string> _TypeEnterLimiteList = new List<string>() { cfg.UNKNOWN, "Обычный", "Трейлинг профит" };
        private string _TypeEnterLimite;
        public string TypeEnterLimite
        {
            get
            {
                return _TypeEnterLimite;
            }
            set
            {
                if (_TypeEnterLimite !=value)
                {
                    _TypeEnterLimite = value;
                    RaisePropertyChanged("TypeEnterLimite");
                }
            }
        }

        public List<string> TypeEnterLimiteList
        {
            get
            {
                return _TypeEnterLimiteList;
            }
            set
            {
                if (_TypeEnterLimiteList!=value)
                {
                    _TypeEnterLimiteList = value;
                    RaisePropertyChanged("TypeEnterLimiteList");
                }
            }
        }

        private string _status;
        public string Status 
        {
            get
            {
                return _status;
            }
            set
            {
                if (_status != value)
                {
                    _status = value;
                    RaisePropertyChanged("Status");
                }
            }
        }

        private int _ID;
        public int ID
        {
            get
            {
                return _ID;
            }
            set
            {
                if (_ID != value)
                {
                    _ID = value;
                    RaisePropertyChanged("ID");
                }
            }
        }

        /// <summary>
        /// DateTime equality compares ticks, so a TimeSend that differs only in Kind counts as
        /// unchanged and raises nothing; a new item holds DateTime.MinValue.
        /// </summary>
        private DateTime _timeSend;
        public DateTime TimeSend
        {
            get
            {
                return _timeSend;
            }
            set
            {
                if (_timeSend != value)
                {
                    _timeSend = value;
                    RaisePropertyChanged("TimeSend");
                }
            }
        }

        /// <summary>
        /// Field initializers fill the three choice lists here; strings stay null and numbers zero.
        /// </summary>
        public RMItem()
        {  
        }

         /// <summary>
         /// Field initializers run before this body, so the three preset lists are built and then
         /// replaced by the stored ones. All twenty-two keys must be present, since a missing key
         /// makes its GetX call throw SerializationException.
         /// </summary>
         public RMItem(SerializationInfo info, StreamingContext context)
         {
             this.ConsiderVMND = info.GetBoolean("ConsiderVMND");
             this.ComisBlock = info.GetDouble("ComisBlock");
             this.RunComicBlock = info.GetBoolean("RunComicBlock");
             this.Check = info.GetBoolean("Check");
             this.isRun = info.GetBoolean("isRun");
             this.IsBlock = info.GetBoolean("IsBlock");
             this.ProfitBlock = info.GetDouble("ProfitBlock");
             this.Account = info.GetString("Account");
             this.AccountList = (List<string>)info.GetValue("AccountList", typeof(List<string>));
             this.ClientCode = info.GetString("ClientCode");
             this.ClientCodeList = (List<string>)info.GetValue("ClientCodeList", typeof(List<string>));
             this.kGO = info.GetInt32("kGO");
             this.Variable = info.GetString("Variable");
             // The restored list replaces the default from cfg, so an item keeps the choices it
             // was saved with even if the defaults differ.
             this.VariableList = (List<string>)info.GetValue("VariableList", typeof(List<string>));
             this.DrowDown = info.GetDouble("DrowDown");     
             this.TypeRasch = info.GetString("TypeRasch");
             this.TypeRaschList = (List<string>)info.GetValue("TypeRaschList", typeof(List<string>));
             this.TypeEnterLimite = info.GetString("TypeEnterLimite");
             this.TypeEnterLimiteList = (List<string>)info.GetValue("TypeEnterLimiteList", typeof(List<string>));
             this.Status = info.GetString("Status");
             this.ID = info.GetInt32("ID");
             // GetDateTime returns the value written by AddValue with a DateTime, so TimeSend
             // round-trips with its ticks.
             this.TimeSend = info.GetDateTime("TimeSend");

         }

         /// <summary>
         /// Writes the same twenty-two keys the constructor reads; adding a property means adding
         /// it in both places.
         /// </summary>
         public void GetObjectData(SerializationInfo info, StreamingContext context)
         {
             info.AddValue("ConsiderVMND", this.ConsiderVMND);
             info.AddValue("ComisBlock", this.ComisBlock);
             info.AddValue("RunComicBlock", this.RunComicBlock);
             info.AddValue("Check", this.Check);
             info.AddValue("isRun", this.isRun);
             info.AddValue("IsBlock", this.IsBlock);
             info.AddValue("Account", this.Account);
             info.AddValue("AccountList", this.AccountList);
             info.AddValue("ClientCode", this.ClientCode);
             info.AddValue("ClientCodeList", this.ClientCodeList);
             info.AddValue("kGO", this.kGO);
             info.AddValue("Variable", this.Variable);
             info.AddValue("VariableList", this.VariableList);
             info.AddValue("DrowDown", this.DrowDown);
             info.AddValue("TypeRasch", this.TypeRasch);
             info.AddValue("TypeRaschList", this.TypeRaschList);
             info.AddValue("TypeEnterLimite", this.TypeEnterLimite);
             // Reads the backing field, which is the same list the TypeEnterLimiteList property
             // returns.
             info.AddValue("TypeEnterLimiteList", this._TypeEnterLimiteList);
             // ProfitBlock is written later than it is read in the constructor; lookup is by key,
             // so the order does not matter.
             info.AddValue("ProfitBlock", this.ProfitBlock);
             info.AddValue("Status", this.Status);
             info.AddValue("ID", this.ID);
             info.AddValue("TimeSend", this.TimeSend);
            
        }
    }
}
