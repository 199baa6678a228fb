/*
 * Holds a snapshot of portfolio figures for a firm and client as plain properties with backing
 * fields, with no change notification or serialization support. Every setter stores the value only
 * if it differs from the current one, but the setter does nothing else, so the check only skips an
 * equal assignment. No property is derived from another. Keeping related figures consistent, such
 * as entering and current values, is left to whoever fills the object.
 */
namespace RiskMan.DataClass.Models.Quik
{
    /// <summary>
    /// Информация о портфеле
    /// </summary>
    public class PortfelModel
    {
        /// <summary>
        /// The identifying text fields start as null and stay null until set; nothing checks for
        /// empty or null values.
        /// </summary>
        private string _firm;
        private string _codeClient;
        private string _bigestLevelRisk;
        private string _typeClient;
        private string _srochAccount;
        /// <summary>
        /// All numeric fields are doubles that start at 0, so an unset figure cannot be told apart
        /// from a real zero.
        /// </summary>
        private double _enterActive;
        private double _laverage;
        private double _enterLimite;
        private double _short;
        private double _long;
        private double _longMo;
        private double _longO;
        private double _currentActives;
        private double _currentLaverage;
        private double _levelMarga;
        private double _currentLimite;
        private double _dostCurrentLimite;
        private double _blockBuy;
        private double _blockBuyMo;
        private double _blockBuyO;
        private double _blockBuyNoMarge;
        private double _blockSell;
        private double _enterSredstva;
        private double _currentSredstva;
        private double _profitLoss;
        private double _persentChange;
        private double _onBuy;
        private double _onSell;
        private double _onBuyNoMarge;
        private double _onBuyObesp;
        private double _goPositions;
        private double _goOrders;
        private double _variableMarg;
        private double _activedOnGo;
        private double _summMoneyOstatoc;
        private double _summBlock;
        private string _parametersRaschet;

        /// <summary>
        /// Creates an object with every string null and every number 0; all filling happens through
        /// the setters.
        /// </summary>
        public PortfelModel()
        {
        }

        /// <summary>
        /// Фирма
        /// </summary>
        public string Firm
        {
            get { return _firm; }
            set { if (_firm != value) {_firm = value; } }
        }

        /// <summary>
        /// CodeClient has no summary but works like Firm: any string, including null or empty, is
        /// accepted as is.
        /// </summary>
        public string CodeClient
        {
            get { return _codeClient; }
            set { if (_codeClient != value) { _codeClient = value; } }
        }

        /// <summary>
        /// Наиболее рисковый уровень
        /// </summary>
        public string BigestLevelRisk
        {
            get { return _bigestLevelRisk; }
            set { if (_bigestLevelRisk != value) { _bigestLevelRisk = value; } }
        }

        /// <summary>
        /// TypeClient is kept as free text; this class enforces no set of allowed values.
        /// </summary>
        public string TypeClient
        {
            get { return _typeClient; }
            set { if (_typeClient != value) { _typeClient = value; } } 
        }

        /// <summary>
        /// Срочный счет
        /// </summary>
        public string SrochAccount
        {
            // Kept as text, so leading zeros or mixed characters in the account are preserved as
            // given.
            get { return _srochAccount; }
            set { if (_srochAccount != value) { _srochAccount = value; } }
        }

        /// <summary>
        /// Входящие активы
        /// </summary>
        public double EnterActive
        {
            get { return _enterActive; }
            set { if (_enterActive != value) { _enterActive = value; } }
        }

        /// <summary>
        /// Леверидж
        /// </summary>
        public double Laverage
        {
            get { return _laverage; }
            set { if (_laverage != value) { _laverage = value; } }
        }

        /// <summary>
        /// Входящий лимит
        /// </summary>
        public double EnterLimite
        {
            // Entering and current limits are separate fields; setting CurrentLimite does not
            // touch this value.
            get { return _enterLimite; }
            set { if (_enterLimite != value) { _enterLimite = value; } }
        }

        /// <summary>
        /// Short and Long are stored independently; neither setter adjusts the other or any block
        /// or limit figure.
        /// </summary>
        public double Short
        {
            get { return _short; }
            set { if (_short != value) { _short = value; } }
        }

        public double Long
        {
            get { return _long; }
            set { if (_long != value) { _long = value; } }
        }

        /// <summary>
        /// LongMO and LongO are separate from Long, and nothing here requires them to add up to it.
        /// </summary>
        public double LongMO
        {
            get { return _longMo; }
            set { if (_longMo != value) { _longMo = value; } }
        }

        public double LongO
        {
            get { return _longO; }
            set { if (_longO != value) { _longO = value; } }
        }

        /// <summary>
        /// Текущие активы
        /// </summary>
        public double CurrentActives
        {
            get { return _currentActives; }
            set { if (_currentActives != value) { _currentActives = value; } }
        }

        /// <summary>
        /// Текущий леверидж
        /// </summary>
        public double CurrentLaverage
        {
            // Not recomputed from CurrentActives or any other figure; it holds whatever number was
            // last assigned.
            get { return _currentLaverage; }
            set { if (_currentLaverage != value) { _currentLaverage = value; } }
        }

        /// <summary>
        /// Уровень маржи
        /// </summary>
        public double LevelMarga
        {
            // Accepts negative values and NaN alike. Because NaN never equals itself, each NaN
            // assignment rewrites the field.
            get { return _levelMarga; }
            set { if (_levelMarga != value) { _levelMarga = value; } }
        }

        /// <summary>
        /// Текущий лимит
        /// </summary>
        public double CurrentLimite
        {
            get { return _currentLimite; }
            set { if (_currentLimite != value) { _currentLimite = value; } }
        }

