using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using RiskMan.DataClass;

namespace RiskMan.Views.RiskManager
{
    public partial class NewRmItem
    {
        /// <summary>
        /// The item being edited, changed in place rather than copied. The constructor already
        /// writes defaults into it, and the grids change its collections, so closing with Cancel
        /// does not undo those changes.
        /// </summary>
        private DataClass.Models.RM.RmItem rmItem;
        private Data data;
        /// <summary>
        /// Trades offered in the client-code combo. Combo indexes match this list's indexes, which
        /// the selection handler relies on when it sets CmbxClientCode.SelectedIndex = i.
        /// </summary>
        private List<DataClass.Models.Trade> trades;


        /// <summary>
        /// When isedit is true, the item's own Account/ClientCode pair is added back to the list,
        /// because the filter below removes any pair that already has an entry in data.RMItems.
        /// </summary>
        public NewRmItem(DataClass.Models.RM.RmItem rmItem, Data data,bool isedit)
        {
            // InitializeComponent must run before any control is touched below, or the named
            // controls are still null.
            InitializeComponent();




            this.rmItem = rmItem;
            this.data = data;
            this.trades = data.GetTradeList();

            // A trade is kept only if no RMItem has both the same Account and the same ClientCode.
            // For example, with trades A/X and B/Y and one RMItem A/X, only B/Y remains.
            var yy = new List<DataClass.Models.Trade>();
            for (int i = 0; i < trades.Count; i++)
            {
                var check = false;
                for (int j = 0; j < data.RMItems.Count; j++)
                {
                    if ((trades[i].Account == data.RMItems[j].Account) &&
                        (trades[i].ClientCode == data.RMItems[j].ClientCode))
                    {
                        check = true;
                    }
                }
                if (check == false)
                {
                    yy.Add(trades[i]);
                }
                
            }
            this.trades = yy;
            if (isedit)
            {
                // The appended trade carries only Account and ClientCode, and it lands at the end
                // of the list, so its combo index is the last one.
                trades.Add(new DataClass.Models.Trade() { Account = rmItem.Account, ClientCode = rmItem.ClientCode });
            }
           



            // The combo shows only client codes, so two trades with the same code appear as two
            // identical entries.
            CmbxClientCode.ItemsSource = trades.Select(a => (a.ClientCode)).ToList();
            // Index 0 of this combo and of the next two is Config.cfg.Unknown. BtnAccept_Click
            // requires SelectedIndex > 0, so Unknown counts as nothing chosen.
            CmbxTypeCalculation.ItemsSource = new List<string>() { Config.cfg.Unknown, Config.cfg.Persent, Config.cfg.Rub };
            CmbxTypeEnterLimit.ItemsSource = new List<string>()
            {
                Config.cfg.Unknown, Config.cfg.TypeEnterLimitRmCalcRmBasic, Config.cfg.TypeEnterLimitRmTrallingProfit, Config.cfg.TypeEnterLimitRmDealTrallingProfit
            };
            // Index 3 here is Config.cfg.Mode2. Both client-code routines force this index when a
            // trade's Account differs from its ClientCode.
            CmbxModes.ItemsSource = new List<string>() { Config.cfg.Unknown, Config.cfg.Mode0, Config.cfg.Mode1, Config.cfg.Mode2 };
  
            // A zero drawdown is replaced by 1 on rmItem itself, not only in the text box.
            if (rmItem.DrowDown==0) rmItem.DrowDown = 1;

            TxbxDrawDown.Text = rmItem.DrowDown.ToString();
            TxbxProfit.Text = rmItem.ProfitBlock.ToString();

            TxbxPlanProfit.Text = rmItem.PlanProfit.ToString();
            TxbxDegreseProfit.Text = rmItem.DecreaseProfit.ToString();
            ChbxUseDefenseProfit.IsChecked = rmItem.UseDefensePofit;

            // Mirrors the state set by the Unchecked handler, so the load state matches what the
            // user would see after unticking the box.
            if (!rmItem.UseDefensePofit)
            {
                TxbxDegreseProfit.IsEnabled = false;
                TxbxPlanProfit.IsEnabled = false;
                TxbxDegreseProfit.Opacity = 0.5;
                TxbxPlanProfit.Opacity = 0.5;
                LblPlanProfit.Foreground = Brushes.Gray;
                LblDefreseProfit.Foreground = Brushes.Gray;
                
            }


            TxbxPlanProfitDeal.Text = rmItem.PlanProfitDeal.ToString();
            TxbxDegreseProfitOnDeal.Text = rmItem.DecreaseProfitDeal.ToString();
            ChbxUseDefenseProfitDeal.IsChecked = rmItem.UseDefensePofitDeal;

            if (!rmItem.UseDefensePofitDeal)
            {
                TxbxDegreseProfitOnDeal.IsEnabled = false;
                TxbxPlanProfitDeal.IsEnabled = false;
                TxbxDegreseProfitOnDeal.Opacity = 0.5;
                TxbxPlanProfitDeal.Opacity = 0.5;
                LblPlanProfitDeal.Foreground = Brushes.Gray;
                LblDefreseProfitDeal.Foreground = Brushes.Gray;

            }



            // i2 counts every trade, so it matches the combo index. If several trades share
            // rmItem.ClientCode, the last match decides both the selection and the modes state.
            int i2 = 0;
            foreach (var TradeCl in trades)
            {
                if (TradeCl.ClientCode == rmItem.ClientCode)
                {
                    // A trade whose Account equals its ClientCode leaves the mode free, starting
                    // at Unknown. Otherwise the mode is locked to index 3.
                    if (TradeCl.Account == TradeCl.ClientCode)
                    {
                        CmbxModes.IsEnabled = true;
                        CmbxModes.SelectedIndex = 0;
                    }
                    else
                    {
                        CmbxModes.IsEnabled = false;
                        CmbxModes.SelectedIndex = 3;
                    }
                    CmbxClientCode.SelectedIndex = i2;
                }
                i2++;
            }

            // The stored Variable, TypeCalcutation and TypeEnterLimite strings then pick entries
            // by exact text match. When nothing matches, whatever selection was set before stays.
            for (int i = 0; i < CmbxModes.Items.Count; i++)
            {
                if (CmbxModes.Items[i].ToString() == rmItem.Variable)
                {
                    CmbxModes.SelectedIndex = i;
                }
            }
           
            for (int i = 0; i < CmbxTypeCalculation.Items.Count; i++)
            {
                if (CmbxTypeCalculation.Items[i].ToString() == rmItem.TypeCalcutation)
                {
                    CmbxTypeCalculation.SelectedIndex = i;
                }
            }
            for (int i = 0; i < CmbxTypeEnterLimit.Items.Count; i++)
            {
                if (CmbxTypeEnterLimit.Items[i].ToString() == rmItem.TypeEnterLimite)
                {
                    CmbxTypeEnterLimit.SelectedIndex = i;
                }
            }


            // Defaults to index 0 (Config.cfg.SizeMmvbLot), then switches to the stored value when
            // one exists.
            CmbxSizeMmvb.ItemsSource = new List<string>() {Config.cfg.SizeMmvbLot, Config.cfg.SizeMmvbStock};
            CmbxSizeMmvb.SelectedIndex = 0;
            if (!string.IsNullOrEmpty(rmItem.SizeMmvb))
            {
                CmbxSizeMmvb.SelectedItem = rmItem.SizeMmvb;
            }
            TxbxMinDeposit.Text = rmItem.MinDeposit.ToString();


            CmbxSizeMmvb.IsEnabled = true;
          
            // Uses the same own-account test as the modes combo. Here the size combo is greyed out
            // when ClientCode equals Account.
            if (rmItem.ClientCode == rmItem.Account)
            {
                CmbxSizeMmvb.IsEnabled = false;
                CmbxSizeMmvb.Opacity = 0.5;
                TxblSizeMmvb.Foreground = Brushes.Gray;
            }



            // The collections may arrive null, so each one is created before it is enumerated or
            // bound.
            if (rmItem.LimitInstrumentses == null)
                rmItem.LimitInstrumentses = new ObservableCollection<DataClass.Models.RM.LimitInstruments>();
            // For every seccode from data that is neither already listed nor Config.cfg.Unknown, a
            // row is added with the default Regim. Existing rows, with their settings, are left as
            // they are.
            bool f = true;
            for (int i = 0; i < data.GetSeccodeList().Count; i++)
            {
                 f =true;
                foreach (var eq in rmItem.LimitInstrumentses)
                {
                    if (eq.Instrument == data.GetSeccodeList()[i])
                    {
                        f = false;
                    }
                }
                if (f)
                {
                    if (data.GetSeccodeList()[i] != Config.cfg.Unknown)
                    {
                        rmItem.LimitInstrumentses.Add(new DataClass.Models.RM.LimitInstruments()
                        {
                            Instrument = data.GetSeccodeList()[i],
                            Regim = "Лонг/Шорт"
                        });
                    }
                }
            }
            // Bound to the collection itself, so cell edits and the Check and IsRun flags change
            // rmItem's rows directly.
            DtgdLimit.ItemsSource = rmItem.LimitInstrumentses;
            chbxIsAllowClose.IsChecked = rmItem.IsAllowClose;

            ChbxUseModulLimitStock.IsChecked = rmItem.UseModulLimitInstruments;
            SetVisibileLimitInstruments(rmItem.UseModulLimitInstruments);

            ChbxUseModulDeals.IsChecked = rmItem.UseModulDeal;
            UseModuleDeals(rmItem.UseModulDeal);

            TxbxLimitDeals.Text = rmItem.LimitDeals.ToString();
            TxbxSeriesLossDeals.Text = rmItem.SeriesLossDeals.ToString();
            TxbxLossInterval.Text = rmItem.LossAtInterval.ToString();
            TxbxIntervalModuleDeals.Text = rmItem.Interval.ToString();
            TxbxLossDealsPeriod.Text = rmItem.DealsLossAtPeriod.ToString();
            TxbxPeriodLossDeals.Text = rmItem.PeriodLossDeals.ToString();
            TxbxPause.Text = rmItem.TimePause.ToString();


            ChbxUseModulTradeTime.IsChecked = rmItem.UseModulTime;
            UseModuleTime(rmItem.UseModulTime);

            if (rmItem.TraderTimeWork == null)
                rmItem.TraderTimeWork = new ObservableCollection<DataClass.Models.RM.TradeTraderTime>();
            // The grid gets a sorted OrderBy sequence, not the ObservableCollection. Later adds
            // and removes therefore do not reach the grid on their own, which is why each handler
            // reassigns ItemsSource after changing the collection.
            DtgdTraderTradeTime.ItemsSource = rmItem.TraderTimeWork.OrderBy(a => a.StartTradeTime);

            ChbxUseCloseBeforeDayKliring.IsChecked = rmItem.UseCloseBeforeDayKliring;
            ChbxUseCloseBeforeEndSession.IsChecked = rmItem.UseCloseBeforeCloseSession;
            ChbxUseCloseBeforeEveningKliring.IsChecked = rmItem.UseCloseBeforeEveningKliring;
            TxbxCloseBeforeDayKliringSecond.Text = rmItem.AmountSecondBeforeDayKliringOnClosePoz.ToString();
            TxbxCloseBeforeEveningKliringSecond.Text = rmItem.AmountSecondBeforeEveningKliringOnClosePoz.ToString();
            TxbxCloseBeforeEndSessionSecond.Text = rmItem.AmountSecondBeforeCloseSessionOnClosePoz.ToString();

            ChbxUseModulComis.IsChecked = rmItem.UseModulKomis;
            UseModuleKomis(rmItem.UseModulKomis);

            if (rmItem.ComisMmvbCol == null)
                rmItem.ComisMmvbCol = new ObservableCollection<DataClass.Models.RM.MmvbComisClass>();
            // Same sorted-snapshot binding as the time grid, ordered by FromMonetaryTurn.
            DtgdComissMmvb.ItemsSource = rmItem.ComisMmvbCol.OrderBy(a => a.FromMonetaryTurn);
            TxbxCommisForts.Text = rmItem.ComissionForts.ToString();
        }

