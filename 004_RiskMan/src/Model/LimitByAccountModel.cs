/*
 * Holds one limit record for a company and account as plain fields behind properties, and tells
 * listeners through PropertyChanged whenever a property gets a different value. Each setter
 * compares the incoming value with its backing field, stores it only when they differ, and then
 * calls RaisePropertyChanged with that property's name, so assigning an equal value is silent.
 * Nothing is computed here: every number is set from outside and read back as it was stored.
 */
using System;
using System.ComponentModel;

namespace RiskMan.DataClass.Models.Quik
{
    /// <summary>
    /// Модель для лимита по денежным средствам и открытым позициям
    /// </summary>
    public class LimitByAccountModel : System.ComponentModel.INotifyPropertyChanged
    {
       /// <summary>
       /// The three text fields compare by value in their setters, so a new string with the same
       /// characters raises no notification, while a change from null to text or back does.
       /// </summary>
       private string _company;
        private string _account;
        private string _typeLimit;
        /// <summary>
        /// The double fields start at 0 and accept any value. Because NaN never equals itself,
        /// setting NaN raises PropertyChanged again on every assignment.
        /// </summary>
        private double _liquidityCoeff;
        private double _lastLimitOpenPosition;
        private double _limitOpenPosition;
        private double _currentEmptyPosition;
        private double _currentEmptyOrder;
        private double _currentEmptyOpen;
        private double _planEmptyPosition;
        private double _variableMarga;
        private double _dohod;
        private double _bonusByOption;
        private double _birgaSbor;
        private double _countGo;
        public String Company { get { return _company; } set { if (_company != value) { _company = value; RaisePropertyChanged("Company"); } } }
        public String Account { get { return _account; } set { if (_account != value) { _account = value; RaisePropertyChanged("Account"); } } }
        public String TypeLimit { get { return _typeLimit; } set { if (_typeLimit != value) { _typeLimit = value; RaisePropertyChanged("TypeLimit"); } } }
        public double LiquidityCoeff { get { return _liquidityCoeff; } set { if (_liquidityCoeff != value) { _liquidityCoeff = value; RaisePropertyChanged("LiquidityCoeff"); } } }
        public double LastLimitOpenPosition { get { return _lastLimitOpenPosition; } set { if (_lastLimitOpenPosition != value) { _lastLimitOpenPosition = value; RaisePropertyChanged("LastLimitOpenPosition"); } } }
        public double LimitOpenPosition { get { return _limitOpenPosition; } set { if (_limitOpenPosition != value) { _limitOpenPosition = value; RaisePropertyChanged("LimitOpenPosition"); } } }
        public double CurrentEmptyPosition { get { return _currentEmptyPosition; } set { if (_currentEmptyPosition != value) { _currentEmptyPosition = value; RaisePropertyChanged("CurrentEmptyPosition"); } } }
        public double CurrentEmptyOrder { get { return _currentEmptyOrder; } set { if (_currentEmptyOrder != value) { _currentEmptyOrder = value; RaisePropertyChanged("CurrentEmptyOrder"); } } }
        public double CurrentEmptyOpen { get { return _currentEmptyOpen; } set { if (_currentEmptyOpen != value) { _currentEmptyOpen = value; RaisePropertyChanged("CurrentEmptyOpen"); } } }
        public double PlanEmptyPosition { get { return _planEmptyPosition; } set { if (_planEmptyPosition != value) { _planEmptyPosition = value; RaisePropertyChanged("PlanEmptyPosition"); } } }
        public double VariableMarga { get { return _variableMarga; } set { if (_variableMarga != value) { _variableMarga = value; RaisePropertyChanged("VariableMarga"); } } }
        public double Dohod { get { return _dohod; } set { if (_dohod != value) { _dohod = value; RaisePropertyChanged("Dohod"); } } }
        public double BonusByOption { get { return _bonusByOption; } set { if (_bonusByOption != value) { _bonusByOption = value; RaisePropertyChanged("BonusByOption"); } } }
        public double BirgaSbor { get { return _birgaSbor; } set { if (_birgaSbor != value) { _birgaSbor = value; RaisePropertyChanged("BirgaSbor"); } } }
        public double CountGo { get { return _countGo; } set { if (_countGo != value) { _countGo = value; RaisePropertyChanged("CountGo"); } } }

        /// <summary>
        /// Stays null until someone subscribes, so property changes made before that reach no one.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Passes on the name given by the setter unchanged, so each literal must match its
        /// property's name exactly for bound views to refresh the right property.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
     
    }
}
