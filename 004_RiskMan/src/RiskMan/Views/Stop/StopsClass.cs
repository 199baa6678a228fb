/*
 * Keeps the exit orders for one open position in step with the stop settings configured for it.
 * Start reads the position's started StopList entries and, for each entry type, computes target
 * prices through SPrice. It compares those prices with the orders already tracked in the shared
 * data provider lists, cancels the ones that no longer fit, and sends replacements through the
 * TransQuikItems_0 to _9 terminal objects. Remove goes the other way: it cancels every active
 * order, stop order and take order for its instrument, account and client, and drops the
 * position's tracking entries. Load refreshes the tracked entries from the terminal tables by TID
 * and runs before every comparison. All state lives in mainWindow._dataProvider lists, which these
 * methods read, replace and change in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RiskMan.DataClass.Models;
using RiskMan.DataClass.Models.Quik;
using RiskMan.Models;
using RiskMan.DataClass.Models.RM;
using RiskMan.Config;
using TheDoubleStop.Models;


namespace RiskMan.Views.Stop
{
    /// <summary>
    /// Remove reads only _pM, which only the two-argument constructor sets. Start and every helper
    /// it calls read positionModel, which only the three-argument constructor sets. The constructor
    /// used must therefore match the method that will run.
    /// </summary>
    class StopsClass
    {
        /// <summary>
        /// The position whose stops Start maintains. The sign of Count sets the closing side:
        /// negative means buy to close, otherwise sell. The absolute value of Count is the lot size
        /// of every order sent.
        /// </summary>
        PositionModel positionModel;
        /// <summary>
        /// Holds the shared _dataProvider lists and the Terminals connections. Every read and write
        /// in this class goes through it.
        /// </summary>
        MainWindow mainWindow;

        /// <summary>
        /// Read only by Remove, for its security, account and client filters.
        /// </summary>
        PositionModel _pM;
        string _formate;

      
        /// <summary>
        /// Sets only _pM and mainWindow, which is all Remove needs. positionModel stays unset.
        /// </summary>
        public StopsClass(PositionModel pm, MainWindow mianWindow)
        {
            _pM = pm;
            mainWindow = mianWindow;
        }
        /// <summary>
        /// Sets positionModel and mainWindow for Start. _pM stays unset, and Remove reads it.
        /// </summary>
        public StopsClass(PositionModel positionModel, MainWindow mainWindow, string _formate)
        {
            this.positionModel = positionModel;
            this.mainWindow = mainWindow;
            this._formate = _formate;
        }

        /// <summary>
        /// Makes one pass over every started stop setting of the position. For each setting that
        /// RiskManBlockByClient allows, it refreshes tracking through Load, prunes cancelled
        /// entries and then branches on TypeStop. Each branch computes prices, asks an IsSend
        /// variant whether the live orders still fit, and sends a new order only when that variant
        /// returns true. A setting that is refused gets IsStart cleared, so GetStops skips it on
        /// later passes.
        /// </summary>
        public void Start()
        {
            // Returns only settings with IsStart true and the same security, account and client as
            // the position.
            List<StopListModel> stoplist = GetStops(positionModel);

            // Search also writes the deal it finds into DealSOrderList. When no deal on the
            // position's side exists, the replacement below takes its class code from CurrentList
            // and its Operation from the position's sign, but sets no Price. The StopLimit branch
            // checks for that.
            DealModel deal =Search(mainWindow._dataProvider.DealList, mainWindow._dataProvider.DealSOrderList);
            // сделок по позиции нет: заявки выставляются по счету и бумаге позиции
            if (deal.Seccode == null)
                deal = new DealModel { Seccode = positionModel.Seccode, ClassCode = GetClasscode(positionModel.Seccode), Account = positionModel.Account, ClientCode = positionModel.ClientCode, Operation = positionModel.Count > 0 ? cfg.Buy : cfg.Sell };

            // One position can have several settings of the same or different types, and each is
            // handled on its own. Each iteration re-reads the shared lists, because earlier
            // iterations may have sent or cancelled orders.
            for (int j = 0; j < stoplist.Count; j++)
            {
                // True lets the stops run. False comes only when a running risk-manager entry for
                // this client sits at NextLevel 1; the setting is then switched off in the else
                // branch.
                if (RiskManBlockByClient(stoplist[j].ClientCode, stoplist[j].Account))
                {
                    // Both values are stored on the setting. The price is that of the latest deal
                    // on the position's side, or the price the fallback deal was built without.
                    stoplist[j].CurrentPos = mainWindow._dataProvider.GetCurPosition(stoplist[j].Seccode, stoplist[j].Account, stoplist[j].ClientCode);
                    stoplist[j].CurrentPrice = deal.Price;
                    
                    // Load must run before the filters below. It gives tracked stop entries the
                    // terminal's current Status, Result and Number, and drops entries that have
                    // vanished.
                    Load();

                    // Tracked stops are dropped when their Result equals cfg.Cancel, take orders
                    // when their Status does. The two lists are filtered on different fields.
                    mainWindow._dataProvider.StopLossOrderList = mainWindow._dataProvider.StopLossOrderList.Where(a => a.Result != cfg.Cancel).ToList();
                    mainWindow._dataProvider.TakeOrderList = mainWindow._dataProvider.TakeOrderList.Where(a => a.Status != cfg.Cancel).ToList();

                    // Holds all deals for the position, whatever their side. A non-empty list
                    // selects the deal-based price overloads below, although Search matched only
                    // deals on the position's side.
                    List<DealModel> filteddeallist = mainWindow._dataProvider.DealList.Where(a => a.Seccode == positionModel.Seccode && a.Account ==positionModel.Account && a.ClientCode == positionModel.ClientCode).ToList();
                    // Holds tracked stop entries of every type for the position. The IsSend calls
                    // below narrow it by TypeStop.
                    List<StopOrderModel> filteredlist =mainWindow._dataProvider.StopLossOrderList.Where(a => a.Seccode == positionModel.Seccode).Where(a => a.TradeAccount == positionModel.Account).Where(a => a.ClientCode == positionModel.ClientCode).ToList();

                    // Trims the tracked entries when there are more of them than configured
                    // settings.
                    if (filteredlist.Count > stoplist.Count)
                    {
                        // The index is decremented after each removal, so it stays at 0, and the
                        // loop removes the first entry until only one is left. With 3 tracked
                        // entries, the first two are removed and only the last is kept, whatever
                        // the number of settings.
                        for (int it = 0; it < filteredlist.Count - 1; it++)
                        {
                            // The entry is removed from both the shared list and the local copy,
                            // so the loop bound shrinks with each removal.
                            mainWindow._dataProvider.StopLossOrderList.Remove(filteredlist[it]);
                            filteredlist.Remove(filteredlist[it]);
                            it--;
                        }
                    }
                   
                    // Plain stop-limit order. The trigger and limit prices come from
                    // SPrice.GetStopLimitePrices and are matched against the existing StopLimit
                    // entries by the two-argument IsSend.
                    if (stoplist[j].TypeStop == cfg.StopLimit)
                    {
                        if (filteddeallist.Count != 0)
                        {
                            // A zero price, as on the fallback deal built at the top of Start,
                            // gives the levels no anchor. The else branch then prices from the
                            // stored PriceDeal and sends with explicit codes instead of a deal.
                            if (deal.Price != 0)
                            {
                                // The deal price and class code are stored on the setting, so a
                                // later pass without deals can still price from PriceDeal.
                                stoplist[j].PriceDeal = deal.Price;
                                stoplist[j].ClassCode = deal.ClassCode;
                                // Price precision comes from GetAccuraccy for the position's
                                // security and is passed to every SPrice call in Start.
                                SPrice sp = SPrice.GetStopLimitePrices(stoplist[j], deal,mainWindow._dataProvider.GetAccuraccy(positionModel.Seccode));
                                // IsSend may itself cancel outdated stops. When it returns true, a
                                // fresh stop is sent on the side opposite the deal, through
                                // getOperation, for the absolute position size.
                                if(IsSend(filteredlist.Where(a=>a.TypeStop==cfg.StopLimit).ToList(), sp))
                                    SendStop(getOperation(deal), sp.Stopprice, sp.Price, Math.Abs(positionModel.Count), deal);
                            }
                            else
                            {
                                // This overload takes an anchor price and the position's opening
                                // side (Buy when Count is positive, otherwise Sell) instead of a
                                // deal.
                                SPrice sp = SPrice.GetStopLimitePrices(stoplist[j], stoplist[j].PriceDeal, mainWindow._dataProvider.GetAccuraccy(positionModel.Seccode),(positionModel.Count > 0) ? cfg.Buy : cfg.Sell, positionModel.Seccode);
                                if(IsSend(filteredlist.Where(a=>a.TypeStop==cfg.StopLimit).ToList(), sp))
                                    SendStop((positionModel.Count < 0) ? 'B' : 'S',
                                              sp.Stopprice,
                                              sp.Price,
                                              Math.Abs(positionModel.Count),
                                              stoplist[j].Seccode, stoplist[j].ClassCode, stoplist[j].Account, stoplist[j].ClientCode);
                            }


                        }
                        else
                        {
                            // Without deals for the position, the stored PriceDeal is the only
                            // anchor. CurrentPrice is copied before the fallback below, so it
                            // keeps a zero PriceDeal. A zero PriceDeal is then replaced by
                            // GetLastPrice and kept for later passes.
                            stoplist[j].CurrentPrice=stoplist[j].PriceDeal;
                            if (stoplist[j].PriceDeal == 0)
                                stoplist[j].PriceDeal = mainWindow._dataProvider.GetLastPrice(stoplist[j].Seccode);
                            SPrice sp = SPrice.GetStopLimitePrices(stoplist[j], stoplist[j].PriceDeal, mainWindow._dataProvider.GetAccuraccy(positionModel.Seccode), (positionModel.Count > 0) ? cfg.Buy : cfg.Sell, positionModel.Seccode);
                            if (IsSend(filteredlist.Where(a=>a.TypeStop==cfg.StopLimit).ToList(), sp))
                            {
                                // A setting without a class code gets one from the data provider
                                // just before the send.
                                if (stoplist[j].ClassCode == null)
                                    stoplist[j].ClassCode = mainWindow._dataProvider.GetClasscode(stoplist[j].Seccode);


                                // The closing side comes straight from the position's sign. A
                                // Count of -4 gives 'B' with 4 lots; a Count of 4 gives 'S' with 4
                                // lots.
                                SendStop((positionModel.Count < 0) ? 'B' : 'S',
                                              sp.Stopprice,
                                              sp.Price,
                                              Math.Abs(positionModel.Count),
                                              stoplist[j].Seccode,
                                              stoplist[j].ClassCode,
                                              stoplist[j].Account,
                                              stoplist[j].ClientCode);
                            }
                        }
                    }
                    // Take-profit order. One price set is enough, and the three-argument IsSend
                    // matches existing TakeProfit entries by stop price, offset and spread.
                    if (stoplist[j].TypeStop == cfg.TakeProfit)
                    {
                        SPrice sp;
                        if (filteddeallist.Count != 0)
                        {
                            stoplist[j].PriceDeal = deal.Price;
                            stoplist[j].ClassCode = deal.ClassCode;
                            sp = SPrice.GetTakeProfitPrices(stoplist[j], deal, mainWindow._dataProvider.GetAccuraccy(positionModel.Seccode));
                        }
                        else
                        {
                            // In the case without deals, the price comes from PriceDeal and the
                            // position's opening side. PriceDeal is not refreshed from the last
                            // price in this branch.
                            sp = SPrice.GetTakeProfitPrices(stoplist[j], stoplist[j].PriceDeal, mainWindow._dataProvider.GetAccuraccy(positionModel.Seccode),(positionModel.Count > 0) ? cfg.Buy : cfg.Sell, positionModel.Seccode);
                        }
                        // TakeOtst and TakeSprd go both to the match and to the send, so changing
                        // the offset or spread in the settings makes IsSend find no match and
                        // re-send. GetTypeR turns TypeRasch into the units text.
                        if(IsSend(stoplist[j], filteredlist.Where(a=>a.TypeStop==cfg.TakeProfit).ToList(),sp))
                            SendTake(getOperation(deal), sp.Stopprice, Math.Abs(positionModel.Count), deal,stoplist[j].TakeOtst,stoplist[j].TakeSprd,GetTypeR(stoplist[j].TypeRasch));
                    }
                    // Combined stop and take. The take-profit price set and the stop-limit price
                    // set are both computed, then matched together by the four-argument IsSend.
                    if (stoplist[j].TypeStop == cfg.StopTakeOrder)
                    {
                        SPrice tsp;
                        if (filteddeallist.Count != 0)
                        {
                            stoplist[j].PriceDeal = deal.Price;
                            stoplist[j].ClassCode = deal.ClassCode;
                            tsp = SPrice.GetTakeProfitPrices(stoplist[j], deal, mainWindow._dataProvider.GetAccuraccy(positionModel.Seccode));
                        }
                        else
                        {
                            tsp = SPrice.GetTakeProfitPrices(stoplist[j], stoplist[j].PriceDeal, mainWindow._dataProvider.GetAccuraccy(positionModel.Seccode),(positionModel.Count > 0) ? cfg.Buy : cfg.Sell, positionModel.Seccode);
                        }

                        // This second check of the deal count repeats the first. PriceDeal and
                        // ClassCode are already set, so only the stop-limit prices are new here.
                        SPrice ssp;
                        if (filteddeallist.Count != 0)
                        {
                            stoplist[j].PriceDeal = deal.Price;
                            ssp = SPrice.GetStopLimitePrices(stoplist[j], deal, mainWindow._dataProvider.GetAccuraccy(positionModel.Seccode));
                        }
                        else
                        {
                            ssp = SPrice.GetStopLimitePrices(stoplist[j], stoplist[j].PriceDeal, mainWindow._dataProvider.GetAccuraccy(positionModel.Seccode),(positionModel.Count > 0) ? cfg.Buy : cfg.Sell, positionModel.Seccode);
                        }

                        // The arguments are the limit price ssp.Price, the take trigger
                        // tsp.Stopprice and the stop trigger ssp.Stopprice, with "NO" as the
                        // byMarket text.
                        if (IsSend(stoplist[j], filteredlist.Where(a => a.TypeStop == cfg.StopTakeOrder).ToList(), tsp, ssp))
                            SendStopTake(getOperation(deal), deal, Math.Abs(positionModel.Count), ssp.Price, tsp.Stopprice,  stoplist[j].TakeOtst, GetTypeR(stoplist[j].TypeRasch), stoplist[j].TakeSprd, "NO", ssp.Stopprice);

                    }

                    // Linked order. A stop-limit price set and a separate price set from
                    // GetLinkedOrderPrices are sent together through SendLinkedStop.
                    if (stoplist[j].TypeStop == cfg.LinkedOrder)
                    {
                        SPrice ssp;
                        if (filteddeallist.Count != 0)
                        {
                            stoplist[j].PriceDeal = deal.Price;
                            stoplist[j].ClassCode = deal.ClassCode;
                            ssp = SPrice.GetStopLimitePrices(stoplist[j], deal, mainWindow._dataProvider.GetAccuraccy(positionModel.Seccode));
                        }
                        else
                        {
                            ssp = SPrice.GetStopLimitePrices(stoplist[j], stoplist[j].PriceDeal, mainWindow._dataProvider.GetAccuraccy(positionModel.Seccode),(positionModel.Count > 0) ? cfg.Buy : cfg.Sell, positionModel.Seccode);
                        }
                        SPrice p;

                        if (filteddeallist.Count != 0)
                        {
                            p = SPrice.GetLinkedOrderPrices(stoplist[j], deal, mainWindow._dataProvider.GetAccuraccy(positionModel.Seccode));
                        }
                        else
                        {
                            p = SPrice.GetLinkedOrderPrices(stoplist[j], stoplist[j].PriceDeal, mainWindow._dataProvider.GetAccuraccy(positionModel.Seccode),(positionModel.Count > 0) ? cfg.Buy : cfg.Sell, positionModel.Seccode);
                        }
                        // IsSendLinked matches existing LinkedOrder entries on the stop trigger
                        // and limit price of ssp. Only pr's Stopprice is used in the send.
                        if (IsSendLinked(stoplist[j], filteredlist.Where(a => a.TypeStop == cfg.LinkedOrder).ToList(), ssp, p))
                            SendLinkedStop(getOperation(deal), ssp, p, Math.Abs(positionModel.Count), deal);
                    }

                    // Take-profit placed as a plain limit order at tpsp.Stopprice. Existing orders
                    // are looked up in TakeOrderList, not in the stop list.
                    if (stoplist[j].TypeStop == cfg.TakeProfitLimitOrder)
                    {
                        SPrice tpsp;
                        if (filteddeallist.Count != 0)
                        {
                            stoplist[j].PriceDeal = deal.Price;
                            stoplist[j].ClassCode = deal.ClassCode;
                            tpsp = SPrice.GetTakeProfitPrices(stoplist[j], deal, mainWindow._dataProvider.GetAccuraccy(positionModel.Seccode));
                        }
                        else
                        {
                            tpsp = SPrice.GetTakeProfitPrices(stoplist[j], stoplist[j].PriceDeal, mainWindow._dataProvider.GetAccuraccy(positionModel.Seccode),(positionModel.Count > 0) ? cfg.Buy : cfg.Sell, positionModel.Seccode);
                        }

                        // Lists the take orders for the position after Load has resynced
                        // TakeOrderList with OrderList and the cancelled ones were pruned above.
                        var fList = mainWindow._dataProvider.TakeOrderList.Where(a=>a.Seccode==positionModel.Seccode).Where(a=>a.Account==positionModel.Account).Where(a=>a.ClientCode==positionModel.ClientCode).ToList();


                        // SendOrder places the limit order and appends it to TakeOrderList with
                        // Status Active.
                        if (IsSendTakeLimit(stoplist[j], fList, tpsp))
                            SendOrder(getOperation(deal), tpsp.Stopprice, Math.Abs(positionModel.Count), deal, stoplist[j].TakeOtst, stoplist[j].TakeSprd, GetTypeR(stoplist[j].TypeRasch));
                    }
                }
                else
                    stoplist[j].IsStart = false;
            }
        }
        
        #region RiskMan block by client
        /// <summary>
        /// Returns true, letting stops run, in every case but one: an ACLimiteItems entry for this
        /// account and client with a non-zero NextLevel, followed by a running RMItems entry for
        /// the same pair, while that NextLevel is exactly 1. The first such RMItems entry decides,
        /// so with NextLevel 2 the answer is true at once.
        /// </summary>
        private bool RiskManBlockByClient(string clientcode, string account)
        {
            try
            {
                for (int j = 0; j < mainWindow._dataProvider.ACLimiteItems.Count;j++ )
                {
                    if (mainWindow._dataProvider.ACLimiteItems[j].Account == account && mainWindow._dataProvider.ACLimiteItems[j].ClientCode == clientcode && mainWindow._dataProvider.ACLimiteItems[j].NextLevel != 0)
                    {
                        for (int i=0;i<mainWindow._dataProvider.RMItems.Count;i++)
                        {
                            
                            if (mainWindow._dataProvider.RMItems[i].Account == account && mainWindow._dataProvider.RMItems[i].ClientCode == clientcode && mainWindow._dataProvider.RMItems[i].IsRun)
                            {
                                if (1 == mainWindow._dataProvider.ACLimiteItems[j].NextLevel)
                                    return false;

                                return true;
                            }
                        }
                    }
                }
            }
            catch(Exception)
            {
                // An exception during the scan does not block the stops.
                return true;
            }
            return true;
        }
        #endregion

        #region rem

        /// <summary>
        /// Tears down everything for _pM. Active orders and stop orders with a non-zero TID are
        /// cancelled at the terminal, and so are active take orders. DealSOrderList and
        /// StopLossOrderList are then rebuilt without the position's entries. The cancels only send
        /// requests, and tracking is dropped at once without waiting for confirmation.
        /// </summary>
        public void Remove()
        {
            // Collects the deals of every other position. It replaces DealSOrderList only at the
            // end, after all cancels were sent.
            List<DealModel> filteredList = new List<DealModel>();
            for (int j = 0; j < mainWindow._dataProvider.DealSOrderList.Count; j++)
            {
                if (mainWindow._dataProvider.DealSOrderList[j].Seccode!=_pM.Seccode || mainWindow._dataProvider.DealSOrderList[j].Account!=_pM.Account || mainWindow._dataProvider.DealSOrderList[j].ClientCode!= _pM.ClientCode)
                {
                    filteredList.Add(mainWindow._dataProvider.DealSOrderList[j]);
                }    
            }

            for (int j = 0; j < mainWindow._dataProvider.OrderList.Count; j++)
            {
                // Only orders with a non-zero TID and Active status are cancelled. Each cancel is
                // logged to the window's log list.
                if (mainWindow._dataProvider.OrderList[j].TID!=0 && mainWindow._dataProvider.OrderList[j].Status == cfg.Active)
                {
                    if (mainWindow._dataProvider.OrderList[j].Seccode==_pM.Seccode && mainWindow._dataProvider.OrderList[j].Account==_pM.Account && mainWindow._dataProvider.OrderList[j].ClientCode == _pM.ClientCode)
                    {
                        cfg.SetLog("Снятие заявки при нулевой позиции. ", mainWindow.ListBox_Logs);
                        CancelOrder(mainWindow._dataProvider.OrderList[j]);
                    }
                }
            }

            
            // Stop orders are handled the same way, with a throttle added so that repeated Remove
            // calls do not resend a cancel for the same stop.
            for (int j=0;j<mainWindow._dataProvider.StopOrderList.Count;j++)
            {
                if (mainWindow._dataProvider.StopOrderList[j].TID!=0 && mainWindow._dataProvider.StopOrderList[j].Status == cfg.Active)
                {
                    if (mainWindow._dataProvider.StopOrderList[j].Seccode==_pM.Seccode && mainWindow._dataProvider.StopOrderList[j].TradeAccount==  _pM.Account && mainWindow._dataProvider.StopOrderList[j].ClientCode == _pM.ClientCode)
                    {
                        bool b = false;
                        if (!b)
                        {
                            DateTime dt = System.DateTime.Now;
                            // Only the day-of-month part of the stop's Time is compared with
                            // today's, so stops stamped on a different day of the month are left
                            // alone.
                            if (dt.Day == mainWindow._dataProvider.StopOrderList[j].Time.Day)
                            {
                                // A zero TimeKillOrRemove means no cancel has been sent yet.
                                // Otherwise a cancel sent in the last 5 seconds skips this stop.
                                // For a cancel sent at 10:00:00, the stop is skipped at 10:00:04
                                // and cancelled again at 10:00:06.
                                if (mainWindow._dataProvider.StopOrderList[j].TimeKillOrRemove != new TimeSpan(0, 0, 0))
                                if ((mainWindow._dataProvider.StopOrderList[j].TimeKillOrRemove + new TimeSpan(0, 0, 5)) >= System.DateTime.Now.TimeOfDay)
                                continue;


                                cfg.SetLog("Снятие стоп-заявки при нулевой позиции. ", mainWindow.ListBox_Logs);
                                CancelStop(mainWindow._dataProvider.StopOrderList[j]);
                                // Stamps the cancel time that the throttle above reads.
                                mainWindow._dataProvider.StopOrderList[j].TimeKillOrRemove = System.DateTime.Now.TimeOfDay;
                            }
                        }

                    }
                }
            }

            // Keeps the tracked stops of every other position, like the deal filter above.
            List<StopOrderModel> filteredStopLossList = new List<StopOrderModel>();
            for (int k = 0; k < mainWindow._dataProvider.StopLossOrderList.Count; k++)
            {
                if (mainWindow._dataProvider.StopLossOrderList[k].Seccode != _pM.Seccode || mainWindow._dataProvider.StopLossOrderList[k].TradeAccount != _pM.Account || mainWindow._dataProvider.StopLossOrderList[k].ClientCode != _pM.ClientCode)
                {
                    filteredStopLossList.Add(mainWindow._dataProvider.StopLossOrderList[k]);
                }
            }

            // Take orders of the position are cancelled whatever their TID. TakeOrderList itself
            // is left as it is.
            foreach (var item in mainWindow._dataProvider.TakeOrderList)
            {
                if (item.Status == cfg.Active && item.Seccode == _pM.Seccode && item.Account == _pM.Account && item.ClientCode == _pM.ClientCode)
                    CancelOrder(item);
            }

            // The lists are replaced only now, so the loops above worked on the unchanged
            // originals.
            mainWindow._dataProvider.DealSOrderList = filteredList;
            mainWindow._dataProvider.StopLossOrderList = filteredStopLossList;
           
        }
        #endregion

        /// <summary>
        /// Resyncs the tracked lists with the terminal tables by TID. A StopLossOrderList entry
        /// whose TID appears in StopOrderList is replaced by that table entry, so its Status,
        /// Result, Number and prices become the terminal's. Entries that are not found are removed,
        /// except those with a TimeKillOrRemove stamp less than 3 seconds old. TakeOrderList
        /// entries are matched against OrderList in the same way.
        /// </summary>
        private void Load()
        {
            for (int j = 0; j < mainWindow._dataProvider.StopLossOrderList.Count; j++)
            {
                bool b = false;
                for (int i = 0; i < mainWindow._dataProvider.StopOrderList.Count; i++)
                {
                    // If several table entries share a TID, the last one wins.
                    if (mainWindow._dataProvider.StopLossOrderList[j].TID == mainWindow._dataProvider.StopOrderList[i].TID)
                    {
                        b = true;
                        mainWindow._dataProvider.StopLossOrderList[j] = mainWindow._dataProvider.StopOrderList[i];
                    }

                }
                if (!b)
                {
                    
                    // SendStop stamps TimeKillOrRemove at send time, so a new stop survives here
                    // for 3 seconds. SendTake, SendStopTake and SendLinkedStop do not set the
                    // stamp in their initializers.
                    if (mainWindow._dataProvider.StopLossOrderList[j].TimeKillOrRemove != new TimeSpan(0, 0, 0))
                        if ((mainWindow._dataProvider.StopLossOrderList[j].TimeKillOrRemove + new TimeSpan(0, 0, 3)) >= System.DateTime.Now.TimeOfDay)
                    continue;

                    // Removing an entry shifts the later ones down, so j is decremented to revisit
                    // the same index.
                    mainWindow._dataProvider.StopLossOrderList.Remove(mainWindow._dataProvider.StopLossOrderList[j]);
                    j--;
                }


            }

            for (int j = 0; j < mainWindow._dataProvider.TakeOrderList.Count; j++)
            {
                bool c = false;
                for (int i = 0; i < mainWindow._dataProvider.OrderList.Count; i++)
                {
                    if (mainWindow._dataProvider.TakeOrderList[j].TID == mainWindow._dataProvider.OrderList[i].TID)
                    {
                        c = true;
                        mainWindow._dataProvider.TakeOrderList[j] = mainWindow._dataProvider.OrderList[i];
                    }
                }
                if (!c)
                {
                    
                    // No grace period applies here, unlike the stop list. The decrement keeps the
                    // index on the entry that slid into this slot.
                    mainWindow._dataProvider.TakeOrderList.Remove(mainWindow._dataProvider.TakeOrderList[j]);
                    j--;
                }
            }
        }
        /// <summary>
        /// Decides for the plain StopLimit case whether a new stop must be sent. Entries with
        /// Status null were sent but are not yet reported, and they block any action. For entries
        /// that are Performed with Result AddToTs, the resulting order in OrderList is checked.
        /// With no entries, or any with Result RemoveFormTs, the answer is to send. Otherwise each
        /// entry is compared with the target price, size and side. When the result is true, active
        /// entries are cancelled before returning.
        /// </summary>
        private bool IsSend(List<StopOrderModel> list, SPrice sprice)
        {
            bool result = false;
            // The parameter is reassigned to a copy without cancelled entries, so the caller's
            // list is untouched.
            list = list.Where(a => a.Status != cfg.Cancel).ToList();

            // Status null is what SendStop records, until Load swaps in the terminal's entry.
            List<StopOrderModel> active = list.Where(a => a.Status == null).ToList();
            List<StopOrderModel> performed = list.Where(a => a.Status == cfg.Performed).Where(a => a.Result == cfg.AddToTs).ToList();
            List<StopOrderModel> remove = list.Where(a => a.Status == cfg.Performed).Where(a => a.Result == cfg.RemoveFormTs).ToList();

            if (performed.Count!=0)
            {
                for (int j = 0; j < performed.Count; j++)
                {
                    // OrderList is scanned from the end, so the most recent order carrying the
                    // fired stop's NumberOrder is examined first.
                    for (int i = mainWindow._dataProvider.OrderList.Count - 1; i >= 0; i--)
                        if (performed[j].NumberOrder == mainWindow._dataProvider.OrderList[i].Number)
                        {
                            // The order spawned by the fired stop counts as finished when it is
                            // cancelled, or when it was performed more than 2 seconds ago by time
                            // of day. The fired entry is then dropped from tracking and a new stop
                            // is wanted. An order performed within the last 2 seconds matches
                            // neither this test nor the Active one.
                            if ((mainWindow._dataProvider.OrderList[i].Status == cfg.Cancel || (mainWindow._dataProvider.OrderList[i].Status == cfg.Performed&& (mainWindow._dataProvider.OrderList[i].Time.TimeOfDay+new TimeSpan(0,0,2)< DateTime.Now.TimeOfDay))))
                            {
                                result = true;
                                mainWindow._dataProvider.StopLossOrderList = mainWindow._dataProvider.StopLossOrderList.Where(a => a != performed[j]).ToList();
                                break;
                            }
                            if (mainWindow._dataProvider.OrderList[i].Status == cfg.Active)
                            {
                                // An active order that already covers the whole position on the
                                // closing side is left alone. For example, a Count of -5 needs a
                                // Buy with an OstCount of 5.
                                if (mainWindow._dataProvider.OrderList[i].OstCount == Math.Abs(positionModel.Count) && mainWindow._dataProvider.OrderList[i].Operation == ((positionModel.Count < 0) ? cfg.Buy : cfg.Sell))
                                    continue;

                                // The two log lines show whether the size or the side triggered
                                // the re-send.
                                if (mainWindow._dataProvider.OrderList[i].OstCount != Math.Abs(positionModel.Count))
                                    cfg.SetLog("   Счет: "+ mainWindow._dataProvider.OrderList[i].ClientCode + " Перевыставление стоп-заявки. Текущая позиция в стоп-заявке: " + mainWindow._dataProvider.OrderList[i].Count + " Текущая позиция по счету: " + positionModel.Count, mainWindow.ListBox_Logs);
                                if (mainWindow._dataProvider.OrderList[i].Operation != ((positionModel.Count < 0) ? cfg.Buy : cfg.Sell))
                                    cfg.SetLog("   Счет: "+ mainWindow._dataProvider.OrderList[i].ClientCode + " Перевыставление стоп-заявки. Текущая операция в стоп-заявке: " + mainWindow._dataProvider.OrderList[i].Operation + " Необходимая операция: " + ((positionModel.Count < 0) ? cfg.Buy : cfg.Sell), mainWindow.ListBox_Logs);

                                // The mismatched order is cancelled and marked Cancel locally at
                                // once, so a later pass treats it as finished. Returning false
                                // leaves the new stop to that pass.
                                CancelOrder(mainWindow._dataProvider.OrderList[i]);
                                mainWindow._dataProvider.OrderList[i].Status = cfg.Cancel;
                                return false;
                            }
                        }
                }
            }
            else
            {
                if (active.Count != 0)//если есть заявка со статусом null то дальше не идем
                {
                    result = false;
                }
                else 
                    if (list.Count == 0 || remove.Count > 0)
                    {
                        // With no tracked stop, or with any entry whose Result is RemoveFormTs, a
                        // fresh stop is needed. The same log line is written in both cases.
                        result = true;
                        cfg.SetLog("   Количество стоп-заявок по счету равно нулю",mainWindow.ListBox_Logs);
                    }
                    else
                    {
                        // Search runs again for the latest deal on the position's side, and it
                        // also rewrites that deal's slot in DealSOrderList.
                        DealModel last_deal = Search(mainWindow._dataProvider.DealList, mainWindow._dataProvider.DealSOrderList);

                        for (int j = 0; j < list.Count; j++)
                        {
                            // Entries cancelled less than 2 seconds ago are skipped, so a pending
                            // cancel is not judged again.
                            if (list[j].TimeKillOrRemove != new TimeSpan(0, 0, 0))
                                if ((list[j].TimeKillOrRemove + new TimeSpan(0, 0, 2)) >= System.DateTime.Now.TimeOfDay)
                                    continue;

                            // Any change of stop price sets the result. The two conditions differ
                            // only in their log text. With an entry at 95, a target of 100 and a
                            // last deal at 100, the first fires; with a target of 98, the second
                            // does.
                            if (list[j].StopPrice != sprice.Stopprice && last_deal.Price == sprice.Stopprice)
                            {
                                cfg.SetLog("   Счет: "+ list[j].ClientCode + " Перевыставление стоп-заявки в безубыток. Текущая цена в стоп-заявке: " + list[j].StopPrice + " Цена поеследней сделки " + last_deal.Price, mainWindow.ListBox_Logs);
                                result = true;
                            }
                            if (list[j].StopPrice != sprice.Stopprice && last_deal.Price != sprice.Stopprice)
                            {
                                cfg.SetLog("   Счет: "+ list[j].ClientCode + " Перевыставление стоп-заявки в при изменении отсупа в программе. Текущая цена в стоп-заявке: " + list[j].StopPrice + " Цена поеследней сделки " + last_deal.Price, mainWindow.ListBox_Logs);
                                result = true;
                            }
                            // Size is compared with the absolute position. If the position shrinks
                            // from 10 to 6, the stop is re-sent for 6.
                            if (list[j].Count != Math.Abs(positionModel.Count))
                            {
                                result = true;
                                cfg.SetLog("   Счет: "+ list[j].ClientCode + " Перевыставление стоп-заявки. Текущая позиция в стоп-заявке: " + list[j].Count + " Текущая позиция по счету: " + positionModel.Count, mainWindow.ListBox_Logs);
                            }
                            // The side must be the closing one: Buy for a negative Count, Sell
                            // otherwise.
                            if (list[j].Operation != ((positionModel.Count < 0) ? cfg.Buy : cfg.Sell))
                            {
                                cfg.SetLog("   Счет: "+ list[j].ClientCode + " Перевыставление стоп-заявки. Текущая операция в стоп-заявке: " + list[j].Operation + " Необходимая операция: " + ((positionModel.Count < 0) ? cfg.Buy : cfg.Sell), mainWindow.ListBox_Logs);
                                result = true;
                            }

                        }
                    }
            }

            // Only active entries are cancelled, and only when their Time falls on today's date
            // and no cancel went out in the last 2 seconds. Each cancelled entry gets the time
            // stamped. An unstamped entry passes once the time of day is more than 2 seconds past
            // midnight.
            if (result)
                for (int j = 0; j < list.Count; j++)
                {
                    if (list[j].Status == cfg.Active)
                    {
                        if (list[j].Time.Date == DateTime.Now.Date)
                            if ((list[j].TimeKillOrRemove + new TimeSpan(0, 0, 2)) < System.DateTime.Now.TimeOfDay)
                            {
                                CancelStop(list[j]);
                                list[j].TimeKillOrRemove = System.DateTime.Now.TimeOfDay;
                            }
                    }
                }

            return result;
        }
        /// <summary>
        /// Take-profit variant. It calls Load itself, and an entry matches only when its stop
        /// price, offset and spread all equal the target and the setting. Fired entries are checked
        /// against OrderList as in the stop-limit variant, but a cancelled or performed order
        /// counts as finished at once, and size is checked with Count instead of OstCount. When
        /// true, every active entry is cancelled without a throttle.
        /// </summary>
        private bool IsSend(StopListModel stop, List<StopOrderModel> list, SPrice sprice)
        {
            bool result = false;
            Load();
            // Matching on offset and spread too means a settings change alone triggers a re-send.
            List<StopOrderModel> filteredlist = list.Where(a => a.StopPrice == sprice.Stopprice).Where(a => a.OtsupMaxMin == stop.TakeOtst).Where(a => a.Spread == stop.TakeSprd).ToList();
            List<StopOrderModel> active = list.Where(a => a.Status == null).ToList();


            List<StopOrderModel> performed = list.Where(a => a.Status == cfg.Performed).Where(a => a.Result == cfg.AddToTs).ToList();


            if (performed.Count != 0)// если есть выполненные
            {
                for (int j = 0; j < performed.Count; j++)
                {
                    for (int i = mainWindow._dataProvider.OrderList.Count - 1; i >= 0; i--)

                        if (performed[j].NumberOrder == mainWindow._dataProvider.OrderList[i].Number)
                        {
                            if (mainWindow._dataProvider.OrderList[i].Status == cfg.Cancel || mainWindow._dataProvider.OrderList[i].Status == cfg.Performed)
                            {
                                result = true;
                                mainWindow._dataProvider.StopLossOrderList = mainWindow._dataProvider.StopLossOrderList.Where(a => a != performed[j]).ToList();
                                break;
                            }
                            if (mainWindow._dataProvider.OrderList[i].Status == cfg.Active)
                            {
                                if (mainWindow._dataProvider.OrderList[i].Count == Math.Abs(positionModel.Count) && mainWindow._dataProvider.OrderList[i].Operation == ((positionModel.Count < 0) ? cfg.Buy : cfg.Sell))
                                    continue;

                                CancelOrder(mainWindow._dataProvider.OrderList[i]);
                                mainWindow._dataProvider.OrderList[i].Status = cfg.Cancel;

                                return false;
                            }
                        }
                }
            }
            else
            {
                if (active.Count != 0)//если есть заявка со статусом null то дальше не идем
                {
                    result = false;
                }
                else if (filteredlist.Count == 0)// если отменены или их вообще нет то стоп
                {
                    result = true;
                }
                else// если ново созданы или статус их =1
                {
                    // Matching entries of the right size leave the result false; any entry of
                    // another size sets it.
                    for (int j = 0; j < filteredlist.Count; j++)
                    {
                        if (filteredlist[j].Count != Math.Abs(positionModel.Count))
                            result = true;
                    }
                }
            }

            if (result)
                for (int j = 0; j < list.Count; j++)
                {
                    if (list[j].Status == cfg.Active)
                        CancelStop(list[j]);
                }

            return result;
        }
        /// <summary>
        /// Stop-and-take variant. An entry matches when its StopPrice equals the take trigger, its
        /// Price equals the stop's limit price, and its offset and spread equal the setting. The
        /// rest follows the three-argument IsSend.
        /// </summary>
        private bool IsSend(StopListModel stopListModel, List<StopOrderModel> list, SPrice take_sprice, SPrice stop_sprice)
        {
            bool result = false;
            Load();
            // SendStopTake records take_price as StopPrice and limit_stop_price as Price, the two
            // price fields compared here.
            List<StopOrderModel> filteredlist = list.Where(a => a.StopPrice == take_sprice.Stopprice).Where(a => a.Price == stop_sprice.Price).Where(a => a.OtsupMaxMin == stopListModel.TakeOtst).Where(a => a.Spread == stopListModel.TakeSprd).ToList();
            List<StopOrderModel> active = list.Where(a => a.Status == null).ToList();


            List<StopOrderModel> performed = list.Where(a => a.Status == cfg.Performed).Where(a => a.Result == cfg.AddToTs).ToList();
           

            if (performed.Count != 0)// если есть выполненные
            {
                for (int j = 0; j < performed.Count; j++)
                {
                    for (int i = mainWindow._dataProvider.OrderList.Count - 1; i >= 0; i--)

                        if (performed[j].NumberOrder == mainWindow._dataProvider.OrderList[i].Number)
                        {
                            if (mainWindow._dataProvider.OrderList[i].Status == cfg.Cancel || mainWindow._dataProvider.OrderList[i].Status == cfg.Performed)
                            {
                                result = true;
                                mainWindow._dataProvider.StopLossOrderList = mainWindow._dataProvider.StopLossOrderList.Where(a => a != performed[j]).ToList();
                                break;
                            }
                            if (mainWindow._dataProvider.OrderList[i].Status == cfg.Active)
                            {
                                if (mainWindow._dataProvider.OrderList[i].Count == Math.Abs(positionModel.Count) && mainWindow._dataProvider.OrderList[i].Operation == ((positionModel.Count < 0) ? cfg.Buy : cfg.Sell))
                                    continue;

                                CancelOrder(mainWindow._dataProvider.OrderList[i]);
                                mainWindow._dataProvider.OrderList[i].Status = cfg.Cancel;

                                return false;
                            }
                        }
                }
            }
            else
            {
                if (active.Count != 0)//если есть заявка со статусом null то дальше не идем
                {
                    result = false;
                }
                else if (filteredlist.Count == 0)// если отменены или их вообще нет то стоп
                {
                    result = true;
                }
                else// если ново созданы или статус их =1
                {
                    for (int j = 0; j < filteredlist.Count; j++)
                    {
                        if (filteredlist[j].Count != Math.Abs(positionModel.Count))
                            result = true;
                    }
                }
            }

            if (result)
                for (int j = 0; j < list.Count; j++)
                {
                    if (list[j].Status == cfg.Active)
                        CancelStop(list[j]);
                }

            return result;
        }

        
        
        /// <summary>
        /// Linked-order variant. It matches entries by the stop trigger and limit price of
        /// stop_sprice. An active order that does not fit is cancelled, but its local Status is
        /// left unchanged, unlike in the other variants.
        /// </summary>
        private bool IsSendLinked(StopListModel stopListModel, List<StopOrderModel> list, SPrice stop_sprice, SPrice take_sprice)
        {
            bool result = false;
            Load();
            List<StopOrderModel> filteredlist = list.Where(a => a.StopPrice == stop_sprice.Stopprice).Where(a => a.Price == stop_sprice.Price).ToList();
            List<StopOrderModel> active = list.Where(a => a.Status == null).ToList();


            List<StopOrderModel> performed = list.Where(a => a.Status == cfg.Performed).Where(a => a.Result == cfg.AddToTs).ToList();


            if (performed.Count != 0)// если есть выполненные
            {
                for (int j = 0; j < performed.Count; j++)
                {
                    for (int i = mainWindow._dataProvider.OrderList.Count - 1; i >= 0; i--)

                        if (performed[j].NumberOrder == mainWindow._dataProvider.OrderList[i].Number)
                        {
                            if (mainWindow._dataProvider.OrderList[i].Status == cfg.Cancel || mainWindow._dataProvider.OrderList[i].Status == cfg.Performed)
                            {
                                result = true;
                                mainWindow._dataProvider.StopLossOrderList = mainWindow._dataProvider.StopLossOrderList.Where(a => a != performed[j]).ToList();
                                break;
                            }
                            if (mainWindow._dataProvider.OrderList[i].Status == cfg.Active)
                            {
                                if (mainWindow._dataProvider.OrderList[i].Count == Math.Abs(positionModel.Count) && mainWindow._dataProvider.OrderList[i].Operation == ((positionModel.Count < 0) ? cfg.Buy : cfg.Sell))
                                    continue;

                                CancelOrder(mainWindow._dataProvider.OrderList[i]);
                                return false;
                            }
                        }
                }
            }
            else
            {
                if (active.Count != 0)//если есть заявка со статусом null то дальше не идем
                {
                    result = false;
                }
                else if (filteredlist.Count == 0)// если отменены или их вообще нет то стоп
                {
                    result = true;
                }
                else// если ново созданы или статус их =1
                {
                    for (int j = 0; j < filteredlist.Count; j++)
                    {
                        if (filteredlist[j].Count != Math.Abs(positionModel.Count))
                            result = true;
                    }
                }
            }

            if (result)
                for (int j = 0; j < list.Count; j++)
                {
                    if (list[j].Status == cfg.Active)
                        CancelStop(list[j]);
                }

            return result;
        }
        /// <summary>
        /// Limit-order take-profit check over the OrderModel entries from TakeOrderList. Matching
        /// is by Price alone. Fired entries are any with Status Performed, looked up in OrderList
        /// by their own Number. When true, active entries are cancelled through CancelOrder rather
        /// than CancelStop.
        /// </summary>
        private bool IsSendTakeLimit(StopListModel stop, List<OrderModel> list, SPrice sprice)
        {
            bool result = false;
            Load();
          

            // SendOrder stores the target as Price, so this equality marks an up-to-date take
            // order.
            List<OrderModel> filteredlist = list.Where(a => a.Price == sprice.Stopprice).ToList();

            List<OrderModel> active = list.Where(a => a.Status == null).ToList();


            List<OrderModel> performed = list.Where(a => a.Status == cfg.Performed).ToList();


            if (performed.Count != 0)// если есть выполненные
            {
                for (int j = 0; j < performed.Count; j++)
                {
                    for (int i = mainWindow._dataProvider.OrderList.Count - 1; i >= 0; i--)

                        if (performed[j].Number == mainWindow._dataProvider.OrderList[i].Number)
                        {
                            if (mainWindow._dataProvider.OrderList[i].Status == cfg.Cancel || mainWindow._dataProvider.OrderList[i].Status == cfg.Performed)
                            {
                                // The finished order is removed from the shared TakeOrderList, not
                                // just from the local copy, so it is no longer tracked on the next
                                // pass.
                                mainWindow._dataProvider.TakeOrderList.RemoveAll(a => a.TID == performed[j].TID);
                                result = true;
                                break;
                            }
                            if (mainWindow._dataProvider.OrderList[i].Status == cfg.Active)
                            {
                                if (mainWindow._dataProvider.OrderList[i].Count == Math.Abs(positionModel.Count) && mainWindow._dataProvider.OrderList[i].Operation == ((positionModel.Count < 0) ? cfg.Buy : cfg.Sell))
                                    continue;

                                CancelOrder(mainWindow._dataProvider.OrderList[i]);
                                mainWindow._dataProvider.OrderList[i].Status = cfg.Cancel;

                                return false;
                            }
                        }
                }
            }
            else
            {
                if (active.Count != 0)//если есть заявка со статусом null то дальше не идем
                {
                    result = false;
                }
                else if (filteredlist.Count == 0)// если отменены или их вообще нет то стоп
                {
                    result = true;
                }
                else// если ново созданы или статус их =1
                {
                    for (int j = 0; j < filteredlist.Count; j++)
                    {
                        if (filteredlist[j].Count != Math.Abs(positionModel.Count))
                            result = true;
                    }
                }
            }

            if (result)
                for (int j = 0; j < list.Count; j++)
                {
                    if (list[j].Status == cfg.Active)
                        CancelOrder(list[j]);

                }

            return result;
        }

        /// <summary>
        /// Returns the Status of the first order with the given number, or cfg.Unknown when none
        /// has it.
        /// </summary>
        private string GetStatus(long number, List<OrderModel> list)
        {
            for (int j = 0; j < list.Count; j++)
            {
                if (list[j].Number == number)
                {
                    return list[j].Status;
                }
            }
            return cfg.Unknown;
        }
        /// <summary>
        /// Maps a deal's side to the closing direction code: a Buy deal gives 'S' and a Sell deal
        /// gives 'B'. Any other Operation gives '0'.
        /// </summary>
        private char getOperation(DealModel deal)
        {
            if (deal.Operation == cfg.Buy)//если покупка то продаж
                return 'S';
            if (deal.Operation == cfg.Sell)//если продажа то покупка
                return 'B';
            return '0';
        }
        /// <summary>
        /// Sends a limit order at stopprice for lot units through every terminal whose T2QItems
        /// entry lists the deal's account and client pair. The order is then recorded in
        /// TakeOrderList as Active under the returned transaction id. Index i selects
        /// TransQuikItems_i, so only indices 0 to 9 can send. When several terminals match, each
        /// one sends and o keeps the last id. When none matches, o stays 0 and the entry is still
        /// recorded.
        /// </summary>
        public void SendOrder(char op, double stopprice, int lot, DealModel deal, double offset, double spread, string units)
        {
            int o = 0;
            for (int i = 0; i < mainWindow._dataProvider.T2QItems.Count; i++)
                for (int j = 0; j < mainWindow._dataProvider.T2QItems[i].TradeList.Count; j++)
                {
                    if (mainWindow._dataProvider.T2QItems[i].TradeList[j].Account == deal.Account&& mainWindow._dataProvider.T2QItems[i].TradeList[j].ClientCode == deal.ClientCode)
                    {
                        // Every send in this class passes the client code with a "//Stops" suffix
                        // appended.
                        if (i == 0)
                            o = mainWindow.Terminals.TransQuikItems_0.SendOrder(op, stopprice, lot, deal.Seccode, deal.ClassCode, deal.Account, deal.ClientCode + "//Stops");

                        if (i == 1)
                            o = mainWindow.Terminals.TransQuikItems_1.SendOrder(op, stopprice, lot, deal.Seccode, deal.ClassCode, deal.Account, deal.ClientCode + "//Stops");


                        if (i == 2)
                            o = mainWindow.Terminals.TransQuikItems_2.SendOrder(op, stopprice, lot, deal.Seccode, deal.ClassCode, deal.Account, deal.ClientCode + "//Stops");


                        if (i == 3)
                            o = mainWindow.Terminals.TransQuikItems_3.SendOrder(op, stopprice, lot, deal.Seccode, deal.ClassCode, deal.Account, deal.ClientCode + "//Stops");


                        if (i == 4)
                            o = mainWindow.Terminals.TransQuikItems_4.SendOrder(op, stopprice, lot, deal.Seccode, deal.ClassCode, deal.Account, deal.ClientCode + "//Stops");


                        if (i == 5)
                            o = mainWindow.Terminals.TransQuikItems_5.SendOrder(op, stopprice, lot, deal.Seccode, deal.ClassCode, deal.Account, deal.ClientCode + "//Stops");


                        if (i == 6)
                            o = mainWindow.Terminals.TransQuikItems_6.SendOrder(op, stopprice, lot, deal.Seccode, deal.ClassCode, deal.Account, deal.ClientCode + "//Stops");


                        if (i == 7)
                            o = mainWindow.Terminals.TransQuikItems_7.SendOrder(op, stopprice, lot, deal.Seccode, deal.ClassCode, deal.Account, deal.ClientCode + "//Stops");


                        if (i == 8)
                            o = mainWindow.Terminals.TransQuikItems_8.SendOrder(op, stopprice, lot, deal.Seccode, deal.ClassCode, deal.Account, deal.ClientCode + "//Stops");


                        if (i == 9)
                            o = mainWindow.Terminals.TransQuikItems_9.SendOrder(op, stopprice, lot, deal.Seccode, deal.ClassCode, deal.Account, deal.ClientCode + "//Stops");

                    }
                }
            mainWindow._dataProvider.TakeOrderList.Add(new OrderModel()
            {
                TID = o,
                Seccode = deal.Seccode,
                Account = deal.Account,
                ClientCode = deal.ClientCode,
                Price = stopprice,
                Count = lot,
                Status = cfg.Active
            });
        }
        /// <summary>
        /// Sends a linked order. sp supplies the stop trigger and limit price, and pr only its
        /// Stopprice. The tracked entry records TypeStop LinkedOrder and the lot count, but no
        /// prices, Status or TimeKillOrRemove.
        /// </summary>
        public void SendLinkedStop(char op, SPrice sp, SPrice pr, int lt, DealModel deal)
        {
            int o = 0;
            for (int i = 0; i < mainWindow._dataProvider.T2QItems.Count; i++)
                for (int j = 0; j < mainWindow._dataProvider.T2QItems[i].TradeList.Count; j++)
                {
                    if (mainWindow._dataProvider.T2QItems[i].TradeList[j].Account == deal.Account && mainWindow._dataProvider.T2QItems[i].TradeList[j].ClientCode == deal.ClientCode)
                    {
                        if (i == 0)
                            o = mainWindow.Terminals.TransQuikItems_0.SendLinkedOrder(deal.Account,deal.ClassCode,deal.Seccode,op,
                                lt,deal.ClientCode + "//Stops",sp.Stopprice,sp.Price,pr.Stopprice);

                        if (i == 1)
                            o = mainWindow.Terminals.TransQuikItems_1.SendLinkedOrder(deal.Account, deal.ClassCode, deal.Seccode, op,
                           lt, deal.ClientCode + "//Stops", sp.Stopprice, sp.Price, pr.Stopprice);


                        if (i == 2)
                            o = mainWindow.Terminals.TransQuikItems_2.SendLinkedOrder(deal.Account, deal.ClassCode, deal.Seccode, op,
                           lt, deal.ClientCode + "//Stops", sp.Stopprice, sp.Price, pr.Stopprice);


                        if (i == 3)
                            o = mainWindow.Terminals.TransQuikItems_3.SendLinkedOrder(deal.Account, deal.ClassCode, deal.Seccode, op,
                          lt, deal.ClientCode + "//Stops", sp.Stopprice, sp.Price, pr.Stopprice);


                        if (i == 4)
                            o = mainWindow.Terminals.TransQuikItems_4.SendLinkedOrder(deal.Account, deal.ClassCode, deal.Seccode, op,
                           lt, deal.ClientCode + "//Stops", sp.Stopprice, sp.Price, pr.Stopprice);



                        if (i == 5)
                            o = mainWindow.Terminals.TransQuikItems_5.SendLinkedOrder(deal.Account, deal.ClassCode, deal.Seccode, op,
                           lt, deal.ClientCode + "//Stops", sp.Stopprice, sp.Price, pr.Stopprice);


                        if (i == 6)
                            o = mainWindow.Terminals.TransQuikItems_6.SendLinkedOrder(deal.Account, deal.ClassCode, deal.Seccode, op,
                          lt, deal.ClientCode + "//Stops", sp.Stopprice, sp.Price, pr.Stopprice);


                        if (i == 7)
                            o = mainWindow.Terminals.TransQuikItems_7.SendLinkedOrder(deal.Account, deal.ClassCode, deal.Seccode, op,
                           lt, deal.ClientCode + "//Stops", sp.Stopprice, sp.Price, pr.Stopprice);


                        if (i == 8)
                            o = mainWindow.Terminals.TransQuikItems_8.SendLinkedOrder(deal.Account, deal.ClassCode, deal.Seccode, op,
                           lt, deal.ClientCode + "//Stops", sp.Stopprice, sp.Price, pr.Stopprice);


                        if (i == 9)
                            o = mainWindow.Terminals.TransQuikItems_9.SendLinkedOrder(deal.Account, deal.ClassCode, deal.Seccode, op,
                           lt, deal.ClientCode + "//Stops", sp.Stopprice, sp.Price, pr.Stopprice);

                    }
                }



            mainWindow._dataProvider.StopLossOrderList.Add(new StopOrderModel()
            {
                TID = o,
                Seccode = deal.Seccode,
                TradeAccount = deal.Account,
                ClientCode = deal.ClientCode,
                TypeStop = cfg.LinkedOrder,
                Count = lt
            });
        }
        /// <summary>
        /// Sends a stop-limit order for a known deal, routed by the deal's account and client, and
        /// tracks it like the other sends.
        /// </summary>
        public void SendStop(char op, double sp, double pr, int lt, DealModel deal)//стоп
        {
            int o =0;
            for (int i = 0; i < mainWindow._dataProvider.T2QItems.Count; i++)
                for (int j = 0; j < mainWindow._dataProvider.T2QItems[i].TradeList.Count; j++)
                {
                    if (mainWindow._dataProvider.T2QItems[i].TradeList[j].Account == deal.Account &&mainWindow._dataProvider.T2QItems[i].TradeList[j].ClientCode == deal.ClientCode)
                    {
                        if(i==0)
                        o=mainWindow.Terminals.TransQuikItems_0.SendStopOrder(op, sp, pr, lt, deal.Seccode, deal.ClassCode, deal.Account, deal.ClientCode + "//Stops");

                        if (i == 1)
                            o = mainWindow.Terminals.TransQuikItems_1.SendStopOrder(op, sp, pr, lt, deal.Seccode, deal.ClassCode, deal.Account, deal.ClientCode + "//Stops");


                        if (i == 2)
                            o = mainWindow.Terminals.TransQuikItems_2.SendStopOrder(op, sp, pr, lt, deal.Seccode, deal.ClassCode, deal.Account, deal.ClientCode + "//Stops");


                        if (i == 3)
                            o = mainWindow.Terminals.TransQuikItems_3.SendStopOrder(op, sp, pr, lt, deal.Seccode, deal.ClassCode, deal.Account, deal.ClientCode + "//Stops");


                        if (i == 4)
                            o = mainWindow.Terminals.TransQuikItems_4.SendStopOrder(op, sp, pr, lt, deal.Seccode, deal.ClassCode, deal.Account, deal.ClientCode + "//Stops");



                        if (i == 5)
                            o = mainWindow.Terminals.TransQuikItems_5.SendStopOrder(op, sp, pr, lt, deal.Seccode, deal.ClassCode, deal.Account, deal.ClientCode + "//Stops");


                        if (i == 6)
                            o = mainWindow.Terminals.TransQuikItems_6.SendStopOrder(op, sp, pr, lt, deal.Seccode, deal.ClassCode, deal.Account, deal.ClientCode + "//Stops");


                        if (i == 7)
                            o = mainWindow.Terminals.TransQuikItems_7.SendStopOrder(op, sp, pr, lt, deal.Seccode, deal.ClassCode, deal.Account, deal.ClientCode + "//Stops");


                        if (i == 8)
                            o = mainWindow.Terminals.TransQuikItems_8.SendStopOrder(op, sp, pr, lt, deal.Seccode, deal.ClassCode, deal.Account, deal.ClientCode + "//Stops");


                        if (i == 9)
                            o = mainWindow.Terminals.TransQuikItems_9.SendStopOrder(op, sp, pr, lt, deal.Seccode, deal.ClassCode, deal.Account, deal.ClientCode + "//Stops");
                       
                    }
                }



            // Status null makes IsSend wait until Load swaps in the terminal's entry. The
            // send-time stamp gives the 3-second grace in Load and the 2-second skip in IsSend.
            mainWindow._dataProvider.StopLossOrderList.Add(new StopOrderModel()
            {
                TID = o,
                Seccode = deal.Seccode,
                TradeAccount = deal.Account,
                ClientCode = deal.ClientCode,
                TypeStop = cfg.StopLimit,
                Status=null,
                Count = lt,
                TimeKillOrRemove=DateTime.Now.TimeOfDay
            });

        }

        /// <summary>
        /// Works like the deal overload but takes security, class, account and client explicitly.
        /// Start uses it in the branches that price from PriceDeal without a usable deal.
        /// </summary>
        public void SendStop(char op, double sp, double pr, int lt, String Seccode,String ClassCode,String Account,String ClientCode)
        {
            int o = 0;
            for (int i = 0; i < mainWindow._dataProvider.T2QItems.Count; i++)
                for (int j = 0; j < mainWindow._dataProvider.T2QItems[i].TradeList.Count; j++)
                {
                    if (mainWindow._dataProvider.T2QItems[i].TradeList[j].Account == Account && mainWindow._dataProvider.T2QItems[i].TradeList[j].ClientCode == ClientCode)
                    {
                        if (i == 0)
                            o = mainWindow.Terminals.TransQuikItems_0.SendStopOrder(op, sp, pr, lt, Seccode, ClassCode, Account, ClientCode + "//Stops");

                        if (i == 1)
                            o = mainWindow.Terminals.TransQuikItems_1.SendStopOrder(op, sp, pr, lt, Seccode, ClassCode, Account, ClientCode + "//Stops");


                        if (i == 2)
                            o = mainWindow.Terminals.TransQuikItems_2.SendStopOrder(op, sp, pr, lt, Seccode, ClassCode, Account, ClientCode + "//Stops");


                        if (i == 3)
                            o = mainWindow.Terminals.TransQuikItems_3.SendStopOrder(op, sp, pr, lt, Seccode, ClassCode, Account, ClientCode + "//Stops");


                        if (i == 4)
                            o = mainWindow.Terminals.TransQuikItems_4.SendStopOrder(op, sp, pr, lt, Seccode, ClassCode, Account, ClientCode + "//Stops");



                        if (i == 5)
                            o = mainWindow.Terminals.TransQuikItems_5.SendStopOrder(op, sp, pr, lt, Seccode, ClassCode, Account, ClientCode + "//Stops");


                        if (i == 6)
                            o = mainWindow.Terminals.TransQuikItems_6.SendStopOrder(op, sp, pr, lt, Seccode, ClassCode, Account, ClientCode + "//Stops");


                        if (i == 7)
                            o = mainWindow.Terminals.TransQuikItems_7.SendStopOrder(op, sp, pr, lt, Seccode, ClassCode, Account, ClientCode + "//Stops");


                        if (i == 8)
                            o = mainWindow.Terminals.TransQuikItems_8.SendStopOrder(op, sp, pr, lt, Seccode, ClassCode, Account, ClientCode + "//Stops");


                        if (i == 9)
                            o = mainWindow.Terminals.TransQuikItems_9.SendStopOrder(op, sp, pr, lt, Seccode, ClassCode, Account, ClientCode + "//Stops");
                      
                    }
                }


            mainWindow._dataProvider.StopLossOrderList.Add(new StopOrderModel()
            {
                TID = o,
                Seccode = Seccode,
                TradeAccount = Account,
                ClientCode = ClientCode,
                TypeStop = cfg.StopLimit,
                Status = null,
                Count = lt,
                TimeKillOrRemove=DateTime.Now.TimeOfDay
            });
        }

        /// <summary>
        /// Sends a take-profit with offset, spread and units. The tracked entry stores spread and
        /// offset as Spread and OtsupMaxMin, the fields the three-argument IsSend matches on, with
        /// Status null.
        /// </summary>
        public void SendTake(char op, double stopprice, int lot, DealModel deal,double offset,double spread,string units)
        {
            int o = 0;
            for (int i = 0; i < mainWindow._dataProvider.T2QItems.Count; i++)
                for (int j = 0; j < mainWindow._dataProvider.T2QItems[i].TradeList.Count; j++)
                {
                    if (mainWindow._dataProvider.T2QItems[i].TradeList[j].Account == deal.Account && mainWindow._dataProvider.T2QItems[i].TradeList[j].ClientCode == deal.ClientCode)
                    {
                        if (i == 0)
                            o = mainWindow.Terminals.TransQuikItems_0.SendTakeProfit(op, stopprice, deal.ClientCode + "//Stops", deal.Seccode, deal.ClassCode, deal.Account, lot, offset, spread, units);

                        if (i == 1)
                            o = mainWindow.Terminals.TransQuikItems_1.SendTakeProfit(op, stopprice, deal.ClientCode + "//Stops", deal.Seccode, deal.ClassCode, deal.Account, lot, offset, spread, units);


                        if (i == 2)
                            o = mainWindow.Terminals.TransQuikItems_2.SendTakeProfit(op, stopprice, deal.ClientCode + "//Stops", deal.Seccode, deal.ClassCode, deal.Account, lot, offset, spread, units);


                        if (i == 3)
                            o = mainWindow.Terminals.TransQuikItems_3.SendTakeProfit(op, stopprice, deal.ClientCode + "//Stops", deal.Seccode, deal.ClassCode, deal.Account, lot, offset, spread, units);


                        if (i == 4)
                            o = mainWindow.Terminals.TransQuikItems_4.SendTakeProfit(op, stopprice, deal.ClientCode + "//Stops", deal.Seccode, deal.ClassCode, deal.Account, lot, offset, spread, units);



                        if (i == 5)
                            o = mainWindow.Terminals.TransQuikItems_5.SendTakeProfit(op, stopprice, deal.ClientCode + "//Stops", deal.Seccode, deal.ClassCode, deal.Account, lot, offset, spread, units);


                        if (i == 6)
                            o = mainWindow.Terminals.TransQuikItems_6.SendTakeProfit(op, stopprice, deal.ClientCode + "//Stops", deal.Seccode, deal.ClassCode, deal.Account, lot, offset, spread, units);


                        if (i == 7)
                            o = mainWindow.Terminals.TransQuikItems_7.SendTakeProfit(op, stopprice, deal.ClientCode + "//Stops", deal.Seccode, deal.ClassCode, deal.Account, lot, offset, spread, units);


                        if (i == 8)
                            o = mainWindow.Terminals.TransQuikItems_8.SendTakeProfit(op, stopprice, deal.ClientCode + "//Stops", deal.Seccode, deal.ClassCode, deal.Account, lot, offset, spread, units);


                        if (i == 9)
                            o = mainWindow.Terminals.TransQuikItems_9.SendTakeProfit(op, stopprice, deal.ClientCode + "//Stops", deal.Seccode, deal.ClassCode, deal.Account, lot, offset, spread, units);

                    }
                }


            mainWindow._dataProvider.StopLossOrderList.Add(new StopOrderModel()
            {
                TID = o,
                Seccode = deal.Seccode,
                TradeAccount = deal.Account,
                ClientCode = deal.ClientCode,
                Spread = spread,
                OtsupMaxMin = offset,
                TypeStop = cfg.TakeProfit,
                Status = null,
                Count = lot
            });
        }
        /// <summary>
        /// Cancels a stop at every terminal whose trade list holds the order's TradeAccount and
        /// client pair, identifying it by the order's Number. The class code is looked up from
        /// CurrentList and is empty when the security is not listed there.
        /// </summary>
        public void CancelStop(StopOrderModel order)
        {
            

            for (int i = 0; i < mainWindow._dataProvider.T2QItems.Count; i++)
                for (int j = 0; j < mainWindow._dataProvider.T2QItems[i].TradeList.Count; j++)
                {
                    if (mainWindow._dataProvider.T2QItems[i].TradeList[j].Account == order.TradeAccount && mainWindow._dataProvider.T2QItems[i].TradeList[j].ClientCode == order.ClientCode)
                    {
                        if (i == 0)
                        mainWindow.Terminals.TransQuikItems_0.CancelStopOrder(order.Number, order.Seccode, GetClasscode(order.Seccode),order.TradeAccount,order.ClientCode);

                        if (i == 1)
                            mainWindow.Terminals.TransQuikItems_1.CancelStopOrder(order.Number, order.Seccode, GetClasscode(order.Seccode), order.TradeAccount, order.ClientCode);


                        if (i == 2)
                            mainWindow.Terminals.TransQuikItems_2.CancelStopOrder(order.Number, order.Seccode, GetClasscode(order.Seccode), order.TradeAccount, order.ClientCode);


                        if (i == 3)
                            mainWindow.Terminals.TransQuikItems_3.CancelStopOrder(order.Number, order.Seccode, GetClasscode(order.Seccode), order.TradeAccount, order.ClientCode);


                        if (i == 4)
                            mainWindow.Terminals.TransQuikItems_4.CancelStopOrder(order.Number, order.Seccode, GetClasscode(order.Seccode), order.TradeAccount, order.ClientCode);



                        if (i == 5)
                            mainWindow.Terminals.TransQuikItems_5.CancelStopOrder(order.Number, order.Seccode, GetClasscode(order.Seccode), order.TradeAccount, order.ClientCode);


                        if (i == 6)
                            mainWindow.Terminals.TransQuikItems_6.CancelStopOrder(order.Number, order.Seccode, GetClasscode(order.Seccode), order.TradeAccount, order.ClientCode);


                        if (i == 7)
                            mainWindow.Terminals.TransQuikItems_7.CancelStopOrder(order.Number, order.Seccode, GetClasscode(order.Seccode), order.TradeAccount, order.ClientCode);


                        if (i == 8)
                            mainWindow.Terminals.TransQuikItems_8.CancelStopOrder(order.Number, order.Seccode, GetClasscode(order.Seccode), order.TradeAccount, order.ClientCode);


                        if (i == 9)
                            mainWindow.Terminals.TransQuikItems_9.CancelStopOrder(order.Number, order.Seccode, GetClasscode(order.Seccode), order.TradeAccount, order.ClientCode);
                    }
                }
        }

        /// <summary>
        /// Order counterpart of CancelStop. The terminal is chosen by Account and client, and only
        /// the number, security and class code are passed.
        /// </summary>
        public void CancelOrder(OrderModel order)
        {
            
            for (int i = 0; i < mainWindow._dataProvider.T2QItems.Count; i++)
                for (int j = 0; j < mainWindow._dataProvider.T2QItems[i].TradeList.Count; j++)
                {
                    if (mainWindow._dataProvider.T2QItems[i].TradeList[j].Account == order.Account && mainWindow._dataProvider.T2QItems[i].TradeList[j].ClientCode == order.ClientCode)
                    {
                        if (i == 0)
                        mainWindow.Terminals.TransQuikItems_0.CancelOrder(order.Number, order.Seccode, GetClasscode(order.Seccode));

                        if (i == 1)
                            mainWindow.Terminals.TransQuikItems_1.CancelOrder(order.Number, order.Seccode, GetClasscode(order.Seccode));


                        if (i == 2)
                            mainWindow.Terminals.TransQuikItems_2.CancelOrder(order.Number, order.Seccode, GetClasscode(order.Seccode));


                        if (i == 3)
                            mainWindow.Terminals.TransQuikItems_3.CancelOrder(order.Number, order.Seccode, GetClasscode(order.Seccode));


                        if (i == 4)
                            mainWindow.Terminals.TransQuikItems_4.CancelOrder(order.Number, order.Seccode, GetClasscode(order.Seccode));



                        if (i == 5)
                            mainWindow.Terminals.TransQuikItems_5.CancelOrder(order.Number, order.Seccode, GetClasscode(order.Seccode));


                        if (i == 6)
                            mainWindow.Terminals.TransQuikItems_6.CancelOrder(order.Number, order.Seccode, GetClasscode(order.Seccode));


                        if (i == 7)
                            mainWindow.Terminals.TransQuikItems_7.CancelOrder(order.Number, order.Seccode, GetClasscode(order.Seccode));


                        if (i == 8)
                            mainWindow.Terminals.TransQuikItems_8.CancelOrder(order.Number, order.Seccode, GetClasscode(order.Seccode));


                        if (i == 9)
                            mainWindow.Terminals.TransQuikItems_9.CancelOrder(order.Number, order.Seccode, GetClasscode(order.Seccode));
                    }
                }
        }
        /// <summary>
        /// Sends a combined stop and take-profit with both prices, offset, spread, units and the
        /// byMarket text. The tracked entry stores take_price as StopPrice and limit_stop_price as
        /// Price, together with offset and spread, which the four-argument IsSend compares.
        /// </summary>
        public void SendStopTake(char op, DealModel deal, int lot,double limit_price,double take_price, double offset, string units,double spread,string byMarket,double limit_stop_price)
        {
            int o = 0;
            for (int i = 0; i < mainWindow._dataProvider.T2QItems.Count; i++)
                for (int j = 0; j < mainWindow._dataProvider.T2QItems[i].TradeList.Count; j++)
                {
                    if (mainWindow._dataProvider.T2QItems[i].TradeList[j].Account == deal.Account && mainWindow._dataProvider.T2QItems[i].TradeList[j].ClientCode == deal.ClientCode)
                    {
                        if (i == 0)
                            o = mainWindow.Terminals.TransQuikItems_0.SendStopAndTake(op, deal.ClassCode, deal.Seccode, deal.Account, deal.ClientCode + "//Stops", lot, limit_price, take_price, offset, units, spread, byMarket, limit_stop_price);

                        if (i == 1)
                            o = mainWindow.Terminals.TransQuikItems_1.SendStopAndTake(op, deal.ClassCode, deal.Seccode, deal.Account, deal.ClientCode + "//Stops", lot, limit_price, take_price, offset, units, spread, byMarket, limit_stop_price);


                        if (i == 2)
                            o = mainWindow.Terminals.TransQuikItems_2.SendStopAndTake(op, deal.ClassCode, deal.Seccode, deal.Account, deal.ClientCode + "//Stops", lot, limit_price, take_price, offset, units, spread, byMarket, limit_stop_price);


                        if (i == 3)
                            o = mainWindow.Terminals.TransQuikItems_3.SendStopAndTake(op, deal.ClassCode, deal.Seccode, deal.Account, deal.ClientCode + "//Stops", lot, limit_price, take_price, offset, units, spread, byMarket, limit_stop_price);


                        if (i == 4)
                            o = mainWindow.Terminals.TransQuikItems_4.SendStopAndTake(op, deal.ClassCode, deal.Seccode, deal.Account, deal.ClientCode + "//Stops", lot, limit_price, take_price, offset, units, spread, byMarket, limit_stop_price);



                        if (i == 5)
                            o = mainWindow.Terminals.TransQuikItems_5.SendStopAndTake(op, deal.ClassCode, deal.Seccode, deal.Account, deal.ClientCode + "//Stops", lot, limit_price, take_price, offset, units, spread, byMarket, limit_stop_price);


                        if (i == 6)
                            o = mainWindow.Terminals.TransQuikItems_6.SendStopAndTake(op, deal.ClassCode, deal.Seccode, deal.Account, deal.ClientCode + "//Stops", lot, limit_price, take_price, offset, units, spread, byMarket, limit_stop_price);


                        if (i == 7)
                            o = mainWindow.Terminals.TransQuikItems_7.SendStopAndTake(op, deal.ClassCode, deal.Seccode, deal.Account, deal.ClientCode + "//Stops", lot, limit_price, take_price, offset, units, spread, byMarket, limit_stop_price);


                        if (i == 8)
                            o = mainWindow.Terminals.TransQuikItems_8.SendStopAndTake(op, deal.ClassCode, deal.Seccode, deal.Account, deal.ClientCode + "//Stops", lot, limit_price, take_price, offset, units, spread, byMarket, limit_stop_price);


                        if (i == 9)
                            o = mainWindow.Terminals.TransQuikItems_9.SendStopAndTake(op, deal.ClassCode, deal.Seccode, deal.Account, deal.ClientCode + "//Stops", lot, limit_price, take_price, offset, units, spread, byMarket, limit_stop_price);

                    }
                }


            mainWindow._dataProvider.StopLossOrderList.Add(new StopOrderModel()
            {
                TID = o,
                Seccode = deal.Seccode,
                TradeAccount = deal.Account,
                ClientCode = deal.ClientCode,
                StopPrice=take_price,
                Price=limit_stop_price,
                OtsupMaxMin = offset,
                Spread = spread,
                TypeStop = cfg.StopTakeOrder,
                Count = lot,
                Status=null
            });
        }

        /// <summary>
        /// Returns the class code of the first CurrentList entry with this security, or an empty
        /// string when none matches.
        /// </summary>
        private String GetClasscode(String _seccode)
        {
            for (int i = 0; i < mainWindow._dataProvider.CurrentList.Count; i++)
            {
                if (mainWindow._dataProvider.CurrentList[i].Seccode == _seccode)
                {
                    return mainWindow._dataProvider.CurrentList[i].ClassCode;
                }
            }
            return "";
        }
        /// <summary>
        /// Finds the newest deal in list for the position's security, account and client on the
        /// position's side: Buy for a positive Count, Sell for a negative one. The found deal
        /// overwrites every lastdeal entry with the same security, or is appended when there is
        /// none. When nothing matches, the fresh DealModel created first is returned and lastdeal
        /// is untouched.
        /// </summary>
        private DealModel Search(List<DealModel> list, List<DealModel> lastdeal)
        {
            DealModel deal = new DealModel();
            string op = "";
            if (positionModel.Count > 0)
                op = cfg.Buy;

            if (positionModel.Count < 0)
                op = cfg.Sell;

            // Scanning backwards makes the first hit the most recently appended deal.
            for (int i = list.Count - 1; i >= 0; i--)
                if (list[i].Seccode == positionModel.Seccode && positionModel.Account == list[i].Account && positionModel.ClientCode == list[i].ClientCode && list[i].Operation == op)
                {
                    deal = list[i];
                    bool isFirst = false;
                    // lastdeal is matched by security alone, not by account or client.
                    for (int j = 0; j < lastdeal.Count; j++)
                    {
                        if (lastdeal[j].Seccode == deal.Seccode)
                        {
                            lastdeal[j] = deal;
                            isFirst = true;
                        }
                    }
                    if (!isFirst)
                        lastdeal.Add(deal);
                        

                    return deal;
                }
            return deal;
        }

        #region Getstops
        /// <summary>
        /// The items are the same objects as in StopList, so Start's writes to IsStart, PriceDeal,
        /// ClassCode and CurrentPrice change the shared settings.
        /// </summary>
        private List<StopListModel> GetStops(PositionModel pm)
        {
            return mainWindow._dataProvider.StopList.Where(a => a.Seccode == pm.Seccode).Where(a => a.Account == pm.Account).Where(a => a.ClientCode == pm.ClientCode && a.IsStart).ToList();
        }
        /// <summary>
        /// Converts the setting's TypeRasch into the units text sent with take-profit orders.
        /// Values other than cfg.ValutPrice and cfg.Persent give null.
        /// </summary>
        private string GetTypeR(string p)
        {
            if (p == cfg.ValutPrice)
                return "PRICE_UNITS";
            if (p == cfg.Persent)
                return "PERCENTS";

            return null;
        }
        #endregion

        /// <summary>
        /// Returns the order with the given number, or a new empty OrderModel when none matches, so
        /// the result is never null.
        /// </summary>
        private OrderModel GetOrder(long number)
        {
            OrderModel result = new OrderModel();
            for (int i = 0; i < mainWindow._dataProvider.OrderList.Count; i++)
            {
                if (mainWindow._dataProvider.OrderList[i].Number == number)
                {
                    return mainWindow._dataProvider.OrderList[i];
                }
            }

            return result;
        }
    }
}
