/*
 * Shows a grid of level rows (TableItem) and, once a second, drives trading from them through the
 * terminal in MainWindow. A DispatcherTimer runs Update, which pulls each row's position in lots
 * and its last price, then Logic_Updater. Logic_Updater sends or cancels a level order for each
 * running row and keeps one StopItem per account, client and security in PosList. For each open
 * position it places a linked stop built from that row's prices, and it cancels or clears the stop
 * once the position is flat. The buttons and the row dialog edit TableItems; the list is saved to
 * XML only when a row is started.
 */
using AvalonDock;
using QuavaBex.Models;
using LevelSettings;
using RiskMan;
using RiskMan.Models;
using RiskMan.Views.Dialogs;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using TheControllerRisk;
using TheControllerRisk.Settings;
using TheDoubleStop.Models;

namespace QuavaBex
{
    /// <summary>
    /// Логика взаимодействия для KLevels.xaml
    /// </summary>
    public partial class KLevels : DocumentContent
    {
        public MainWindow _main;

        public KLevels(MainWindow _main)
        {
            InitializeComponent();
            this._main = _main;
            // GetXmlData returns an empty collection on any read error, so the field initializer's
            // collection is always replaced and TableItems is not null.
            TableItems = (System.Collections.ObjectModel.ObservableCollection<TableItem>)XMLHistory.GetXmlData(XMLHistory.FILENAME_TABLEITEMS);
            timer.Interval = TimeSpan.FromMilliseconds(1000);
            // Handlers run in subscription order, so each tick refreshes positions and prices
            // before the trading logic reads them; the timer fires on the UI thread.
            timer.Tick += Update;
            timer.Tick += Logic_Updater;
            timer.Start();
        }