        /// <summary>
        /// Доступный лимит
        /// </summary>
        public double DostCurrentLimite
        {
            // Kept separately from CurrentLimite; a reader who needs the two to agree must set
            // both.
            get { return _dostCurrentLimite; }
            set { if (_dostCurrentLimite != value) { _dostCurrentLimite = value; } }
        }

        /// <summary>
        /// Блокировка на покупку
        /// </summary>
        public double BlockBuy
        {
            get { return _blockBuy; }
            set { if (_blockBuy != value) { _blockBuy = value; } }
        }

        /// <summary>
        /// Блокировка на покупку с моржевым покрытием
        /// </summary>
        public double BlockBuyMo
        {
            // BlockBuy, BlockBuyMo, BlockBuyO and BlockBuyNoMarge are four independent values, and
            // this class sums none of them into SummBlock.
            get { return _blockBuyMo; }
            set { if (_blockBuyMo != value) { _blockBuyMo = value; } }
        }

        /// <summary>
        /// Блокировка на покупку с покрытием
        /// </summary>
        public double BlockBuyO
        {
            get { return _blockBuyO; }
            set { if (_blockBuyO != value) { _blockBuyO = value; } }
        }

        ///<summary>
        /// Блокировка не моржевым покрытием
        /// </summary>
        public double BlockBuyNoMarge
        {
            get { return _blockBuyNoMarge; }
            set { if (_blockBuyNoMarge != value) { _blockBuyNoMarge = value; } }
        }

        /// <summary>
        /// Блокировка на продажу
        /// </summary>
        public double BlockSell
        {
            get { return _blockSell; }
            set { if (_blockSell != value) { _blockSell = value; } }
        }

        /// <summary>
        /// Входящие денежные средства
        /// </summary>
        public double EnterSredstva
        {
            get { return _enterSredstva; }
            set { if (_enterSredstva != value) { _enterSredstva = value; } }
        }

        /// <summary>
        /// Текущие денежные средства
        /// </summary>
        public double CurrentSredstva
        {
            // EnterSredstva and CurrentSredstva are not linked, and ProfitLoss below is not
            // derived from their difference here.
            get { return _currentSredstva; }
            set { if (_currentSredstva != value) { _currentSredstva = value; } }
        }

        /// <summary>
        /// Финансовый результат (по позициям)
        /// </summary>
        public double ProfitLoss
        {
            get { return _profitLoss; }
            set { if (_profitLoss != value) { _profitLoss = value; } }
        }

        /// <summary>
        /// Процент изменения (к цене покупки)
        /// </summary>
        public double PersentChange
        {
            // Stored as given; this class does not fix whether the value is a fraction or a
            // percentage.
            get { return _persentChange; }
            set { if (_persentChange != value) { _persentChange = value; } }
        }

        /// <summary>
        /// OnBuy and OnSell have no summary; like the rest, they are plain stored doubles with no
        /// lower or upper bound.
        /// </summary>
        public double OnBuy
        {
            get { return _onBuy; }
            set { if (_onBuy != value) { _onBuy = value; } }
        }

        public double OnSell
        {
            get { return _onSell; }
            set { if (_onSell != value) { _onSell = value; } }
        }

        /// <summary>
        /// На покупку без гарантийного обеспечения
        /// </summary>
        public double OnBuyNoMarge
        {
            // Set separately from OnBuy, with no ordering between the two enforced.
            get { return _onBuyNoMarge; }
            set { if (_onBuyNoMarge != value) { _onBuyNoMarge = value; } }
        }

        /// <summary>
        /// На покупку с гарантийным покрытием
        /// </summary>
        public double OnBuyObesp
        {
            get { return _onBuyObesp; }
            set { if (_onBuyObesp != value) { _onBuyObesp = value; } }
        }

        /// <summary>
        /// Сумма ГО позиции, руб.
        /// </summary>
        public double GOPositions
        {
            // GOPositions and GOOrders are kept apart; any total of the two has to be computed by
            // the caller.
            get { return _goPositions; }
            set { if (_goPositions != value) { _goPositions = value; } }
        }

        /// <summary>
        /// Сумма ГО заявок, руб.
        /// </summary>
        public double GOOrders
        {
            get { return _goOrders; }
            set { if (_goOrders != value) { _goOrders = value; } }
        }

        /// <summary>
        /// Изменение вариационной маржи
        /// </summary>
        public double VariableMarg
        {
            get { return _variableMarg; }
            set { if (_variableMarg != value) { _variableMarg = value; } }
        }

        /// <summary>
        /// Активов под ГО
        /// </summary>
        public double ActivedOnGO
        {
            // Not recomputed when the GO figures change.
            get { return _activedOnGo; }
            set { if (_activedOnGo != value) { _activedOnGo = value; } }
        }

        /// <summary>
        /// Сумма денежных средств по остаткам, руб.
        /// </summary>
        public double SummMoneyOstatoc
        {
            // Independent of EnterSredstva and CurrentSredstva; no check ties the three together.
            get { return _summMoneyOstatoc; }
            set { if (_summMoneyOstatoc != value) { _summMoneyOstatoc = value; } }
        }

        /// <summary>
        /// Блокировка, руб.
        /// </summary>
        public double SummBlock
        {
            // SummBlock is set directly and does not follow changes to the individual block
            // properties.
            get { return _summBlock; }
            set { if (_summBlock != value) { _summBlock = value; } }
        }

        /// <summary>
        /// ParametersRaschet is stored as raw text; nothing here parses or validates its content.
        /// </summary>
        public string ParametersRaschet
        {
            get { return _parametersRaschet; }
            set { if (_parametersRaschet != value) { _parametersRaschet = value; } }
        }


    }
}
