/*
 * Runs the risk-manager pass over configured account items. For each running item inside working
 * hours it derives commission, profit, balance and accumulated variation margin from the shared
 * data provider, keeps one AccountLimiteItem per client code in data.ACLimiteItems, and compares
 * the result against drawdown, profit and minimum-deposit thresholds. When a threshold is hit,
 * CheckCancel cancels orders and stop orders and closes positions, and it records each close order
 * in the item's TradeList so the same instrument is not closed again while that record exists.
 * Per-instrument position limits are enforced separately by StartLimitLogik, which moves each
 * limit's order through a status cycle. TimeClose flattens positions in configured windows before
 * clearing or session end, and order routing goes either through mainWindow.Terminals or through
 * one of ten TransQuikItems chosen by the position of the matching QuikItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RiskMan.Config;
using RiskMan.DataClass;
using RiskMan.DataClass.Models.Quik;
using RiskMan.Views.Dialogs;
using RiskMan.Models;
using RiskMan.DataClass.Models;
using RiskMan.DataClass.Models.RM;
using RiskMan.Properties;
using TheDoubleStop.Models;

namespace RiskMan.Views.RiskManager
{

    /// <summary>
    /// класс реализует логику риск-менеджера
    /// </summary>
    class RMILogik
    {
        /// <summary>
        /// Static, so the one-minute pause between DDE restarts in IsParam is shared by every
        /// RMILogik instance, not kept per instance.
        /// </summary>
        static DateTime LastTimeMessage = DateTime.Now;

        /// <summary>
        /// Shared data provider taken from the main window; every list read and written here
        /// (positions, deals, orders, ACLimiteItems) lives in it.
        /// </summary>
        private Data data;
        private MainWindow mainWindow;
        private RiskManager riskManager;
        /// <summary>
        /// Toggled by TimeClose on each call, so that method's pre-clearing checks run only on
        /// every other call.
        /// </summary>
        bool _continueTime;
        /// <summary>
        /// Instance-level guard read at the top of CheckCancel: that method acts only while this is
        /// false, and its cancel and close steps set it to true.
        /// </summary>
        bool _continue;

        /// <summary>
        /// Overwritten by SetLokigLimitInstruments with the per-instrument positions for the item
        /// being processed; the contents belong to the last item handled.
        /// </summary>
        public List<PositionModel> positionModel = new List<PositionModel>();

        /// <summary>
        /// таймер увеличения информации при отсутствии данных
        /// </summary>
        TimeSpan timeMessageReapeat = new TimeSpan(0, 1, 0);

        /// <summary>
        /// Leaves data, mainWindow and riskManager null, so Start and the other methods that read
        /// them cannot be used on an instance built this way.
        /// </summary>
        public RMILogik() { }

        /// <summary>
        /// Caches the main window's data provider, so the window must already have its
        /// _dataProvider set when this runs.
        /// </summary>
        public RMILogik(MainWindow mainWindow, RiskManager riskManager)
        {
            this.mainWindow = mainWindow;
            this.data = mainWindow._dataProvider;
            this.riskManager = riskManager;
        }

        /// <summary>
        /// One risk pass over all configured items; IsParam runs first so a stalled DDE feed is
        /// restarted before any figure is computed from it.
        /// </summary>
        public void Start(RMItemsClass rmRunnedItems)
        {
           IsParam();

            // Each item is handled inside its own try block, so an exception for one item is
            // logged and the loop moves on to the next item.
            for (int i = 0; i < rmRunnedItems.Count; i++)
            {
                try
                {
                    // The limit item is created lazily and then reused on later passes, so the
                    // values it carries (Deposite, CumVM, LastVM, the open-price list) persist
                    // between calls.
                    if (rmRunnedItems[i].AccountLimeteItem == null)
                        rmRunnedItems[i].AccountLimeteItem = new AccountLimiteItem();

                    // item is a reference to the stored object, so every assignment below changes
                    // rmRunnedItems[i].AccountLimeteItem itself.
                    var item = rmRunnedItems[i].AccountLimeteItem;
                    //для реализации блокировки правил по счетам
                    item.Account = rmRunnedItems[i].Account;
                    item.ClientCode = rmRunnedItems[i].ClientCode;

                    // Both the working-time check for the account and the IsRun flag must pass;
                    // otherwise nothing is computed for this item on this pass.
                    if (new WorkingTimeClass(item.Account).IsWork())
                        if (rmRunnedItems[i].IsRun)
                        {

                            // Per-instrument limit enforcement runs before the account-level
                            // figures and does not depend on them.
                            if (rmRunnedItems[i].UseModulLimitInstruments)
                                SetLokigLimitInstruments(rmRunnedItems[i]);

                            // Commission and profit come from fresh AccountLimiteItem instances,
                            // so only the passed item and data feed these two results.
                            item.Comiss = new AccountLimiteItem().GetComiss(rmRunnedItems[i], data);
                            item.Profit = new AccountLimiteItem().GetProfit(rmRunnedItems[i], data);

                            // Becomes true when a new instrument enters the open-price list or a
                            // tracked quantity changes; the deal trailing-profit mode only moves
                            // its base on passes where this is set.
                            bool MessageInstrumentsAvaragePriceOpen = false;

                            // на основном счете
                            if (item.Account == item.ClientCode)
                            {

                                // Main futures account (Account equals ClientCode). Example: limit
                                // 100000, income 500, VM 300, commission 50; with ConsiderVMND and
                                // a positive sum the balance is 99950, otherwise 100000 + 500 +
                                // 300 - 50 = 100750.
                                if (rmRunnedItems[i].ConsiderVMND && item.GetDohod(rmRunnedItems[i], data) + item.GetVarMarga(rmRunnedItems[i], data) > 0)
                                    item.CurrentBalance = GetLimitOpenPos(item) - item.Comiss;
                                else
                                    item.CurrentBalance = GetLimitOpenPos(item) + item.GetDohod(rmRunnedItems[i], data) + item.GetVarMarga(rmRunnedItems[i], data) - item.Comiss;

                                // CumVM is rebuilt from scratch each pass from the account's FORTS
                                // positions.
                                item.CumVM = 0;

                                // Walks every FORTS position; only rows whose Account matches this
                                // item contribute VM and open-price tracking.
                                for (int j = 0; j < data.FortsPositionsList.Count; j++)
                                {
                                    // Adds the computed VM of each matching position, whatever its
                                    // size, through GetCurrentVm.
                                    if (data.FortsPositionsList[j].Account == item.Account)
                                        item.CumVM += GetCurrentVm(data.FortsPositionsList[j].Seccode, data.FortsPositionsList[j].CurrentEmptyPos, rmRunnedItems[i]);

                                    if (data.FortsPositionsList[j].Account == item.Account)
                                        if (item.InstrumetnsPricOpen != null)
                                        {
                                            // An instrument is added to the open-price list the
                                            // first time a non-zero position in it is seen, priced
                                            // at the current last price with a zero running sum.
                                            if (item.InstrumetnsPricOpen.Count(a => a.Instrument == data.FortsPositionsList[j].Seccode) == 0)
                                                if (data.FortsPositionsList[j].CurrentEmptyPos != 0)
                                                {
                                                    item.InstrumetnsPricOpen.Add(new InstrumentsAvaragePriceOpen()
                                                    {
                                                        Instrument = data.FortsPositionsList[j].Seccode,
                                                        PriceOpen = data.GetLastPrice(data.FortsPositionsList[j].Seccode),
                                                        CumSum = 0,
                                                        Quantity = data.FortsPositionsList[j].CurrentEmptyPos,
                                                        PrevQuantity = data.FortsPositionsList[j].CurrentEmptyPos
                                                    });
                                                    // A newly tracked instrument counts as a position
                                                    // change for the trailing-profit rule below.
                                                    MessageInstrumentsAvaragePriceOpen = true;
                                                }

                                            // Updates the running profit of each tracked
                                            // instrument by the price move since the last pass,
                                            // then rebases open price and quantity to now.
                                            foreach (var itemInsrteOpen in item.InstrumetnsPricOpen)
                                                if (itemInsrteOpen.Instrument == data.FortsPositionsList[j].Seccode)
                                                {
                                                    // A step price of at least 1 means the move is
                                                    // converted from price points to money as move /
                                                    // step price * step cost.
                                                    if (data.GetStepPrice(itemInsrteOpen.Instrument) >= 1)
                                                    {
                                                        // PrevQuantity of zero satisfies both this branch
                                                        // and the next one, and their two terms then cancel.
                                                        // Example for a long: open 1000, last 1020, quantity
                                                        // 2, step 10, step cost 6.5 gives 20 * 2 / 10 * 6.5
                                                        // = 26.
                                                        if (itemInsrteOpen.PrevQuantity >= 0)
                                                            itemInsrteOpen.CumSum += (data.GetLastPrice(itemInsrteOpen.Instrument) - itemInsrteOpen.PriceOpen) * itemInsrteOpen.Quantity / data.GetStepPrice(itemInsrteOpen.Instrument) * data.GetStepPricet(itemInsrteOpen.Instrument);

                                                        // Sign-flipped form of the same move, used when the
                                                        // previous quantity was zero or negative.
                                                        if (itemInsrteOpen.PrevQuantity <= 0)
                                                            itemInsrteOpen.CumSum += (itemInsrteOpen.PriceOpen - data.GetLastPrice(itemInsrteOpen.Instrument)) * itemInsrteOpen.Quantity / data.GetStepPrice(itemInsrteOpen.Instrument) * data.GetStepPricet(itemInsrteOpen.Instrument);
                                                    }
                                                    else
                                                    {

                                                        // For a step price below 1 the move is multiplied by
                                                        // the step cost directly, with no division by the
                                                        // step.
                                                        if (itemInsrteOpen.PrevQuantity >= 0)
                                                            itemInsrteOpen.CumSum += (data.GetLastPrice(itemInsrteOpen.Instrument) - itemInsrteOpen.PriceOpen) * itemInsrteOpen.Quantity * data.GetStepPricet(itemInsrteOpen.Instrument);

                                                        // Same formula with the sign flipped for a zero or
                                                        // negative previous quantity.
                                                        if (itemInsrteOpen.PrevQuantity <= 0)
                                                            itemInsrteOpen.CumSum += (itemInsrteOpen.PriceOpen - data.GetLastPrice(itemInsrteOpen.Instrument)) * itemInsrteOpen.Quantity * data.GetStepPricet(itemInsrteOpen.Instrument);

                                                    }

                                                    // A quantity change since the last pass also counts
                                                    // as a position change for the deal trailing-profit
                                                    // rule.
                                                    if (itemInsrteOpen.Quantity != data.FortsPositionsList[j].CurrentEmptyPos)
                                                        MessageInstrumentsAvaragePriceOpen = true;

                                                    // Quantity, PrevQuantity and PriceOpen are rebased
                                                    // to the current values, so the next pass adds only
                                                    // the move that happens after this one.
                                                    itemInsrteOpen.Quantity = data.FortsPositionsList[j].CurrentEmptyPos;

                                                    itemInsrteOpen.PrevQuantity = itemInsrteOpen.Quantity;

                                                    itemInsrteOpen.PriceOpen = data.GetLastPrice(itemInsrteOpen.Instrument);
                                                    item.CumVM = 0;
                                                }
                                        }
                                }
                                // When the variation margin reported for the account changes, the
                                // running VM and the whole open-price list are reset and rebuilt
                                // from the current positions at the current last price.
                                if (item.LastVM != item.GetVarMarga(rmRunnedItems[i], data))
                                {
                                    // Remembers the reported VM so the reset happens once per
                                    // change, not on every pass.
                                    item.LastVM = item.GetVarMarga(rmRunnedItems[i], data);
                                    item.CumVM = 0;
                                    // Creates the collection if it was never set, which also
                                    // enables the per-instrument tracking in the loop above from
                                    // the next pass on.
                                    if (item.InstrumetnsPricOpen != null)
                                        item.InstrumetnsPricOpen.Clear();
                                    else
                                        item.InstrumetnsPricOpen = new System.Collections.ObjectModel.ObservableCollection<InstrumentsAvaragePriceOpen>();
                                    // Rebuilds the list with one row per non-zero position of this
                                    // account, each priced at the last price with a zero running
                                    // sum.
                                    for (int j = 0; j < data.FortsPositionsList.Count; j++)
                                        if (data.FortsPositionsList[j].Account == item.Account && data.FortsPositionsList[j].CurrentEmptyPos != 0)
                                            item.InstrumetnsPricOpen.Add(new InstrumentsAvaragePriceOpen() { Instrument = data.FortsPositionsList[j].Seccode, PriceOpen = data.GetLastPrice(data.FortsPositionsList[j].Seccode), CumSum = 0, Quantity = data.FortsPositionsList[j].CurrentEmptyPos, PrevQuantity = data.FortsPositionsList[j].CurrentEmptyPos });
                                }
                            }
                            else
                                item.CurrentBalance = GetLimitOpenPos(item) + item.GetDohod(rmRunnedItems[i], data) - item.Comiss;

                            // Profit result before the mode-specific rules below; the trailing
                            // modes replace it at the next check.
                            item.Full = item.Profit + item.CumVM - item.Comiss;

                            // Adds the item to the shared list only when no entry with the same
                            // client code exists yet.
                            if (!IsList(item))
                                data.ACLimiteItems.Add(item);


                            GetList(item);
                            // The line above guarantees an entry with this client code, so GetRow
                            // finds one; it copies that entry's Deposite into item, which keeps
                            // the stored base value across passes.
                            item = GetRow(item);
                            // Balance depends on the entry mode (see GetBalance). In the trailing
                            // modes, when balance + CumVM - Comiss reaches the stored Deposite,
                            // Deposite is raised to that sum, so it tracks the highest value seen.
                            // Example: Deposite 100000, balance 100500, CumVM 200, Comiss 100
                            // gives 100600, which becomes the new base.
                            double balance = this.GetBalance(rmRunnedItems[i]);

                            // обновление базы при обновлении профита
                            if ((rmRunnedItems[i].TypeEnterLimite == cfg.TypeEnterLimitRmTrallingProfit || rmRunnedItems[i].TypeEnterLimite == cfg.TypeEnterLimitRmDealTrallingProfit) && (balance + item.CumVM - item.Comiss >= item.Deposite && rmRunnedItems[i].TypeEnterLimite == cfg.TypeEnterLimitRmTrallingProfit || balance + item.CumVM - item.Comiss >= item.Deposite && rmRunnedItems[i].TypeEnterLimite == cfg.TypeEnterLimitRmDealTrallingProfit && MessageInstrumentsAvaragePriceOpen != false))
                            {
                                // Before the base is raised, deal-profit protection is armed once
                                // the current result reaches the planned deal profit; once true,
                                // the flag is not cleared in this method.
                                if (rmRunnedItems[i].UseDefensePofitDeal && rmRunnedItems[i].PlanProfitDeal <= item.Full)
                                    rmRunnedItems[i].ActiveDefensePofitDeal = true;

                                // Sets the new base that drawdown is measured from; in the deal
                                // mode this happens only on passes where a position changed.
                                item.Deposite = balance + item.CumVM - item.Comiss;
                                cfg.SetLog("Обновление расчетного значения ДС, от которого считается просадка: " + item.Deposite, mainWindow.ListBox_Logs, GetType(), System.Reflection.MethodBase.GetCurrentMethod(), "");
                            }

                            // In both trailing modes the result is the distance from the base, so
                            // right after a raise it is 0 and it becomes negative as equity falls.
                            // Example: base 100600, balance 100300, CumVM 0, Comiss 100 gives
                            // -400.
                            if ((rmRunnedItems[i].TypeEnterLimite == cfg.TypeEnterLimitRmTrallingProfit || rmRunnedItems[i].TypeEnterLimite == cfg.TypeEnterLimitRmDealTrallingProfit))
                                item.Full = balance - item.Deposite + item.CumVM - item.Comiss;

                            // In the basic mode the base is simply the current balance on every
                            // pass.
                            if (rmRunnedItems[i].TypeEnterLimite == cfg.TypeEnterLimitRmCalcRmBasic)
                            {
                                item.Deposite = balance;
                            }

                            // With no base the result is forced to 0; the percentage at the
                            // division below is then 0 / 0, which in double is NaN, so every
                            // percentage comparison against it is false.
                            if (item.Deposite == 0)
                            {
                                item.Full = 0;
                            }

                            // Arms general profit protection once the result reaches the planned
                            // profit; the arming is checked again on each pass.
                            if (rmRunnedItems[i].UseDefensePofit && rmRunnedItems[i].PlanProfit <= item.Full)
                                 rmRunnedItems[i].ActiveDefensePofit = true;

                            // Keeps the best result seen for this item.
                            if (item.Full > item.MaxBalance)
                                item.MaxBalance = item.Full;

                            // Percentage of the base. Example: Full -1500 with Deposite 100000
                            // gives -1.5.
                            item.FullPersent = item.Full / item.Deposite * 100;

                            // A false result returns from Start entirely, so the items after this
                            // one are not processed on this pass.
                            if (!TimeClose(item, rmRunnedItems[i]))
                                return;

                            // Percentage mode compares FullPersent with the thresholds; otherwise
                            // the absolute Full is compared.
                            if (rmRunnedItems[i].TypeCalcutation == cfg.Persent)
                            {
                                // Any one of these triggers the stop: loss at or beyond DrowDown,
                                // profit at or above a positive ProfitBlock, manual block, armed
                                // protection with the result falling to the give-back level, or a
                                // base at or below MinDeposit. Example: DrowDown 2 and FullPersent
                                // -2.5 triggers.
                                if (item.FullPersent <= -rmRunnedItems[i].DrowDown || (item.FullPersent >= rmRunnedItems[i].ProfitBlock && rmRunnedItems[i].ProfitBlock > 0 || (rmRunnedItems[i].IsBlock || (rmRunnedItems[i].ActiveDefensePofitDeal && rmRunnedItems[i].DecreaseProfitDeal >= item.Full || (rmRunnedItems[i].ActiveDefensePofit && rmRunnedItems[i].DecreaseProfit >= item.Full || item.Deposite <= rmRunnedItems[i].MinDeposit)))))
                                    CheckCancel(item, rmRunnedItems[i]);

                            }
                            else
                            {
                                // Same set of conditions as the percentage branch, with DrowDown,
                                // ProfitBlock and the protection levels read as money amounts.
                                if (item.Full <= -rmRunnedItems[i].DrowDown || (item.Full >= rmRunnedItems[i].ProfitBlock && rmRunnedItems[i].ProfitBlock > 0 || (rmRunnedItems[i].IsBlock || (rmRunnedItems[i].ActiveDefensePofitDeal && rmRunnedItems[i].DecreaseProfitDeal >= item.Full || (rmRunnedItems[i].ActiveDefensePofit && rmRunnedItems[i].DecreaseProfit >= item.Full || item.Deposite <= rmRunnedItems[i].MinDeposit)))))
                                    CheckCancel(item, rmRunnedItems[i]);

                            }

                            // Writes the item back into the shared list, replacing the entry with
                            // the same client code and account.
                            UpdateList(item);
                        }
                }
                catch (Exception ex)
                {
                    // The log target here is the static main window instance, not the window
                    // passed to the constructor.
                    cfg.SetLog(ex.Message, MainWindow.StaticRiskMan.ListBox_Logs, GetType(), System.Reflection.MethodBase.GetCurrentMethod());
                }
            }
        }

        /// <summary>
        /// Fetches the per-instrument positions for this item and runs the limit rules for each
        /// non-zero one.
        /// </summary>
        public void SetLokigLimitInstruments(RmItem rm)
        {
            // The list is stored in the public field, replacing what the previous item left there.
            positionModel = data.GetCount(rm);
            for (int i = 0; i < positionModel.Count; i++)
                if(positionModel[i].Count != 0)
                    StartLimitLogik(rm, positionModel[i]);
        }

        public void StartLimitLogik(RmItem rm, PositionModel posMod)
        {
            // Only rules that are running and match both the client code and the instrument of
            // this position are applied.
            foreach (var item in rm.LimitInstrumentses)
                if (item.IsRun && rm.ClientCode == posMod.ClientCode && item.Instrument == posMod.Seccode)
                {
                    if (item.Regim == "Лонг" && (posMod.Count >= item.Limit || posMod.Count < 0) || item.Regim == "Шорт" && (posMod.Count <= item.Limit || posMod.Count > 0) || item.Regim == "Лонг/Шорт" && Math.Abs(posMod.Count) <= Math.Abs(posMod.Count))
                        if (posMod.MessageRegim)
                            posMod.MessageRegim = false;


                    // A breach means the absolute position is above the limit. Example: limit 5
                    // with position 8 or -8 is a breach.
                    if (item.Limit < Math.Abs(posMod.Count))
                    {
                        // posMod.Message makes the breach log appear once until the flag is
                        // cleared further down.
                        if (posMod.Message == false && item.Limit < Math.Abs(posMod.Count))
                        {
                            posMod.Message = true;
                            cfg.SetLog("Лимиты по бумагам. По счету " + rm.ClientCode + " Превышен объем по инструменту " + item.Instrument + ". Текущий лимит " + posMod.Count + ", установленные лимиты " + item.Limit, mainWindow.ListBox_Logs, GetType(), System.Reflection.MethodBase.GetCurrentMethod());
                        }

                        //если разрешено закрывать лимиты
                        if (rm.IsAllowClose)
                        {
                            //изменеи статуса заявки
                            if (item.Status == "unknown")
                            {
                                //получение нового статуса
                                item.Status = ChangeStatusOrder(item.ID, rm.Account, rm.ClientCode);
                                // An order still unconfirmed 10 seconds after sending is dropped,
                                // so a fresh order can be sent on a later pass.
                                if (item.TimeSend < DateTime.Now - new TimeSpan(0, 0, 10))
                                {
                                    item.Status = null;
                                    item.ID = 0;
                                }
                            }
                            // After an order is reported performed, the rule waits 3 seconds from
                            // sending before it is allowed to send again.
                            if (item.Status == cfg.Performed)
                                if (item.TimeSend < DateTime.Now - new TimeSpan(0, 0, 3))
                                {
                                    item.Status = null;
                                    item.ID = 0;
                                }
                            // Status null means no order is pending for this rule, so a new one is
                            // sent now.
                            if (item.Status == null)
                            {
                                // Main futures account: a limit order priced at the extreme on the
                                // opposite side, through mainWindow.Terminals.
                                if (rm.Account == rm.ClientCode)
                                {
                                    char operation = new char();
                                    int quantity = 0;
                                    // Sends only the excess over the limit. Example: limit 5,
                                    // position 8 gives sell 3; position -8 gives buy 3.
                                    GetQuantityAndOperation(item, posMod, ref operation, ref quantity);
                                    //выставление лимитной заявки
                                    item.ID = mainWindow.Terminals.SendOrder(rm.Account, rm.ClientCode, operation, mainWindow._dataProvider.GetMaxMinPrice(item.Instrument, operation == 'S' ? 'B' : 'S'), quantity, item.Instrument, mainWindow._dataProvider.GetClasscode(item.Instrument));
                                    // "unknown" marks the order as sent and awaiting a status; the
                                    // next pass looks it up through ChangeStatusOrder.
                                    item.Status = "unknown";
                                    item.TimeSend = DateTime.Now;
                                }
                                else
                                {
                                    char operation = new char();
                                    int quantity = 0;
                                    GetQuantityAndOperation(item, posMod, ref operation, ref quantity);
                                    //выставляем заявку на укорачивание
                                    item.ID = mainWindow.Terminals.SendMMMarketID(rm.Account, rm.ClientCode, operation, rm.SizeMmvb == cfg.SizeMmvbLot ? Math.Abs(quantity) : Math.Abs(quantity) / data.GetLots(item.Instrument), item.Instrument, mainWindow._dataProvider.GetClasscode(item.Instrument), "LS");
                                    item.Status = "unknown";
                                    item.TimeSend = DateTime.Now;
                                }
                            }
                        }
                    }
                    // Direction rule: a long-only rule with a short position, or a short-only rule
                    // with a long position, closes the whole position instead of only the excess.
                    if (item.Regim == "Лонг" && posMod.Count < 0 || item.Regim == "Шорт" && posMod.Count > 0 )
                    {
                        // Shares the same once-only log flag as the limit breach above.
                        if (posMod.Message == false)
                        {
                            posMod.Message = true;
                            if (item.Regim == "Шорт" && posMod.Count > 0)
                                cfg.SetLog("Лимиты по бумагам. По счету " + rm.ClientCode + " Операции в шорт запрещены " + item.Instrument + ". Текущий лимит " + posMod.Count + ", установленные лимиты " + item.Limit, mainWindow.ListBox_Logs, GetType(), System.Reflection.MethodBase.GetCurrentMethod());
                            if (item.Regim == "Лонг" && posMod.Count < 0)
                                cfg.SetLog("Лимиты по бумагам. По счету " + rm.ClientCode + " Операции в лонг запрещены " + item.Instrument + ". Текущий лимит " + posMod.Count + ", установленные лимиты " + item.Limit, mainWindow.ListBox_Logs, GetType(), System.Reflection.MethodBase.GetCurrentMethod());
                        }

                        //если разрешено закрывать лимиты
                        if (rm.IsAllowClose)
                        {
                            //изменеи статуса заявки
                            if (item.Status == "unknown")
                            {
                                //получение нового статуса
                                item.Status = ChangeStatusOrder(item.ID, rm.Account, rm.ClientCode);
                                if (item.TimeSend < DateTime.Now - new TimeSpan(0, 0, 10))
                                {
                                    item.Status = null;
                                    item.ID = 0;
                                }
                            }
                            if (item.Status == cfg.Performed)
                                if (item.TimeSend < DateTime.Now - new TimeSpan(0, 0, 3))
                                {
                                    item.Status = null;
                                    item.ID = 0;
                                }
                            if (item.Status == null)
                            {
                                if (rm.Account == rm.ClientCode)
                                {
                                    char operation = new char();
                                    int quantity = 0;
                                    // Quantity is the full absolute position, so the order
                                    // flattens the position.
                                    GetQuantityAndOperationDirection(item, posMod, ref operation, ref quantity);
                                    //выставление лимитной заявки
                                    item.ID = mainWindow.Terminals.SendOrder(rm.Account, rm.ClientCode, operation, mainWindow._dataProvider.GetMaxMinPrice(item.Instrument, operation == 'S' ? 'B' : 'S'), quantity, item.Instrument, mainWindow._dataProvider.GetClasscode(item.Instrument));
                                    item.Status = "unknown";
                                    item.TimeSend = DateTime.Now;
                                }
                                else
                                {
                                    char operation = new char();
                                    int quantity = 0;
                                    GetQuantityAndOperationDirection(item, posMod, ref operation, ref quantity);
                                    //выставляем заявку на укорачивание
                                    item.ID = mainWindow.Terminals.SendMMMarketID(rm.Account, rm.ClientCode, operation, quantity , item.Instrument, mainWindow._dataProvider.GetClasscode(item.Instrument), "LS");
                                    item.Status = "unknown";
                                    item.TimeSend = DateTime.Now;
                                }
                            }
                        }

                        // Once the live position is back within the limit, the log flag is cleared
                        // so a later breach is logged again.
                        if (item.Limit >= Math.Abs(mainWindow._dataProvider.GetCurPosition(item.Instrument, rm.Account, rm.ClientCode)) && posMod.Message)
                            posMod.Message = false;
                    }

                    if (item.Limit >= Math.Abs(mainWindow._dataProvider.GetCurPosition(item.Instrument, rm.Account, rm.ClientCode)) && posMod.Message && item.Regim == "Лонг" && posMod.Count >= 0 && item.Regim == "Шорт" && posMod.Count <= 0)
                    {
                        posMod.Message = false;
                    }
                }
        }

        /// <summary>
        /// Computes the order that brings the position back to the limit. With a zero position
        /// neither branch runs, and operation and quantity keep the values the caller passed in.
        /// </summary>
        void GetQuantityAndOperation(LimitInstruments item, PositionModel posMod, ref char operation, ref int quantity)
        {
            if (posMod.Count > 0)
            {
                operation = 'S';
                // Long excess: position minus limit. Example: 8 - 5 = 3 to sell.
                quantity = Math.Abs(posMod.Count - item.Limit);
            }
            if (posMod.Count < 0)
            {
                operation = 'B';
                // Short excess: position plus limit. Example: -8 + 5 = -3, which gives 3 to buy.
                quantity = Math.Abs(posMod.Count + item.Limit);
            }
        }
        /// <summary>
        /// Computes the order that closes the entire position in the opposite direction; a zero
        /// position leaves both values as the caller set them.
        /// </summary>
        void GetQuantityAndOperationDirection(LimitInstruments item, PositionModel posMod, ref char operation, ref int quantity)
        {
            if (posMod.Count > 0)
            {
                operation = 'S';
                quantity = Math.Abs(posMod.Count);
            }
            if (posMod.Count < 0)
            {
                operation = 'B';
                quantity = Math.Abs(posMod.Count);
            }
        }

        /// <summary>
        /// Logs once per position when its instrument is not among the rule list of this item.
        /// </summary>
        internal void Inspection(RmItem rm, PositionModel posMod)
        {
            bool nonList = false;
            // A zero position never counts as a match here, so such a position is reported as
            // outside the list.
            foreach (var item in rm.LimitInstrumentses)
                if (rm.ClientCode == posMod.ClientCode && item.Instrument == posMod.Seccode && posMod.Count != 0)
                {
                    nonList = true;
                }
            // The Message flag is the same one used by StartLimitLogik, so a logged breach also
            // suppresses this report and the reverse.
            if (!nonList)
                if (posMod.Message == false)
                {
                    posMod.Message = true;
                    cfg.SetLog("Лимиты по бумагам. По счету " + posMod.ClientCode + " совершена операция по инструменту " + posMod.Seccode + " не входящего в список разрешенных", mainWindow.ListBox_Logs, GetType(), System.Reflection.MethodBase.GetCurrentMethod());
                }
        }

        /// <summary>
        /// получения текущего лимита на вецерашнюю сессию 
        /// </summary>
        /// <param name="instr">название инструмента</param>
        /// <param name="curPoz">текущая позиция по счету</param>
        /// <param name="rm">риск-менеджер</param>
        /// <returns></returns>
        public double GetCurrentVm(string instr, int curPoz, RmItem rm)
        {
            // Uses today's trades of this client in the instrument when any trades exist at all;
            // with an empty trade list it falls back to (last price - clearing price) * position,
            // unscaled.
            double curVm = 0;
            var curparam = data.GetCurParamModel(instr);

            double lastPrice = curparam.LastPrice;
            // Direction latch for a flat position: 0 until the first trade, then 1 for a first buy
            // or -1 for a first sell.
            int operat = 0;

            // The branch depends on whether the whole DealList is empty, not only the trades of
            // this client or instrument.
            if (data.DealList.Count != 0)
            {
                foreach (var d in data.DealList)
                {
                    // Trades of other client codes are skipped before any date or instrument
                    // check.
                    if (d.ClientCode != rm.ClientCode)
                        continue;

                    // Only today's trades in this instrument count, and trades with class code
                    // "SPBOPT" are left out.
                    if (d.DateTrade.Date == System.DateTime.Now.Date && d.Seccode == instr)
                        if (d.ClassCode != "SPBOPT")
                            //если текущие время внутри торгоавой сессии или утверенной сессии и завершенной сессии, то обчасляем рассчетную вм в соответствии с новой формулой
                            if (DealInTradingPeriod(curparam, d))
                            {
                                // For a long position buys add and sells subtract. Example: buys
                                // of 2 at 100 and 1 at 110 give 310; at a last price of 120 and a
                                // position of 3, the final step gives 360 - 310 = 50 before
                                // scaling.
                                if (curPoz > 0)
                                    if (d.Operation == cfg.Buy)
                                        curVm = curVm + d.Count * d.Price;
                                    else
                                        curVm = curVm - d.Count * d.Price;

                                // For a short position the signs are reversed: sells add and buys
                                // subtract.
                                if (curPoz < 0)
                                    if (d.Operation == cfg.Sell)
                                        curVm = curVm + d.Count * d.Price;
                                    else
                                        curVm = curVm - d.Count * d.Price;

                                // For a flat position the first trade fixes the direction through
                                // operat; trades in that direction then add and trades in the
                                // other direction subtract.
                                if (curPoz == 0)
                                {
                                    if (d.Operation == cfg.Buy && operat == 0 || operat == 1)
                                        if (d.Operation == cfg.Buy)
                                        {
                                            operat = 1;
                                            curVm = curVm + d.Count * d.Price;
                                        }
                                        else
                                            curVm = curVm - d.Count * d.Price;
                                    if (d.Operation == cfg.Sell && operat == 0 || operat == -1)
                                        if (d.Operation == cfg.Sell)
                                        {
                                            operat = -1;
                                            curVm = curVm + d.Count * d.Price;
                                        }
                                        else
                                            curVm = curVm - d.Count * d.Price;

                                }
                            }
                            else if (d.ClassCode != "SPBOPT")
                            {
                                //если текущие время вне торгоавой сессии или утверенной сессии, то обчасляем рассчетную вм в соответствии с старой формулой 
                                if (curPoz > 0)
                                    curVm = curVm - curparam.ClPrice * curPoz;

                                // Outside the trading windows the clearing price times the
                                // position is applied once, and the loop stops at the first such
                                // trade.
                                if (curPoz < 0)
                                    curVm = curVm + curparam.ClPrice * curPoz;

                                // Ends the loop, so trades after the first out-of-window trade are
                                // not read.
                                break;
                            }
                }


                // The position valued at the last price is compared with the net trade amount; a
                // flat position skips both adjustments.
                if (curPoz > 0)
                    curVm = lastPrice * curPoz - curVm;

                if (curPoz < 0)
                    curVm = curVm - lastPrice * curPoz;

                // Converts points to money: divided by the step price and multiplied by the step
                // cost of the instrument.
                return curVm / data.GetStepPrice(instr) * data.GetStepPricet(instr);
            }
            else
            {
                curVm = (lastPrice - curparam.ClPrice) * curPoz;

                return curVm;
            }
        }
        
        /// <summary>
        /// проверка на торговый период согласно настройкам кдиента
        /// </summary>
        /// <param name="model"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        static bool DealInTradingPeriod(CurrentParamModel model, DealModel item)
        {
            // Morning window: both the current time and the trade time must fall strictly between
            // MonStartTime and MonEndTime, comparing time of day only.
            if (DateTime.Now.TimeOfDay > model.MonStartTime.TimeOfDay &&
                DateTime.Now.TimeOfDay < model.MonEndTime.TimeOfDay &&
                item.DateTrade.TimeOfDay > model.MonStartTime.TimeOfDay &&
                item.DateTrade.TimeOfDay < model.MonEndTime.TimeOfDay)
                return true;

            // Main window with the same rule for StartTime and EndTime.
            if (DateTime.Now.TimeOfDay > model.StartTime.TimeOfDay &&
                DateTime.Now.TimeOfDay < model.EndTime.TimeOfDay &&
                item.DateTrade.TimeOfDay > model.StartTime.TimeOfDay &&
                item.DateTrade.TimeOfDay < model.EndTime.TimeOfDay)
                return true;

            // Evening window has no end bound: anything after EvenStartTime counts for both times.
            if (DateTime.Now.TimeOfDay > model.EvenStartTime.TimeOfDay &&
                item.DateTrade.TimeOfDay > model.EvenStartTime.TimeOfDay)
                return true;

            // Any other combination, including a trade made in one window while the current time
            // is in another, falls outside the period.
            return false;
        }

        /// <summary>
        /// закрытие позиции перед клирингом. Клиринги, закрытие сесии
        /// </summary>
        /// <param name="item"></param>
        /// <param name="rMItem"></param>
        /// <returns></returns>
        bool TimeClose(AccountLimiteItem item, RmItem rMItem)
        {
            // Local flag that shadows the field of the same name; it does not change the _continue
            // field read by CheckCancel.
            bool _continue = true;

            // The checks run only when _continueTime is false; this call then sets it true, and
            // the next call only resets it, so the closing checks run on every other call.
            if (_continueTime == false)
            {
                // на основном счете
                if (item.Account == item.ClientCode)
                {

                    DateTime startTime = new DateTime();
                    DateTime endTime = new DateTime();
                    // если разрешено закрывать перед клирингом
                    if (rMItem.UseCloseBeforeDayKliring)
                    {
                        // Window is [end of day clearing - N seconds, end of day clearing).
                        // Example: a setting of 14:00:00 with N = 60 gives 13:59:00 up to
                        // 14:00:00.
                        startTime = Convert.ToDateTime(Settings.Default.EndDayKliring).AddSeconds(-rMItem.AmountSecondBeforeDayKliringOnClosePoz);
                        endTime = Convert.ToDateTime(Settings.Default.EndDayKliring);

                        if (DateTime.Now.TimeOfDay >= startTime.TimeOfDay && DateTime.Now.TimeOfDay < endTime.TimeOfDay)
                        {
                            // Every non-zero FORTS position of the account is closed with a limit
                            // order at the opposite extreme price, on each call that runs inside
                            // the window.
                            for (int i = 0; i < data.FortsPositionsList.Count; i++)
                            {
                                if (data.FortsPositionsList[i].Account == item.Account && data.FortsPositionsList[i].CurrentEmptyPos != 0)
                                {
                                    cfg.SetLog("Риск-менеджер. Счет: " + item.Account + "-" + item.ClientCode + ": Фортс. Закрытие позиции перед дневным клирингом" + " Средства: " + item.Deposite + " Текущие средства: " + item.CurrentBalance + " Операция: " + (data.FortsPositionsList[i].CurrentEmptyPos > 0 ? 'S' : 'B') + " Количество: " + Math.Abs(data.FortsPositionsList[i].CurrentEmptyPos) + " Цена: " + data.GetMaxMinPrice(data.FortsPositionsList[i].Seccode, data.FortsPositionsList[i].CurrentEmptyPos > 0 ? 'B' : 'S') + " Прибыль: " + item.Full, mainWindow.ListBox_Logs);
                                    // The account is passed in both the account and client-code
                                    // positions of the order.
                                    mainWindow.Terminals.SendOrder(data.FortsPositionsList[i].Account, data.FortsPositionsList[i].Account, data.FortsPositionsList[i].CurrentEmptyPos > 0 ? 'S' : 'B', data.GetMaxMinPrice(data.FortsPositionsList[i].Seccode, data.FortsPositionsList[i].CurrentEmptyPos > 0 ? 'B' : 'S'), Math.Abs(data.FortsPositionsList[i].CurrentEmptyPos), data.FortsPositionsList[i].Seccode, data.GetClasscode(data.FortsPositionsList[i].Seccode));
                                    _continue = false;
                                }
                            }
                        }
                    }

                    // если разрешено закрывать перед клирингом
                    if (rMItem.UseCloseBeforeEveningKliring)
                    {
                        // Evening clearing window, built the same way from EndEveningKliring and
                        // its own offset in seconds.
                        startTime = Convert.ToDateTime(Settings.Default.EndEveningKliring).AddSeconds(-rMItem.AmountSecondBeforeEveningKliringOnClosePoz);
                        endTime = Convert.ToDateTime(Settings.Default.EndEveningKliring);

                        if (DateTime.Now.TimeOfDay >= startTime.TimeOfDay && DateTime.Now.TimeOfDay < endTime.TimeOfDay)
                        {
                            for (int i = 0; i < data.FortsPositionsList.Count; i++)
                            {
                                if (data.FortsPositionsList[i].Account == item.Account && data.FortsPositionsList[i].CurrentEmptyPos != 0)
                                {
                                    cfg.SetLog("Риск-менеджер. Счет: -" + item.Account + "-" + item.ClientCode + ": Фортс. Закрытие позиции перед вечермин клирингом" + " Средства: " + item.Deposite + " Текущие средства: " + item.CurrentBalance + " Операция: " + (data.FortsPositionsList[i].CurrentEmptyPos > 0 ? 'S' : 'B') + " Количество: " + Math.Abs(data.FortsPositionsList[i].CurrentEmptyPos) + " Цена: " + data.GetMaxMinPrice(data.FortsPositionsList[i].Seccode, data.FortsPositionsList[i].CurrentEmptyPos > 0 ? 'B' : 'S') + " Прибыль: " + item.Full, mainWindow.ListBox_Logs);
                                    mainWindow.Terminals.SendOrder(data.FortsPositionsList[i].Account, data.FortsPositionsList[i].Account, data.FortsPositionsList[i].CurrentEmptyPos > 0 ? 'S' : 'B', data.GetMaxMinPrice(data.FortsPositionsList[i].Seccode, data.FortsPositionsList[i].CurrentEmptyPos > 0 ? 'B' : 'S'), Math.Abs(data.FortsPositionsList[i].CurrentEmptyPos), data.FortsPositionsList[i].Seccode, data.GetClasscode(data.FortsPositionsList[i].Seccode));
                                    _continue = false;
                                }
                            }
                        }
                    }
                    else if (rMItem.UseCloseBeforeCloseSession)
                    {
                        // если разрешено закрывать перед клирингом
                        endTime = Convert.ToDateTime(Settings.Default.EndFortsSession);
                        // Session-end closing on the main account is reached only when
                        // evening-clearing closing is turned off, because of the else on this
                        // branch.
                        startTime = Convert.ToDateTime(Settings.Default.EndFortsSession).AddSeconds(-rMItem.AmountSecondBeforeCloseSessionOnClosePoz);

                        if (DateTime.Now.TimeOfDay >= startTime.TimeOfDay && DateTime.Now.TimeOfDay < endTime.TimeOfDay)
                        {
                            for (int i = 0; i < data.FortsPositionsList.Count; i++)
                            {
                                if (data.FortsPositionsList[i].Account == item.Account && data.FortsPositionsList[i].CurrentEmptyPos != 0)
                                {
                                    cfg.SetLog("Риск-менеджер. Счет: " + item.Account + "-" + item.ClientCode + ": Фортс. Закрытие позиции перед окончанием торгов" + " Средства: " + item.Deposite + " Текущие средства: " + item.CurrentBalance + " Операция: " + (data.FortsPositionsList[i].CurrentEmptyPos > 0 ? 'S' : 'B') + " Количество: " + Math.Abs(data.FortsPositionsList[i].CurrentEmptyPos) + " Цена: " + data.GetMaxMinPrice(data.FortsPositionsList[i].Seccode, data.FortsPositionsList[i].CurrentEmptyPos > 0 ? 'B' : 'S') + " Прибыль: " + item.Full, mainWindow.ListBox_Logs);
                                    mainWindow.Terminals.SendOrder(data.FortsPositionsList[i].Account, data.FortsPositionsList[i].Account, data.FortsPositionsList[i].CurrentEmptyPos > 0 ? 'S' : 'B', data.GetMaxMinPrice(data.FortsPositionsList[i].Seccode, data.FortsPositionsList[i].CurrentEmptyPos > 0 ? 'B' : 'S'), Math.Abs(data.FortsPositionsList[i].CurrentEmptyPos), data.FortsPositionsList[i].Seccode, data.GetClasscode(data.FortsPositionsList[i].Seccode));
                                    _continue = false;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Non-main accounts only have session-end closing; their stock positions are
                    // closed by market order.
                    if (rMItem.UseCloseBeforeCloseSession)
                    {
                        // если разрешено закрывать перед клирингом
                        DateTime endTime = Convert.ToDateTime(Settings.Default.EndFortsSession);
                        DateTime startTime = Convert.ToDateTime(Settings.Default.EndFortsSession).AddSeconds(-rMItem.AmountSecondBeforeCloseSessionOnClosePoz);

                        if (DateTime.Now.TimeOfDay >= startTime.TimeOfDay && DateTime.Now.TimeOfDay < endTime.TimeOfDay)
                        {
                            for (int i = 0; i < data.EmitentLimiteList.Count; i++)
                            {
                                // Matches on both Account and ClientCode, and skips zero balances.
                                if (data.EmitentLimiteList[i].Account == item.Account && data.EmitentLimiteList[i].ClientCode == item.ClientCode && data.EmitentLimiteList[i].Balance != 0)
                                {
                                    cfg.SetLog("Риск-менеджер. Счет: " + item.Account + "-" + item.ClientCode + ": ММВБ. Закрытие позиции перед окончанием торгов" + " Средства: " + item.Deposite + " Текущие средства: " + item.CurrentBalance + " Операция: " + (data.EmitentLimiteList[i].Balance > 0 ? 'S' : 'B') + " Количество: " + (rMItem.SizeMmvb == cfg.SizeMmvbLot ? Math.Abs(data.EmitentLimiteList[i].Balance) : Math.Abs(data.EmitentLimiteList[i].Balance) / data.GetLots(data.EmitentLimiteList[i].Seccode)) + " Цена: по рынку" + " Прибыль: " + item.Full, mainWindow.ListBox_Logs);
                                    // Size is the balance as is when the size setting is in lots,
                                    // otherwise the balance divided by the lot size. Example: 100
                                    // with a lot of 10 gives 10.
                                    mainWindow.Terminals.SendMMMarket(data.EmitentLimiteList[i].Account, data.EmitentLimiteList[i].ClientCode, data.EmitentLimiteList[i].Balance > 0 ? 'S' : 'B', (rMItem.SizeMmvb == cfg.SizeMmvbLot ? Math.Abs(data.EmitentLimiteList[i].Balance) : Math.Abs(data.EmitentLimiteList[i].Balance) / data.GetLots(data.EmitentLimiteList[i].Seccode)), data.EmitentLimiteList[i].Seccode, data.GetClasscode(data.EmitentLimiteList[i].Seccode));
                                    _continue = false;
                                }
                            }
                        }

                    }
                }

                _continueTime = true;
            }
            else
            {
                _continueTime = false;
                _continue = true;
            }

            // The method returns true whatever the branches above did.
            _continue = true;
            return _continue;
        }
        
        /// <summary>
        /// Sums the volume of all deals for this account and client, then picks the commission tier
        /// whose range holds that turnover.
        /// </summary>
        public double GetComiss(RmItem rMItem, Data data)
        {
            try
            {
                double x = 0;
                double result = 0;
                for (int i = 0; i < data.DealList.Count; i++)
                {
                    if (data.DealList[i].Account == rMItem.Account && data.DealList[i].ClientCode == rMItem.ClientCode)
                        result += data.DealList[i].Volume;
                }

                // Tiers are checked in list order with a closed lower bound and an open upper
                // bound. Example: turnover 150000 with tiers [0, 100000) = 3 and [100000, 1000000)
                // = 2 returns 0.02.
                for (int i = 0; i < data.MmvbComisList.Count; i++)
                {
                    // When no tier matches, the loop returns the last tier's value on reaching it;
                    // an empty tier list returns 0.
                    if (result >= data.MmvbComisList[i].FromMonetaryTurn && result < data.MmvbComisList[i].ToMonetaryTurn)
                        return data.MmvbComisList[i].Comission / 100;
                    else if (x == 0 && i == (data.MmvbComisList.Count - 1))
                        return data.MmvbComisList[i].Comission / 100;
                }

                // Any exception also gives 0, so a failed lookup counts as no commission.
                return 0;
            }
            catch
            { return 0; }
        }

        /// <summary>
        /// добавление новой заявки в журнал сделок для дальнейшего контроля за исполнением заявки
        /// </summary>
        /// <param name="rm"></param>
        /// <param name="id"></param>
        /// <param name="seccode"></param>
        /// <param name="quantitBalance"></param>
        private void AddToTradeList(RmItem rm, int id, string seccode, int quantitBalance)
        {
            // Starts every record at the Unknown status; TestTradeList updates or removes it, and
            // CheckCancel does not close this instrument again while the record exists.
            rm.TradeList.Add(new TradesOpen()
            {
                CloseId = id,
                CloseStatusOrder = cfg.Unknown,
                CloseSeccode = seccode,
                CloseDate = System.DateTime.Now,
                CloseBalance = quantitBalance,
            });
        }

        /// <summary>
        /// Проверка журналов выполнения заявок 
        /// </summary>
        /// <param name="rm">объект риск-менеджер</param>
        private void TestTradeList(RmItem rm)
        {
            // For each close-order record, refreshes its status from the order list and removes it
            // once the position differs from the recorded balance and the order is either resolved
            // or unconfirmed for too long.
            if (rm.TradeList != null && rm.TradeList.Count > 0)
            {
                for (int i = 0; i < rm.TradeList.Count; i++)//ищем открытые заявки
                {

                    // Scans the order list backwards and overwrites on each match, so the status
                    // of the earliest matching order in the list is the one kept.
                    for (int j = data.OrderList.Count - 1; j >= 0; j--)
                    {
                        if (rm.TradeList[i].CloseId == data.OrderList[j].TID)
                        {
                            rm.TradeList[i].CloseStatusOrder = data.OrderList[j].Status;
                        }
                    }

                    // Reads the live position of the instrument for this account and client.
                    int lot = (data.GetCurPosition(rm.TradeList[i].CloseSeccode, rm.Account, rm.ClientCode));

                    // Records whose instrument position still equals the recorded balance stay
                    // untouched.
                    if (lot != rm.TradeList[i].CloseBalance)
                    {
                        // Unknown status older than 30 milliseconds, compared by time of day,
                        // removes the record.
                        if (rm.TradeList[i].CloseStatusOrder == cfg.Unknown && rm.TradeList[i].CloseDate.AddMilliseconds(30).TimeOfDay < DateTime.Now.TimeOfDay)
                        {
                            // Stepping i back after RemoveAt keeps the next record from being
                            // skipped when the list shifts down.
                            rm.TradeList.RemoveAt(i);
                            i--;

                            cfg.SetLog("Удаление инфорации о заявке на закрытие позиции: " + rm.ClientCode, mainWindow.ListBox_Logs);
                        }

                        else if (rm.TradeList[i].CloseStatusOrder != cfg.Unknown)
                        {
                            rm.TradeList.RemoveAt(i);
                            i--;

                            cfg.SetLog("Удаление инфорации о заявке на закрытие позиции: " + rm.ClientCode, mainWindow.ListBox_Logs);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// проверка реализация условий риск менеджера. Закрытие позиций, удаление заявок и стоп-заявок.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="rm"></param>
        private void CheckCancel(AccountLimiteItem item, RmItem rm)
        {
            // Refreshes the pending close records first, so positions whose records were just
            // dropped can be closed in this same call.
            TestTradeList(rm);

            // Nothing below runs once the _continue field has been set to true by an earlier
            // cancel or close.
            if (_continue == false)
            {
                try
                {
                    // The minimum-deposit message is logged once per item, through
                    // rm.MessageBlock.
                    if (item.Deposite <= rm.MinDeposit && !rm.MessageBlock)
                    {
                        cfg.SetLog("Прекращение работы по счету: " + rm.ClientCode + ". На счете осталось минимальное допустиме значение денежных средств", mainWindow.ListBox_Logs);
                        rm.MessageBlock = true;
                    }


                    //если работаем с основным срочным счетом
                    if (item.Account == item.ClientCode)
                    {

                        #region Снятие заявок

                        //если есть активные заявки
                        var ActiveOrderList = data.GetOrderList(item.Account, item.ClientCode);
                        // Each active order is logged and cancelled; OC stays false, so none is
                        // skipped.
                        if (ActiveOrderList.Count > 0)
                        {
                            bool OC = false;
                            for (int i = 0; i < ActiveOrderList.Count; i++)
                            {
                                if (!OC)
                                {
                                    cfg.SetLog("Риск-менеджер. Счет: " + item.Account + "-" + item.ClientCode + ":  ФОРТС. Снятие заявок активных заявок" + " Средства: " + item.Deposite + " Текущие средства: " + item.CurrentBalance + " Прибыль: " + item.Full + " Номер заявки: " + ActiveOrderList[i].Number + " Счет в заявке: " + ActiveOrderList[i].ClientCode, mainWindow.ListBox_Logs);
                                    CancelOrder(ActiveOrderList[i], ActiveOrderList[i].Seccode, data.GetClasscode(ActiveOrderList[i].Seccode));
                                    _continue = true;
                                }
                            }
                        }
                        //если есть активные стоп заявки
                        var ActiveStopOrderList = data.GetStopOrderList(item.Account, item.ClientCode);
                        // Active stop orders of the account are cancelled the same way, one per
                        // entry.
                        if (ActiveStopOrderList.Count > 0)
                        {
                            for (int i = 0; i < ActiveStopOrderList.Count; i++)
                            {
                                cfg.SetLog("Риск-менеджер. Счет: " + item.Account + "-" + item.ClientCode + ": ФОРТС. Снятие активных стоп заявок" + " Средства: " + item.Deposite + " Текущие средства: " + item.CurrentBalance + " Прибыль: " + item.Full + " Блокировка(Авто): " + rm.IsBlock + " Стоп-заявка №: " + ActiveStopOrderList[i].Number + " Счет в стоп-заявке: " + ActiveStopOrderList[i].ClientCode, mainWindow.ListBox_Logs);
                                CancelStopOrder(ActiveStopOrderList[i], ActiveStopOrderList[i].Seccode, data.GetClasscode(ActiveStopOrderList[i].Seccode));
                                _continue = true;
                            }
                        }
                        #endregion

                        #region Закрытие позиций

                        //для фортс счета
                        for (int i = 0; i < data.FortsPositionsList.Count; i++)
                        {
                            // Every FORTS row of this account is visited, whatever its instrument.
                            if (data.FortsPositionsList[i].Account == item.Account)
                            {
                                //определяем операцию
                                char operation = new char();
                                // Operation stays the default char for a zero position, and the
                                // check below then skips that row.
                                if (data.FortsPositionsList[i].CurrentEmptyPos > 0)
                                    operation = 'S';
                                if (data.FortsPositionsList[i].CurrentEmptyPos < 0)
                                    operation = 'B';

                                // проверка журнала исполения заявок. не обрабатываем инструменты, выбранные из этого журнала, ждем исполнения заявки
                                if (rm.TradeList.Count(a => a.CloseSeccode == data.FortsPositionsList[i].Seccode) == 0)
                                {
                                    // Holds the transaction ID returned by SendOrder, which
                                    // becomes the key that TestTradeList matches against order
                                    // TIDs.
                                    int ID = 0;
                                    // если есть позиция, то закрываем ее
                                    if (operation != new char() && data.FortsPositionsList[i].CurrentEmptyPos != 0)
                                    {
                                        // The logged contract count divides the position by the
                                        // lot size, while the order itself uses the full absolute
                                        // position.
                                        cfg.SetLog("Риск-менеджер. Счет: " + item.Account + "-" + item.ClientCode + ": ФОРТС. Закрытие позиций" + " Средства: " + item.Deposite + " Текущие средства: " + item.CurrentBalance + " Операция: " + operation + " Количество контрактов: " + Math.Abs(data.FortsPositionsList[i].CurrentEmptyPos) / data.GetLots(data.FortsPositionsList[i].Seccode) + " Цена: По рынку" + " Прибыль: " + item.Full, mainWindow.ListBox_Logs);
                                        // Limit order at the extreme opposite price, with the
                                        // account used as the client code too.
                                        ID = mainWindow.Terminals.SendOrder(data.FortsPositionsList[i].Account, data.FortsPositionsList[i].Account, operation, data.GetMaxMinPrice(data.FortsPositionsList[i].Seccode, operation == 'S' ? 'B' : 'S'), Math.Abs(data.FortsPositionsList[i].CurrentEmptyPos), data.FortsPositionsList[i].Seccode, data.GetClasscode(data.FortsPositionsList[i].Seccode));

                                        // The shared position is zeroed right away, before any
                                        // fill, so the recorded close balance is 0.
                                        data.FortsPositionsList[i].CurrentEmptyPos = 0;
                                        _continue = true;
                                            
                                        // Recording the close blocks a repeat close of this
                                        // instrument until TestTradeList removes the record.
                                        AddToTradeList(rm, ID, data.FortsPositionsList[i].Seccode, data.FortsPositionsList[i].CurrentEmptyPos);
                                    }
                                }
                            }
                        }

                        #endregion
                    }

                    //для ммвб счета
                    else
                    {
                        #region Закрытие позиций
                        //для ммвб счета
                        for (int i = 0; i < data.EmitentLimiteList.Count; i++)
                        {
                            // Stock rows are matched on both Account and ClientCode.
                            if (data.EmitentLimiteList[i].Account == item.Account && data.EmitentLimiteList[i].ClientCode == item.ClientCode)

                            {
                                //определяем операцию
                                char operation = new char();
                                if (data.EmitentLimiteList[i].Balance > 0)
                                    operation = 'S';
                                if (data.EmitentLimiteList[i].Balance < 0)
                                    operation = 'B';


                                // проверка журнала исполения заявок. не обрабатываем инструменты, выбранные из этого журнала, ждем исполнения заявки
                                if (rm.TradeList.Count(a => a.CloseSeccode == data.EmitentLimiteList[i].Seccode) == 0)
                                {
                                    // ID stays 0 on this branch, since SendMMMarket's result is
                                    // not kept.
                                    int ID = 0;
                                    // если есть позиция, то закрываем ее
                                    if (operation != new char() && data.EmitentLimiteList[i].Balance != 0)
                                    {
                                        cfg.SetLog("Риск-менеджер. Счет: " + item.Account + "-" + item.ClientCode + ": ММВБ. Закрытие позиции. Средства: " + item.Deposite + " Текущие средства: " + item.CurrentBalance + " Прибыль: " + item.Full, mainWindow.ListBox_Logs);
                                        // Market order sized in lots or divided by the lot size,
                                        // the same rule as in TimeClose.
                                        mainWindow.Terminals.SendMMMarket(data.EmitentLimiteList[i].Account, data.EmitentLimiteList[i].ClientCode, operation, (rm.SizeMmvb == cfg.SizeMmvbLot ? Math.Abs(data.EmitentLimiteList[i].Balance) : Math.Abs(data.EmitentLimiteList[i].Balance) / data.GetLots(data.EmitentLimiteList[i].Seccode)), data.EmitentLimiteList[i].Seccode, data.GetClasscode(data.EmitentLimiteList[i].Seccode));
                                        // Records the current balance, which the shared data still
                                        // holds because this branch does not zero it.
                                        AddToTradeList(rm, ID, data.EmitentLimiteList[i].Seccode, data.EmitentLimiteList[i].Balance);
                                    }
                                }
                            }
                        }
                        #endregion

                        #region Снятие заявок и стоп-заявок
                        // Only stop orders whose status equals cfg.Active on this trade account
                        // and client are cancelled.
                        var stopOrderList = data.StopOrderList.Where(a => a.TradeAccount == item.Account && a.ClientCode == item.ClientCode && a.Status == cfg.Active).ToList();
                        if (stopOrderList.Count > 0)
                        {
                            for (int j = 0; j < stopOrderList.Count; j++)
                            {
                                cfg.SetLog("Риск-менеджер. Счет: " + item.Account + "-" + item.ClientCode + ": ММВБ. Снятие стоп заявок. Средства: " + item.Deposite + " Текущие средства: " + item.CurrentBalance + " Прибыль: " + item.Full, mainWindow.ListBox_Logs);
                                CancelStopOrder(stopOrderList[j], stopOrderList[j].Seccode, data.GetClasscode(stopOrderList[j].Seccode));
                            }
                        }

                        // Same filter for ordinary orders, matched on Account rather than
                        // TradeAccount.
                        var orderList = data.OrderList.Where(a => a.Account == item.Account && a.ClientCode == item.ClientCode && a.Status == cfg.Active).ToList();
                        if (orderList.Count > 0)
                        {
                            for (int j = 0; j < orderList.Count; j++)
                            {
                                cfg.SetLog("Риск-менеджер. Счет: " + item.Account + "-" + item.ClientCode + ": ММВБ. Снятие заявок. Средства: " + item.Deposite + " Текущие средства: " + item.CurrentBalance + " Прибыль: " + item.Full, mainWindow.ListBox_Logs);
                                CancelOrder(orderList[j], orderList[j].Seccode, data.GetClasscode(orderList[j].Seccode));
                            }
                        }
                        #endregion
                    }
                }
                catch (Exception ex)
                {
                    cfg.SetLog(ex.Message, MainWindow.StaticRiskMan.ListBox_Logs, GetType(), System.Reflection.MethodBase.GetCurrentMethod());
                }
            }
        }

        /// <summary>
        /// Returns the planned position of the first limit row for the account whose type is not
        /// the cash-collateral type, or 0 when there is none.
        /// </summary>
        private double GetPlanPos(System.Collections.ObjectModel.ObservableCollection<LimitByAccountModel> observableCollection, AccountLimiteItem ac)
        {
            for (int i = 0; i < observableCollection.Count; i++)
            {
                if (observableCollection[i].Account == ac.Account && observableCollection[i].TypeLimit != cfg.ZalogMoney)
                {
                    return observableCollection[i].PlanEmptyPosition;
                }

            }
            return 0;
        }

        /// <summary>
        /// When the current-parameters table is empty, restarts the DDE feed and clears the data at
        /// most once per timeMessageReapeat (one minute).
        /// </summary>
        private void IsParam()
        {
            try
            {
                if (data.CurrentList.Count == 0)
                {
                    // The time stamp is updated before the restart, so a failing restart is not
                    // retried until another minute has passed.
                    if (LastTimeMessage + this.timeMessageReapeat < DateTime.Now)
                    {
                        LastTimeMessage = DateTime.Now;
                        try
                        {
                            // Order matters: DDE is stopped before the data is cleared and started
                            // again afterwards.
                            QuikIntegration.dde.QuikUtil.StopDDE();
                            data.Clear();
                            QuikIntegration.dde.QuikUtil.StartDDE();
                        }
                        catch(Exception ex)
                        {
                            // A restart failure is shown in a dialog; any other exception in this
                            // method is swallowed by the outer catch.
                            new RiskMan.Views.Dialogs.DialogOkCancel(ex.ToString(), "Данные по ДДЕ из таблицы текущих параметров не поступают в РМ"); 
                        }
                        
                    }
                }
            }
            catch (Exception)
            { 
            }
        }


        /// <summary>
        /// Main account: the first limit row for the account supplies the open-position limit; when
        /// that value is 0, the portfolio entry money of the matching SrochAccount is used instead.
        /// </summary>
        public double GetLimitOpenPos(AccountLimiteItem item)
        {
            if (item.Account == item.ClientCode)
            {

                var limitQuery = data.LimitebyAccount.Where(a => a.Account == item.Account).ToList();

                for (int i = 0; i < limitQuery.Count; i++)
                {
                    // A zero limit with no matching portfolio row moves on to the next limit row
                    // instead of returning.
                    if (limitQuery[i].LimitOpenPosition == 0)
                    {
                        for (int j = 0; j < data.Portfel.Count; j++)
                        {

                            if (data.Portfel[j].SrochAccount == item.ClientCode)
                            {
                                return data.Portfel[j].EnterSredstva;//вход в позицию + прибыл убыток по позиции
                            }

                        }
                    }
                    else
                    {
                        return limitQuery[i].LimitOpenPosition;
                    }
                }
            }
            else
            {
                // Non-main accounts read the entry money of the portfolio row whose CodeClient
                // matches.
                for (int j = 0; j < data.Portfel.Count; j++)
                {
                    if (data.Portfel[j].CodeClient == item.ClientCode)
                    {
                        return data.Portfel[j].EnterSredstva;//вход в позицию + прибыл убыток по позиции
                    }

                }
            }

            // 0 when nothing matches, which then feeds the balance formulas in Start as a zero
            // base.
            return 0;
        }

        /// <summary>
        /// Base balance by entry mode: "Обычный" gives the bare limit, the trailing modes add
        /// variation margin and income; any other mode returns 0.
        /// </summary>
        private double GetBalance(RmItem item)
        {
            if (item.Account == item.ClientCode)
            {
                var limitQuery = data.LimitebyAccount.Where(a => a.Account == item.Account).ToList();
                // Portfolio entry money takes priority over the limit rows when it is non-zero.
                var clientLimit = GetEnterSredstva(item);
                if (clientLimit == 0)
                {
                    // Each loop here returns on its first pass, so only the first limit row for
                    // the account is used and an empty list falls through to 0.
                    if (item.TypeEnterLimite == "Обычный")
                    {
                        for (int i = 0; i < limitQuery.Count; i++)
                        {
                            return limitQuery[i].LimitOpenPosition;
                        }
                    }
                    // Example: limit 100000, VM 300, income 500 gives 100800 in the trailing
                    // modes.
                    if (item.TypeEnterLimite == "Трейлинг профит" || item.TypeEnterLimite == cfg.TypeEnterLimitRmDealTrallingProfit)

                        for (int i = 0; i < limitQuery.Count; i++)
                        {
                            return limitQuery[i].LimitOpenPosition + limitQuery[i].VariableMarga + limitQuery[i].Dohod;
                        }

                }
                else
                {
                    // With non-zero portfolio money, "Обычный" still returns 0 when the account
                    // has no limit rows, since the return sits inside the loop.
                    if (item.TypeEnterLimite == "Обычный")
                    {
                        for (int i = 0; i < limitQuery.Count; i++)
                        {
                            return clientLimit;
                        }
                    }
                    if (item.TypeEnterLimite == "Трейлинг профит" || item.TypeEnterLimite == cfg.TypeEnterLimitRmDealTrallingProfit)

                        for (int i = 0; i < limitQuery.Count; i++)
                        {
                            return clientLimit + limitQuery[i].VariableMarga + limitQuery[i].Dohod;
                        }
                }
            }
            else
            {
                // Non-main accounts read the portfolio row by CodeClient; the trailing modes add
                // that row's ProfitLoss.
                if (item.TypeEnterLimite == "Обычный")
                {
                    for (int j = 0; j < data.Portfel.Count; j++)
                    {
                        if (data.Portfel[j].CodeClient == item.ClientCode)
                        {
                            return data.Portfel[j].EnterSredstva;//вход в позицию + прибыл убыток по позиции
                        }

                    }
                }
                if (item.TypeEnterLimite == "Трейлинг профит" || item.TypeEnterLimite == cfg.TypeEnterLimitRmDealTrallingProfit)
                {
                    for (int j = 0; j < data.Portfel.Count; j++)
                    {
                        if (data.Portfel[j].CodeClient == item.ClientCode)
                        {
                            return data.Portfel[j].EnterSredstva + data.Portfel[j].ProfitLoss;
                        }
                    }
                }
            }

            return 0;
        }

        private double GetEnterSredstva(RmItem item)
        {
            // Returns the entry money of the first portfolio row whose SrochAccount equals the
            // item's Account, or 0 when there is none.
            var x = data.Portfel.Where(a => a.SrochAccount == item.Account).ToList();
            for (int i = 0; i < x.Count; i++)
            {
                return x[i].EnterSredstva;

            }
            return 0;
        }

        /// <summary>
        /// Изменения статуса заявки
        /// </summary>
        /// <param name="ID">ID заявки</param>
        /// <returns></returns>
        private string ChangeStatusOrder(int ID, string _Account, string _ClientCode)
        {
            // Defaults to "unknown" when the ID is not found, which keeps the caller waiting until
            // its 10-second timeout.
            string status = "unknown";

            var x = mainWindow._dataProvider.GetOrderListAll(_Account, _ClientCode);

            // On duplicate TIDs the last match in the list wins.
            foreach (OrderModel item in x)
            {
                if (item.TID == ID)
                {
                    status = item.Status;
                }
            }
            return status;
        }

        /// <summary>
        /// True when any shared entry has the same client code; Account is not compared here.
        /// </summary>
        public bool IsList(AccountLimiteItem item)
        {
            bool list = false;
            for (int i = 0; i < data.ACLimiteItems.Count; i++)
            {
                if (data.ACLimiteItems[i].ClientCode == item.ClientCode)
                {
                    list = true;
                }
            }
            return list;
        }

        private void GetList(AccountLimiteItem item)
        {
            for (int i = 0; i < data.ACLimiteItems.Count; i++)
            {
                if (data.ACLimiteItems[i].ClientCode == item.ClientCode)
                {
                    item = data.ACLimiteItems[i];
                }
            }
        }

        /// <summary>
        /// Replaces every entry that matches both client code and account, and appends the item
        /// when none matches.
        /// </summary>
        private void UpdateList(AccountLimiteItem item)
        {
            bool chek = false;
            for (int i = 0; i < data.ACLimiteItems.Count; i++)
            {
                if (data.ACLimiteItems[i].ClientCode == item.ClientCode && data.ACLimiteItems[i].Account == item.Account)
                {
                    chek = true;
                    data.ACLimiteItems[i] = item;
                }
            }
            if (!chek)
            {
                data.ACLimiteItems.Add(item);
            }
        }

        /// <summary>
        /// Copies Deposite from the first entry with the same client code and returns the item
        /// passed in; returns null when no entry matches.
        /// </summary>
        private AccountLimiteItem GetRow(AccountLimiteItem item)
        {
            for (int i = 0; i < data.ACLimiteItems.Count; i++)
            {
                if (data.ACLimiteItems[i].ClientCode == item.ClientCode)
                {
                    item.Deposite = data.ACLimiteItems[i].Deposite;
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Routes the order to the terminal whose index matches the position of a QuikItem holding
        /// a Trade with this account and client code; indexes above 9 are not handled.
        /// </summary>
        public void SendOrder(char operation, double price, int lot, string seccode, string classcode, string account, string clientcode)
        {
            int i = 0;
            foreach (QuikItem item in mainWindow._dataProvider.T2QItems)
            {
                foreach (Trade trade in item.TradeList)
                {
                    // Only the part of clientcode before the first '/' is compared, so clientcode
                    // must contain '/', otherwise Substring receives -1 and throws.
                    if (trade.Account == account && trade.ClientCode == clientcode.Substring(0, clientcode.IndexOf('/')))
                    {
                        // One order is sent for each matching Trade entry, so two matching entries
                        // in the same QuikItem send it twice.
                        if (i == 0)
                            mainWindow.Terminals.TransQuikItems_0.SendOrder(operation, price, lot, seccode, classcode, account, clientcode);
                        if (i == 1)
                            mainWindow.Terminals.TransQuikItems_1.SendOrder(operation, price, lot, seccode, classcode, account, clientcode);
                        if (i == 2)
                            mainWindow.Terminals.TransQuikItems_2.SendOrder(operation, price, lot, seccode, classcode, account, clientcode);
                        if (i == 3)
                            mainWindow.Terminals.TransQuikItems_3.SendOrder(operation, price, lot, seccode, classcode, account, clientcode);
                        if (i == 4)
                            mainWindow.Terminals.TransQuikItems_4.SendOrder(operation, price, lot, seccode, classcode, account, clientcode);
                        if (i == 5)
                            mainWindow.Terminals.TransQuikItems_5.SendOrder(operation, price, lot, seccode, classcode, account, clientcode);
                        if (i == 6)
                            mainWindow.Terminals.TransQuikItems_6.SendOrder(operation, price, lot, seccode, classcode, account, clientcode);
                        if (i == 7)
                            mainWindow.Terminals.TransQuikItems_7.SendOrder(operation, price, lot, seccode, classcode, account, clientcode);
                        if (i == 8)
                            mainWindow.Terminals.TransQuikItems_8.SendOrder(operation, price, lot, seccode, classcode, account, clientcode);
                        if (i == 9)
                            mainWindow.Terminals.TransQuikItems_9.SendOrder(operation, price, lot, seccode, classcode, account, clientcode);
                    }

                }
                // The index advances once per QuikItem, not per Trade, so it identifies the
                // terminal.
                i++;
            }
        }

        private void CancelStopOrder(StopOrderModel orderModel, string seccode, string classcode)
        {
            int i = 0;
            foreach (QuikItem item in mainWindow._dataProvider.T2QItems)
            {
                foreach (Trade trade in item.TradeList)
                {
                    // Matches the stop order's TradeAccount and ClientCode exactly, with no '/'
                    // stripping.
                    if (trade.Account == orderModel.TradeAccount && trade.ClientCode == orderModel.ClientCode)
                    {
                        if (i == 0)
                            mainWindow.Terminals.TransQuikItems_0.CancelStopOrder(orderModel.Number, seccode, classcode, orderModel.TradeAccount, orderModel.ClientCode);
                        if (i == 1)
                            mainWindow.Terminals.TransQuikItems_1.CancelStopOrder(orderModel.Number, seccode, classcode, orderModel.TradeAccount, orderModel.ClientCode);
                        if (i == 2)
                            mainWindow.Terminals.TransQuikItems_2.CancelStopOrder(orderModel.Number, seccode, classcode, orderModel.TradeAccount, orderModel.ClientCode);
                        if (i == 3)
                            mainWindow.Terminals.TransQuikItems_3.CancelStopOrder(orderModel.Number, seccode, classcode, orderModel.TradeAccount, orderModel.ClientCode);
                        if (i == 4)
                            mainWindow.Terminals.TransQuikItems_4.CancelStopOrder(orderModel.Number, seccode, classcode, orderModel.TradeAccount, orderModel.ClientCode);
                        if (i == 5)
                            mainWindow.Terminals.TransQuikItems_5.CancelStopOrder(orderModel.Number, seccode, classcode, orderModel.TradeAccount, orderModel.ClientCode);
                        if (i == 6)
                            mainWindow.Terminals.TransQuikItems_6.CancelStopOrder(orderModel.Number, seccode, classcode, orderModel.TradeAccount, orderModel.ClientCode);
                        if (i == 7)
                            mainWindow.Terminals.TransQuikItems_7.CancelStopOrder(orderModel.Number, seccode, classcode, orderModel.TradeAccount, orderModel.ClientCode);
                        if (i == 8)
                            mainWindow.Terminals.TransQuikItems_8.CancelStopOrder(orderModel.Number, seccode, classcode, orderModel.TradeAccount, orderModel.ClientCode);
                        if (i == 9)
                            mainWindow.Terminals.TransQuikItems_9.CancelStopOrder(orderModel.Number, seccode, classcode, orderModel.TradeAccount, orderModel.ClientCode);
                    }

                }
                i++;
            }
        }

        private void CancelOrder(RiskMan.Models.OrderModel orderModel, string seccode, string classcode)
        {
            int i = 0;
            foreach (QuikItem item in mainWindow._dataProvider.T2QItems)
            {
                foreach (Trade trade in item.TradeList)
                {
                    // Same routing for ordinary orders; the cancel call passes only the order
                    // number, instrument and class.
                    if (trade.Account == orderModel.Account && trade.ClientCode == orderModel.ClientCode)
                    {
                        if (i == 0)
                            mainWindow.Terminals.TransQuikItems_0.CancelOrder(orderModel.Number, seccode, classcode);
                        if (i == 1)
                            mainWindow.Terminals.TransQuikItems_1.CancelOrder(orderModel.Number, seccode, classcode);
                        if (i == 2)
                            mainWindow.Terminals.TransQuikItems_2.CancelOrder(orderModel.Number, seccode, classcode);
                        if (i == 3)
                            mainWindow.Terminals.TransQuikItems_3.CancelOrder(orderModel.Number, seccode, classcode);
                        if (i == 4)
                            mainWindow.Terminals.TransQuikItems_4.CancelOrder(orderModel.Number, seccode, classcode);
                        if (i == 5)
                            mainWindow.Terminals.TransQuikItems_5.CancelOrder(orderModel.Number, seccode, classcode);
                        if (i == 6)
                            mainWindow.Terminals.TransQuikItems_6.CancelOrder(orderModel.Number, seccode, classcode);
                        if (i == 7)
                            mainWindow.Terminals.TransQuikItems_7.CancelOrder(orderModel.Number, seccode, classcode);
                        if (i == 8)
                            mainWindow.Terminals.TransQuikItems_8.CancelOrder(orderModel.Number, seccode, classcode);
                        if (i == 9)
                            mainWindow.Terminals.TransQuikItems_9.CancelOrder(orderModel.Number, seccode, classcode);
                    }

                }
                i++;
            }
        }

        private void CloseMarket(PositionToClientAccountModel positionToClientAccountModel, AccountLimiteItem item, int lot)
        {
            // Both values stay 'r' for a zero position and are passed on unchanged.
            char operation = 'r';
            char priceOperation = 'r';
            if (positionToClientAccountModel.CurrentEmptyPos > 0)
            {
                operation = 'S';
                priceOperation = 'B';
            }
            if (positionToClientAccountModel.CurrentEmptyPos < 0)
            {
                operation = 'B';
                priceOperation = 'S';
            }
            // Same index-based terminal routing as SendOrder, with one market order per matching
            // Trade entry.
            int i = 0;
            foreach (QuikItem quikItem in mainWindow._dataProvider.T2QItems)
            {
                foreach (Trade trade in quikItem.TradeList)
                {
                    if (trade.Account == item.Account && trade.ClientCode == item.ClientCode)
                    {
                        // The price comes from the side opposite the operation, and the client
                        // code is sent with the suffix "//RiskMan".
                        if (i == 0)
                            mainWindow.Terminals.TransQuikItems_0.Market(operation, data.GetMaxMinPrice(positionToClientAccountModel.Seccode, priceOperation), data.GetClasscode(positionToClientAccountModel.Seccode), positionToClientAccountModel.Seccode, Math.Abs(lot), item.Account, item.ClientCode + "//RiskMan");
                        if (i == 1)
                            mainWindow.Terminals.TransQuikItems_1.Market(operation, data.GetMaxMinPrice(positionToClientAccountModel.Seccode, priceOperation), data.GetClasscode(positionToClientAccountModel.Seccode), positionToClientAccountModel.Seccode, Math.Abs(lot), item.Account, item.ClientCode + "//RiskMan");
                        if (i == 2)
                            mainWindow.Terminals.TransQuikItems_2.Market(operation, data.GetMaxMinPrice(positionToClientAccountModel.Seccode, priceOperation), data.GetClasscode(positionToClientAccountModel.Seccode), positionToClientAccountModel.Seccode, Math.Abs(lot), item.Account, item.ClientCode + "//RiskMan");
                        if (i == 3)
                            mainWindow.Terminals.TransQuikItems_3.Market(operation, data.GetMaxMinPrice(positionToClientAccountModel.Seccode, priceOperation), data.GetClasscode(positionToClientAccountModel.Seccode), positionToClientAccountModel.Seccode, Math.Abs(lot), item.Account, item.ClientCode + "//RiskMan");
                        if (i == 4)
                            mainWindow.Terminals.TransQuikItems_4.Market(operation, data.GetMaxMinPrice(positionToClientAccountModel.Seccode, priceOperation), data.GetClasscode(positionToClientAccountModel.Seccode), positionToClientAccountModel.Seccode, Math.Abs(lot), item.Account, item.ClientCode + "//RiskMan");
                        if (i == 5)
                            mainWindow.Terminals.TransQuikItems_5.Market(operation, data.GetMaxMinPrice(positionToClientAccountModel.Seccode, priceOperation), data.GetClasscode(positionToClientAccountModel.Seccode), positionToClientAccountModel.Seccode, Math.Abs(lot), item.Account, item.ClientCode + "//RiskMan");
                        if (i == 6)
                            mainWindow.Terminals.TransQuikItems_6.Market(operation, data.GetMaxMinPrice(positionToClientAccountModel.Seccode, priceOperation), data.GetClasscode(positionToClientAccountModel.Seccode), positionToClientAccountModel.Seccode, Math.Abs(lot), item.Account, item.ClientCode + "//RiskMan");
                        if (i == 7)
                            mainWindow.Terminals.TransQuikItems_7.Market(operation, data.GetMaxMinPrice(positionToClientAccountModel.Seccode, priceOperation), data.GetClasscode(positionToClientAccountModel.Seccode), positionToClientAccountModel.Seccode, Math.Abs(lot), item.Account, item.ClientCode + "//RiskMan");
                        if (i == 8)
                            mainWindow.Terminals.TransQuikItems_8.Market(operation, data.GetMaxMinPrice(positionToClientAccountModel.Seccode, priceOperation), data.GetClasscode(positionToClientAccountModel.Seccode), positionToClientAccountModel.Seccode, Math.Abs(lot), item.Account, item.ClientCode + "//RiskMan");
                        if (i == 9)
                            mainWindow.Terminals.TransQuikItems_9.Market(operation, data.GetMaxMinPrice(positionToClientAccountModel.Seccode, priceOperation), data.GetClasscode(positionToClientAccountModel.Seccode), positionToClientAccountModel.Seccode, Math.Abs(lot), item.Account, item.ClientCode + "//RiskMan");
                    }

                }
                i++;
            }
        }
    }
}
