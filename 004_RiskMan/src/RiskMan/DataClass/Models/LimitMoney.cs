/*
 * Holds one row of money-limit data for a client: four text keys (Firm, Valute, Group, CodeClient)
 * and eight double amounts. Each property is a plain get/set over its backing field. The setter
 * compares before assigning but raises no event, so from outside, writing an equal value and
 * writing a new one behave the same. The class runs no logic of its own, so any relation between
 * the amounts, such as one being derived from others, must be kept by whoever fills it.
 */
namespace RiskMan.DataClass.Models
{
    public class EminentLimitByMoneySredstva
    {
        private string _Firm;
        private string _Valute;
        private string _Group;
        private string _CodeClient;
        /// <summary>
        /// Amounts are stored as double, so sums can pick up binary rounding; for example 0.1 + 0.2
        /// gives 0.30000000000000004.
        /// </summary>
        private double _EnterOstatok;
        private double _EnterLimite;
        private double _CurrentOstatok;
        private double _CurrentLimite;
        private double _Blocked;
        private double _Full;
        private double _Dostupno;
        private double _Balance;
        
        public string Firm
        {
            get { return _Firm; }
            set
            {
                // String != compares contents, not references, so an equal string held in another
                // instance leaves the field as it is; null and the empty string count as different
                // values.
                if (_Firm != value)
                {
                    _Firm = value;
                }
            }
        }

        public string Valute
        {
            get { return _Valute; }
            set
            {
                if (_Valute != value)
                {
                    _Valute = value;
                }
            }
        }

        public string Group
        {
            get { return _Group; }
            set
            {
                if (_Group != value)
                {
                    _Group = value;
                }
            }
        }

        public string CodeClient
        {
            get { return _CodeClient; }
            set
            {
                if (_CodeClient != value)
                {
                    _CodeClient = value;
                }
            }
        }

        public double EnterOstatok
        {
            get { return _EnterOstatok; }
            set
            {
                // Double != treats 0.0 and -0.0 as equal, so setting -0.0 over 0.0 keeps the old
                // sign. NaN is never equal to itself, so NaN is always written.
                if (_EnterOstatok != value)
                {
                    _EnterOstatok = value;
                }
            }
        }

        public double EnterLimite
        {
            get { return _EnterLimite; }
            set
            {
                if (_EnterLimite != value)
                {
                    _EnterLimite = value;
                }
            }
        }

        public double CurrentOstatok
        {
            get { return _CurrentOstatok; }
            set
            {
                if (_CurrentOstatok != value)
                {
                    _CurrentOstatok = value;
                }
            }
        }

        public double CurrentLimite
        {
            get { return _CurrentLimite; }
            set
            {
                if (_CurrentLimite != value)
                {
                    _CurrentLimite = value;
                }
            }
        }

        public double Blocked
        {
            get { return _Blocked; }
            set
            {
                if (_Blocked != value)
                {
                    _Blocked = value;
                }
            }
        }

        public double Full
        {
            get { return _Full; }
            set
            {
                if (_Full != value)
                {
                    _Full = value;
                }
            }
        }

        public double Dostupno
        {
            get { return _Dostupno; }
            set
            {
                if (_Dostupno != value)
                {
                    _Dostupno = value;
                }
            }
        }

        public double Balance
        {
            get { return _Balance; }
            set
            {
                if (_Balance != value)
                {
                    _Balance = value;
                }
            }
        }  
    }
}
