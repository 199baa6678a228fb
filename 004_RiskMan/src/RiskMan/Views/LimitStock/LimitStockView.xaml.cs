/*
 * Runs the window that manages the per-security limit rows kept in the shared data provider's
 * LimitStockList. On Loaded the grid is bound to that list and a DispatcherTimer starts; each tick
 * runs LogicMethod and then UpdataLines. LogicMethod merges emitent limits and FORTS positions
 * into the positionModel cache, which lives as long as the window. It then calls LogicLimit.Start
 * for positions whose row is running, or LogicLimit.Inspection for positions whose client code has
 * a running row elsewhere. UpdataLines refreshes every row's CurrentPos. The buttons act on rows
 * marked with Check, and the timer stops when the window closes.
 */
using RiskMan.Config;
using RiskMan.DataClass.Models;
using RiskMan.DataClass.Models.Quik;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using TheControllerRisk;

namespace RiskMan.Views.LimitStock
{
    /// <summary>
    /// Логика взаимодействия для LimitStockView.xaml
    /// </summary>
    public partial class LimitStockView 
    {
        public List<string> SeccodeList = new List<string>();
        /// <summary>
        /// Taken from MainWindow.StaticRiskMan in the constructor; every data access in this window
        /// goes through its _dataProvider.
        /// </summary>
        private MainWindow mainWindow;
        /// <summary>
        /// Created on Loaded and stopped by the Closed handler; Loaded stops any earlier instance
        /// first, so ticks are never doubled.
        /// </summary>
        private DispatcherTimer _dsUpdate;
        /// <summary>
        /// Cache of positions, built in the constructor and merged on each tick, matched by Seccode
        /// and ClientCode; entries are added or updated but never removed.
        /// </summary>
        private List<PositionModel> positionModel;
        /// <summary>
        /// Number format recomputed for each position in LogicMethod from the security's accuracy
        /// and handed to LogicLimit.
        /// </summary>
        string _formate;
        VerificationLicense ver = new VerificationLicense();
        
        #region Constructors
        /// <summary>
        /// Expresses each emitent balance in lots: Count is CurrentOst divided by the security's
        /// lot size, so a balance of 300 with lots of 10 gives 30; Message starts as false.
        /// </summary>
        public List<PositionModel> GetCount(List<EmitentLimitModel> list)
        {
            var a = new List<PositionModel>();
            for (int i = 0; i < list.Count; i++)
            {
                a.Add(new PositionModel
                {
                    Account = list[i].Account,
                    ClientCode = list[i].ClientCode,
                    Seccode = list[i].Seccode,
                    Count = (list[i].CurrentOst / mainWindow._dataProvider.GetLots(list[i].Seccode)),
                    Message = false
                });
            }
            return a;
        }
        /// <summary>
        /// ClientCode is filled from Account here, so in LogicMethod's Seccode and ClientCode match
        /// these FORTS entries are in effect matched by account; Count is CurrentEmptyPos.
        /// </summary>
        IEnumerable<PositionModel> GetCount(List<PositionToClientAccountModel> list)
        {
            var a = new List<PositionModel>();
            for (int i = 0; i < list.Count; i++)
            {
                a.Add(new PositionModel
                {
                    Account = list[i].Account,
                    ClientCode = list[i].Account,
                    Seccode = list[i].Seccode,
                    Count = list[i].CurrentEmptyPos
                });
            }
            return a;
        }
     
        /// <summary>
        /// Поиск тех которые уже запущены
        /// </summary>
        /// <returns></returns>
        public List<string> RunningClientCode() 
        {
            // Collects the client codes of running rows in list order; each code appears only
            // once, so LogicMethod's inner loop can match a position at most once.
            List<string> _list = new List<string>();
            for (int j = 0; j < mainWindow._dataProvider.LimitStockList.Count; j++) 
            {
                if (mainWindow._dataProvider.LimitStockList[j].IsRun && !_list.Contains(mainWindow._dataProvider.LimitStockList[j].ClientCode))
                    _list.Add(mainWindow._dataProvider.LimitStockList[j].ClientCode);
            }
            return _list;
        }