        /// <summary>
        /// Re-derives the modes and size combos from the trade behind the new client code. For an
        /// own account (Account == ClientCode) the mode goes back to Unknown and size is greyed
        /// out. Otherwise the mode is locked to index 3 and size is enabled at index 0. Choosing a
        /// client therefore always clears a previously chosen mode.
        /// </summary>
        private void ComboBox_ClientCode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            for (int i = 0; i < trades.Count; i++)
            {
                // Selection can become -1 with a null item while this loop runs, because setting
                // the modes combo to index 3 clears it (see ComboBox_Modes_SelectionChanged). The
                // null and index checks skip the remaining trades in that case.
                if ((CmbxClientCode.SelectedItem != null)&&(CmbxClientCode.SelectedIndex >= 0) && (trades[i].ClientCode == CmbxClientCode.SelectedItem.ToString()))
                {
                    if (trades[i].Account == trades[i].ClientCode)
                    {
                        CmbxModes.IsEnabled = true;
                        CmbxModes.SelectedIndex = 0;

                        CmbxSizeMmvb.IsEnabled = false;
                        CmbxSizeMmvb.Opacity = 0.5;
                        TxblSizeMmvb.Foreground = Brushes.Gray;
                    }
                    else
                    {
                        CmbxModes.IsEnabled = false;
                        CmbxModes.SelectedIndex = 3;
                        // Setting the modes combo to index 3 can clear the client selection
                        // through ComboBox_Modes_SelectionChanged. Re-selecting i right after it
                        // restores that selection.
                        CmbxClientCode.SelectedIndex = i;

                        CmbxSizeMmvb.IsEnabled = true;
                        CmbxSizeMmvb.SelectedIndex = 0;
                        CmbxSizeMmvb.Opacity = 1;
                        TxblSizeMmvb.Foreground = Brushes.White;
                    }
                }

            }
        }

