/*
 * Drives a trading window that places manual limit, market, spread and stop-limit orders and, once
 * a second, keeps protective orders matched to each account's open position. A DispatcherTimer
 * calls Update (button enabling, price display, list refresh) and then Logic_Calculated on every
 * tick. Logic_Calculated walks the per-code settings, recomputes volumes and positions, and asks
 * IsSend whether a stop-loss, take-profit or linked order must be sent, with outdated ones
 * cancelled first. IsSend writes the shared sprice, price and take fields that the caller reads
 * right after, so the two calls must stay paired. Load and the Update*List methods swap tracked
 * entries for the data provider's entries with the same TID, so status and number stay current.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using TheControllerRisk;
using System.Reflection;
using RiskMan;

namespace Scalp
{
    /// <summary>
    /// Interaction logic for ScalpView.xaml
    /// </summary>
    public partial class ScalpView
    {
        /// <summary>
        /// Protective stop orders placed automatically by Logic_Calculated; entries start with only
        /// locally known fields and are replaced by the provider's objects in Load, which is where
        /// Status and Number come from.
        /// </summary>
        public List<TheDoubleStop.Models.StopOrderModel> stops = new List<TheDoubleStop.Models.StopOrderModel>();
        /// <summary>
        /// Protective limit orders placed automatically by Logic_Calculated when only take-profit
        /// is checked; refreshed from the provider in Load just like stops.
        /// </summary>
        public List<RiskMan.Models.OrderModel> orders = new List<RiskMan.Models.OrderModel>();
        /// <summary>
        /// Per account, client code and seccode settings; its order must match InfoTableItems,
        /// because several handlers read InfoTableItems[i] for CodeItems[i].
        /// </summary>
        public ScalpIxmevio.Models.CodeSettingsItems CodeItems = new ScalpIxmevio.Models.CodeSettingsItems();
        /// <summary>
        /// Orders placed by the manual buttons, kept separate from the automatic orders list;
        /// refreshed each tick by UpdateOrderList.
        /// </summary>
        public List<RiskMan.Models.OrderModel> OrderList = new List<RiskMan.Models.OrderModel>();
        /// <summary>
        /// Stop orders placed by the manual stop-limit buttons; refreshed each tick by
        /// UpdateStopOrderList.
        /// </summary>
        public List<TheDoubleStop.Models.StopOrderModel> StopOrderList = new List<TheDoubleStop.Models.StopOrderModel>();
        /// <summary>
        /// Holds the selected seccode, the Lot percentage used to size orders and the list shown in
        /// the volume combo box.
        /// </summary>
        public ScalpIxmevio.Models.VolumeItems VolItems = new ScalpIxmevio.Models.VolumeItems();
        /// <summary>
        /// Rows bound to DataGrid_Info, one per settings item; Logic_Calculated creates missing
        /// rows and fills their balances, volumes and positions.
        /// </summary>
        public ObservableCollection<ScalpIxmevio.Models.InfoTableItem> InfoTableItems = new ObservableCollection<ScalpIxmevio.Models.InfoTableItem>();

        /// <summary>
        /// Trigger price computed by IsSend and read by Logic_Calculated right after; for
        /// take-profit it is the limit price itself.
        /// </summary>
        private double sprice;
        /// <summary>
        /// Limit price of a stop order, computed by IsSend from sprice plus or minus the spread.
        /// </summary>
        private double price;
        /// <summary>
        /// Take-profit price for the linked order, only set by the "LO" branch of IsSend.
        /// </summary>
        private double take;
        /// <summary>
        /// Drives both Update and Logic_Calculated at one-second intervals.
        /// </summary>
        DispatcherTimer timer = new DispatcherTimer();
        public MainWindow mainWindow;
        History.History history;
        /// <summary>
        /// Takes the main window from its static instance, so that instance must exist before this
        /// view is created.
        /// </summary>
        public ScalpView()
        {
            this.InitializeComponent();
            mainWindow = MainWindow.StaticRiskMan;
            // History is created with this view and loaded before the timer starts, so the first
            // tick runs after the saved settings are restored.
            history = new History.History(this);
            history.Load();
            timer.Interval = TimeSpan.FromSeconds(1);
            // Handlers run in subscription order, so each tick refreshes the UI and the order
            // lists before the protective-order logic runs.
            timer.Tick += new EventHandler(Update);
            timer.Tick += new EventHandler( Logic_Calculated);
            timer.Start();
            // Closing stops the timer and saves settings; see ScalpView_Closed.
            this.Closed += new EventHandler(ScalpView_Closed);
        }
        /// <summary>
        /// Runs each tick: for every settings item it finds the matching row by seccode, account
        /// and client code, recomputes its sizes and position, and, when the row is marked for
        /// trading, sends, replaces or cancels protective orders according to the two checkboxes.
        /// With neither checkbox set no new protective order is sent, but a flat position still
        /// cancels existing ones.
        /// </summary>
        public void Logic_Calculated(Object sender, System.EventArgs args)
        {
            for (int j = 0; j < CodeItems.Count; j++)
            {
                // Refreshes stops and orders from the provider before each item so status checks
                // below see current Status and Number values.
                Load();
                bool flag = false;
                foreach (ScalpIxmevio.Models.InfoTableItem tmp in InfoTableItems)
                {
                    if (tmp.Seccode == CodeItems[j].Seccode && tmp.Account == CodeItems[j].Account && tmp.ClientCode == CodeItems[j].ClientCode)
                    {
                        tmp.Name = CodeItems[j].Name;
                        tmp.Account = CodeItems[j].Account;
                        tmp.ClientCode = CodeItems[j].ClientCode;
                        tmp.Seccode = CodeItems[j].Seccode;

                        // Maximum contracts the balance can cover: balance 100000 with GetGO 7500
                        // gives 13.33, floored to 13.
                        tmp.MaxVolume = (int)Math.Floor(mainWindow._dataProvider.GetBalance(tmp.Account, tmp.ClientCode) / mainWindow._dataProvider.GetGO(tmp.Seccode));
                        // A negative balance would give a negative count; it is clamped to zero.
                        if (tmp.MaxVolume <= 0) tmp.MaxVolume = 0;

                        // Lot works as a percentage of MaxVolume with integer arithmetic:
                        // MaxVolume 13 and Lot 50 give 650 / 100 = 6.
                        tmp.Volume = tmp.MaxVolume * VolItems.Lot / 100;

                        tmp.CurPosition = mainWindow._dataProvider.GetCurPosition(tmp.Seccode, tmp.Account, tmp.ClientCode);
                        if (tmp.IsTrade)
                        {

                            // An open position (long when positive, short when negative) gets
                            // protective orders; a flat one has all of them cancelled in the else
                            // branch.
                            if (tmp.CurPosition != 0)
                            {
                                tmp.SLimitPrice = mainWindow._dataProvider.GetSLActive(tmp.Seccode, tmp.ClientCode, tmp.Account, tmp.CurPosition);
                                tmp.CurEnter = mainWindow._dataProvider.GetEnterPrice(tmp.Seccode, tmp.ClientCode, tmp.Account, tmp.CurPosition);
                                // Stop-loss only: a stop-limit closing the whole position, selling
                                // for a long and buying for a short, at the sprice and price
                                // IsSend just computed.
                                if (CheckBox_StopLoss.IsChecked == true && CheckBox_TakeProfit.IsChecked == false)
                                {
                                    if (IsSend(tmp, CodeItems[j], "SL"))
                                    {
                                        // The new entry holds only the TID and requested values;
                                        // Load later replaces it with the provider's object of the
                                        // same TID.
                                        stops.Add(new TheDoubleStop.Models.StopOrderModel
                                        {
                                            TID = mainWindow.Terminals.SentStopOrder(tmp.Account, tmp.ClientCode, tmp.CurPosition > 0 ? 'S' : 'B', sprice, price, Math.Abs(tmp.CurPosition), tmp.Seccode, mainWindow._dataProvider.GetClasscode(tmp.Seccode)),
                                            TradeAccount = tmp.Account,
                                            ClientCode = tmp.ClientCode,
                                            Seccode = tmp.Seccode,
                                            Status = Settings.cfg.ACTIVE,
                                            StopPrice = sprice,
                                            Price = price,
                                            Count = Math.Abs(tmp.CurPosition)
                                        });
                                    }
                                }
                                // Take-profit only: a plain limit order closing the whole position
                                // at sprice, which IsSend set to the take price.
                                if (CheckBox_StopLoss.IsChecked == false && CheckBox_TakeProfit.IsChecked == true)
                                {
                                    if (IsSend(tmp, CodeItems[j], "OL"))
                                    {

                                        orders.Add(new RiskMan.Models.OrderModel
                                        {
                                            TID = mainWindow.Terminals.SendOrder(tmp.Account, tmp.ClientCode, tmp.CurPosition > 0 ? 'S' : 'B', sprice, Math.Abs(tmp.CurPosition), tmp.Seccode, mainWindow._dataProvider.GetClasscode(tmp.Seccode)),
                                            Account = tmp.Account,
                                            ClientCode = tmp.ClientCode,
                                            Seccode = tmp.Seccode,
                                            Status = Settings.cfg.ACTIVE,
                                            Price = sprice,
                                            Count = Math.Abs(tmp.CurPosition)
                                        });
                                    }
                                }
                                // Both checked: a linked stop carrying stop, limit and take
                                // prices, tracked in stops so IsSendLinkedOrder can compare it
                                // later.
                                if (CheckBox_StopLoss.IsChecked == true && CheckBox_TakeProfit.IsChecked == true)
                                {                                    
                                    if (IsSend(tmp, CodeItems[j], "LO"))
                                    {
                                        stops.Add(new TheDoubleStop.Models.StopOrderModel
                                        {
                                            TID = mainWindow.Terminals.SendLinkedStop(tmp.CurPosition > 0 ? 'S' : 'B', tmp.Account, mainWindow._dataProvider.GetClasscode(tmp.Seccode), tmp.Seccode, tmp.ClientCode, Math.Abs(tmp.CurPosition), sprice, price, take),
                                            TradeAccount = tmp.Account,
                                            ClientCode = tmp.ClientCode,
                                            Seccode = tmp.Seccode,
                                            Status = Settings.cfg.ACTIVE,
                                            StopPrice = sprice,
                                            Price = price,
                                            Count = Math.Abs(tmp.CurPosition)
                                        });
                                    }
                                } 
                            }
                            else
                            {
                                // With no position, entry price and active stop level shown in the
                                // row are reset to zero.
                                tmp.CurEnter = 0;
                                tmp.SLimitPrice = 0;
                                // Collects every automatic order and stop for this instrument and
                                // account so leftovers are cancelled once the position is closed.
                                var perflist = orders.Where(a => a.Seccode == tmp.Seccode && a.Account == tmp.Account && a.ClientCode == tmp.ClientCode).ToList();
                                var perflist2 = stops.Where(a => a.Seccode == tmp.Seccode && a.TradeAccount == tmp.Account && a.ClientCode == tmp.ClientCode).ToList();
                                foreach (var o in perflist)
                                {
                                    if (o.Status == Settings.cfg.ACTIVE)
                                    {
                                        mainWindow.Terminals.CancelOrder(o.Number, o.Seccode, mainWindow._dataProvider.GetClasscode(o.Seccode), o.Account, o.ClientCode);
                                    }
                                }
                                foreach (var o in perflist2)
                                {
                                    if (o.Status == Settings.cfg.ACTIVE)
                                    {
                                        mainWindow.Terminals.CancelStopOrder(o.Number, o.Seccode, mainWindow._dataProvider.GetClasscode(o.Seccode), o.TradeAccount, o.ClientCode);
                                    }
                                    // A performed stop has turned into an order; the order whose
                                    // Number equals the stop's NumberOrder is cancelled if still
                                    // active.
                                    if (o.Status == Settings.cfg.PERFORMED)
                                    {
                                        // Scans the provider's order list from the end, so later
                                        // entries are checked first.
                                        for (int i = mainWindow._dataProvider.OrderList.Count - 1; i >= 0; i--)
                                        {
                                            if (o.NumberOrder == mainWindow._dataProvider.OrderList[i].Number && mainWindow._dataProvider.OrderList[i].Status == Settings.cfg.ACTIVE)
                                                mainWindow.Terminals.CancelOrder(mainWindow._dataProvider.OrderList[i].Number, tmp.Seccode, mainWindow._dataProvider.GetClasscode(tmp.Seccode), tmp.Account, tmp.ClientCode);
                                        }
                                    }

                                }
                            }


                        }

                        flag = true;
                    }
                }

                // No row exists yet for this settings item, so a row with only its keys is added;
                // the next tick fills in the figures.
                if (!flag)
                {
                    InfoTableItems.Add(new ScalpIxmevio.Models.InfoTableItem() { Account = CodeItems[j].Account, ClientCode = CodeItems[j].ClientCode, Seccode = CodeItems[j].Seccode });
                }


            }

        }

        /// <summary>
        /// Computes the target prices into the shared sprice, price and take fields for the given
        /// type ("SL" stop-limit, "OL" take-profit limit, "LO" linked), then delegates to the
        /// matching check; returns true when a new order should be sent. Any other type returns
        /// false with no field changed.
        /// </summary>
        private bool IsSend(ScalpIxmevio.Models.InfoTableItem tmp, ScalpIxmevio.Models.CodeSettingsItem codeItem, string typeLimit)
        {
            bool flag = false;
            // Stop side is away from the entry: long at 100 with SLOtst 2 and SlSpread 0.5 gives
            // sprice 98 and price 97.5; a short gives 102 and 102.5.
            if (typeLimit == "SL")
            {
                if (tmp.CurPosition < 0)
                {
                    sprice = tmp.CurEnter + codeItem.SLOtst;
                    price = sprice + codeItem.SlSpread;
                }
                else
                {
                    sprice = tmp.CurEnter - codeItem.SLOtst;
                    price = sprice - codeItem.SlSpread;
                }
                flag = IsSendStopLimit(tmp);
            }
            // Take-profit side is toward profit: long at 100 with TakeOtst 3 gives 103, short
            // gives 97.
            if (typeLimit == "OL")
            {
                if (tmp.CurPosition > 0)
                {
                    sprice = tmp.CurEnter + codeItem.TakeOtst;
                }
                else
                {
                    sprice = tmp.CurEnter - codeItem.TakeOtst;
                }

                flag = IsSendTakeProfit(tmp);
            }
            // Same stop prices as "SL" plus a take price: long at 100 with SLOtst 2, SlSpread 0.5
            // and TakeOtst 3 gives 98, 97.5 and 103.
            if (typeLimit == "LO")
            {
                if (tmp.CurPosition < 0)
                {
                    sprice = tmp.CurEnter + codeItem.SLOtst;
                    price = sprice + codeItem.SlSpread;
                    take = tmp.CurEnter - codeItem.TakeOtst;
                }
                else
                {
                    sprice = tmp.CurEnter - codeItem.SLOtst;
                    price = sprice - codeItem.SlSpread;
                    take = tmp.CurEnter + codeItem.TakeOtst;
                }
                flag = IsSendLinkedOrder(tmp);
            }
            return flag;
        }

        /// <summary>
        /// Same decision as IsSendStopLimit for linked orders, comparing only stop price, limit
        /// price and count, not the take price. If any stop for this instrument is performed, a new
        /// order is allowed only after its resulting order is found cancelled; otherwise a new
        /// order is allowed when no active stop already matches, and then all active stops for the
        /// instrument are cancelled first.
        /// </summary>
        private bool IsSendLinkedOrder(ScalpIxmevio.Models.InfoTableItem tmp)
        {
            bool flag = false;
            // All automatic stops for this account, client code and seccode.
            var perflist = stops.Where(a => a.TradeAccount == tmp.Account).Where(a => a.ClientCode == tmp.ClientCode).Where(a => a.Seccode == tmp.Seccode).ToList();
            // Active stops that already match the wanted prices and size; any such stop means
            // nothing has to change.
            var perflist2 = perflist.Where(a => a.Status == Settings.cfg.ACTIVE).Where(a => a.StopPrice == sprice).Where(a => a.Price == price).Where(a => a.Count == Math.Abs(tmp.CurPosition)).ToList();
            // Stops that have fired and produced an order.
            var perflist3 = perflist.Where(a => a.Status == Settings.cfg.PERFORMED).ToList();
            if (perflist3.Count != 0)
            {
                for (int i = 0; i < perflist3.Count; i++)
                {
                    // Only results equal to ADD_TO_TS are followed to their order; other performed
                    // stops leave flag false.
                    if (perflist3[i].Result == Settings.cfg.ADD_TO_TS)
                    {
                        for (int j = mainWindow._dataProvider.OrderList.Count - 1; j >= 0; j--)
                        {
                            if (mainWindow._dataProvider.OrderList[j].Number == perflist3[i].NumberOrder)
                            {
                                if (mainWindow._dataProvider.OrderList[j].Status == Settings.cfg.ACTIVE)
                                {
                                    // An active resulting order is kept only if its remaining
                                    // count and side still close the current position; otherwise
                                    // it is cancelled, and in both cases no new order is sent this
                                    // tick.
                                    if (mainWindow._dataProvider.OrderList[j].OstCount != Math.Abs(tmp.CurPosition)
                                        || mainWindow._dataProvider.OrderList[j].Operation != (tmp.CurPosition > 0 ? Settings.cfg.SELL : Settings.cfg.BUY))
                                    {
                                        mainWindow.Terminals.CancelOrder(mainWindow._dataProvider.OrderList[j].Number, tmp.Seccode, mainWindow._dataProvider.GetClasscode(tmp.Seccode), tmp.Account, tmp.ClientCode);
                                    }
                                    return false;
                                }
                                if (mainWindow._dataProvider.OrderList[j].Status == Settings.cfg.CANCEL)
                                {
                                    // The fired stop is dropped from stops so the next check no
                                    // longer sees a performed entry and can send a new order.
                                    stops = stops.Where(a => a.Number != perflist3[i].Number).ToList();
                                    return true;
                                }
                            }
                        }

                    }
                }
            }
            else
            {
                // No matching active stop means prices or size have changed or nothing has been
                // placed yet.
                if (perflist2.Count == 0)
                    flag = true;
                else
                    flag = false;
                if (flag)
                {
                    // Outdated active stops are cancelled before the caller sends the replacement
                    // in the same tick.
                    foreach (var o in perflist)
                    {
                        if (o.Status == Settings.cfg.ACTIVE)
                        {
                            mainWindow.Terminals.CancelStopOrder(o.Number, tmp.Seccode, mainWindow._dataProvider.GetClasscode(tmp.Seccode), tmp.Account, tmp.ClientCode);
                        }

                    }
                }
               
            }




            // False also when performed stops exist but none has a resulting order in a decisive
            // state.
            return flag;
        }

        /// <summary>
        /// Returns true when no active automatic order already sits at sprice for the full position
        /// size; in that case every active automatic stop and order for the instrument is cancelled
        /// so the replacement is the only one left.
        /// </summary>
        private bool IsSendTakeProfit(ScalpIxmevio.Models.InfoTableItem tmp)
        {
            bool flag = false;
            var perflist = stops.Where(a => a.TradeAccount == tmp.Account && a.ClientCode == tmp.ClientCode && a.Seccode == tmp.Seccode).ToList();
            var perflist2 = orders.Where(a => a.Account == tmp.Account && a.ClientCode == tmp.ClientCode && a.Seccode == tmp.Seccode).ToList();
            // A match needs active status, price equal to sprice and count equal to the absolute
            // position, e.g. a short of -4 needs Count 4.
            var perflist3 = perflist2.Where(a => a.Status == Settings.cfg.ACTIVE && a.Price == sprice && a.Count == Math.Abs(tmp.CurPosition)).ToList();
            if (perflist3.Count == 0)
                flag = true;
            else
                flag = false;
            if (flag)
            {
                foreach (var o in perflist)
                {
                    if (o.Status == Settings.cfg.ACTIVE)
                    {
                        mainWindow.Terminals.CancelStopOrder(o.Number, tmp.Seccode, mainWindow._dataProvider.GetClasscode(tmp.Seccode), tmp.Account, tmp.ClientCode);
                    }

                }
                foreach (var o in perflist2)
                {
                    if (o.Status == Settings.cfg.ACTIVE)
                        mainWindow.Terminals.CancelOrder(o.Number, tmp.Seccode, mainWindow._dataProvider.GetClasscode(tmp.Seccode), tmp.Account, tmp.ClientCode);
                }
            }
            return flag;
        }

        /// <summary>
        /// Decides whether a new stop-limit is needed; the rules are the same as in
        /// IsSendLinkedOrder, which repeats this logic for the "LO" case.
        /// </summary>
        private bool IsSendStopLimit(ScalpIxmevio.Models.InfoTableItem tmp)
        {
            bool flag = false;
            // All automatic stops for this account, client code and seccode, whatever their
            // status.
            var perflist = stops.Where(a => a.TradeAccount == tmp.Account).Where(a => a.ClientCode == tmp.ClientCode).Where(a => a.Seccode == tmp.Seccode).ToList();
            // Active stops already at the wanted stop price, limit price and size; one of these
            // means the current stop is still correct.
            var perflist2 = perflist.Where(a => a.Status == Settings.cfg.ACTIVE).Where(a => a.StopPrice == sprice).Where(a => a.Price == price).Where(a => a.Count == Math.Abs(tmp.CurPosition)).ToList();
            var perflist3 = perflist.Where(a => a.Status == Settings.cfg.PERFORMED).ToList();
            // A performed stop takes priority: the resulting order must be resolved before any new
            // stop is placed.
            if (perflist3.Count != 0)
            {
                for (int i = 0; i < perflist3.Count; i++)
                {
                    if (perflist3[i].Result == Settings.cfg.ADD_TO_TS)
                    {
                        for (int j = mainWindow._dataProvider.OrderList.Count - 1; j >= 0; j--)
                        {
                            if (mainWindow._dataProvider.OrderList[j].Number == perflist3[i].NumberOrder)
                            {
                                if (mainWindow._dataProvider.OrderList[j].Status == Settings.cfg.ACTIVE)
                                {
                                    // Keeps an active resulting order that still closes the whole
                                    // position on the right side; a mismatch is cancelled, and no
                                    // new stop is sent until the next tick sees it cancelled.
                                    if (mainWindow._dataProvider.OrderList[j].OstCount != Math.Abs(tmp.CurPosition)
                                        || mainWindow._dataProvider.OrderList[j].Operation != (tmp.CurPosition > 0 ? Settings.cfg.SELL : Settings.cfg.BUY))
                                    {
                                        mainWindow.Terminals.CancelOrder(mainWindow._dataProvider.OrderList[j].Number, tmp.Seccode, mainWindow._dataProvider.GetClasscode(tmp.Seccode), tmp.Account, tmp.ClientCode);
                                    }
                                    return false;
                                }
                                if (mainWindow._dataProvider.OrderList[j].Status == Settings.cfg.CANCEL)
                                {
                                    // Removes the fired stop so later checks fall through to the
                                    // normal comparison path.
                                    stops = stops.Where(a => a.Number != perflist3[i].Number).ToList();
                                    return true;
                                }
                            }
                        }

                    }
                }
            }
            else
            {
                if (perflist2.Count == 0)
                    flag = true;
                else
                    flag = false;
                if (flag)
                {
                    // Cancels every active stop for the instrument, including ones at old prices,
                    // before the caller sends the new one.
                    foreach (var o in perflist)
                    {
                        if (o.Status == Settings.cfg.ACTIVE)
                        {
                            mainWindow.Terminals.CancelStopOrder(o.Number, tmp.Seccode, mainWindow._dataProvider.GetClasscode(tmp.Seccode), tmp.Account, tmp.ClientCode);
                        }

                    }
                }

            }




            return flag;
        }

        /// <summary>
        /// Replaces each entry in stops and orders with the provider's entry that has the same TID,
        /// so Status, Number, Result and NumberOrder reflect the terminal's state. Entries with no
        /// provider match keep their local values.
        /// </summary>
        private void Load()
        {
            for (int i = 0; i < stops.Count; i++)
            {
                for (int j = 0; j < mainWindow._dataProvider.StopOrderList.Count; j++)
                {
                    if (stops[i].TID == mainWindow._dataProvider.StopOrderList[j].TID)
                    {
                        stops[i] = mainWindow._dataProvider.StopOrderList[j];
                    }
                }
            }
            for (int i = 0; i < orders.Count; i++)
            {
                for (int j = 0; j < mainWindow._dataProvider.OrderList.Count; j++)
                {
                    if (orders[i].TID == mainWindow._dataProvider.OrderList[j].TID)
                    {
                        orders[i] = mainWindow._dataProvider.OrderList[j];
                    }
                }
            }
        }
        /// <summary>
        /// Stops the timer before saving so no tick runs against a closed window.
        /// </summary>
        public void ScalpView_Closed(object sender, EventArgs e)
        {
            timer.Stop();
            history.Save();
        }
        /// <summary>
        /// The wheel steps the parsed value by one: "10.5" becomes 11.5 on wheel up and 9.5 on
        /// wheel down; a zero delta counts as down.
        /// </summary>
        private void TextBox_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            double index = Settings.cfg.ToDoubleFormControls(((TextBox)sender).Text);
            if (e.Delta > 0)
                index++;
            else
                index--;
            ((TextBox)sender).Text = index.ToString();
        }

        /// <summary>
        /// The dialog is modal, so saving and rebinding happen only after it closes, picking up any
        /// edited volume list.
        /// </summary>
        private void Button_Volumes_Click(object sender, RoutedEventArgs e)
        {
            VollumSettings volumeSettings = new VollumSettings(this);
            volumeSettings.ShowDialog();
            history.Save();
            ComboBox_Volume.ItemsSource = VolItems.VolumeList;
            ComboBox_Volume.Items.Refresh();
        }

        private void Button_Settings_Click(object sender, RoutedEventArgs e)
        {
            ScalpSetting scalpSetting = new ScalpSetting(this);
            scalpSetting.ShowDialog();
            history.Save();
        }

        /// <summary>
        /// A null selection keeps the previous seccode, but the title and saved history are still
        /// updated.
        /// </summary>
        private void ComboBox_Seccode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (((ComboBox)sender).SelectedValue != null)
            {
                VolItems.Seccode = ((ComboBox)sender).SelectedValue.ToString();
            }
            this.Title = VolItems.Seccode;
            history.Save();
        }
        private void ComboBox_Volume_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selected value must parse as an integer; it becomes Lot, the percentage used in
            // Logic_Calculated.
            if (((ComboBox)sender).SelectedValue != null && ((ComboBox)sender).SelectedValue != "")
            {
                VolItems.Lot = Convert.ToInt32(((ComboBox)sender).SelectedValue.ToString());
            }
            history.Save();
        }

        /// <summary>
        /// Binds both combo boxes and reselects the saved Lot and seccode; items that fail integer
        /// conversion are skipped by the catch.
        /// </summary>
        private void DocumentContent_Loaded(object sender, RoutedEventArgs e)
        {
            ComboBox_Volume.ItemsSource = VolItems.VolumeList;
            ComboBox_Volume.Items.Refresh();
            int i = 0;
            foreach (var item in ComboBox_Volume.Items)
            {
                try
                {
                    if (Convert.ToInt32(item) == VolItems.Lot)
                    {
                        ComboBox_Volume.SelectedIndex = i;
                    }
                    i++;
                }
                catch (Exception)
                {

                }
            }
            // Initial seccode list comes from the provider; Update later rebinds it to the codes
            // from CodeItems.
            ComboBox_Seccode.ItemsSource = mainWindow._dataProvider.GetSeccodeList();
            ComboBox_Seccode.Items.Refresh();
            i = 0;
            foreach (var item in ComboBox_Seccode.Items)
            {
                if (item.ToString() == VolItems.Seccode)
                {
                    ComboBox_Seccode.SelectedIndex = i;
                }
                i++;
            }
        }


        /// <summary>
        /// Sends a limit order for every tradeable settings item on the selected seccode, offset
        /// from the typed price by each item's OrderOtst. Orders are collected first and sent
        /// afterwards; any exception, including no seccode selected, is logged and stops the rest.
        /// </summary>
        private void LimitTrans_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string s = ((Button)sender).Content.ToString();
                // The sell caption maps to "S"; every other caption is treated as buy.
                if (s == "Продать")
                {
                    s = "S";
                }
                else
                {
                    s = "B";
                }
                double price = Settings.cfg.ToDoubleFormControls(TextBox_Price.Text);
                List<ScalpIxmevio.Models.Item> perflist = new List<ScalpIxmevio.Models.Item>();
                for (int i = 0; i < CodeItems.Count; i++)
                {
                    // Uses InfoTableItems[i] for CodeItems[i], so both lists must be in the same
                    // order.
                    if (CodeItems[i].Seccode == ComboBox_Seccode.SelectedValue.ToString() && InfoTableItems[i].IsTrade)
                    {
                        ScalpIxmevio.Models.Item item = new ScalpIxmevio.Models.Item();
                        item.Account = CodeItems[i].Account;
                        item.ClientCode = CodeItems[i].ClientCode;
                        // Sell goes below and buy above the typed price: 250 with OrderOtst 1
                        // gives 249 and 251.
                        if (s == "S")
                            item.Price = price - CodeItems[i].OrderOtst;
                        else
                            item.Price = price + CodeItems[i].OrderOtst;
                        item.Operation = s;
                        item.Seccode = ComboBox_Seccode.SelectedValue.ToString();
                        item.Classcode = mainWindow._dataProvider.GetClasscode(ComboBox_Seccode.SelectedValue.ToString());
                        // By-position closes the whole current position; otherwise the computed
                        // Volume is used.
                        if (CheckBox_ByPosition.IsChecked == true)
                            item.Lot = Math.Abs(InfoTableItems[i].CurPosition);
                        else
                            item.Lot = InfoTableItems[i].Volume;
                        perflist.Add(item);
                    }
                }
                for (int i = 0; i < perflist.Count; i++)
                {
                    int TID = mainWindow.Terminals.SendOrder(perflist[i].Account, perflist[i].ClientCode, s[0], perflist[i].Price, perflist[i].Lot, perflist[i].Seccode, perflist[i].Classcode);
                    // Tracked in OrderList by TID so UpdateOrderList can attach status and number
                    // later and the cancel and move buttons can act on it.
                    OrderList.Add(new RiskMan.Models.OrderModel { TID = TID, Account = perflist[i].Account, ClientCode = perflist[i].ClientCode, Seccode = perflist[i].Seccode });
                }

            }
            catch (Exception exp)
            {
                Settings.cfg.SetLog(MethodBase.GetCurrentMethod().Name + " :    " + exp.ToString());
            }

        }
        /// <summary>
        /// Cancels active manual orders on the selected seccode; orders on other seccodes are left
        /// alone.
        /// </summary>
        private void Button_CancelOrders_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                for (int i = 0; i < OrderList.Count; i++)
                {
                    if (OrderList[i].Status == Settings.cfg.ACTIVE && OrderList[i].Seccode == ComboBox_Seccode.SelectedValue.ToString())
                        mainWindow.Terminals.CancelOrder(OrderList[i].Number, OrderList[i].Seccode, mainWindow._dataProvider.GetClasscode(OrderList[i].Seccode), OrderList[i].Account, OrderList[i].ClientCode);

                }

            }
            catch (Exception exp)
            {
                Settings.cfg.SetLog(MethodBase.GetCurrentMethod().Name + " :    " + exp.ToString());
            }

        }


        /// <summary>
        /// Sends an order for each tradeable item on the selected seccode at a price from
        /// GetMaxMinPrice, which is called with the opposite side letter, as in
        /// Button_CloseAll_Click.
        /// </summary>
        private void Button_MarketOrder_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string s = ((Button)sender).Content.ToString();
                char c = '0';
                // c is always the side opposite to the order side s.
                if (s == "Продать M")
                {
                    c = 'B';
                    s = "S";
                }
                else
                {
                    c = 'S';
                    s = "B";
                }
                double price = Settings.cfg.ToDoubleFormControls(TextBox_Price.Text);
                List<ScalpIxmevio.Models.Item> perflist = new List<ScalpIxmevio.Models.Item>();
                for (int i = 0; i < CodeItems.Count; i++)
                {
                    if (CodeItems[i].Seccode == ComboBox_Seccode.SelectedValue.ToString() && InfoTableItems[i].IsTrade)
                    {
                        ScalpIxmevio.Models.Item item = new ScalpIxmevio.Models.Item();
                        item.Account = CodeItems[i].Account;
                        item.ClientCode = CodeItems[i].ClientCode;
                        item.Seccode = ComboBox_Seccode.SelectedValue.ToString();
                        item.Price = mainWindow._dataProvider.GetMaxMinPrice(item.Seccode, c);
                        item.Operation = s;
                        item.Classcode = mainWindow._dataProvider.GetClasscode(ComboBox_Seccode.SelectedValue.ToString());
                        if (CheckBox_ByPosition.IsChecked == true)
                            item.Lot = Math.Abs(InfoTableItems[i].CurPosition);
                        else
                            item.Lot = InfoTableItems[i].Volume;
                        perflist.Add(item);
                    }
                }
                for (int i = 0; i < perflist.Count; i++)
                {
                    int TID = mainWindow.Terminals.SendOrder(perflist[i].Account, perflist[i].ClientCode, s[0], perflist[i].Price, perflist[i].Lot, perflist[i].Seccode, perflist[i].Classcode);
                    OrderList.Add(new RiskMan.Models.OrderModel { TID = TID, Account = perflist[i].Account, ClientCode = perflist[i].ClientCode, Seccode = perflist[i].Seccode });
                }

            }
            catch (Exception exp)
            {
                Settings.cfg.SetLog(MethodBase.GetCurrentMethod().Name + " :    " + exp.ToString());
            }
        }

        /// <summary>
        /// Places a manual stop-limit for each tradeable item on the selected seccode, sending each
        /// one as soon as it is built rather than collecting them first.
        /// </summary>
        private void Button_StopLimit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string s = ((Button)sender).Content.ToString();
                if (s == "Продать SL")
                {
                    s = "S";
                }
                else
                {
                    s = "B";
                }
                double price = Settings.cfg.ToDoubleFormControls(TextBox_StopPrice.Text);
                double price2 = 0;
                for (int i = 0; i < CodeItems.Count; i++)
                {
                    if (CodeItems[i].Seccode == ComboBox_Seccode.SelectedValue.ToString() && InfoTableItems[i].IsTrade)
                    {
                        ScalpIxmevio.Models.Item item = new ScalpIxmevio.Models.Item();
                        item.Account = CodeItems[i].Account;
                        item.ClientCode = CodeItems[i].ClientCode;
                        // Sell offsets downward: typed 200 with SSLOtst 1 and SSLSpread 0.5 gives
                        // trigger 199 and limit 198.5; buy gives 201 and 201.5.
                        if (s == "S")
                        {
                            price2 = price - CodeItems[i].SSLOtst;
                            item.Price = price2 - CodeItems[i].SSLSpread;
                        }
                        else
                        {
                            price2 = price + CodeItems[i].SSLOtst;
                            item.Price = price2 + CodeItems[i].SSLSpread;
                        }
                        item.Operation = s;
                        item.Seccode = ComboBox_Seccode.SelectedValue.ToString();
                        item.Classcode = mainWindow._dataProvider.GetClasscode(ComboBox_Seccode.SelectedValue.ToString());
                        if (CheckBox_ByPosition.IsChecked == true)
                            item.Lot = Math.Abs(InfoTableItems[i].CurPosition);
                        else
                            item.Lot = InfoTableItems[i].Volume;

                        int TID = mainWindow.Terminals.SentStopOrder(item.Account, item.ClientCode, s[0], price2, item.Price, item.Lot, item.Seccode, item.Classcode);
                        // The TID is recorded in both lists so the stop and the order it later
                        // produces can be linked by TID in Button_CancelStopOrder_Click.
                        StopOrderList.Add(new TheDoubleStop.Models.StopOrderModel { TID = TID });
                        OrderList.Add(new RiskMan.Models.OrderModel { TID = TID });
                    }
                }


            }
            catch (Exception exp)
            {
                Settings.cfg.SetLog(MethodBase.GetCurrentMethod().Name + " :    " + exp.ToString());
            }
        }

        /// <summary>
        /// Cancels active manual stops on the selected seccode and active manual orders sharing a
        /// TID with any performed stop, then turns off both protection checkboxes and cancels the
        /// automatic orders.
        /// </summary>
        private void Button_CancelStopOrder_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                for (int i = 0; i < StopOrderList.Count; i++)
                {
                    if (StopOrderList[i].Status == Settings.cfg.ACTIVE && StopOrderList[i].Seccode == ComboBox_Seccode.SelectedValue.ToString())
                        mainWindow.Terminals.CancelStopOrder(StopOrderList[i].Number, StopOrderList[i].Seccode, mainWindow._dataProvider.GetClasscode(StopOrderList[i].Seccode), StopOrderList[i].TradeAccount, StopOrderList[i].ClientCode);
                    if (StopOrderList[i].Status == Settings.cfg.PERFORMED) // активна Order
                    {
                        for (int j = 0; j < OrderList.Count; j++)
                        {
                            if (OrderList[j].TID == StopOrderList[i].TID && OrderList[j].Status == Settings.cfg.ACTIVE)
                            {
                                mainWindow.Terminals.CancelOrder(OrderList[j].Number, OrderList[j].Seccode, mainWindow._dataProvider.GetClasscode(OrderList[j].Seccode), OrderList[j].Account, OrderList[j].ClientCode);
                            }
                        }
                    }
                }
                CheckBox_StopLoss.IsChecked = false;
                CheckBox_TakeProfit.IsChecked = false;
                // Called with null arguments; CheckBox_Click does not use them and cancels all
                // automatic stops and orders.
                CheckBox_Click(null, null);
            }
            catch (Exception exp)
            {
                Settings.cfg.SetLog(MethodBase.GetCurrentMethod().Name + " :    " + exp.ToString());
            }
        }
        /// <summary>
        /// Clicking a row toggles whether that row takes part in manual and automatic trading;
        /// clearing the selection lets the same row be toggled again with the next click.
        /// </summary>
        private void DataGrid_Info_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (DataGrid_Info.SelectedIndex >= 0)
            {
                if (InfoTableItems[DataGrid_Info.SelectedIndex].IsTrade)
                {
                    InfoTableItems[DataGrid_Info.SelectedIndex].IsTrade = false;
                }
                else
                {
                    InfoTableItems[DataGrid_Info.SelectedIndex].IsTrade = true;
                }
                DataGrid_Info.UnselectAll();
            }
        }

        /// <summary>
        /// First enables the trading buttons only while at least one terminal is connected, then
        /// refreshes the price display, rebinds lists and syncs the manual order lists from the
        /// provider.
        /// </summary>
        private void Update(object sender, EventArgs e)
        {
            try
            {
                bool isOn = false;
                // Terminals may not exist yet, so null counts as disconnected.
                if (mainWindow.Terminals == null)
                {
                    isOn = false;
                }
                else if (mainWindow.Terminals.CountConnected() > 0)
                {
                    isOn = true;
                }
                else
                {
                    isOn = false;
                }
                Button_Sell.IsEnabled = isOn;
                Button_Buy.IsEnabled = isOn;
                Button_Move.IsEnabled = isOn;
                Button_CancelOrders.IsEnabled = isOn;
                Button_SellSpread.IsEnabled = isOn;
                Button_BuySpread.IsEnabled = isOn;
                Button_SellMarket.IsEnabled = isOn;
                Button_BuyMarket.IsEnabled = isOn;
                Button_SellStopLimit.IsEnabled = isOn;
                Button_BuyStopLimit.IsEnabled = isOn;
                Button_CancelStopOrder.IsEnabled = isOn;
                Button_CloseAll.IsEnabled = isOn;
            }
            catch (Exception) { }

            try
            {
                if (ComboBox_Seccode.SelectedIndex >= 0)
                {
                    double price1 = 0;
                    // The shown text is the previous tick's price; empty text counts as 0.
                    if (TextBox_CurPrice.Text.Trim().Length > 0)
                    {
                        price1 = Convert.ToDouble(TextBox_CurPrice.Text); 
                    }
                    else price1 = 0;
                    double price2 = mainWindow._dataProvider.GetPrice(ComboBox_Seccode.SelectedValue.ToString());
                    // Rising price tints the box green and falling price tints it pink; an equal
                    // price keeps the last colour.
                    if (price1 < price2)
                    {
                        TextBox_CurPrice.Background = new SolidColorBrush(new System.Windows.Media.Color { A = 255, R = 190, G = 232, B = 190 });
                    }
                    if (price1 > price2)
                    {
                        TextBox_CurPrice.Background = new SolidColorBrush(new System.Windows.Media.Color { A = 255, R = 239, G = 208, B = 213 });
                    }
                    TextBox_CurPrice.Text = price2.ToString();
                }

                // Rebinding every tick makes the combo boxes follow changes to CodeItems and the
                // volume list.
                ComboBox_Seccode.ItemsSource = GetSeccodeList();
                ComboBox_Seccode.Items.Refresh();
                ComboBox_Volume.ItemsSource = VolItems.VolumeList;
                ComboBox_Volume.Items.Refresh();
                DataGrid_Info.ItemsSource= InfoTableItems;
                UpdateOrderList();
                UpdateStopOrderList();
            }
            catch (Exception exp)
            {
                Settings.cfg.SetLog(MethodBase.GetCurrentMethod().Name + " :    " + exp.ToString());
            }
        }

        /// <summary>
        /// Returns the distinct seccodes of CodeItems in first-seen order: Si, RI, Si gives Si, RI.
        /// An exception is logged and the list built so far returned.
        /// </summary>
        private ObservableCollection<string> GetSeccodeList()
        {
            ObservableCollection<string> item = new ObservableCollection<string>();
            try
            {
                for (int i = 0; i < CodeItems.Count; i++)
                {
                    bool b = false;
                    for (int j = 0; j < item.Count; j++)
                    {
                        if (item[j] == CodeItems[i].Seccode)
                            b = true;
                    }
                    if (!b)
                        item.Add(CodeItems[i].Seccode);
                }
            }
            catch (Exception exp)
            {
                Settings.cfg.SetLog(MethodBase.GetCurrentMethod().Name + " :    " + exp.ToString());
            }
            return item;
        }
        /// <summary>
        /// Swaps each manual stop entry for the provider's stop with the same TID; when the entry
        /// already equals the provider's one the inner scan stops early.
        /// </summary>
        private void UpdateStopOrderList()
        {
            try
            {
                for (int i = 0; i < StopOrderList.Count; i++)
                {
                    for (int j = 0; j < mainWindow._dataProvider.StopOrderList.Count; j++)
                    {
                        if (StopOrderList[i].TID == mainWindow._dataProvider.StopOrderList[j].TID)
                        {
                            if (StopOrderList[i] == mainWindow._dataProvider.StopOrderList[j])
                            {
                                break;
                            }
                            StopOrderList[i] = mainWindow._dataProvider.StopOrderList[j];
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Settings.cfg.SetLog(MethodBase.GetCurrentMethod().Name + " :    " + exp.ToString());
            }
        }

        /// <summary>
        /// Same TID-based swap as UpdateStopOrderList, applied to the manual orders.
        /// </summary>
        private void UpdateOrderList()
        {
            try
            {
                for (int i = 0; i < OrderList.Count; i++)
                {
                    for (int j = 0; j < mainWindow._dataProvider.OrderList.Count; j++)
                    {
                        if (OrderList[i].TID == mainWindow._dataProvider.OrderList[j].TID)
                        {
                            if (OrderList[i] == mainWindow._dataProvider.OrderList[j])
                            {
                                break;
                            }
                            OrderList[i] = mainWindow._dataProvider.OrderList[j];
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Settings.cfg.SetLog(MethodBase.GetCurrentMethod().Name + " :    " + exp.ToString());
            }
        }

        /// <summary>
        /// Sends a limit order per tradeable item priced from the last trade with both OrderOtst
        /// and Spread added: last 100, OrderOtst 1, Spread 0.5 gives sell 98.5 and buy 101.5.
        /// </summary>
        private void Button_SendSpread_Click(object sender, RoutedEventArgs e)
        {
            string s = ((Button)sender).Content.ToString();
            if (s == "Продать S")
            {
                s = "S";
            }
            else
            {
                s = "B";
            }
            // Without a selected seccode nothing is sent; this handler has no try/catch, so the
            // check keeps ToString from running on null.
            if (ComboBox_Seccode.SelectedValue == null)
                return;
            double price = Settings.cfg.ToDoubleFormControls(TextBox_Price.Text);
            List<ScalpIxmevio.Models.Item> perflist = new List<ScalpIxmevio.Models.Item>();
            for (int i = 0; i < CodeItems.Count; i++)
            {
                if (CodeItems[i].Seccode == ComboBox_Seccode.SelectedValue.ToString() && InfoTableItems[i].IsTrade)
                {
                    ScalpIxmevio.Models.Item item = new ScalpIxmevio.Models.Item();
                    item.Account = CodeItems[i].Account;
                    item.ClientCode = CodeItems[i].ClientCode;
                    item.Seccode = ComboBox_Seccode.SelectedValue.ToString();
                    if (s == "S")
                        item.Price = mainWindow._dataProvider.GetLastPrice(item.Seccode) - CodeItems[i].OrderOtst - CodeItems[i].Spread;
                    else
                        item.Price = mainWindow._dataProvider.GetLastPrice(item.Seccode) + CodeItems[i].OrderOtst + CodeItems[i].Spread;
                    item.Operation = s;
                    item.Classcode = mainWindow._dataProvider.GetClasscode(ComboBox_Seccode.SelectedValue.ToString());
                    if (CheckBox_ByPosition.IsChecked == true)
                        item.Lot = Math.Abs(InfoTableItems[i].CurPosition);
                    else
                        item.Lot = InfoTableItems[i].Volume;
                    perflist.Add(item);
                }
            }
            for (int i = 0; i < perflist.Count; i++)
            {
                int TID = mainWindow.Terminals.SendOrder(perflist[i].Account, perflist[i].ClientCode, s[0], perflist[i].Price, perflist[i].Lot, perflist[i].Seccode, perflist[i].Classcode);
                OrderList.Add(new RiskMan.Models.OrderModel { TID = TID, Account = perflist[i].Account, ClientCode = perflist[i].ClientCode, Seccode = perflist[i].Seccode });
            }
        }

        /// <summary>
        /// Cancels every active manual order and stop on any seccode, turns off and cancels
        /// automatic protection, then closes every open position in the grid.
        /// </summary>
        private void Button_CloseAll_Click(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < OrderList.Count; i++)
            {
                if (OrderList[i].Status == Settings.cfg.ACTIVE)
                    mainWindow.Terminals.CancelOrder(OrderList[i].Number, OrderList[i].Seccode, mainWindow._dataProvider.GetClasscode(OrderList[i].Seccode), OrderList[i].Account, OrderList[i].ClientCode);
            }

            for (int i = 0; i < StopOrderList.Count; i++)
            {
                if (StopOrderList[i].Status == Settings.cfg.ACTIVE) // активна StopOrder
                    mainWindow.Terminals.CancelStopOrder(StopOrderList[i].Number, StopOrderList[i].Seccode, mainWindow._dataProvider.GetClasscode(StopOrderList[i].Seccode), StopOrderList[i].TradeAccount, StopOrderList[i].ClientCode);
            }
            CheckBox_StopLoss.IsChecked = false;
            CheckBox_TakeProfit.IsChecked = false;
            CheckBox_Click(null, null);
            for (int i = 0; i < InfoTableItems.Count; i++)
            {
                // Lot size used to turn a position into lots for the non-futures path.
                double Lots = mainWindow._dataProvider.GetLots(InfoTableItems[i].Seccode);
                if (InfoTableItems[i].CurPosition > 0)
                {
                    // SPBFUT positions close with a limit order priced by GetMaxMinPrice for the
                    // opposite side; other class codes use SendMMMarket with whole lots, e.g.
                    // position 25 with Lots 10 gives 2.
                    if (mainWindow._dataProvider.GetClasscode(InfoTableItems[i].Seccode) == "SPBFUT")
                        mainWindow.Terminals.SendOrder(InfoTableItems[i].Account, InfoTableItems[i].ClientCode, 'S', mainWindow._dataProvider.GetMaxMinPrice(InfoTableItems[i].Seccode, 'B'), InfoTableItems[i].CurPosition, InfoTableItems[i].Seccode, mainWindow._dataProvider.GetClasscode(InfoTableItems[i].Seccode));
                    else // Фонд
                        mainWindow.Terminals.SendMMMarket(InfoTableItems[i].Account, InfoTableItems[i].ClientCode, 'S', (int)(InfoTableItems[i].CurPosition / Lots), InfoTableItems[i].Seccode, mainWindow._dataProvider.GetClasscode(InfoTableItems[i].Seccode));
                }
                // Shorts close with a buy of the absolute position, mirroring the long branch.
                if (InfoTableItems[i].CurPosition < 0)
                {
                    if (mainWindow._dataProvider.GetClasscode(InfoTableItems[i].Seccode) == "SPBFUT")
                        mainWindow.Terminals.SendOrder(InfoTableItems[i].Account, InfoTableItems[i].ClientCode, 'B', mainWindow._dataProvider.GetMaxMinPrice(InfoTableItems[i].Seccode, 'S'), Math.Abs(InfoTableItems[i].CurPosition), InfoTableItems[i].Seccode, mainWindow._dataProvider.GetClasscode(InfoTableItems[i].Seccode));
                    else // Фонд
                        mainWindow.Terminals.SendMMMarket(InfoTableItems[i].Account, InfoTableItems[i].ClientCode, 'B', (int)(Math.Abs(InfoTableItems[i].CurPosition) / Lots), InfoTableItems[i].Seccode, mainWindow._dataProvider.GetClasscode(InfoTableItems[i].Seccode));
                }
            }

        }

        /// <summary>
        /// Moves every active manual order with a remaining count to the typed price, offset by
        /// OrderOtst of its matching settings item, and tracks the move by its new TID.
        /// </summary>
        private void Button_Move_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                double price = Settings.cfg.ToDoubleFormControls(TextBox_Price.Text);
                for (int i = 0; i < OrderList.Count; i++)
                {
                    if (OrderList[i].Status == Settings.cfg.ACTIVE && OrderList[i].OstCount != 0)
                    {
                        for (int j = 0; j < CodeItems.Count; j++)
                        {
                            if (CodeItems[j].Account == OrderList[i].Account && CodeItems[j].ClientCode == OrderList[i].ClientCode && CodeItems[j].Seccode == OrderList[i].Seccode)
                            {
                                // Sell moves below and buy above the typed price, as in
                                // LimitTrans_Click.
                                if (OrderList[i].Operation == Settings.cfg.SELL)
                                    price = Settings.cfg.ToDoubleFormControls(TextBox_Price.Text) - CodeItems[j].OrderOtst;
                                else
                                    price = Settings.cfg.ToDoubleFormControls(TextBox_Price.Text) + CodeItems[j].OrderOtst;
                                // Appends to OrderList while iterating it; the loop bound is
                                // re-read, so appended entries are also visited.
                                OrderList.Add(new RiskMan.Models.OrderModel
                                {
                                    TID = mainWindow.Terminals.SendMoveOrder(OrderList[i].Account, OrderList[i].ClientCode, OrderList[i].Number, price, CheckBox_ByPosition.IsChecked == false ? OrderList[i].OstCount : Math.Abs(InfoTableItems[j].CurPosition), OrderList[i].Seccode, mainWindow._dataProvider.GetClasscode(OrderList[i].Seccode)),
                                    Seccode = OrderList[i].Seccode,
                                    Account = OrderList[i].Account,
                                    ClientCode = OrderList[i].ClientCode
                                });
                            }
                        }
                    }
                }

            }
            catch (Exception exp)
            {
                Settings.cfg.SetLog(MethodBase.GetCurrentMethod().Name + " :    " + exp.ToString());
            }

        }

        private void TextBox_CurPrice_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        /// <summary>
        /// Handles any protection checkbox toggle: refreshes from the provider, drops cancelled
        /// entries, then cancels all active automatic stops and orders. Logic_Calculated then
        /// places orders matching the new checkbox state on later ticks.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Load();
                stops = stops.Where(a => a.Status != Settings.cfg.CANCEL).ToList();
                orders = orders.Where(a => a.Status != Settings.cfg.CANCEL).ToList();
                for (int i = 0; i < stops.Count; i++)
                {
                    if (stops[i].Status == Settings.cfg.ACTIVE)
                        mainWindow.Terminals.CancelStopOrder(stops[i].Number, stops[i].Seccode, mainWindow._dataProvider.GetClasscode(stops[i].Seccode), stops[i].TradeAccount, stops[i].ClientCode);
                }
                for (int i = 0; i < orders.Count; i++)
                {
                    if (orders[i].Status == Settings.cfg.ACTIVE)
                        mainWindow.Terminals.CancelOrder(orders[i].Number, orders[i].Seccode, mainWindow._dataProvider.GetClasscode(orders[i].Seccode), orders[i].Account, orders[i].ClientCode);
                }
            }
            catch (Exception exp)
            {
                Settings.cfg.SetLog(MethodBase.GetCurrentMethod().Name + " :    " + exp.ToString());
            }

        }

        private void DataGrid_Info_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Volume selection is disabled while orders are sized by position, since the combo value
        /// is then ignored.
        /// </summary>
        private void CheckBox_ByPosition_Click(object sender, RoutedEventArgs e)
        {
            if (CheckBox_ByPosition.IsChecked == false)
            {
                ComboBox_Volume.IsEnabled = true;
            }
            else
            {
                ComboBox_Volume.IsEnabled = false;
            }
        }

        private void CheckBox_StopLoss_Checked(object sender, RoutedEventArgs e)
        {


        }
    }
}