        /// <summary>
        /// Returns true if any row with the same Seccode, Account and ClientCode is running; a
        /// stopped row with the same keys is skipped, so it never hides a running duplicate.
        /// </summary>
        public bool IsRun(PositionModel pm)
        {
            for (int i = 0; i < mainWindow._dataProvider.LimitStockList.Count; i++) 
            {
                if (mainWindow._dataProvider.LimitStockList[i].Seccode == pm.Seccode 
                    && mainWindow._dataProvider.LimitStockList[i].Account == pm.Account 
                    && mainWindow._dataProvider.LimitStockList[i].ClientCode == pm.ClientCode)
                {
                    if (mainWindow._dataProvider.LimitStockList[i].IsRun)
                        return mainWindow._dataProvider.LimitStockList[i].IsRun;
                }
            }
            return false;
        }

        /// <summary>
        /// Timer tick handler: it enables or disables the Start and Stop buttons, and while a
        /// terminal is connected it refreshes the position cache and runs the limit logic for each
        /// cached position.
        /// </summary>
        public void LogicMethod(object sender, EventArgs args)
        {
          
            // Active only when Terminals exists and at least one terminal is connected; when
            // inactive the cache is not refreshed and no limit logic runs on that tick.
            bool active = false;
            if (mainWindow.Terminals == null)
                active = false;
            else
            {
                if (mainWindow.Terminals.CountConnected() > 0)
                    active = true;
                else
                    active = false;
            }
            buttonStart.IsEnabled = active;
            btnStop.IsEnabled = active;

            if (active)
            {
                // Merges the current emitent limits into the cache: a fresh entry that matches a
                // cached one by Seccode and ClientCode updates that entry's Count and resets
                // Message to false when the count changed, and an entry with no match is added.
                foreach (var i in GetCount(mainWindow._dataProvider.EmitentLimiteList))
                {
                    PositionModel a = i;
                    bool block = false;
                    foreach (PositionModel item in positionModel)
                    {
                        PositionModel y = item;
                        if (a.Seccode == y.Seccode && a.ClientCode == y.ClientCode)
                        {
                            block = true;
                            if (a.Count != y.Count)
                            {
                                y.Message = false;
                                y.Count = a.Count;
                            }
                        }
                    }
                    if (!block)
                        positionModel.Add(a);
                }

                // The same merge for FORTS positions; because their ClientCode equals their
                // Account, they collide with emitent entries only when a client code equals an
                // account.
                foreach (var i in GetCount(mainWindow._dataProvider.FortsPositionsList))
                {
                    PositionModel a = i;
                    bool block = false;
                    foreach (PositionModel item in positionModel)
                    {
                        PositionModel y = item;
                        if (a.Seccode == y.Seccode && a.ClientCode == y.ClientCode)
                        {
                            block = true;
                            if (a.Count != y.Count)
                            {
                                y.Message = false;
                                y.Count = a.Count;
                            }
                        }
                    }
                    if (!block)
                        positionModel.Add(a);
                }
                
                // The running client codes are computed once per tick, before any LogicLimit call
                // in the loop below.
                List<string> list = RunningClientCode();
                for (int i = 0; i < positionModel.Count; i++)
                {
                    this._formate = TheControllerRisk.Settings.cfg.SetFormate(mainWindow._dataProvider.GetAccuraccy(positionModel[i].Seccode));

                    // Positions whose account is outside working time are skipped entirely on this
                    // tick.
                    WorkingTimeClass workingTimeClass = new WorkingTimeClass(positionModel[i].Account);
                    if (workingTimeClass.IsWork())
                    {
                        // A position with a running row and a nonzero Count is handed to
                        // LogicLimit.Start; the static LogicLimit.logLimitStock is read afterwards
                        // and appended to the list box when it is set.
                        if (IsRun(positionModel[i])) 
                        {
                            if (positionModel[i].Count != 0)
                            {
                                new LogicLimit(positionModel[i], mainWindow, _formate).Start();
                                if (LogicLimit.logLimitStock != null)
                                    lsbxLimitStock.Items.Add(LogicLimit.logLimitStock);
                            }
                        }

                        // Inspects positions that have no running row of their own but belong to a
                        // client that has one, as long as Count is nonzero; for example, if client
                        // C runs a row for one security, C's nonzero position in another security
                        // is inspected.
                        if (list.Count > 0)
                        {
                            for (int j = 0; j < list.Count; j++)
                            {
                                if (list[j].ToString() == positionModel[i].ClientCode
                                    && !IsRun(positionModel[i])
                                    && positionModel[i].Count != 0)
                                {
                                    new LogicLimit(positionModel[i], mainWindow, _formate).Inspection();
                                    if (LogicLimit.logLimitStock != null)
                                        lsbxLimitStock.Items.Add(LogicLimit.logLimitStock);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the initial cache from emitent limits followed by FORTS positions; unlike the
        /// tick merge, this step does not collapse entries with equal Seccode and ClientCode.
        /// </summary>
        public LimitStockView()
        {
            mainWindow = MainWindow.StaticRiskMan;
            InitializeComponent();
            Title = TheControllerRisk.Settings.cfg.MAINFUNCTION_LIMITSTOCK;
            positionModel = GetCount(mainWindow._dataProvider.EmitentLimiteList);
            positionModel.AddRange(GetCount(mainWindow._dataProvider.FortsPositionsList));
            // The null-conditional stop covers a window closed before Loaded ever created the
            // timer.
            Closed += (sender, args) => _dsUpdate?.Stop();
        }
        /// <summary>
        /// Second tick handler, run after LogicMethod: it writes each row's CurrentPos from
        /// GetCurPosition, keyed by the row's Seccode, Account and ClientCode.
        /// </summary>
        private void UpdataLines(object sender, EventArgs args)
        {
            if (mainWindow._dataProvider != null)
            {
                for (int i = 0; i < mainWindow._dataProvider.LimitStockList.Count; i++)
                {
                    mainWindow._dataProvider.LimitStockList[i].CurrentPos = mainWindow._dataProvider.GetCurPosition(mainWindow._dataProvider.LimitStockList[i].Seccode, mainWindow._dataProvider.LimitStockList[i].Account, mainWindow._dataProvider.LimitStockList[i].ClientCode);
                }
            }
        }

        
        /// <summary>
        /// Returns the UNKNOWN placeholder first and then every security code in list order,
        /// keeping duplicates.
        /// </summary>
        List<string> GetSeccodeList(List<RiskMan.DataClass.Models.Quik.CurrentParamModel> list)
        {
            List<string> l = new List<string>() { TheControllerRisk.Settings.cfg.UNKNOWN };
            for (int i = 0; i < list.Count; i++)
                l.Add(list[i].Seccode);
            return l;
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// Update binds the grid before the timer starts; LogicMethod is attached before
        /// UpdataLines, so each tick runs them in that order.
        /// </summary>
        private void LimitStockViewLayout_Loaded(object sender, RoutedEventArgs e)
        {
            Update();

            _dsUpdate?.Stop();
            _dsUpdate = new DispatcherTimer();
            _dsUpdate.Interval = TheControllerRisk.Settings.cfg.UPDATE_LIMITSTOCK_INTERVAL;
            _dsUpdate.Start();
            _dsUpdate.Tick += new EventHandler(LogicMethod);
            _dsUpdate.Tick += new EventHandler(UpdataLines);
        }

        /// <summary>
        /// Opens the editor for a new empty row with false as its last argument; after the modal
        /// dialog closes the grid is rebound and the log entry is written whatever the dialog's
        /// outcome.
        /// </summary>
        private void Button_AddRow_Click(object sender, RoutedEventArgs e)
        {
            LimitStockModel a = new LimitStockModel();
            newLimitStock newStock = new newLimitStock(mainWindow, a, mainWindow._dataProvider, false);

            newStock.ShowDialog();
            Update();
            TheControllerRisk.Settings.cfg.SetLog("Добавлена строка в таблицe лимитов по бумагам", mainWindow.ListBox_Logs, GetType(), System.Reflection.MethodBase.GetCurrentMethod());
        }

        public void Update()
        {
            dtgdLimitStock.ItemsSource = mainWindow._dataProvider.LimitStockList;
        }

        /// <summary>
        /// Gives every row its own fresh account and client-code lists, because GetAccounts and
        /// GetClientCodes are called once per row.
        /// </summary>
        ObservableCollection<LimitStockModel> GetUpdate(ObservableCollection<LimitStockModel> observableCollection)
        {
            foreach (var item in observableCollection)
            {
                item.AccountList = GetAccounts();
                item.ClientCodeList = GetClientCodes();
            }
            return observableCollection;
        }

        /// <summary>
        /// Flattens the trades of all T2QItems and returns their distinct client codes in
        /// first-seen order.
        /// </summary>
        List<string> GetClientCodes()
        {
            List<Trade> _tradelist = new List<Trade>();
            List<string> _clientcodelist = new List<string>();
            for (int i = 0; i < mainWindow._dataProvider.T2QItems.Count; i++)
                for (int j = 0; j < mainWindow._dataProvider.T2QItems[i].TradeList.Count; j++)
                    _tradelist.Add(mainWindow._dataProvider.T2QItems[i].TradeList[j]);

            foreach (Trade item in _tradelist)
            {
                bool finded = false;
                foreach (string s in _clientcodelist)
                {
                    if (item.ClientCode == s)
                        finded = true;
                }
                if (!finded)
                    _clientcodelist.Add(item.ClientCode);
            }

            return _clientcodelist;
        }

        /// <summary>
        /// Same as GetClientCodes, but returns the distinct accounts in first-seen order.
        /// </summary>
        List<string> GetAccounts()
        {
            List<Trade> _tradelist = new List<Trade>();
            List<string> _accountlist = new List<string>();
            for (int i = 0; i < mainWindow._dataProvider.T2QItems.Count; i++)
                for (int j = 0; j < mainWindow._dataProvider.T2QItems[i].TradeList.Count; j++)
                    _tradelist.Add(mainWindow._dataProvider.T2QItems[i].TradeList[j]);

            foreach (Trade item in _tradelist)
            {
                bool finded = false;
                foreach (string s in _accountlist)
                {
                    if (item.Account == s)
                        finded = true;
                }
                if (!finded)
                    _accountlist.Add(item.Account);
            }

            return _accountlist;
        }

        /// <summary>
        /// Copies the header checkbox state into Check on every row; IsChecked.Value throws if the
        /// checkbox is ever in its null state.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < mainWindow._dataProvider.LimitStockList.Count; i++)
            {
                mainWindow._dataProvider.LimitStockList[i].Check = (sender as CheckBox).IsChecked.Value;
            }
            dtgdLimitStock.ItemsSource = mainWindow._dataProvider.LimitStockList;
        }

        /// <summary>
        /// With exactly one row selected, this gathers every row of the same client code as
        /// instrument, limit text and regim, and opens the editor with true as its last argument;
        /// the grid is rebound after the dialog closes.
        /// </summary>
        private void dtgdLimitStock_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ObservableCollection<Limits> _limitslist = new ObservableCollection<Limits>();
            string _clientcode = null;
            if ((sender as DataGrid).SelectedItems.Count == 1)
            {
                foreach (LimitStockModel x in mainWindow._dataProvider.LimitStockList)
                {
                    LimitStockModel _limitstock = x;
                    if (_limitstock.Equals((( sender as DataGrid).SelectedItem)))
                    {
                        _clientcode = _limitstock.ClientCode;
                        break;
                    }
                }

                // If the selected item is not found in the list, _clientcode stays null and only
                // rows whose ClientCode is null are gathered.
                foreach (LimitStockModel x in mainWindow._dataProvider.LimitStockList)
                {
                    LimitStockModel _limitstock = x;
                    if (_limitstock.ClientCode == _clientcode)
                    {
                        _limitslist.Add(new Limits
                        {
                            instrument = _limitstock.Seccode,
                            limit = _limitstock.LimitStock.ToString(),
                            regim = _limitstock.Regim
                        });
                    }
                }
                newLimitStock newStock = new newLimitStock(_limitslist, mainWindow, (sender as DataGrid).SelectedItem as LimitStockModel , mainWindow._dataProvider, true);
                newStock.ShowDialog();
                Update();
            }
        }

        private void dtgdLimitStock_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Works like the double-click handler, but Limits carry no regim, the editor gets false as
        /// its last argument, and the grid is not rebound afterwards.
        /// </summary>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            ObservableCollection<Limits> _limitslist = new ObservableCollection<Limits>();
            string _clientcode = null;
            if (dtgdLimitStock.SelectedItems.Count == 1)
            {
                foreach (LimitStockModel x in mainWindow._dataProvider.LimitStockList)
                {
                    LimitStockModel _limitstock = x;
                    if (_limitstock.Equals((dtgdLimitStock.SelectedItem)))
                    {
                        _clientcode = _limitstock.ClientCode;
                        break;
                    }
                }

                foreach (LimitStockModel x in mainWindow._dataProvider.LimitStockList)
                {
                    LimitStockModel _limitstock = x;
                    if (_limitstock.ClientCode == _clientcode)
                    {
                        _limitslist.Add(new Limits
                        {
                            instrument = _limitstock.Seccode,
                            limit = _limitstock.LimitStock.ToString(),
                        });
                    }
                }
                newLimitStock newStock = new newLimitStock(_limitslist, mainWindow, dtgdLimitStock.SelectedItem as LimitStockModel, mainWindow._dataProvider, false);
                newStock.ShowDialog();
            }
               
        }

        /// <summary>
        /// Removes every checked row; after RemoveAt the index steps back so the row shifted into
        /// place is checked too. For checked A, checked B and unchecked C, A goes at i=0, i returns
        /// to 0, B goes, and C stays.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                for (int i = 0; i < mainWindow._dataProvider.LimitStockList.Count; i++)
                {
                    if (mainWindow._dataProvider.LimitStockList[i].Check)
                    {
                        mainWindow._dataProvider.LimitStockList.RemoveAt(i);
                        --i;
                    }                    
                }
            }
            catch (Exception)
            {
            }
            Update();
        }
        /// <summary>
        /// Останавливаем
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clears IsRun on checked rows but keeps them in the list; exceptions are
                // swallowed and the grid is rebound.
                for (int i = 0; i < mainWindow._dataProvider.LimitStockList.Count; i++)
                {
                    if (mainWindow._dataProvider.LimitStockList[i].Check)
                    {
                        mainWindow._dataProvider.LimitStockList[i].IsRun = false;
                    }
                }
            }
            catch (Exception)
            {
            }
            Update();
        }

        /// <summary>
        /// Starts each checked row that is not running unless another running row has the same
        /// Seccode, Account and ClientCode. Rows started earlier in this loop count as running, so
        /// of two checked identical rows the first starts and the second raises the warning, which
        /// is shown once after the loop.
        /// </summary>
        private void buttonStart_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool metka = false;

                List<LimitStockModel> LimitStockModelList2 = mainWindow._dataProvider.LimitStockList.Where(a => a.Check == true).ToList();

                for (int i = 0; i < LimitStockModelList2.Count; i++)
                {
                    if (!LimitStockModelList2[i].IsRun)
                    {
                        List<LimitStockModel> l = mainWindow._dataProvider.LimitStockList.Where(a => a.Seccode == LimitStockModelList2[i].Seccode
                                                                                                   && a.Account == LimitStockModelList2[i].Account
                                                                                                   && a.ClientCode == LimitStockModelList2[i].ClientCode
                                                                                                   && a.IsRun == true
                      ).ToList();

                        if (l.Count != 0)
                            metka = true;
                        else
                            LimitStockModelList2[i].IsRun = true;


                    }
                }
                if (metka)
                   new Dialogs.DialogMessage("Несколько однаковых по типу, счету и бумаге стопов не могут быть запущены обновременно ", "Внимание!");
            }
            catch (Exception)
            {
            }
            dtgdLimitStock.ItemsSource = mainWindow._dataProvider.LimitStockList;
        }
        /// <summary>
        /// Clicking a row toggles its Check only when exactly one row is selected; with none or
        /// several selected, nothing changes.
        /// </summary>
        private void dtgdLimitStock_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if ((sender as DataGrid).SelectedItems.Count == 1)
            {
                bool metka = (!((LimitStockModel)(sender as DataGrid).SelectedItem).Check);
                ((LimitStockModel)(sender as DataGrid).SelectedItem).Check = metka;
            }
            dtgdLimitStock.ItemsSource = mainWindow._dataProvider.LimitStockList;
        }
        #endregion Methods

        private void dtgdLimitStock_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {

        }


    }
}
