/*
 * Holds one monitored account and client-code pair and checks it against the shared data in
 * MainWindow.StaticRiskMan._dataProvider. Calc reads commission, then profit, then the limit-based
 * balance from that data, compares the result with the starting deposit and reports whether the
 * drawdown threshold is crossed. Nearly every helper branches on whether Account equals
 * ClientCode. Equal pairs read LimitebyAccount, FortsPositionsList and Portfel by SrochAccount;
 * unequal pairs read DealList, EmitentLimiteList, MmvbComisList and Portfel by CodeClient.
 * ClosePositions sends at most one order or cancellation per call. Order and SOrder track pending
 * requests: Terminals_OnTerminalsTransaction clears them and Updata refreshes them.
 */
using RiskMan.DataClass.Models;
using RiskMan.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RiskMan.DataClass.Models
{
    /// <summary>
    /// Bindable entry whose setters raise OnPropertyChanged only when the value actually changes,
    /// so rewriting an equal value fires no notification.
    /// </summary>
    public class SettingsInvestor : ViewModelBase
    {
        /// <summary>
        /// When true, the equal Account and ClientCode case leaves a positive ProfitLoss out of
        /// CurrentBalance (see GetDeposite).
        /// </summary>
        public bool ConsiderVMND { set; get; }
        public double ComisBlock { set; get; }
        public bool RunComicBlock { set; get; }

        private bool _check;
        public bool Check
        {
            set { if (_check != value) { _check = value; OnPropertyChanged("Check"); } }
            get
            {
                return _check;
            }
        }

        private bool _run;
        public bool Run
        {
            set { if (_run != value) { _run = value; OnPropertyChanged("Run"); } }
            get
            {
                return _run;
            }
        }

        private string _account;
        public string Account
        {
            set { if (_account != value) { _account = value; OnPropertyChanged("Account"); } }
            get
            {
                return _account;
            }
        }

        private string _clientCode;
        public string ClientCode
        {
            set { if (_clientCode != value) { _clientCode = value; OnPropertyChanged("ClientCode"); } }
            get
            {
                return _clientCode;
            }
        }

        private double _deposite;
        public double Deposite
        {
            set { if (_deposite != value) { _deposite = value; OnPropertyChanged("Deposite"); } }
            get
            {
                return _deposite;
            }
        }

        private double _drowdown;
        public double Drowdown
        {
            set { if (_drowdown != value) { _drowdown = value; OnPropertyChanged("Drowdown"); } }
            get
            {
                return _drowdown;
            }
        }

        private string _typeCalc;
        public string TypeCalc
        {
            set { if (_typeCalc != value) { _typeCalc = value; OnPropertyChanged("TypeCalc"); } }
            get
            {
                return _typeCalc;
            }
        }

        private string _typeLimite;
        public string TypeLimite
        {
            set { if (_typeLimite != value) { _typeLimite = value; OnPropertyChanged("TypeLimite"); } }
            get
            {
                return _typeLimite;
            }
        }

        /// <summary>
        /// Starts at 1; the edit dialog stores 1 when its GO checkbox is clear and 2 when it is
        /// ticked.
        /// </summary>
        private double _typeGo = 1;
        public double TypeGO
        {
            set { if (_typeGo != value) { _typeGo = value; OnPropertyChanged("TypeGO"); } }
            get
            {
                return _typeGo;
            }
        }

        /// <summary>
        /// Receives the value returned by Terminals.SendOrder when ClosePositions sends a closing
        /// order.
        /// </summary>
        public int Tid = 0;

        private double _currentBalance;
        public double CurrentBalance
        {
            set { if (_currentBalance != value) { _currentBalance = value; OnPropertyChanged("CurrentBalance"); } }
            get
            {
                return _currentBalance;
            }
        }

        private double _lockBalance;
        public double LockBalance
        {
            set { if (_lockBalance != value) { _lockBalance = value; OnPropertyChanged("LockBalance"); } }
            get
            {
                return _lockBalance;
            }
        }

        private double _profitLoss;
        public double ProfitLoss
        {
            set { if (_profitLoss != value) { _profitLoss = value; OnPropertyChanged("ProfitLoss"); } }
            get
            {
                return _profitLoss;
            }
        }

        private double _commis;
        public double Commis
        {
            set { if (_commis != value) { _commis = value; OnPropertyChanged("Commis"); } }
            get
            {
                return _commis;
            }
        }

        private double _full;
        public double Full
        {
            set { if (_full != value) { _full = value; OnPropertyChanged("Full"); } }
            get
            {
                return _full;
            }
        }

        private double _fullPerSent;
        public double FullPerSent
        {
            set { if (_fullPerSent != value) { _fullPerSent = value; OnPropertyChanged("FullPerSent"); } }
            get
            {
                return _fullPerSent;
            }
        }


        /// <summary>
        /// Assigned only inside Calc, so GetQuantity, ClosePositions and Updata rely on Calc having
        /// run at least once.
        /// </summary>
        private Data _data;

        public SettingsInvestor()
        {
        }

        /// <summary>
        /// Pending stop order and plain order; while either is non-null with a positive TID,
        /// ClosePositions skips cancelling orders of that kind.
        /// </summary>
        public TheDoubleStop.Models.StopOrderModel SOrder = null;
        public OrderModel Order = null;
        /// <summary>
        /// A reply with orderId 0 drops whichever pending request has the same tid, which lets
        /// ClosePositions issue cancellations again.
        /// </summary>
        public void Terminals_OnTerminalsTransaction(object error, int tid, double orderId, string msgError)
        {
            if (orderId == 0)
            {
                if (Order != null)
                    if (tid == Order.TID)
                        Order = null;
                if (SOrder != null)
                    if (tid == SOrder.TID)
                        SOrder = null;
            }
        }

        /// <summary>
        /// Unlike the other properties, the setter raises no change notification.
        /// </summary>
        private StatusEnum _status;
        public StatusEnum Status
        {
            set { _status = value; }
            get
            {
                return _status;
            }
        }


        /// <summary>
        /// Returns true when the loss from Deposite exceeds Drowdown, in money or in percent.
        /// Example: Deposite 100000 and CurrentBalance 95000 give Full -5000 and FullPerSent -5.
        /// With money mode and Drowdown 10000, -5000 &lt; -10000 is false; with percent mode and
        /// Drowdown 3, -5 &lt; -3 is true.
        /// </summary>
        internal bool Calc()
        {
            // The data provider is refreshed on every call before any helper reads it.
            _data = MainWindow.StaticRiskMan._dataProvider;
            // Order matters: GetDeposite reads Commis and ProfitLoss, so both must be computed
            // first.
            Commis = GetComiss();
            ProfitLoss = GetProfit();
            CurrentBalance = GetDeposite();

            Full = CurrentBalance - Deposite;
            FullPerSent = ((CurrentBalance - Deposite) / Deposite) * 100;

            bool result = false;
            // Only the exact first TypeCalcClass entry selects money mode; any other value,
            // including null, falls through to percent mode.
            if (TypeCalc == "Рубли")
            {
                if (Full < -Drowdown)
                {
                    result = true;
                }
            }
            else
            {
                if (FullPerSent < -Drowdown)
                    result = true;
            }
            return result;
        }

        /// <summary>
        /// Balance is the open-position limit plus profit minus commission. The exception is an
        /// equal Account and ClientCode pair with ConsiderVMND set and ProfitLoss above 0: there
        /// only losses are counted. Example: limit 100000, ProfitLoss 2000, Commis 50 gives 99950
        /// instead of 101950.
        /// </summary>
        private double GetDeposite()
        {
            if (Account == ClientCode)
            {
                if (ConsiderVMND == true)
                {
                    if (ProfitLoss > 0)
                        return GetLimitOpenPos() - Commis;
                }
            }
            return GetLimitOpenPos() + ProfitLoss - Commis;
        }

        /// <summary>
        /// Returns the first matching nonzero source and 0 when nothing matches.
        /// </summary>
        private double GetLimitOpenPos()
        {
            if (_account == _clientCode)
            {
                // In the equal case the account's limit rows are scanned in order, and the first
                // row with a nonzero LimitOpenPosition wins.
                var items = _data.LimitebyAccount.Where(a => a.Account == _account).ToList();
                for (int i = 0; i < items.Count; i++)
                {
                    // A zero limit falls back to EnterSredstva of the first Portfel row whose
                    // SrochAccount is the client code. If no row matches, the scan moves on to the
                    // next limit row.
                    if (items[i].LimitOpenPosition == 0)
                    {
                        for (int j = 0; j < _data.Portfel.Count; j++)
                        {
                            if (_data.Portfel[j].SrochAccount == _clientCode)
                            {
                                return _data.Portfel[j].EnterSredstva;
                            }
                        }
                    }
                    else
                        return items[i].LimitOpenPosition;
                }
            }
            else
            {
                // In the other case only the first Portfel row for the client code counts.
                for (int i = 0; i < _data.Portfel.Count; i++)
                {
                    if (_data.Portfel[i].CodeClient == _clientCode)
                    {
                        return _data.Portfel[i].EnterSredstva;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Commission comes from one of two sources. In the equal case it is a flat rate from
        /// Properties.Settings.Default.Commis times the summed long and short position counts.
        /// Otherwise it is a turnover tier rate applied to the summed deal volume.
        /// </summary>
        private double GetComiss()
        {
            int pos = 0;
            if (_account == _clientCode)
            {
                for (int i = 0; i < _data.FortsPositionsList.Count; i++)
                {
                    // Only position rows of this account whose Company begins with SPBFUT
                    // contribute to the count.
                    if (_data.FortsPositionsList[i].Account == _account && _data.FortsPositionsList[i].Company.Substring(0, 6) == "SPBFUT")
                    {
                        pos += _data.FortsPositionsList[i].CurrentLongPos + _data.FortsPositionsList[i].CurrentShortPos;
                    }
                }
            }
            else
            {
                double commis = 0;
                double Sum = 0;
                for (int i = 0; i < _data.DealList.Count; i++)
                {
                    if (_data.DealList[i].Account == _account && _data.DealList[i].ClientCode == _clientCode)
                    {
                        Sum += _data.DealList[i].Volume;
                    }
                }

                // Tiers are checked in list order. The first tier with FromMonetaryTurn <= Sum <
                // ToMonetaryTurn sets the rate.
                for (int i = 0; i < _data.MmvbComisList.Count; i++)
                {
                    if (Sum >= _data.MmvbComisList[i].FromMonetaryTurn && Sum < _data.MmvbComisList[i].ToMonetaryTurn)
                    {
                        commis = Sum * _data.MmvbComisList[i].Comission;
                        break;
                    }
                    // If no tier matched by the last entry, the last tier's rate is used. An empty
                    // tier list leaves commis at 0.
                    if (commis == 0 && i == _data.MmvbComisList.Count - 1)
                        commis = Sum * _data.MmvbComisList[i].Comission;
                }
                // Comission is a percentage. Example: Sum 2000000 at rate 0.01 gives 20000, and
                // 20000 / 100 = 200.
                return (commis / 100);
            }

            return pos * Properties.Settings.Default.Commis;
        }

        /// <summary>
        /// Profit is taken from the first matching source, or 0 when none matches.
        /// </summary>
        private double GetProfit()
        {
            if (_account == _clientCode)
            {
                for (int i = 0; i < _data.LimitebyAccount.Count; i++)
                {
                    // In the equal case, rows whose TypeLimit is ZALOG_MONEY are skipped. The
                    // first other row for the account supplies VariableMarga plus Dohod.
                    if (_data.LimitebyAccount[i].TypeLimit != TheControllerRisk.Settings.cfg.ZALOG_MONEY)
                        if (_data.LimitebyAccount[i].Account == _account)
                        {
                            return _data.LimitebyAccount[i].VariableMarga + _data.LimitebyAccount[i].Dohod;
                        }
                }
            }
            else
            {
                // In the other case, the first Portfel row for the client code supplies
                // ProfitLoss.
                for (int i = 0; i < _data.Portfel.Count; i++)
                {
                    if (_data.Portfel[i].CodeClient == _clientCode)
                        return _data.Portfel[i].ProfitLoss;
                }
            }
            return 0;
        }

        /// <summary>
        /// Scales CurrentBalance by the client's leverage and divides it by the per-contract amount
        /// go. Example: balance 100000, go 5000 and leverage 2 give 40. A go of 0 divides by zero
        /// in double arithmetic.
        /// </summary>
        public double GetQuantity(double go)
        {
            return (CurrentBalance / go) * _data.GetLaverage(_clientCode);
        }

        /// <summary>
        /// Each call performs one step and returns, so repeated calls work through the steps in
        /// order. Equal Account and ClientCode: close a position, then cancel active orders.
        /// Otherwise: close holdings, cancel unblocked stop orders, then cancel active orders.
        /// </summary>
        private void ClosePositions()
        {
            if (_account == _clientCode)
            {
                for (int i = 0; i < _data.FortsPositionsList.Count; i++)
                {
                    // The first row with a nonzero CurrentEmptyPos is closed with an opposite-side
                    // order for its absolute size.
                    if (_data.FortsPositionsList[i].Account == _account && _data.FortsPositionsList[i].CurrentEmptyPos != 0)
                    {
                        // A long position is sent as 'S' and a short one as 'B'. The price comes
                        // from GetMaxMinPrice with the opposite character.
                        Tid = MainWindow.StaticRiskMan.Terminals.SendOrder(_account, _clientCode,
                        _data.FortsPositionsList[i].CurrentEmptyPos > 0 ? 'S' : 'B',
                        _data.GetMaxMinPrice(_data.FortsPositionsList[i].Seccode, _data.FortsPositionsList[i].CurrentEmptyPos > 0 ? 'B' : 'S'),
                        Math.Abs(_data.FortsPositionsList[i].CurrentEmptyPos), _data.FortsPositionsList[i].Seccode, _data.GetClasscode(_data.FortsPositionsList[i].Seccode));
                        return;
                    }
                }

                // Only orders with ACTIVE status for this pair are cancelled.
                List<OrderModel> list = _data.OrderList.Where(a => a.Account == _account && a.ClientCode == _clientCode && a.Status == TheControllerRisk.Settings.cfg.ACTIVE).ToList();
                if (list.Count > 0)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        // While Order is pending with a positive TID, every iteration continues,
                        // so nothing is cancelled on this call.
                        if (Order != null && Order.TID > 0)
                        {
                            continue;
                        }
                        else
                            MainWindow.StaticRiskMan.Terminals.CancelOrder(list[i].Number, list[i].Seccode, _data.GetClasscode(list[i].Seccode), list[i].Account, list[i].ClientCode);
                        return;
                    }
                }
            }
            else
            {
                // The first stock limit with a nonzero Balance is closed at market.
                for (int i = 0; i < _data.EmitentLimiteList.Count; i++)
                {
                    if (_data.EmitentLimiteList[i].Account == _account && _data.EmitentLimiteList[i].ClientCode == _clientCode)
                    {
                        // The side stays '\0' for a zero Balance, and that row is then skipped.
                        char Buy = '\0';
                        if (_data.EmitentLimiteList[i].Balance > 0)
                            Buy = 'S';
                        if (_data.EmitentLimiteList[i].Balance < 0)
                            Buy = 'B';
                        if (Buy != '\0')
                        {
                            // Quantity is the absolute Balance divided by the instrument's lot
                            // size from GetLots.
                            MainWindow.StaticRiskMan.Terminals.SendMMMarket(_account, _clientCode, Buy,
                                    Math.Abs(_data.EmitentLimiteList[i].Balance) / _data.GetLots(_data.EmitentLimiteList[i].Seccode),
                                     _data.EmitentLimiteList[i].Seccode,
                                    _data.GetClasscode(_data.EmitentLimiteList[i].Seccode));
                            return;
                        }
                    }
                }

                // Снимаем стоп заявки
                List<TheDoubleStop.Models.StopOrderModel> SOlist = _data.StopOrderList.Where(a => a.TradeAccount == _account && a.ClientCode == _clientCode && a.Status == TheControllerRisk.Settings.cfg.ACTIVE).ToList();
                // Stop orders are handled before plain orders; one whose Number appears in
                // StopOrderBlockingItems is never cancelled here.
                if (SOlist.Count > 0)
                {
                    for (int i = 0; i < SOlist.Count; i++)
                    {
                        bool Block = false;
                        for (int k = 0; k < _data.StopOrderBlockingItems.Count; k++)
                            if (SOlist[i].Number == _data.StopOrderBlockingItems[k].Number)
                                Block = true;

                        if (Block == false)
                        {
                            // While SOrder is pending with a positive TID, unblocked stop orders
                            // are skipped, and control falls through to the plain-order step.
                            if (SOrder != null && SOrder.TID > 0)
                            {
                                continue;
                            }
                            else
                            {
                                MainWindow.StaticRiskMan.Terminals.CancelStopOrder(SOlist[i].Number, SOlist[i].Seccode, _data.GetClasscode(SOlist[i].Seccode), _account, _clientCode);
                                return;
                            }
                        }
                    }
                }

                // This step is reached only when no holding was closed and no stop order was
                // cancelled on this call.
                List<OrderModel> list = _data.OrderList.Where(a => a.Account == _account && a.ClientCode == _clientCode && a.Status == TheControllerRisk.Settings.cfg.ACTIVE).ToList();
                if (list.Count > 0)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        MainWindow.StaticRiskMan.Terminals.CancelOrder(list[i].Number, list[i].Seccode, _data.GetClasscode(list[i].Seccode), _account, _clientCode);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces Order and SOrder with the current list entries that carry the same TID.
        /// </summary>
        internal void Updata()
        {
            if (Order != null)
            {
                for (int i = 0; i < _data.OrderList.Count; i++)
                {
                    // The loop does not break, so the last matching entry wins. When nothing
                    // matches, the old object is kept.
                    if (_data.OrderList[i].TID == Order.TID)
                        Order = _data.OrderList[i];
                }
            }
            if (SOrder != null)
            {
                for (int i = 0; i < _data.StopOrderList.Count; i++)
                {
                    if (_data.StopOrderList[i].TID == SOrder.TID)
                        SOrder = _data.StopOrderList[i];
                }
            }
        }
    }
}
