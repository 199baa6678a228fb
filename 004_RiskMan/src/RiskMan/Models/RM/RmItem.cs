/*
 * Holds one account's risk-management settings as a bindable object that change listeners can
 * observe and that can be saved and loaded through .NET custom serialization. Nearly every
 * property follows one pattern: it reads a private field, and on set it compares the new value
 * with the old one and raises PropertyChanged only when they differ. The serialization constructor
 * and GetObjectData exchange a fixed set of named keys, so the two must be kept in step. Runtime
 * state such as run, block, status and open-trade data is not among those keys and starts from
 * defaults after loading. A second class at the end is a non-serializable bindable record of an
 * instrument's open price, quantity and running sums.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace RiskMan.DataClass.Models.RM
{
    /// <summary>
    /// Because the class is marked Serializable and also implements ISerializable, a formatter
    /// calls GetObjectData to save it and the (SerializationInfo, StreamingContext) constructor to
    /// load it, instead of copying fields one by one. Any field left out of both methods is not
    /// persisted.
    /// </summary>
    [Serializable]
    public class RmItem : INotifyPropertyChanged, ISerializable
    {
        /// <summary>
        /// This is a public field rather than a property, so setting it raises no change event.
        /// GetObjectData does not write it, so after loading it is false.
        /// </summary>
        public bool IsShowMessage;

        /// <summary>
        /// This field and the next two back ConsiderVMND, ComisBlock and RunComicBlock. Those
        /// setters raise no change event, and none of the three is saved.
        /// </summary>
        private bool _considerVmnd;

        private double _comisBlock;

        private bool _runComicBlock;

        private bool _checked;

        private bool _isRun;

        private string _account;

        /// <summary>
        /// The AccountList and ClientCodeList setters compare list references. Adding to or
        /// removing from the same list therefore raises no event; a bound view refreshes only when
        /// a different list instance is assigned.
        /// </summary>
        private List<string> _accountList;

        private string _clientCode;

        private List<string> _clientCodeList;

        private bool _isBlock;

        private string _variable;

        private double _drowDown;

        private string _typeCalcutation;

        private double _minDeposit;

        private string _sizeMmvb;

        private double _profitBlock;

        private bool _messageBlock;

        private string _typeEnterLimite;

        private string _status;

        private int _id;

        /// <summary>
        /// The AccountLimeteItem setter compares by reference, not by value. This object is not
        /// written by GetObjectData, so it is null after loading.
        /// </summary>
        private AccountLimiteItem _accountLimeteItem;

        private bool _useDefensePofit;

        private double _planProfit;

        private bool _activeDefensePofit;

        private double _decreaseProfit;

        /// <summary>
        /// These four fields mirror the four above them (use flag, plan, active flag, decrease) for
        /// the properties with the Deal suffix. Each has its own change event and its own
        /// serialization keys, except the active flag, which is not saved.
        /// </summary>
        private bool _useDefensePofitDeal;
        private double _planProfitDeal;
        private bool _activeDefensePofitDeal;
        private double _decreaseProfitDeal;

        private bool _useModulLimitInstruments;

        /// <summary>
        /// Replacing any ObservableCollection property raises PropertyChanged on this item. Adding
        /// or removing elements raises only the collection's own CollectionChanged event and never
        /// this item's PropertyChanged.
        /// </summary>
        private ObservableCollection<LimitInstruments> _limitInstrumentses;

        /// <summary>
        /// TradeList is the only collection created by a field initializer. Field initializers also
        /// run before the serialization constructor body, so TradeList is an empty collection even
        /// after loading, while the other collections stay null until they are assigned or
        /// deserialized.
        /// </summary>
        private ObservableCollection<TradesOpen> _tradeList = new ObservableCollection<TradesOpen>();

        private bool _isAllowClose;

        private bool _useModulTime;

        private ObservableCollection<TradeTraderTime> _traderTimeWork;

        private bool _useCloseBeforeDayKliring;

        private bool _useCloseBeforeEveningKliring;

        private bool _useCloseBeforeCloseSession;

        private int _amountSecondBeforeDayKliringOnClosePoz;

        private int _amountSecondBeforeEveningKliringOnClosePoz;

        private int _amountSecondBeforeCloseSessionOnClosePoz;

        private string _typeClosePosition;

        private double _percentsDevationOnLimitOrderForClosePoz;

        private bool _useModulDeal;

        private int _limitDeals;

        private int _seriesLossDeals;

        private int _timePause;

        private double _lossAtInterval;

        private int _interval;
        
        private int _timePauseForinterval;
        private int _dealsLossAtPeriod;

        private int _periodLossDeals;
        
        private bool _useModulKomis;

        private double _comissionForts;

        private ObservableCollection<MmvbComisClass> _comisMmvbCol;

        /// <summary>
        /// MessageBlock and the other state flags (Status, IsRun, IsBlock, Check, ID) are runtime
        /// values. GetObjectData does not write them, so a loaded item starts with false, null or
        /// 0.
        /// </summary>
        public bool MessageBlock
        {
            get
            {
                return _messageBlock;
            }
            set
            {
                if (_messageBlock != value)
                {
                    _messageBlock = value;
                    RaisePropertyChanged("MessageBlock");
                }
            }
        }

        /// <summary>
        /// String properties use C# != on strings, which compares text ordinally rather than by
        /// reference. For example, setting SizeMmvb from "10" to a different string object that
        /// also holds "10" raises no event, while setting it to null raises one.
        /// </summary>
        public string SizeMmvb
        {
            get { return _sizeMmvb; }
            set
            {
                if (_sizeMmvb != value)
                {
                    _sizeMmvb = value;
                    RaisePropertyChanged("SizeMmvb");
                }
            }
        }

        /// <summary>
        /// Double properties use plain != comparison. Setting MinDeposit from 1000 to 1000 raises
        /// nothing, and setting it from 1000 to 1500 raises one "MinDeposit" event. Because NaN !=
        /// NaN is true, assigning NaN again raises the event each time.
        /// </summary>
        public double MinDeposit
        {
            get
            {
                return _minDeposit;
            }
            set
            {
                if (_minDeposit != value)
                {
                    _minDeposit = value;
                    RaisePropertyChanged("MinDeposit");
                }
            }
        }

        /// <summary>
        /// Status is not saved, so it is null until something assigns it after loading.
        /// </summary>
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

        public double DecreaseProfit
        {
            get { return _decreaseProfit; }
            set
            {
                if (_decreaseProfit != value)
                {
                    _decreaseProfit = value;
                    RaisePropertyChanged("DecreaseProfit");
                }
            }
        }

        /// <summary>
        /// ActiveDefensePofit is not written by GetObjectData, unlike UseDefensePofit, PlanProfit
        /// and DecreaseProfit. It therefore comes back false after loading, even if it was true
        /// when saved.
        /// </summary>
        public bool ActiveDefensePofit
        {
            get { return _activeDefensePofit; }
            set 
            { 
                if (_activeDefensePofit != value)
                {
                    _activeDefensePofit = value;
                    RaisePropertyChanged("ActiveDefensePofit");
                }
            }
        }

        /// <summary>
        /// PlanProfit and DecreaseProfit are saved and restored together with UseDefensePofit under
        /// keys that match their property names.
        /// </summary>
        public double PlanProfit
        {
            get { return _planProfit; }
            set 
            { 
                if (_planProfit != value)
                {
                    _planProfit = value;
                    RaisePropertyChanged("PlanProfit");
                }
            }
        }

        public bool UseDefensePofit
        {
            get { return _useDefensePofit; }
            set 
            { 
                if (_useDefensePofit != value)
                {
                    _useDefensePofit = value;
                    RaisePropertyChanged("UseDefensePofit");
                }
            }
        }

        public bool UseDefensePofitDeal
        {
            get { return _useDefensePofitDeal; }
            set
            {
                if (_useDefensePofitDeal != value)
                {
                    _useDefensePofitDeal = value;
                    RaisePropertyChanged("UseDefensePofitDeal");
                }
            }
        }

        public double PlanProfitDeal
        {
            get { return _planProfitDeal; }
            set
            {
                if (_planProfitDeal != value)
                {
                    _planProfitDeal = value;
                    RaisePropertyChanged("PlanProfitDeal");
                }
            }
        }

        /// <summary>
        /// Like ActiveDefensePofit, this flag is not saved and resets to false after loading.
        /// </summary>
        public bool ActiveDefensePofitDeal
        {
            get { return _activeDefensePofitDeal; }
            set
            {
                if (_activeDefensePofitDeal != value)
                {
                    _activeDefensePofitDeal = value;
                    RaisePropertyChanged("ActiveDefensePofitDeal");
                }
            }
        }

        public double DecreaseProfitDeal
        {
            get { return _decreaseProfitDeal; }
            set
            {
                if (_decreaseProfitDeal != value)
                {
                    _decreaseProfitDeal = value;
                    RaisePropertyChanged("DecreaseProfitDeal");
                }
            }
        }


        /// <summary>
        /// ReferenceEquals means that assigning a distinct object with equal contents still raises
        /// the event, while assigning the same instance after changing its contents raises nothing.
        /// </summary>
        public AccountLimiteItem AccountLimeteItem
        {
            get { return _accountLimeteItem; }
            set
            {
                if (!ReferenceEquals(_accountLimeteItem, value))
                {
                    _accountLimeteItem = value; 
                    RaisePropertyChanged("AccountLimeteItem");
                }
            }
        }

        /// <summary>
        /// ConsiderVMND, ComisBlock and RunComicBlock have setters without change notification. A
        /// bound view will not update when code changes them, and they are not persisted.
        /// </summary>
        public bool ConsiderVMND
        {
            get { return _considerVmnd; }
            set { _considerVmnd = value; }
        }

        public double ComisBlock
        {
            get { return _comisBlock; }
            set { _comisBlock = value; }
        }

        public bool RunComicBlock
        {
            get { return _runComicBlock; }
            set { _runComicBlock = value; }
        }

        /// <summary>
        /// The property is named Check but its field is _checked. The event string must match the
        /// property name, "Check", or bindings to this property will not refresh.
        /// </summary>
        public bool Check
        {
            get { return _checked; }
            set
            {
                if (_checked != value)
                {
                    _checked = value;
                    RaisePropertyChanged("Check");
                }
            }
        }

        /// <summary>
        /// IsRun is not saved; every loaded item starts with IsRun false regardless of its state
        /// when it was saved.
        /// </summary>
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
                    RaisePropertyChanged("IsRun");
                }
            }
        }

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

        public string Account
        {
            get
            {
                return _account;
            }
            set
            {
                if (_account != value)
                {
                    _account = value;
                    RaisePropertyChanged("Account");
                }
            }
        }

        public double ProfitBlock
        {
            get
            {
                return _profitBlock;
            }
            set
            {
                if (_profitBlock != value)
                {
                    _profitBlock = value;
                    RaisePropertyChanged("ProfitBlock");
                }
            }
        }

        /// <summary>
        /// The list itself is not serialized, so it is null after loading until it is assigned
        /// again.
        /// </summary>
        public List<string> AccountList
        {
            get
            {
                return _accountList;
            }
            set
            {
                if (_accountList != value)
                {
                    _accountList = value;
                    RaisePropertyChanged("AccountList");
                }
            }
        }

        public string ClientCode
        {
            get
            {
                return _clientCode;
            }
            set
            {
                if (_clientCode != value)
                {
                    _clientCode = value;
                    RaisePropertyChanged("ClientCode");
                }
            }
        }

        public List<string> ClientCodeList
        {
            get
            {
                return _clientCodeList;
            }
            set
            {
                if (_clientCodeList != value)
                {
                    _clientCodeList = value;
                    RaisePropertyChanged("ClientCodeList");
                }
            }
        }

        /// <summary>
        /// Variable is saved and restored under the key "Variable", which must stay identical in
        /// both serialization methods.
        /// </summary>
        public string Variable
        {
            get
            {
                return _variable;
            }
            set
            {
                if (_variable != value)
                {
                    _variable = value;
                    RaisePropertyChanged("Variable");
                }
            }
        }

        public double DrowDown
        {
            get
            {
                return _drowDown;
            }
            set
            {
                if (_drowDown != value)
                {
                    _drowDown = value;
                    RaisePropertyChanged("DrowDown");
                }
            }
        }

        public string TypeCalcutation
        {
            get
            {
                return _typeCalcutation;
            }
            set
            {
                if (_typeCalcutation != value)
                {
                    _typeCalcutation = value;
                    RaisePropertyChanged("TypeCalcutation");
                }
            }
        }

        public string TypeEnterLimite
        {
            get
            {
                return _typeEnterLimite;
            }
            set
            {
                if (_typeEnterLimite != value)
                {
                    _typeEnterLimite = value;
                    RaisePropertyChanged("TypeEnterLimite");
                }
            }
        }

        /// <summary>
        /// ID is not serialized, so loaded items all have ID 0 until it is assigned.
        /// </summary>
        public int ID
        {
            get
            {
                return _id;
            }
            set
            {
                if (_id != value)
                {
                    _id = value;
                    RaisePropertyChanged("ID");
                }
            }
        }

        //Limite РВ
        public bool UseModulLimitInstruments        
        {
            get
            {
                return _useModulLimitInstruments;
            }
            set
            {
                if (_useModulLimitInstruments != value)
                {
                    _useModulLimitInstruments = value;
                    RaisePropertyChanged("UseModulLimitInstruments");
                }
            }
        }
        /// <summary>
        /// This collection can be null: it has no initializer and is only set by assignment or by
        /// the serialization constructor.
        /// </summary>
        public ObservableCollection<LimitInstruments> LimitInstrumentses
        {
            get { return _limitInstrumentses; }
            set
            {
                if (_limitInstrumentses != value)
                {
                    _limitInstrumentses = value;
                    RaisePropertyChanged("LimitInstrumentses");
                }
            }
        }
        /// <summary>
        /// TradeList is never written by GetObjectData, so open trades are not persisted. A loaded
        /// item gets the empty collection from the field initializer.
        /// </summary>
        public ObservableCollection<TradesOpen> TradeList
        {
            get { return _tradeList; }
            set
            {
                if (_tradeList != value)
                {
                    _tradeList = value; 
                    RaisePropertyChanged("TradeList");
                }
            }
        }
        /// <summary>
        /// IsAllowClose is saved and restored, although at different positions in the two methods.
        /// Order does not matter because SerializationInfo looks values up by key.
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

        //Модуль Время
        public bool UseModulTime
        {
            get
            {
                return _useModulTime;
            }
            set
            {
                if (_useModulTime != value)
                {
                    _useModulTime = value;
                    RaisePropertyChanged("UseModulTime");
                }
            }
        }

        /// <summary>
        /// TraderTimeWork is serialized as a whole object graph, so its element type must itself be
        /// serializable for saving to succeed.
        /// </summary>
        public ObservableCollection<TradeTraderTime> TraderTimeWork
        {
            get { return _traderTimeWork; }
            set
            {
                if (_traderTimeWork != value)
                {
                    _traderTimeWork = value;
                    RaisePropertyChanged("TraderTimeWork");
                }
            }
        }

        /// <summary>
        /// This flag and the two after it each pair with the AmountSecond... integer of the same
        /// event (day clearing, evening clearing, session close). All six are saved and restored.
        /// </summary>
        public bool UseCloseBeforeDayKliring
        {
            get { return _useCloseBeforeDayKliring; }
            set
            {
                if (_useCloseBeforeDayKliring != value)
                {
                    _useCloseBeforeDayKliring = value;
                    RaisePropertyChanged("UseCloseBeforeDayKliring");
                }
            }
        }
        public bool UseCloseBeforeEveningKliring
        {
            get { return _useCloseBeforeEveningKliring; }
            set
            {
                if (_useCloseBeforeEveningKliring != value)
                {
                    _useCloseBeforeEveningKliring = value;
                    RaisePropertyChanged("UseCloseBeforeEveningKliring");
                }
            }
        }
        public bool UseCloseBeforeCloseSession
        {
            get { return _useCloseBeforeCloseSession; }
            set
            {
                if (_useCloseBeforeCloseSession != value)
                {
                    _useCloseBeforeCloseSession = value;
                    RaisePropertyChanged("UseCloseBeforeCloseSession");
                }
            }
        }

        /// <summary>
        /// The value is an int with no range check in the setter. A negative or zero value is
        /// stored and raised as given.
        /// </summary>
        public int AmountSecondBeforeDayKliringOnClosePoz
        {
            get { return _amountSecondBeforeDayKliringOnClosePoz; }
            set
            {
                if (_amountSecondBeforeDayKliringOnClosePoz != value)
                {
                    _amountSecondBeforeDayKliringOnClosePoz = value;
                    RaisePropertyChanged("AmountSecondBeforeDayKliringOnClosePoz");
                }
            }
        }
        public int AmountSecondBeforeEveningKliringOnClosePoz
        {
            get { return _amountSecondBeforeEveningKliringOnClosePoz; }
            set
            {
                if (_amountSecondBeforeEveningKliringOnClosePoz != value)
                {
                    _amountSecondBeforeEveningKliringOnClosePoz = value;
                    RaisePropertyChanged("AmountSecondBeforeEveningKliringOnClosePoz");
                }
            }
        }
        public int AmountSecondBeforeCloseSessionOnClosePoz
        {
            get { return _amountSecondBeforeCloseSessionOnClosePoz; }
            set
            {
                if (_amountSecondBeforeCloseSessionOnClosePoz != value)
                {
                    _amountSecondBeforeCloseSessionOnClosePoz = value;
                    RaisePropertyChanged("AmountSecondBeforeCloseSessionOnClosePoz");
                }
            }
        }

        public string TypeClosePosition
        {
            get { return _typeClosePosition; }
            set
            {
                if (_typeClosePosition != value)
                {
                    _typeClosePosition = value;
                    RaisePropertyChanged("TypeClosePosition");
                }
            }
        }
        /// <summary>
        /// The setter stores any double, including negative values or NaN, without validation.
        /// </summary>
        public double PercentsDevationOnLimitOrderForClosePoz
        {
            get { return _percentsDevationOnLimitOrderForClosePoz; }
            set
            {
                if (_percentsDevationOnLimitOrderForClosePoz != value)
                {
                    _percentsDevationOnLimitOrderForClosePoz = value;
                    RaisePropertyChanged("PercentsDevationOnLimitOrderForClosePoz");
                }
            }
        }

        public bool UseModulDeal
        {
            get { return _useModulDeal; }
            set
            {
                if (_useModulDeal != value)
                {
                    _useModulDeal = value;
                    RaisePropertyChanged("UseModulDeal");
                }
            }
        }
        /// <summary>
        /// LimitDeals through PeriodLossDeals are plain stored values with change notification and
        /// no validation between them. For example, nothing here stops Interval from being 0.
        /// </summary>
        public int LimitDeals
        {
            get { return _limitDeals; }
            set
            {
                if (_limitDeals != value)
                {
                    _limitDeals = value;
                    RaisePropertyChanged("LimitDeals");
                }
            }
        }
        public int SeriesLossDeals
        {
            get { return _seriesLossDeals; }
            set
            {
                if (_seriesLossDeals != value)
                {
                    _seriesLossDeals = value;
                    RaisePropertyChanged("SeriesLossDeals");
                }
            }
        }
        public int TimePause
        {
            get { return _timePause; }
            set
            {
                if (_timePause != value)
                {
                    _timePause = value;
                    RaisePropertyChanged("TimePause");
                }
            }
        }

        /// <summary>
        /// LossAtInterval is the only double among these count and time settings; the rest are int.
        /// </summary>
        public double LossAtInterval
        {
            get { return _lossAtInterval; }
            set
            {
                if (_lossAtInterval != value)
                {
                    _lossAtInterval = value;
                    RaisePropertyChanged("LossAtInterval");
                }
            }
        }
        public int Interval
        {
            get { return _interval; }
            set
            {
                if (_interval != value)
                {
                    _interval = value;
                    RaisePropertyChanged("Interval");
                }
            }
        }
        public int TimePauseForinterval
        {
            get { return _timePauseForinterval; }
            set
            {
                if (_timePauseForinterval != value)
                {
                    _timePauseForinterval = value;
                    RaisePropertyChanged("TimePauseForinterval");
                }
            }
        }

        public int DealsLossAtPeriod
        {
            get { return _dealsLossAtPeriod; }
            set
            {
                if (_dealsLossAtPeriod != value)
                {
                    _dealsLossAtPeriod = value;
                    RaisePropertyChanged("DealsLossAtPeriod");
                }
            }
        }
        public int PeriodLossDeals
        {
            get { return _periodLossDeals; }
            set
            {
                if (_periodLossDeals != value)
                {
                    _periodLossDeals = value;
                    RaisePropertyChanged("PeriodLossDeals");
                }
            }
        }

        public bool UseModulKomis
        {
            get { return _useModulKomis; }
            set
            {
                if (_useModulKomis != value)
                {
                    _useModulKomis = value;
                    RaisePropertyChanged("UseModulKomis");
                }
            }
        }

        /// <summary>
        /// ComissionForts and ComisMmvbCol are saved together with UseModulKomis under matching
        /// keys.
        /// </summary>
        public double ComissionForts
        {
            get { return _comissionForts; }
            set
            {
                if (_comissionForts != value)
                {
                    _comissionForts = value;
                    RaisePropertyChanged("ComissionForts");
                }
            }
        }

        /// <summary>
        /// Like the other collections, ComisMmvbCol is written as an object, so its elements must
        /// be serializable. A null collection is saved and restored as null.
        /// </summary>
        public ObservableCollection<MmvbComisClass> ComisMmvbCol
        {
            get { return _comisMmvbCol; }
            set
            {
                if (_comisMmvbCol != value)
                {
                    _comisMmvbCol = value;
                    RaisePropertyChanged("ComisMmvbCol");
                }
            }
        }

        /// <summary>
        /// The handler delegate is copied into a local before the null check. If the last
        /// subscriber detaches on another thread between the check and the call, the copy still
        /// holds the old delegate and no NullReferenceException occurs.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            var temp = PropertyChanged;
            if (temp != null)
            {
                temp(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Listeners such as data bindings attach here. Every notifying setter passes its own
        /// property name, so each name string must match the property exactly.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The parameterless constructor leaves every field at its default except TradeList, which
        /// the field initializer sets to an empty collection.
        /// </summary>
        public RmItem()
        {
        }

        /// <summary>
        /// Values are restored through the public setters, so each one runs its compare-and-notify
        /// step. No listener can be attached yet during construction, so those events reach nobody.
        /// If a key is absent from the data, the SerializationInfo getter throws a
        /// SerializationException and loading fails.
        /// </summary>
        public RmItem(SerializationInfo info, StreamingContext context)
        {
            // GetString returns null when null was saved, which matches the default value and so
            // raises no event.
            Account = info.GetString("Account");
            ClientCode = info.GetString("ClientCode");
            MinDeposit = info.GetDouble("MinDeposit");
            SizeMmvb = info.GetString("SizeMmvb");
            ProfitBlock = info.GetDouble("ProfitBlock");
            Variable = info.GetString("Variable");
            DrowDown = info.GetDouble("DrowDown");
            TypeCalcutation = info.GetString("TypeCalcutation");
            TypeEnterLimite = info.GetString("TypeEnterLimite");

            UseDefensePofit = info.GetBoolean("UseDefensePofit");
            PlanProfit = info.GetDouble("PlanProfit");
            DecreaseProfit = info.GetDouble("DecreaseProfit");

            UseDefensePofitDeal = info.GetBoolean("UseDefensePofitDeal");
            PlanProfitDeal = info.GetDouble("PlanProfitDeal");
            DecreaseProfitDeal = info.GetDouble("DecreaseProfitDeal");

            // IsAllowClose is read here but written after DecreaseProfit in GetObjectData. The
            // positions differ, and that is harmless because lookup is by key name.
            IsAllowClose = info.GetBoolean("IsAllowClose");
            //Limite РВ
            UseModulLimitInstruments = info.GetBoolean("UseModulLimitInstruments");
            // GetValue returns an object that must be cast to the collection type. When null was
            // saved it returns null, so LimitInstrumentses stays null.
            LimitInstrumentses =
                (ObservableCollection<LimitInstruments>) info.GetValue("LimitInstrumentses", typeof (ObservableCollection<LimitInstruments>));
            
            UseModulTime = info.GetBoolean("UseModulTime");
            // The deserialized collection replaces the null field. Its contents arrive as saved,
            // but no CollectionChanged is raised for them.
            TraderTimeWork =
                (ObservableCollection<TradeTraderTime>) info.GetValue("TraderTimeWork", typeof (ObservableCollection<TradeTraderTime>));
            UseCloseBeforeDayKliring = info.GetBoolean("UseCloseBeforeDayKliring");
            UseCloseBeforeEveningKliring = info.GetBoolean("UseCloseBeforeEveningKliring");
            UseCloseBeforeCloseSession = info.GetBoolean("UseCloseBeforeCloseSession");
            AmountSecondBeforeDayKliringOnClosePoz = info.GetInt32("AmountSecondBeforeDayKliringOnClosePoz");
            AmountSecondBeforeEveningKliringOnClosePoz = info.GetInt32("AmountSecondBeforeEveningKliringOnClosePoz");
            AmountSecondBeforeCloseSessionOnClosePoz = info.GetInt32("AmountSecondBeforeCloseSessionOnClosePoz");
            TypeClosePosition = info.GetString("TypeClosePosition");
            PercentsDevationOnLimitOrderForClosePoz = info.GetDouble("PercentsDevationOnLimitOrderForClosePoz");

            UseModulDeal = info.GetBoolean("UseModulDeal");
            LimitDeals = info.GetInt32("LimitDeals");
            SeriesLossDeals = info.GetInt32("SeriesLossDeals");
            TimePause = info.GetInt32("TimePause");
            LossAtInterval = info.GetDouble("LossAtInterval");
            Interval = info.GetInt32("Interval");
            TimePauseForinterval = info.GetInt32("TimePauseForinterval");
            DealsLossAtPeriod = info.GetInt32("DealsLossAtPeriod");
            PeriodLossDeals = info.GetInt32("PeriodLossDeals");

            // The commission group is read last, in the same grouping that GetObjectData uses when
            // writing it.
            UseModulKomis = info.GetBoolean("UseModulKomis");
            ComissionForts = info.GetDouble("ComissionForts");
            ComisMmvbCol =
                (ObservableCollection<MmvbComisClass>) info.GetValue("ComisMmvbCol", typeof (ObservableCollection<MmvbComisClass>));
        }

        /// <summary>
        /// Only configuration values are written here. Every key added must have a matching read in
        /// the serialization constructor, or the value will be silently ignored on load. A key that
        /// is read but never written makes loading throw.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Strings are written as they are, including null, and come back the same way.
            info.AddValue("Account", Account);
            info.AddValue("ClientCode", ClientCode);
            info.AddValue("MinDeposit", MinDeposit);
            info.AddValue("SizeMmvb", SizeMmvb);
            info.AddValue("ProfitBlock", ProfitBlock);
            info.AddValue("Variable", Variable);
            info.AddValue("DrowDown", DrowDown);
            info.AddValue("TypeCalcutation", TypeCalcutation);
            info.AddValue("TypeEnterLimite", TypeEnterLimite);

            info.AddValue("UseDefensePofit", UseDefensePofit);
            info.AddValue("PlanProfit", PlanProfit);
            info.AddValue("DecreaseProfit", DecreaseProfit);
            
            info.AddValue("IsAllowClose", IsAllowClose);

            info.AddValue("UseDefensePofitDeal", UseDefensePofitDeal);
            info.AddValue("PlanProfitDeal", PlanProfitDeal);
            info.AddValue("DecreaseProfitDeal", DecreaseProfitDeal);

            //Limite РВ
            info.AddValue("UseModulLimitInstruments", UseModulLimitInstruments);
            // Collections are passed as objects, so the formatter serializes each element. An
            // element type that is not serializable makes saving fail.
            info.AddValue("LimitInstrumentses", LimitInstrumentses);
            
            info.AddValue("UseModulTime", UseModulTime);
            info.AddValue("TraderTimeWork", TraderTimeWork);
            info.AddValue("UseCloseBeforeDayKliring", UseCloseBeforeDayKliring );
            info.AddValue("UseCloseBeforeEveningKliring", UseCloseBeforeEveningKliring);
            info.AddValue("UseCloseBeforeCloseSession", UseCloseBeforeCloseSession);
            info.AddValue("AmountSecondBeforeDayKliringOnClosePoz", AmountSecondBeforeDayKliringOnClosePoz);
            info.AddValue("AmountSecondBeforeEveningKliringOnClosePoz", AmountSecondBeforeEveningKliringOnClosePoz);
            info.AddValue("AmountSecondBeforeCloseSessionOnClosePoz", AmountSecondBeforeCloseSessionOnClosePoz);
            info.AddValue("TypeClosePosition", TypeClosePosition);
            info.AddValue("PercentsDevationOnLimitOrderForClosePoz", PercentsDevationOnLimitOrderForClosePoz);
            
            // The deal-limit group writes nine values whose key names must match the reads in the
            // constructor exactly.
            info.AddValue("UseModulDeal", UseModulDeal);
            info.AddValue("LimitDeals", LimitDeals);
            info.AddValue("SeriesLossDeals", SeriesLossDeals);
            info.AddValue("TimePause", TimePause);
            info.AddValue("LossAtInterval", LossAtInterval);
            info.AddValue("Interval", Interval);
            info.AddValue("TimePauseForinterval", TimePauseForinterval);
            info.AddValue("DealsLossAtPeriod", DealsLossAtPeriod);
            info.AddValue("PeriodLossDeals", PeriodLossDeals);

            info.AddValue("UseModulKomis", UseModulKomis);
            info.AddValue("ComissionForts", ComissionForts);
            info.AddValue("ComisMmvbCol", ComisMmvbCol);
        }
    }

    /// <summary>
    /// This class is a bindable record of an instrument's open price and quantity plus CumSum and
    /// PrevQuantity. It does not compute them; callers assign every value. It is not marked
    /// Serializable and has no link to RmItem in this code.
    /// </summary>
    public class InstrumentsAvaragePriceOpen : INotifyPropertyChanged
    {
        private string _instrument;

        private double _priceOpen;

        private int _quantity;

        private double _cumSum;

        private int _prevQuantity;

        /// <summary>
        /// PrevQuantity is stored alongside Quantity but set independently. This class does not
        /// update one from the other.
        /// </summary>
        public int PrevQuantity
        {
            get { return _prevQuantity; }
            set
            {
                if (_prevQuantity != value)
                {
                    _prevQuantity = value;
                    RaisePropertyChanged("PrevQuantity");
                }
            }
        }
        
        /// <summary>
        /// CumSum is a plain stored double. Any accumulation happens in the code that assigns it.
        /// </summary>
        public double CumSum
        {
            get { return _cumSum;}
            set
            {
                if (_cumSum != value)
                {
                    _cumSum = value;
                    RaisePropertyChanged("CumSum");
                }
            }
        }

        public string Instrument
        {
            get { return _instrument; } 
            set
            {
                if (_instrument != value)
                {
                    _instrument = value;
                    RaisePropertyChanged("Instrument");
                }
            }
        }

        public double PriceOpen
        {
            get { return _priceOpen; }
            set
            {
                if (_priceOpen != value)
                {
                    _priceOpen = value;
                    RaisePropertyChanged("PriceOpen");
                }
            }
        }

        /// <summary>
        /// Quantity is an int with no sign check, so a negative value is stored and raised as
        /// given.
        /// </summary>
        public int Quantity
        {
            get { return _quantity; }
            set
            {
                if (_quantity != value)
                {
                    _quantity = value;
                    RaisePropertyChanged("Quantity");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// This uses the same snapshot-then-invoke pattern as RmItem, so a handler detaching
        /// concurrently cannot cause a NullReferenceException here.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