        /// <summary>
        /// Choosing mode index 3 by hand clears the client code, so a client must then be chosen
        /// again, which re-runs the client-code handler.
        /// </summary>
        private void ComboBox_Modes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CmbxModes.SelectedIndex == 3)
            {
                CmbxClientCode.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// IsEnabled follows the checkbox, and labels and opacity go back to full. The Unchecked
        /// handler below is its exact mirror, and together they keep the plan and decrease fields
        /// usable only while protection is on.
        /// </summary>
        private void ChbxUseDefenseProfit_Checked(object sender, RoutedEventArgs e)
        {
            TxbxDegreseProfit.IsEnabled = Convert.ToBoolean(((CheckBox) sender).IsChecked);
            TxbxPlanProfit.IsEnabled = Convert.ToBoolean(((CheckBox)sender).IsChecked);
            LblPlanProfit.Foreground = Brushes.White;
            LblDefreseProfit.Foreground = Brushes.White;
            TxbxDegreseProfit.Opacity = 1;
            TxbxPlanProfit.Opacity = 1;
        }

        /// <summary>
        /// Convert.ToBoolean turns a null IsChecked into false, so an indeterminate box also
        /// disables the fields.
        /// </summary>
        private void ChbxUseDefenseProfit_Unchecked(object sender, RoutedEventArgs e)
        {
            TxbxDegreseProfit.IsEnabled = Convert.ToBoolean(((CheckBox) sender).IsChecked);
            TxbxPlanProfit.IsEnabled = Convert.ToBoolean(((CheckBox)sender).IsChecked);
            TxbxDegreseProfit.Opacity = 0.5;
            TxbxPlanProfit.Opacity = 0.5;
            LblPlanProfit.Foreground = Brushes.Gray;
            LblDefreseProfit.Foreground = Brushes.Gray;
        }

        private void ChbxSaveProfitOnDeal_Checked(object sender, RoutedEventArgs e)
        {
            TxbxDegreseProfitOnDeal.IsEnabled = Convert.ToBoolean(((CheckBox) sender).IsChecked);
            TxbxPlanProfitDeal.IsEnabled = Convert.ToBoolean(((CheckBox)sender).IsChecked);
            LblPlanProfitDeal.Foreground = Brushes.White;
            LblDefreseProfitDeal.Foreground = Brushes.White;
            TxbxDegreseProfitOnDeal.Opacity = 1;
            TxbxPlanProfitDeal.Opacity = 1;
        }

        private void ChbxSaveProfitOnDeal_Unchecked(object sender, RoutedEventArgs e)
        {
            TxbxDegreseProfitOnDeal.IsEnabled = Convert.ToBoolean(((CheckBox) sender).IsChecked);
            TxbxPlanProfitDeal.IsEnabled = Convert.ToBoolean(((CheckBox)sender).IsChecked);
            TxbxDegreseProfitOnDeal.Opacity = 0.5;
            TxbxPlanProfitDeal.Opacity = 0.5;
            LblPlanProfitDeal.Foreground = Brushes.Gray;
            LblDefreseProfitDeal.Foreground = Brushes.Gray;
        }

        /// <summary>
        /// The header checkbox sets the Check flag on every limit row. Check marks which rows
        /// BtnAllStart and BtnAllStop act on.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            foreach (var limit in rmItem.LimitInstrumentses)
            {
                limit.Check = Convert.ToBoolean(((CheckBox) sender).IsChecked);
            }
        }

        /// <summary>
        /// Only rows with Check set are stopped; IsRun on unchecked rows stays unchanged.
        /// </summary>
        private void BtnAllStop_Click(object sender, RoutedEventArgs e)
        {
            foreach (var limit in rmItem.LimitInstrumentses)
            {
                if (limit.Check)
                {
                    limit.IsRun = false;
                }
            }
        }

        /// <summary>
        /// Counterpart of BtnAllStop_Click: sets IsRun to true on the checked rows only.
        /// </summary>
        private void BtnAllStart_Click(object sender, RoutedEventArgs e)
        {
            foreach (var limit in rmItem.LimitInstrumentses)
            {
                if (limit.Check)
                {
                    limit.IsRun = true;

                }
                
            }
        }

        

        private void ChbxUseModulLimitStock_OnClick(object sender, RoutedEventArgs e)
        {
            SetVisibileLimitInstruments(Convert.ToBoolean(((CheckBox) sender).IsChecked));
        }

        /// <summary>
        /// Enables or disables the limit grid, the allow-close checkbox and both start/stop buttons
        /// together, with disabled controls at 0.5 opacity. It is called with the stored flag at
        /// load and with the checkbox state on click.
        /// </summary>
        private void SetVisibileLimitInstruments(bool visible)
        {

            if (visible)
            {
                DtgdLimit.IsEnabled = true;
                DtgdLimit.Opacity = 1;
                chbxIsAllowClose.IsEnabled = true;
                chbxIsAllowClose.Opacity = 1;
                TxblIsAllowClose.Opacity = 1;

                BtnAllStart.IsEnabled = true;
                BtnAllStart.Opacity = 1;
                BtnAllStop.IsEnabled = true;
                BtnAllStop.Opacity = 1;

            }
            else
            {
                DtgdLimit.IsEnabled = false;
                DtgdLimit.Opacity = 0.5;
                chbxIsAllowClose.IsEnabled = false;
                chbxIsAllowClose.Opacity = 0.5;
                TxblIsAllowClose.Opacity = 0.5;

                BtnAllStart.IsEnabled = false;
                BtnAllStart.Opacity = 0.5;
                BtnAllStop.IsEnabled = false;
                BtnAllStop.Opacity = 0.5;
            }
        }

        /// <summary>
        /// Labels turn grey or white, and the seven deal text boxes follow the flag. The values in
        /// the boxes are kept either way and are still parsed on accept.
        /// </summary>
        private void UseModuleDeals(bool use)
        {
            if (!use)
            {
                TxblLimitDeals.Foreground = Brushes.Gray;
                TxblSeriesLossDeals.Foreground = Brushes.Gray;
                TxblLossDealsInterval.Foreground = Brushes.Gray;
                TxblLossInterval.Foreground = Brushes.Gray;
                TxblLossDealsPeriod.Foreground = Brushes.Gray;
                TxblPeriodLossDeals.Foreground = Brushes.Gray;
                TxblPause.Foreground = Brushes.Gray;


            }
            if (use)
            {
                TxblLimitDeals.Foreground = Brushes.White;
                TxblSeriesLossDeals.Foreground = Brushes.White;
                TxblLossDealsInterval.Foreground = Brushes.White;
                TxblLossInterval.Foreground = Brushes.White;
                TxblLossDealsPeriod.Foreground = Brushes.White;
                TxblPeriodLossDeals.Foreground = Brushes.White;
                TxblPause.Foreground = Brushes.White;


            }
            TxbxLimitDeals.IsEnabled = use;
            TxbxSeriesLossDeals.IsEnabled = use;
            TxbxLossInterval.IsEnabled = use;
            TxbxIntervalModuleDeals.IsEnabled = use;
            TxbxLossDealsPeriod.IsEnabled = use;
            TxbxPeriodLossDeals.IsEnabled = use;
            TxbxPause.IsEnabled = use;
        }

        /// <summary>
        /// Reads the named checkbox rather than sender. Convert.ToBoolean maps a null IsChecked to
        /// false.
        /// </summary>
        private void ChbxUseModulDeals_Click(object sender, RoutedEventArgs e)
        {
            UseModuleDeals(Convert.ToBoolean(ChbxUseModulDeals.IsChecked));
        }

        

        /// <summary>
        /// The close-position group and the trader-time grid are switched together. Only the
        /// group's opacity changes, while the grid keeps its own.
        /// </summary>
        private void UseModuleTime(bool use)
        {
            GpbxClosePoz.IsEnabled = use;
            DtgdTraderTradeTime.IsEnabled = use;
            if (!use)
            {
                TxblTimeTrader.Foreground = Brushes.Gray;
                GpbxClosePoz.Opacity = 0.5;

            }
            if (use)
            {
                TxblTimeTrader.Foreground = Brushes.White;
                GpbxClosePoz.Opacity = 1.0;
            }
        }

        private void ChbxUseModulTime_OnClick(object sender, RoutedEventArgs e)
        {
            UseModuleTime(Convert.ToBoolean(ChbxUseModulTradeTime.IsChecked));
        }

        /// <summary>
        /// The new entry is filled in by the TradeTimeView dialog and joins the collection only
        /// when the dialog returns true. The grid is rebound anyway so that it stays sorted by
        /// StartTradeTime.
        /// </summary>
        private void BtnTradeTimeAdd_Click(object sender, RoutedEventArgs e)
        {
            var newItenm = new DataClass.Models.RM.TradeTraderTime();
            var tr = new Config.TradeTimeView(newItenm) { Topmost = true };
            tr.ShowDialog();
            if (tr.DialogResult == true)
            {
                rmItem.TraderTimeWork.Add(newItenm);
            }
          
            DtgdTraderTradeTime.ItemsSource = rmItem.TraderTimeWork.OrderBy(a => a.StartTradeTime);
        }

        /// <summary>
        /// Removes a row only when exactly one is selected. Rebinding refreshes the sorted view,
        /// and the selection is cleared afterwards.
        /// </summary>
        private void BtnTradeTimeDel_Click(object sender, RoutedEventArgs e)
        {
            if (DtgdTraderTradeTime.SelectedItems.Count == 1)
            {
                rmItem.TraderTimeWork.Remove((DataClass.Models.RM.TradeTraderTime)DtgdTraderTradeTime.SelectedItem);
            }
            DtgdTraderTradeTime.ItemsSource = rmItem.TraderTimeWork.OrderBy(a => a.StartTradeTime);
            DtgdTraderTradeTime.UnselectAll();
        }

        /// <summary>
        /// The selected row is the collection's own object, so the dialog edits it in place.
        /// Rebinding re-sorts the grid in case StartTradeTime changed.
        /// </summary>
        private void DtgdTraderTradeTime_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var selectedItem = (DataClass.Models.RM.TradeTraderTime) ((DataGrid) sender).SelectedItem;
            var tr = new Config.TradeTimeView(selectedItem) {Topmost = true};
            tr.ShowDialog();

            DtgdTraderTradeTime.ItemsSource = rmItem.TraderTimeWork.OrderBy(a => a.StartTradeTime);
        }

        /// <summary>
        /// Same enable and grey-out pattern as the other modules. It covers the futures commission
        /// box, the commission grid and its add and delete buttons.
        /// </summary>
        private void UseModuleKomis(bool use)
        {
            TxbxCommisForts.IsEnabled = use;
           
            BtnComisDel.IsEnabled = use;
            BtnComisAdd.IsEnabled = use;
            DtgdComissMmvb.IsEnabled = use;
            if (!use)
            {
                LblKomisForts.Foreground = Brushes.Gray;
                LblKomisMmvb.Foreground = Brushes.Gray;
               
                BtnComisAdd.Opacity = 0.5;
                BtnComisDel.Opacity = 0.5;
               
            }
            if (use)
            {
                LblKomisForts.Foreground = Brushes.White;
                LblKomisMmvb.Foreground = Brushes.White;
               
                BtnComisAdd.Opacity = 1;
                BtnComisDel.Opacity = 1;
                
            }
        }

      

        private void ChbxUseModulComis_OnClick(object sender, RoutedEventArgs e)
        {
            UseModuleKomis(Convert.ToBoolean(ChbxUseModulComis.IsChecked));
        }

        private void BtnComisDel_Click(object sender, RoutedEventArgs e)
        {
            if (DtgdComissMmvb.SelectedItems.Count == 1)
            {
                rmItem.ComisMmvbCol.Remove((DataClass.Models.RM.MmvbComisClass)DtgdComissMmvb.SelectedItem);
            }
            DtgdComissMmvb.ItemsSource = rmItem.ComisMmvbCol.OrderBy(a => a.FromMonetaryTurn);
            DtgdComissMmvb.UnselectAll();
        }

        /// <summary>
        /// The dialog receives the whole commission collection. A new entry is added and the grid
        /// re-sorted only when the dialog leaves a non-null Item; otherwise the grid is left as it
        /// was.
        /// </summary>
        private void Button_ComisAdd_Click(object sender, RoutedEventArgs e)
        {

            var tr = new Config.ComisView(rmItem.ComisMmvbCol) { Topmost = true };
            tr.ShowDialog();

            if (tr.Item != null)
            {
                rmItem.ComisMmvbCol.Add(tr.Item);
                DtgdComissMmvb.ItemsSource = rmItem.ComisMmvbCol.OrderBy(a => a.FromMonetaryTurn);
            }
              
            
            DtgdComissMmvb.UnselectAll();

          
        }

        /// <summary>
        /// The selected MmvbComisClass object is passed to ComisView, and the selection is cleared
        /// after the dialog closes.
        /// </summary>
        private void DtgdComissMmvb_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var selectedItem = (DataClass.Models.RM.MmvbComisClass)((DataGrid)sender).SelectedItem;
            var tr = new Config.ComisView(selectedItem) { Topmost = true };
            tr.ShowDialog();
            DtgdComissMmvb.UnselectAll();
        }

        /// <summary>
        /// Closes without setting DialogResult. Defaults written by the constructor and any grid
        /// edits stay on rmItem.
        /// </summary>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Fields are written to rmItem in order, and each failed check constructs a
        /// Dialogs.DialogOkCancel and returns. Values assigned before that point, such as
        /// ProfitBlock or ClientCode, stay changed. Any conversion exception, such as bad format or
        /// overflow, lands in the catch block with one generic message.
        /// </summary>
        private void BtnAccept_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                
                rmItem.ProfitBlock = Convert.ToDouble(TxbxProfit.Text);
                if (CmbxClientCode.SelectedIndex >= 0)
                {
                    rmItem.ClientCode = CmbxClientCode.SelectedValue.ToString();
                    // Account is looked up in the full, unfiltered trade list. The last trade with
                    // the chosen ClientCode supplies it.
                    var trades = data.GetTradeList();
                    for (int i = 0; i < trades.Count; i++)
                    {
                        if (trades[i].ClientCode == rmItem.ClientCode)
                        {
                            rmItem.Account = trades[i].Account;
                        }
                    }
                }
                else
                {
                    new Dialogs.DialogOkCancel("Выберите код клиента(счет)!","Ошибка добавления");
                    return;
                }
                // SelectedIndex > 0, not >= 0, because index 0 is Unknown, so leaving Unknown
                // selected fails the check.
                if (CmbxTypeCalculation.SelectedIndex > 0)
                {
                    rmItem.TypeCalcutation = CmbxTypeCalculation.SelectedValue.ToString();
                }
                else
                {
                    new Dialogs.DialogOkCancel("Выберите тип расчета!", "Ошибка добавления");
                    return;
                }
                if (CmbxTypeEnterLimit.SelectedIndex > 0)
                {
                    rmItem.TypeEnterLimite = CmbxTypeEnterLimit.SelectedValue.ToString();
                }
                else
                {
                    new Dialogs.DialogOkCancel("Выберите тип расчета лимита!", "Ошибка добавления");
                    return;
                }
                if (CmbxModes.SelectedIndex > 0)
                {
                    rmItem.Variable = CmbxModes.SelectedValue.ToString();
                }
                else
                {
                    new Dialogs.DialogOkCancel("Выберите вариант расчета убытков!", "Ошибка добавления");
                    return;
                }
                if (TxbxDrawDown.Text.Trim().Length != 0)
                {
                    rmItem.DrowDown = Config.cfg.ToDoubleFormControls(TxbxDrawDown.Text);
                }
                else
                {
                    rmItem.DrowDown = 10;
                }
                
                rmItem.UseDefensePofit = Convert.ToBoolean(ChbxUseDefenseProfit.IsChecked);
                rmItem.PlanProfit = Convert.ToDouble(TxbxPlanProfit.Text);
                rmItem.DecreaseProfit = Convert.ToDouble(TxbxDegreseProfit.Text);
                // Checked after the values are stored. For example, protection on with a plan of 0
                // shows the message and returns, leaving PlanProfit set to 0 on rmItem.
                if ((rmItem.UseDefensePofit) && (rmItem.PlanProfit <= 0))
                {
                    new Dialogs.DialogOkCancel("Активирован режми защиты прибыли. Необходимо, чтоб планируемая прибыль была больше нуля", "Ошибка добавления");
                    return;
                }

                rmItem.UseDefensePofitDeal = Convert.ToBoolean(ChbxUseDefenseProfitDeal.IsChecked);
                rmItem.PlanProfitDeal = Convert.ToDouble(TxbxPlanProfitDeal.Text);
                rmItem.DecreaseProfitDeal = Convert.ToDouble(TxbxDegreseProfitOnDeal.Text);
                if ((rmItem.UseDefensePofitDeal) && (rmItem.PlanProfitDeal <= 0))
                {
                    new Dialogs.DialogOkCancel("Активирован режми защиты прибыли при сделке. Необходимо, чтоб планируемая прибыль была больше нуля", "Ошибка добавления");
                    return;
                }

                rmItem.MinDeposit = Convert.ToDouble(TxbxMinDeposit.Text);
                // SelectedItem is used directly. A null value here throws, which the catch block
                // reports with the numeric-fields message.
                rmItem.SizeMmvb = CmbxSizeMmvb.SelectedItem.ToString();

                rmItem.IsAllowClose = Convert.ToBoolean(chbxIsAllowClose.IsChecked);

                rmItem.UseModulLimitInstruments = Convert.ToBoolean(ChbxUseModulLimitStock.IsChecked);
                

                rmItem.UseModulDeal = Convert.ToBoolean(ChbxUseModulDeals.IsChecked);
                // These are Int32 conversions, so text like "1,5" typed into a decimal-capable box
                // throws and ends in the catch block.
                rmItem.LimitDeals = Convert.ToInt32(TxbxLimitDeals.Text);
                rmItem.SeriesLossDeals = Convert.ToInt32(TxbxSeriesLossDeals.Text);
                rmItem.LossAtInterval = Convert.ToDouble(TxbxLossInterval.Text);
                rmItem.Interval = Convert.ToInt32(TxbxIntervalModuleDeals.Text);
                rmItem.DealsLossAtPeriod = Convert.ToInt32(TxbxLossDealsPeriod.Text);
                rmItem.PeriodLossDeals = Convert.ToInt32(TxbxPeriodLossDeals.Text);
                rmItem.TimePause = Convert.ToInt32(TxbxPause.Text);

                rmItem.UseModulTime = Convert.ToBoolean(ChbxUseModulTradeTime.IsChecked);


                rmItem.UseCloseBeforeDayKliring = Convert.ToBoolean(ChbxUseCloseBeforeDayKliring.IsChecked);
                rmItem.UseCloseBeforeCloseSession = Convert.ToBoolean(ChbxUseCloseBeforeEndSession.IsChecked);
                rmItem.UseCloseBeforeEveningKliring = Convert.ToBoolean(ChbxUseCloseBeforeEveningKliring.IsChecked);
                rmItem.AmountSecondBeforeDayKliringOnClosePoz = Convert.ToInt32(TxbxCloseBeforeDayKliringSecond.Text);
                rmItem.AmountSecondBeforeEveningKliringOnClosePoz = Convert.ToInt32(TxbxCloseBeforeEveningKliringSecond.Text);
                rmItem.AmountSecondBeforeCloseSessionOnClosePoz = Convert.ToInt32(TxbxCloseBeforeEndSessionSecond.Text);

                rmItem.UseModulKomis = Convert.ToBoolean(ChbxUseModulComis.IsChecked);
                rmItem.ComissionForts = Convert.ToDouble(TxbxCommisForts.Text);

                // Reached only when every check and conversion above has passed, so the window
                // closes with a true result only in that case.
                DialogResult = true;
            }
            catch (Exception)
            {
                new Dialogs.DialogOkCancel("Проверьте числовые поля", "Ошибка добавления");
            }

            
        }

        /// <summary>
        /// Blocks any input whose first character is not a digit, then lets a '.' or ',' back in
        /// only while the box has no separator yet. For example, with "12" typing ',' is allowed,
        /// but with "1,2" typing '.' is blocked. Minus signs are always blocked.
        /// </summary>
        private void txbx_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!char.IsDigit(e.Text, 0))
            {
                e.Handled = true;
            }
            // IndexOf == 0 means the typed text starts with the separator character.
            if ((e.Text.IndexOf('.') == 0) || (e.Text.IndexOf(',') == 0))
            {
                if ((((TextBox) sender).Text.IndexOf('.') == -1) && (((TextBox) sender).Text.IndexOf(',') == -1))
                {
                    e.Handled = false;
                }

            }

        }

        /// <summary>
        /// Clears a box showing a zero value such as "0" or "0,0" so that typing replaces it. Text
        /// that fails to parse is cleared too, through the catch block.
        /// </summary>
        private void txbx_GotFocus(object sender, RoutedEventArgs e)
        {
         
            try
            {
                if ((((TextBox)sender).Text != "") && (Convert.ToDouble(((TextBox)sender).Text) == 0))
                {
                    ((TextBox)sender).Text = "";
                }
            }
            catch
            {
                ((TextBox)sender).Text = "";
                return;
            }

        }

        /// <summary>
        /// Digits only, with no separator allowed, for fields parsed with Convert.ToInt32.
        /// </summary>
        private void TxbxDitgit_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!char.IsDigit(e.Text, 0))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// An empty box becomes "0", so the accept handler never parses an empty string from these
        /// boxes.
        /// </summary>
        private void txbx_LostFocus(object sender, RoutedEventArgs e)
        {
            if (((TextBox) sender).Text == "")
            {
                ((TextBox) sender).Text = 0.ToString();
            }
            // Either separator is rewritten to the culture's currency decimal separator. For
            // example, under a ',' culture "2.5" becomes "2,5". Other separator characters leave
            // the text unchanged.
            char decimalSeporator =
          Convert.ToChar(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator);
            if (decimalSeporator == ',')
            {
                ((TextBox)sender).Text = ((TextBox)sender).Text.Replace('.', decimalSeporator);
            }
            if (decimalSeporator == '.')
            {
                ((TextBox)sender).Text = ((TextBox)sender).Text.Replace(',', decimalSeporator);
            }
        }
    }
}