        /// <summary>
        /// Holds at most one StopItem per (Account, ClientCode, Seccode); UpdateOrderList adds
        /// entries and never removes them.
        /// </summary>
        public List<StopItem> PosList= new List<StopItem>();
        DispatcherTimer timer = new DispatcherTimer();
        public System.Collections.ObjectModel.ObservableCollection<TableItem> TableItems = new System.Collections.ObjectModel.ObservableCollection<TableItem>();
        public List<StopOrderModel> StopList = new List<StopOrderModel>();
        /// <summary>
        /// Runs in two passes. The first places or cancels level orders for each row. The second
        /// places or cancels the linked stop for each tracked position.
        /// </summary>
        public void Logic_Updater(object sender,EventArgs args)
        {
            foreach (var item in TableItems)
            {
                // Passing the row also copies its current position into the matching PosList
                // entry, creating the entry if it is missing.
                UpdateOrderList(item);
                if (item.isRun)
                {
                    // An order is sent only when both checks report SENDING and the row has no
                    // open position.
                    if (item.CheckLevels() == Sended.SENDING && item.IsSended() == Sended.SENDING&&item.CurOstatok==0)
                    {

                        // If the client's money is below price times volume times lot size, one
                        // lot is sent instead. Example: Otstup 100, Volume 5, lot 10 gives 5000;
                        // with money 3000 the order is for 1 lot.
                        var volume = _main._dataProvider.GetMoney(item.ClientCode) < item.Otstup * item.Volume * _main._dataProvider.GetLots(item.Seccode) ? 1 : (int)item.Volume;
                        // CountWorked caps how many times a row can fire. Button_Run_Click resets
                        // CurWorkedLevel to 0 when the row is stopped.
                        if (item.CurWorkedLevel < item.CountWorked)
                        {
                            // Only the transaction id is known at this point; later ticks replace
                            // this object with the terminal's full order once UpdateOrderList
                            // matches the id.
                            item.CurWorkedLevel += 1; item.Order = new OrderModel
                            {
                                TID = _main.Terminals.SendOrder(
                                    item.Account,
                                    item.ClientCode,
                                    item.Operation == Config.BUY ? 'B' : 'S',
                                    item.Otstup,
                                    volume,
                                    item.Seccode,
                                    _main._dataProvider.GetClasscode(item.Seccode))
                            };
                        }

                    }
                    if (item.CheckLevels() == Sended.CANCEL&&item.Order!=null&&item.Order.Status==Config.ACTIVE)
                    {
                        _main.Terminals.CancelOrder(
                            item.Order.Number,
                            item.Seccode,
                            _main._dataProvider.GetClasscode(item.Seccode),
                            item.Account, 
                            item.ClientCode);
                    }
                }
              else
                {
                    // A stopped row forgets its order, so it will not cancel anything that was
                    // placed earlier.
                    item.Order = null;
                }
            }
            foreach (var item in PosList)
            {
                // This call has no argument, so it only refreshes order objects and does not
                // change PosList while the loop runs.
                UpdateOrderList();
                var indexItem = item.Checking(TableItems);
                
                if (item.CurOstatok!=0)
                {
                    item.Type = item.CurOstatok > 0 ? Config.BUY : Config.SELL;
                    // A long position (positive CurOstatok) is protected by a sell stop and a
                    // short one by a buy stop.
                    item.StopType = item.CurOstatok > 0 ? 'S' : 'B';
                    if (indexItem!=-1&&item.IsSend(TableItems[indexItem]) == Sended.SENDING)
                    {
                        if (item.StopOrder!=null&&item.StopOrder.Status==Config.ACTIVE )
                        {
                            // An active stop is cancelled before a new one is sent. The break ends
                            // the whole PosList pass for this tick, so the replacement and any
                            // later positions wait for the next tick.
                            _main.Terminals.CancelStopOrder(
                                item.StopOrder.Number,
                                item.Seccode,
                                _main._dataProvider.GetClasscode(item.Seccode),
                                item.Account,
                                item.ClientCode);
                            break;
                        }
                        else
                        {
                            var Tid = _main.Terminals.SendLinkedStop(
                                item.StopType,
                                item.Account,
                                _main._dataProvider.GetClasscode(item.Seccode),
                                item.Seccode,
                                item.ClientCode,
                                Math.Abs(item.CurOstatok),
                                TableItems[indexItem].PriceActivated,
                                TableItems[indexItem].PricePerformed,
                                TableItems[indexItem].Profit);
                            // A send that returns -1 or 0 leaves StopOrder unset, so the stop is
                            // tried again on the next tick.
                            if (Tid != -1&&Tid!=0)
                            {
                                item.StopOrder = new StopOrderModel { TID = Tid };
                                // OstCount -1 is stored with the same id on the position's order
                                // placeholder.
                                item.Order = new OrderModel { TID=Tid,OstCount=-1};
                            }
                        }
                    }
                }
                else
                {
                    // A flat position clears a filled stop so a new one can be placed later. A
                    // still-active stop is cancelled instead.
                    if (item.StopOrder!=null)
                    {
                        if (item.StopOrder.Status== Config.PERFORMED )
                        {
                            // The result text tells the two fill outcomes apart. When the linked
                            // order is executed, the row's level order is dropped too, so the row
                            // can fire again.
                            if(item.StopOrder.Result== "Связ. заявка исполнена")
                            {
                                item.StopOrder = null;
                                if (indexItem != -1)
                                    TableItems[indexItem].Order=null;
                            }
                            else if(item.StopOrder.Result== "Выставлена заявка в ТС")
                            {
                                item.StopOrder = null;
                            }
                        }
                        else if(item.StopOrder.Status==Config.ACTIVE)
                        {
                            _main.Terminals.CancelStopOrder(item.StopOrder.Number,
                                item.Seccode,
                                _main._dataProvider.GetClasscode(item.Seccode),
                                item.Account,
                                item.ClientCode);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Replaces locally held order objects with the provider's current ones, matched by TID.
        /// </summary>
        private void UpdateOrderList(TableItem tableItem = null)
        {

            foreach (var item in TableItems)
            {
                if(item.Order!=null)
                    for (int i = _main._dataProvider.OrderList.Count - 1; i >= 0; i--)
                    {
                        if (item.Order.TID == _main._dataProvider.OrderList[i].TID)
                        {
                            item.Order = _main._dataProvider.OrderList[i];
                        }
                    }
            }
            foreach (var item in PosList)
            {
                if(item.StopOrder!=null)
                    for (int i = _main._dataProvider.StopOrderList.Count - 1; i >= 0; i--)
                    {
                        if (item.StopOrder.TID == _main._dataProvider.StopOrderList[i].TID)
                        {
                            item.StopOrder = _main._dataProvider.StopOrderList[i];
                        }
                    }
            }
            foreach (var item in PosList)
            {
                if(item.Order!=null)
                    for (int i = _main._dataProvider.OrderList.Count - 1; i >= 0; i--)
                    {
                        if (item.Order.TID == _main._dataProvider.OrderList[i].TID)
                        {
                            item.Order = _main._dataProvider.OrderList[i];
                        }
                    }
            }
            if(tableItem!=null)
            {
                bool isadd = false;
                for (int i = 0; i < PosList.Count; i++)
                {
                    // All three keys must match; the position is truncated to int when copied.
                    if(PosList[i].Account==tableItem.Account&&PosList[i].ClientCode==tableItem.ClientCode&&PosList[i].Seccode==tableItem.Seccode)
                    {
                        isadd = true;
                        PosList[i].CurOstatok = (int)tableItem.CurOstatok;
                    }
                }
                if (!isadd)
                {
                    PosList.Add(new StopItem { Account = tableItem.Account,ClientCode = tableItem.ClientCode,Seccode = tableItem.Seccode,CurOstatok = (int)tableItem.CurOstatok });
                }
            }
        }
        private void Update(object sender, EventArgs args)
        {
            
            for (int i = 0; i < TableItems.Count; i++)
            {
                try
                {
                    // The raw position is divided by the lot size to give lots, e.g. 30 with lot
                    // 10 gives 3. A failure skips the rest of that row only.
                    TableItems[i].CurOstatok = _main._dataProvider.GetCurPosition(TableItems[i].Seccode, TableItems[i].Account, TableItems[i].ClientCode) / _main._dataProvider.GetLots(TableItems[i].Seccode);
                    TableItems[i].Price = _main._dataProvider.GetLastPrice(TableItems[i].Seccode);
                }
                catch (Exception e)
                { }
            }
            // Refreshes StopList by TID; the forward loop lets the highest-index match win.
            for (int i = 0; i < StopList.Count; i++)
            {
                for (int m = 0; m < _main._dataProvider.StopOrderList.Count; m++)
                {
                    if(_main._dataProvider.StopOrderList[m].TID== StopList[i].TID)
                    {
                        StopList[i] = _main._dataProvider.StopOrderList[m];
                    }
                }
            }
            dataGrid1.ItemsSource = TableItems;
        }

        private void Button_Del_Click(object sender, RoutedEventArgs e)
        {
            if (dataGrid1.SelectedIndex >= 0)
                TableItems.RemoveAt(dataGrid1.SelectedIndex);
            Update(null, null);
        }

        /// <summary>
        /// Toggles the selected row between running and stopped, and swaps the button style to
        /// match.
        /// </summary>
        private void Button_Run_Click(object sender, RoutedEventArgs e)
        {
            if (dataGrid1.SelectedIndex < 0)
                return;
            if (!TableItems[dataGrid1.SelectedIndex].isRun)
            {
                ((System.Windows.Controls.Button)sender).Style = (Style)this.Resources["RoketStop_ButtonStyle"];
                TableItems[dataGrid1.SelectedIndex].isRun = true;
                // Only starting a row writes the list to disk, so rows that are added, edited or
                // deleted are saved by the next start.
                XMLHistory.SetXmlData(XMLHistory.FILENAME_TABLEITEMS, TableItems);

            }
            else
            {
                ((System.Windows.Controls.Button)sender).Style = (Style)this.Resources["Roket_ButtonStyle"];
                TableItems[dataGrid1.SelectedIndex].isRun = false;
                TableItems[dataGrid1.SelectedIndex].CurWorkedLevel = 0;
                // Stopping only drops the local stop references for that position; nothing is sent
                // to the terminal here.
                for (int i = 0; i < PosList.Count; i++)
                {
                    if (PosList[i].Account == TableItems[dataGrid1.SelectedIndex].Account && PosList[i].ClientCode == TableItems[dataGrid1.SelectedIndex].ClientCode && PosList[i].Seccode == TableItems[dataGrid1.SelectedIndex].Seccode)
                    { PosList[i].StopOrder = null; }

                }
            }
            dataGrid1.ItemsSource = TableItems;
        }

        private void Button_AddRow_Click(object sender, RoutedEventArgs e)
        {
            // A new empty row is added only when the dialog ends with DialogResult true.
            View row = new View(new Models.TableItem(),_main._dataProvider);
            row.ShowDialog();
            if (row.DialogResult == true)
                TableItems.Add(row.tabItem);
            Update(null, null);
        }

        private void dataGrid1_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (dataGrid1.SelectedIndex >= 0)
            {
                // The dialog edits the selected object in place, so writing it back stores the
                // same reference.
                View item = new View(dataGrid1.SelectedItem as Models.TableItem, _main._dataProvider);
                item.ShowDialog();
                TableItems[dataGrid1.SelectedIndex] = item.tabItem;
            }
            Update(null, null);
        }

        /// <summary>
        /// Each wheel event changes the value by exactly 1, whatever the size of Delta.
        /// </summary>
        private void TextBox_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            double x = Config.ToDoubleFormControls(((TextBox)sender).Text);
            if (e.Delta > 0)
            {
                x += 1;
            }
            else
            {
                x -= 1;
            }
            ((TextBox)sender).Text = x + "";
        }
    }
}
