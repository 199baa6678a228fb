/*
 * Manages up to ten QUIK terminal connections, one for each entry in the shared Data.T2QItems
 * list, and routes order operations to the right one. Connects builds a terminal object for each
 * list position 0 to 9 in its own typed field, subscribes to its events and connects it to the
 * entry's Path. Disconnect tears these objects down and nulls the fields. Each order method finds
 * the first QuikItem whose TradeList holds a Trade with the given account and client code, then
 * forwards the call to the terminal at that item's list position. Connects must run first, and
 * T2QItems must keep the same order afterwards, because the list index is the only link between an
 * item and its terminal.
 */
using System;
using System.Windows.Controls;
using RiskMan.DataClass;
using RiskMan.DataClass.Models;

namespace RiskMan.Providers.QuikIO
{
    /// <summary>
    /// Terminal events are republished through the OnTerminals* raisers inherited from
    /// TerminalsEventHandlers, so subscribers listen to this single object instead of ten
    /// terminals.
    /// </summary>
    public class QuikTerminals : TerminalsEventHandlers
    {
        /// <summary>
        /// The shared model whose T2QItems list drives both slot creation in Connects and account
        /// routing in every order method. The same instance is also handed to each terminal
        /// constructor.
        /// </summary>
        private Data data;

        /// <summary>
        /// Slot N holds the terminal built for T2QItems[N]. Each slot is null before Connects
        /// reaches that index and again after Disconnect. Each slot has its own QuikTerminal_N
        /// type, so the slots cannot be stored in one array.
        /// </summary>
        public QuikTerminal_0 TransQuikItems_0;
        public QuikTerminal_1 TransQuikItems_1;
        public QuikTerminal_2 TransQuikItems_2;
        public QuikTerminal_3 TransQuikItems_3;
        public QuikTerminal_4 TransQuikItems_4;
        public QuikTerminal_5 TransQuikItems_5;
        public QuikTerminal_6 TransQuikItems_6;
        public QuikTerminal_7 TransQuikItems_7;
        public QuikTerminal_8 TransQuikItems_8;
        public QuikTerminal_9 TransQuikItems_9;

        /// <summary>
        /// Only stores the model and creates no terminals. Until Connects runs, CountConnected
        /// returns 0, and any routed order call meets a null slot and falls into its catch.
        /// </summary>
        public QuikTerminals(Data data)
        {
            this.data = data;
        }

        /// <summary>
        /// Handler attached to OnStatusChanged of every slot. It passes the message, terminal name,
        /// connection flag and sender through unchanged, so listeners tell terminals apart by name
        /// or sender.
        /// </summary>
        public void OnStatusChanged(string msgError, string name, bool isConnect, object sender)
        {
            OnTerminalsConnChanged(msgError, name, isConnect, sender);
        }

        /// <summary>
        /// Counts slots that exist and report IsConnected. The result is always in the range 0 to
        /// 10, and null slots are skipped, not treated as errors. Example: with slots 0 and 2
        /// created, slot 0 connected and slot 2 disconnected, the result is 1.
        /// </summary>
        public int CountConnected()
        {
            int result = 0;
            if(TransQuikItems_0 != null && TransQuikItems_0.IsConnected)
            {
                result++;
            }
            if(TransQuikItems_1 != null && TransQuikItems_1.IsConnected)
            {
                result++;
            }
            if(TransQuikItems_2 != null && TransQuikItems_2.IsConnected)
            {
                result++;
            }
            if(TransQuikItems_3 != null && TransQuikItems_3.IsConnected)
            {
                result++;
            }
            if(TransQuikItems_4 != null && TransQuikItems_4.IsConnected)
            {
                result++;
            }
            if(TransQuikItems_5 != null && TransQuikItems_5.IsConnected)
            {
                result++;
            }
            if(TransQuikItems_6 != null && TransQuikItems_6.IsConnected)
            {
                result++;
            }
            if(TransQuikItems_7 != null && TransQuikItems_7.IsConnected)
            {
                result++;
            }
            if(TransQuikItems_8 != null && TransQuikItems_8.IsConnected)
            {
                result++;
            }
            if(TransQuikItems_9 != null && TransQuikItems_9.IsConnected)
            {
                result++;
            }
            return result;
        }

        /// <summary>
        /// Handler for OnStatusTrans on every slot. It forwards the transaction error, transaction
        /// id, order number and message to OnTerminalsTrastation without change.
        /// </summary>
        public void OnStatusTrans(object error, int tid, double orderId, string msgError)
        {
            OnTerminalsTrastation(error, tid, orderId, msgError);
        }

        /// <summary>
        /// Same as OnStatusTrans but with the account attached. In Connects only slot 0 subscribes
        /// this handler, so account-tagged replies arrive here only from the first terminal.
        /// </summary>
        public void OnStatusTransAcc(object error, int tid, double orderId, string msgError, string acc)
        {
            OnTerminalsTranstationAcc(error, tid, orderId, msgError, acc);
        }

        /// <summary>
        /// Returns false only when an exception escapes construction, subscription or Connect. A
        /// terminal that fails to connect without throwing still counts as success here, and its
        /// state is reported later through OnStatusChanged.
        /// </summary>
        public bool Connects(ListBox listBox)
        {
            bool result = true;
            try
            {
                // The index doubles as the slot number. Entries at position 10 or beyond match no
                // branch and are skipped without error. For example, 12 configured items yield at
                // most 10 terminals.
                for(int i = 0; i < data.T2QItems.Count; i++)
                {
                    if(i == 0)
                    {
                        // A new object replaces whatever the slot held; this method does not
                        // disconnect a previous instance. Events are attached before Connect so
                        // that a status event raised during Connect already has a handler.
                        TransQuikItems_0 = new QuikTerminal_0(data.T2QItems[i].Name, data);
                        TransQuikItems_0.OnStatusChanged += OnStatusChanged;
                        TransQuikItems_0.OnStatusTrans += OnStatusTrans;
                        // This subscription exists only for slot 0; slots 1 to 9 wire just
                        // OnStatusChanged and OnStatusTrans.
                        TransQuikItems_0.OnStatusTransAcc += OnStatusTransAcc;
                        TransQuikItems_0.Connect(data.T2QItems[i].Path);
                    }
                    if(i == 1)
                    {
                        // Same pattern as slot 0 minus the account-tagged event. The item's Name
                        // is used for the terminal and its Path for the connection.
                        TransQuikItems_1 = new QuikTerminal_1(data.T2QItems[i].Name, data);
                        TransQuikItems_1.OnStatusChanged += OnStatusChanged;
                        TransQuikItems_1.OnStatusTrans += OnStatusTrans;
                        TransQuikItems_1.Connect(data.T2QItems[i].Path);
                    }
                    if(i == 2)
                    {
                        TransQuikItems_2 = new QuikTerminal_2(data.T2QItems[i].Name, data);
                        TransQuikItems_2.OnStatusChanged += OnStatusChanged;
                        TransQuikItems_2.OnStatusTrans += OnStatusTrans;
                        TransQuikItems_2.Connect(data.T2QItems[i].Path);
                    }
                    if(i == 3)
                    {
                        TransQuikItems_3 = new QuikTerminal_3(data.T2QItems[i].Name, data);
                        TransQuikItems_3.OnStatusChanged += OnStatusChanged;
                        TransQuikItems_3.OnStatusTrans += OnStatusTrans;
                        TransQuikItems_3.Connect(data.T2QItems[i].Path);
                    }
                    if(i == 4)
                    {
                        TransQuikItems_4 = new QuikTerminal_4(data.T2QItems[i].Name, data);
                        TransQuikItems_4.OnStatusChanged += OnStatusChanged;
                        TransQuikItems_4.OnStatusTrans += OnStatusTrans;
                        TransQuikItems_4.Connect(data.T2QItems[i].Path);
                    }
                    if(i == 5)
                    {
                        TransQuikItems_5 = new QuikTerminal_5(data.T2QItems[i].Name, data);
                        TransQuikItems_5.OnStatusChanged += OnStatusChanged;
                        TransQuikItems_5.OnStatusTrans += OnStatusTrans;
                        TransQuikItems_5.Connect(data.T2QItems[i].Path);
                    }
                    if(i == 6)
                    {
                        TransQuikItems_6 = new QuikTerminal_6(data.T2QItems[i].Name, data);
                        TransQuikItems_6.OnStatusChanged += OnStatusChanged;
                        TransQuikItems_6.OnStatusTrans += OnStatusTrans;
                        TransQuikItems_6.Connect(data.T2QItems[i].Path);
                    }
                    if(i == 7)
                    {
                        TransQuikItems_7 = new QuikTerminal_7(data.T2QItems[i].Name, data);
                        TransQuikItems_7.OnStatusChanged += OnStatusChanged;
                        TransQuikItems_7.OnStatusTrans += OnStatusTrans;
                        TransQuikItems_7.Connect(data.T2QItems[i].Path);
                    }
                    if(i == 8)
                    {
                        TransQuikItems_8 = new QuikTerminal_8(data.T2QItems[i].Name, data);
                        TransQuikItems_8.OnStatusChanged += OnStatusChanged;
                        TransQuikItems_8.OnStatusTrans += OnStatusTrans;
                        TransQuikItems_8.Connect(data.T2QItems[i].Path);
                    }
                    if(i == 9)
                    {
                        TransQuikItems_9 = new QuikTerminal_9(data.T2QItems[i].Name, data);
                        TransQuikItems_9.OnStatusChanged += OnStatusChanged;
                        TransQuikItems_9.OnStatusTrans += OnStatusTrans;
                        TransQuikItems_9.Connect(data.T2QItems[i].Path);
                    }
                }
            }
            catch(Exception ex)
            {
                Config.cfg.SetLog(string.Format("{0} :    {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ToString()), this.GetType(), System.Reflection.MethodBase.GetCurrentMethod());
                // The exception text and method name are logged before reporting failure, so the
                // caller sees only the boolean.
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Walks slots 0 to 9 in order. It calls Disconnect only on connected slots but nulls every
        /// non-null slot, so a later CountConnected returns 0 after a clean run.
        /// </summary>
        public bool Disconnect()
        {
            try
            {
                if(TransQuikItems_0 != null)
                {
                    // The IsConnected check avoids disconnecting a terminal that never connected
                    // or already dropped. Nulling the slot happens either way.
                    if(TransQuikItems_0.IsConnected) TransQuikItems_0.Disconnect();
                    TransQuikItems_0 = null;
                }
                if(TransQuikItems_1 != null)
                {
                    if(TransQuikItems_1.IsConnected) TransQuikItems_1.Disconnect();
                    TransQuikItems_1 = null;
                }
                if(TransQuikItems_2 != null)
                {
                    if(TransQuikItems_2.IsConnected) TransQuikItems_2.Disconnect();
                    TransQuikItems_2 = null;
                }
                if(TransQuikItems_3 != null)
                {
                    if(TransQuikItems_3.IsConnected) TransQuikItems_3.Disconnect();
                    TransQuikItems_3 = null;
                }
                if(TransQuikItems_4 != null)
                {
                    if(TransQuikItems_4.IsConnected) TransQuikItems_4.Disconnect();
                    TransQuikItems_4 = null;
                }
                if(TransQuikItems_5 != null)
                {
                    if(TransQuikItems_5.IsConnected) TransQuikItems_5.Disconnect();
                    TransQuikItems_5 = null;
                }
                if(TransQuikItems_6 != null)
                {
                    if(TransQuikItems_6.IsConnected) TransQuikItems_6.Disconnect();
                    TransQuikItems_6 = null;
                }
                if(TransQuikItems_7 != null)
                {
                    if(TransQuikItems_7.IsConnected) TransQuikItems_7.Disconnect();
                    TransQuikItems_7 = null;
                }
                if(TransQuikItems_8 != null)
                {
                    if(TransQuikItems_8.IsConnected) TransQuikItems_8.Disconnect();
                    TransQuikItems_8 = null;
                }
                if(TransQuikItems_9 != null)
                {
                    if(TransQuikItems_9.IsConnected) TransQuikItems_9.Disconnect();
                    TransQuikItems_9 = null;
                }
            }
            catch(Exception ex)
            {
                // An exception from any slot's Disconnect skips the remaining slots, leaving them
                // assigned, and the method returns false.
                Config.cfg.SetLog(string.Format("{0} :    {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ToString()), this.GetType(), System.Reflection.MethodBase.GetCurrentMethod());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Routes a plain order to the terminal that owns the account and client code pair. It
        /// returns that terminal's SendOrder result, or 0 when no item matches, the match sits
        /// beyond slot 9, or an exception is caught.
        /// </summary>
        public int SendOrder(string account, string clientcode, char operation, double price, int lot, string seccode, string classcode)
        {
            try
            {
                #region Loop
                // i is the position of the current QuikItem. It advances only after that item's
                // whole TradeList is scanned, so it always equals the item's index in T2QItems.
                int i = 0;
                foreach(QuikItem trls in data.T2QItems)
                {
                    foreach(Trade item in trls.TradeList)
                    {
                        // Matching uses exact, case-sensitive string equality on both fields. The
                        // first matching Trade in list order wins. Example: items A with (acc1,
                        // c1) and B with (acc2, c2); a call for acc2/c2 matches while i is 1 and
                        // goes to TransQuikItems_1.
                        if(item.Account == account && item.ClientCode == clientcode)
                        {
                            // If the chosen slot is null, for example because Connects never
                            // reached it, the call throws NullReferenceException, which is logged,
                            // and 0 is returned. A match at i of 10 or more hits no branch, so
                            // scanning continues.
                            if(i == 0) return TransQuikItems_0.SendOrder(operation, price, lot, seccode, classcode, account, clientcode);
                            if(i == 1) return TransQuikItems_1.SendOrder(operation, price, lot, seccode, classcode, account, clientcode);
                            if(i == 2) return TransQuikItems_2.SendOrder(operation, price, lot, seccode, classcode, account, clientcode);
                            if(i == 3) return TransQuikItems_3.SendOrder(operation, price, lot, seccode, classcode, account, clientcode);
                            if(i == 4) return TransQuikItems_4.SendOrder(operation, price, lot, seccode, classcode, account, clientcode);
                            if(i == 5) return TransQuikItems_5.SendOrder(operation, price, lot, seccode, classcode, account, clientcode);
                            if(i == 6) return TransQuikItems_6.SendOrder(operation, price, lot, seccode, classcode, account, clientcode);
                            if(i == 7) return TransQuikItems_7.SendOrder(operation, price, lot, seccode, classcode, account, clientcode);
                            if(i == 8) return TransQuikItems_8.SendOrder(operation, price, lot, seccode, classcode, account, clientcode);
                            if(i == 9) return TransQuikItems_9.SendOrder(operation, price, lot, seccode, classcode, account, clientcode);
                        }
                    }
                    i++;
                }
                #endregion

            }
            catch(Exception ex)
            {
                Config.cfg.SetLog(string.Format("{0} :    {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ToString()), this.GetType(), System.Reflection.MethodBase.GetCurrentMethod());
            }
            // Shared fallback for no match, an unrouted index or a caught exception.
            return 0;
        }

        /// <summary>
        /// Market order variant with no return value. Unlike the other routers, the loop does not
        /// stop at a match: every matching Trade, including repeats in one TradeList or across
        /// items, triggers its own MMMarket call on that item's terminal.
        /// </summary>
        public void SendMMMarket(string account, string clientcode, char operation, int lot, string seccode, string classcode)
        {
            try
            {
                #region Loop
                int i = 0;
                foreach(QuikItem trls in data.T2QItems)
                {
                    foreach(Trade item in trls.TradeList)
                    {
                        if(item.Account == account && item.ClientCode == clientcode)
                        {
                            // The terminal receives the client code with "//RiskMan" appended,
                            // while matching used the bare code. For example, "C1" becomes
                            // "C1//RiskMan". The lot is passed before account in this call, unlike
                            // SendOrder.
                            if(i == 0) TransQuikItems_0.MMMarket(operation, classcode, seccode, lot, account, clientcode + "//RiskMan");
                            if(i == 1) TransQuikItems_1.MMMarket(operation, classcode, seccode, lot, account, clientcode + "//RiskMan");
                            if(i == 2) TransQuikItems_2.MMMarket(operation, classcode, seccode, lot, account, clientcode + "//RiskMan");
                            if(i == 3) TransQuikItems_3.MMMarket(operation, classcode, seccode, lot, account, clientcode + "//RiskMan");
                            if(i == 4) TransQuikItems_4.MMMarket(operation, classcode, seccode, lot, account, clientcode + "//RiskMan");
                            if(i == 5) TransQuikItems_5.MMMarket(operation, classcode, seccode, lot, account, clientcode + "//RiskMan");
                            if(i == 6) TransQuikItems_6.MMMarket(operation, classcode, seccode, lot, account, clientcode + "//RiskMan");
                            if(i == 7) TransQuikItems_7.MMMarket(operation, classcode, seccode, lot, account, clientcode + "//RiskMan");
                            if(i == 8) TransQuikItems_8.MMMarket(operation, classcode, seccode, lot, account, clientcode + "//RiskMan");
                            if(i == 9) TransQuikItems_9.MMMarket(operation, classcode, seccode, lot, account, clientcode + "//RiskMan");
                        }
                    }
                    i++;
                }
                #endregion
            }
            catch(Exception ex)
            {
                // An exception from one terminal ends the scan, so matches later in the list
                // receive no order.
                Config.cfg.SetLog(string.Format("{0} :    {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ToString()), this.GetType(), System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Market order variant that returns the terminal's MMMarketID result for the first match,
        /// or 0 on no match, index beyond 9 or exception. The caller supplies the text appended to
        /// the client code.
        /// </summary>
        public int SendMMMarketID(string account, string clientcode, char operation, int lot, string seccode, string classcode, string message)
        {
            try
            {
                #region Loop
                int i = 0;
                foreach(QuikItem trls in data.T2QItems)
                {
                    foreach(Trade item in trls.TradeList)
                    {
                        if(item.Account == account && item.ClientCode == clientcode)
                        {
                            // The client code and message are joined with "//". For example, "C1"
                            // and "close" give "C1//close". An empty message still leaves the "//"
                            // suffix.
                            if(i == 0) return TransQuikItems_0.MMMarketID(operation, classcode, seccode, lot, account, clientcode + "//" + message);
                            if(i == 1) return TransQuikItems_1.MMMarketID(operation, classcode, seccode, lot, account, clientcode + "//" + message);
                            if(i == 2) return TransQuikItems_2.MMMarketID(operation, classcode, seccode, lot, account, clientcode + "//" + message);
                            if(i == 3) return TransQuikItems_3.MMMarketID(operation, classcode, seccode, lot, account, clientcode + "//" + message);
                            if(i == 4) return TransQuikItems_4.MMMarketID(operation, classcode, seccode, lot, account, clientcode + "//" + message);
                            if(i == 5) return TransQuikItems_5.MMMarketID(operation, classcode, seccode, lot, account, clientcode + "//" + message);
                            if(i == 6) return TransQuikItems_6.MMMarketID(operation, classcode, seccode, lot, account, clientcode + "//" + message);
                            if(i == 7) return TransQuikItems_7.MMMarketID(operation, classcode, seccode, lot, account, clientcode + "//" + message);
                            if(i == 8) return TransQuikItems_8.MMMarketID(operation, classcode, seccode, lot, account, clientcode + "//" + message);
                            if(i == 9) return TransQuikItems_9.MMMarketID(operation, classcode, seccode, lot, account, clientcode + "//" + message);
                        }
                    }
                    i++;
                }
                #endregion
            }
            catch(Exception ex)
            {
                Config.cfg.SetLog(string.Format("{0} :    {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ToString()), this.GetType(), System.Reflection.MethodBase.GetCurrentMethod());
            }
            return 0;
        }

        /// <summary>
        /// Stop-order router with the same first-match rule. It returns the terminal's
        /// SendStopOrder result or 0.
        /// </summary>
        public int SentStopOrder(string account, string clientcode, char operation, double stopprice, double price, int lot, string seccode, string classcode)
        {
            try
            {
                #region Loop
                int i = 0;
                foreach(QuikItem trls in data.T2QItems)
                {
                    foreach(Trade item in trls.TradeList)
                    {
                        if(item.Account == account && item.ClientCode == clientcode)
                        {
                            // The terminal method takes operation, stop price, price and lot
                            // first, and account and client code last. This order differs from
                            // this method's own parameter order.
                            if(i == 0) return TransQuikItems_0.SendStopOrder(operation, stopprice, price, lot, seccode, classcode, account, clientcode);
                            if(i == 1) return TransQuikItems_1.SendStopOrder(operation, stopprice, price, lot, seccode, classcode, account, clientcode);
                            if(i == 2) return TransQuikItems_2.SendStopOrder(operation, stopprice, price, lot, seccode, classcode, account, clientcode);
                            if(i == 3) return TransQuikItems_3.SendStopOrder(operation, stopprice, price, lot, seccode, classcode, account, clientcode);
                            if(i == 4) return TransQuikItems_4.SendStopOrder(operation, stopprice, price, lot, seccode, classcode, account, clientcode);
                            if(i == 5) return TransQuikItems_5.SendStopOrder(operation, stopprice, price, lot, seccode, classcode, account, clientcode);
                            if(i == 6) return TransQuikItems_6.SendStopOrder(operation, stopprice, price, lot, seccode, classcode, account, clientcode);
                            if(i == 7) return TransQuikItems_7.SendStopOrder(operation, stopprice, price, lot, seccode, classcode, account, clientcode);
                            if(i == 8) return TransQuikItems_8.SendStopOrder(operation, stopprice, price, lot, seccode, classcode, account, clientcode);
                            if(i == 9) return TransQuikItems_9.SendStopOrder(operation, stopprice, price, lot, seccode, classcode, account, clientcode);
                        }
                    }
                    i++;
                }
                #endregion
            }
            catch(Exception ex)
            {
                Config.cfg.SetLog(string.Format("{0} :    {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ToString()), this.GetType(), System.Reflection.MethodBase.GetCurrentMethod());
            }
            return 0;
        }

        /// <summary>
        /// Cancels an order by number on the terminal owning the account and client code. Both
        /// values serve only for routing here and are not passed on. It returns the terminal's
        /// string result, or an empty string when nothing is routed or an exception is caught.
        /// </summary>
        public string CancelOrder(long number, string seccode, string classcode, string account, string clientcode)
        {
            try
            {
                #region Loop
                int i = 0;
                foreach(QuikItem trls in data.T2QItems)
                {
                    foreach(Trade item in trls.TradeList)
                    {
                        if(item.Account == account && item.ClientCode == clientcode)
                        {
                            // Only the order number, security code and class code reach the
                            // terminal.
                            if(i == 0) return TransQuikItems_0.CancelOrder(number, seccode, classcode);
                            if(i == 1) return TransQuikItems_1.CancelOrder(number, seccode, classcode);
                            if(i == 2) return TransQuikItems_2.CancelOrder(number, seccode, classcode);
                            if(i == 3) return TransQuikItems_3.CancelOrder(number, seccode, classcode);
                            if(i == 4) return TransQuikItems_4.CancelOrder(number, seccode, classcode);
                            if(i == 5) return TransQuikItems_5.CancelOrder(number, seccode, classcode);
                            if(i == 6) return TransQuikItems_6.CancelOrder(number, seccode, classcode);
                            if(i == 7) return TransQuikItems_7.CancelOrder(number, seccode, classcode);
                            if(i == 8) return TransQuikItems_8.CancelOrder(number, seccode, classcode);
                            if(i == 9) return TransQuikItems_9.CancelOrder(number, seccode, classcode);
                        }
                    }
                    i++;
                }
                #endregion
            }
            catch(Exception ex)
            {
                Config.cfg.SetLog(string.Format("{0} :    {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ToString()), this.GetType(), System.Reflection.MethodBase.GetCurrentMethod());
            }
            // The empty string is the only failure signal; the logged exception is not returned.
            return "";
        }

        /// <summary>
        /// Stop-order cancellation routed the same way as CancelOrder. It returns the terminal's
        /// string, or an empty string on no match, index beyond 9 or exception.
        /// </summary>
        public string CancelStopOrder(long number, string seccode, string classcode, string account, string clientcode)
        {
            try
            {
                #region Loop
                int i = 0;
                foreach(QuikItem trls in data.T2QItems)
                {
                    foreach(Trade item in trls.TradeList)
                    {
                        if(item.Account == account && item.ClientCode == clientcode)
                        {
                            // Unlike CancelOrder, account and client code are forwarded to the
                            // terminal as well as used for routing.
                            if(i == 0) return TransQuikItems_0.CancelStopOrder(number, seccode, classcode, account, clientcode);
                            if(i == 1) return TransQuikItems_1.CancelStopOrder(number, seccode, classcode, account, clientcode);
                            if(i == 2) return TransQuikItems_2.CancelStopOrder(number, seccode, classcode, account, clientcode);
                            if(i == 3) return TransQuikItems_3.CancelStopOrder(number, seccode, classcode, account, clientcode);
                            if(i == 4) return TransQuikItems_4.CancelStopOrder(number, seccode, classcode, account, clientcode);
                            if(i == 5) return TransQuikItems_5.CancelStopOrder(number, seccode, classcode, account, clientcode);
                            if(i == 6) return TransQuikItems_6.CancelStopOrder(number, seccode, classcode, account, clientcode);
                            if(i == 7) return TransQuikItems_7.CancelStopOrder(number, seccode, classcode, account, clientcode);
                            if(i == 8) return TransQuikItems_8.CancelStopOrder(number, seccode, classcode, account, clientcode);
                            if(i == 9) return TransQuikItems_9.CancelStopOrder(number, seccode, classcode, account, clientcode);
                        }
                    }
                    i++;
                }
                #endregion
            }
            catch(Exception ex)
            {
                Config.cfg.SetLog(string.Format("{0} :    {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ToString()), this.GetType(), System.Reflection.MethodBase.GetCurrentMethod());
            }
            return "";
        }

        /// <summary>
        /// Sends a linked order with stop, limit and take prices through the owning terminal. It
        /// returns that terminal's result, or 0 on no match, index beyond 9 or exception.
        /// </summary>
        public int SendLinkedStop(char op, string account, string classcode, string seccode, string clientcode, int lot, double stopprice, double price, double takeprice)
        {
            try
            {
                // Indexed loops replace the foreach form: j is the item index and selects the
                // slot, and i walks that item's trades. The routing outcome is the same as in the
                // other methods.
                for (int j = 0; j < data.T2QItems.Count; j++)
                {
                    #region MyRegion
                    for (int i = 0; i < data.T2QItems[j].TradeList.Count; i++)
                    {
                        // The first matching trade in the first matching item decides the slot.
                        // Later items are never reached once a branch returns.
                        if (data.T2QItems[j].TradeList[i].Account == account && data.T2QItems[j].TradeList[i].ClientCode == clientcode)
                        {
                            // The arguments are reordered for the terminal: account, class code
                            // and security code come first, then operation, lot, client code, and
                            // the three prices in stop, price, take order.
                            if(j == 0) return TransQuikItems_0.SendLinkedOrder(account, classcode, seccode, op, lot, clientcode, stopprice, price, takeprice);
                            if(j == 1) return TransQuikItems_1.SendLinkedOrder(account, classcode, seccode, op, lot, clientcode, stopprice, price, takeprice);
                            if(j == 2) return TransQuikItems_2.SendLinkedOrder(account, classcode, seccode, op, lot, clientcode, stopprice, price, takeprice);
                            if(j == 3) return TransQuikItems_3.SendLinkedOrder(account, classcode, seccode, op, lot, clientcode, stopprice, price, takeprice);
                            if(j == 4) return TransQuikItems_4.SendLinkedOrder(account, classcode, seccode, op, lot, clientcode, stopprice, price, takeprice);
                            if(j == 5) return TransQuikItems_5.SendLinkedOrder(account, classcode, seccode, op, lot, clientcode, stopprice, price, takeprice);
                            if(j == 6) return TransQuikItems_6.SendLinkedOrder(account, classcode, seccode, op, lot, clientcode, stopprice, price, takeprice);
                            if(j == 7) return TransQuikItems_7.SendLinkedOrder(account, classcode, seccode, op, lot, clientcode, stopprice, price, takeprice);
                            if(j == 8) return TransQuikItems_8.SendLinkedOrder(account, classcode, seccode, op, lot, clientcode, stopprice, price, takeprice);
                            if(j == 9) return TransQuikItems_9.SendLinkedOrder(account, classcode, seccode, op, lot, clientcode, stopprice, price, takeprice);
                        }
                    }
                    #endregion
                }
            }
            catch(Exception ex)
            {
                Config.cfg.SetLog(string.Format("{0} :    {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ToString()), this.GetType(), System.Reflection.MethodBase.GetCurrentMethod());
            }
            return 0;
        }

        /// <summary>
        /// Changes price and lot of an existing order identified by number, using the same
        /// first-match routing. It returns the terminal's SendMoveOrder result or 0.
        /// </summary>
        public int SendMoveOrder(string account, string clientcode, long number, double price, int lot, string seccode, string classcode)
        {
            try
            {
                
                #region Loop
                int i = 0;
                foreach(QuikItem trls in data.T2QItems)
                {
                    foreach(Trade item in trls.TradeList)
                    {
                        if(item.Account == account && item.ClientCode == clientcode)
                        {
                            // Only class code, security code, order number, new price and lot are
                            // passed. Account and client code just choose the terminal.
                            if(i == 0) return TransQuikItems_0.SendMoveOrder(classcode, seccode, number, price, lot);
                            if(i == 1) return TransQuikItems_1.SendMoveOrder(classcode, seccode, number, price, lot);
                            if(i == 2) return TransQuikItems_2.SendMoveOrder(classcode, seccode, number, price, lot);
                            if(i == 3) return TransQuikItems_3.SendMoveOrder(classcode, seccode, number, price, lot);
                            if(i == 4) return TransQuikItems_4.SendMoveOrder(classcode, seccode, number, price, lot);
                            if(i == 5) return TransQuikItems_5.SendMoveOrder(classcode, seccode, number, price, lot);
                            if(i == 6) return TransQuikItems_6.SendMoveOrder(classcode, seccode, number, price, lot);
                            if(i == 7) return TransQuikItems_7.SendMoveOrder(classcode, seccode, number, price, lot);
                            if(i == 8) return TransQuikItems_8.SendMoveOrder(classcode, seccode, number, price, lot);
                            if(i == 9) return TransQuikItems_9.SendMoveOrder(classcode, seccode, number, price, lot);
                        }
                    }
                    i++;
                }
                #endregion
                
            }
            catch(Exception ex)
            {
                Config.cfg.SetLog(string.Format("{0} :    {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ToString()), this.GetType(), System.Reflection.MethodBase.GetCurrentMethod());
            }
            return 0;
        }

        /// <summary>
        /// Sends a stop order whose trigger watches a different instrument, given by
        /// stoppriceclasscode and stoppriceseccode, from the one being traded. It returns the
        /// terminal's result or 0; lot is a double here rather than int.
        /// </summary>
        public int SendSOWithOtherEmitent(string classcode, string seccode, string stoppriceclasscode, string stoppriceseccode, string account, string clientcode, double stopprice, double price, double lot)
        {
            // Any suffix after the first '|' is dropped before matching. For example, "C1|ABC"
            // becomes "C1", and a code without '|' stays unchanged. This runs outside the try, so
            // a null clientcode throws to the caller instead of being logged.
            int separator = clientcode.IndexOf('|');
            if(separator >= 0) clientcode = clientcode.Substring(0, separator);
            try
            {
                #region Loop
                int i = 0;
                foreach(QuikItem trls in data.T2QItems)
                {
                    foreach(Trade item in trls.TradeList)
                    {
                        // Matching uses the trimmed client code, so an entry stored as "C1"
                        // matches a caller passing "C1|ABC".
                        if(item.Account == account && item.ClientCode == clientcode)
                        {
                            // The trimmed client code, not the original argument, is what the
                            // terminal receives.
                            if(i == 0) return TransQuikItems_0.SendSOWithOtherEmitent(classcode, seccode, stoppriceclasscode, stoppriceseccode, account, clientcode, stopprice, price, lot);
                            if(i == 1) return TransQuikItems_1.SendSOWithOtherEmitent(classcode, seccode, stoppriceclasscode, stoppriceseccode, account, clientcode, stopprice, price, lot);
                            if(i == 2) return TransQuikItems_2.SendSOWithOtherEmitent(classcode, seccode, stoppriceclasscode, stoppriceseccode, account, clientcode, stopprice, price, lot);
                            if(i == 3) return TransQuikItems_3.SendSOWithOtherEmitent(classcode, seccode, stoppriceclasscode, stoppriceseccode, account, clientcode, stopprice, price, lot);
                            if(i == 4) return TransQuikItems_4.SendSOWithOtherEmitent(classcode, seccode, stoppriceclasscode, stoppriceseccode, account, clientcode, stopprice, price, lot);
                            if(i == 5) return TransQuikItems_5.SendSOWithOtherEmitent(classcode, seccode, stoppriceclasscode, stoppriceseccode, account, clientcode, stopprice, price, lot);
                            if(i == 6) return TransQuikItems_6.SendSOWithOtherEmitent(classcode, seccode, stoppriceclasscode, stoppriceseccode, account, clientcode, stopprice, price, lot);
                            if(i == 7) return TransQuikItems_7.SendSOWithOtherEmitent(classcode, seccode, stoppriceclasscode, stoppriceseccode, account, clientcode, stopprice, price, lot);
                            if(i == 8) return TransQuikItems_8.SendSOWithOtherEmitent(classcode, seccode, stoppriceclasscode, stoppriceseccode, account, clientcode, stopprice, price, lot);
                            if(i == 9) return TransQuikItems_9.SendSOWithOtherEmitent(classcode, seccode, stoppriceclasscode, stoppriceseccode, account, clientcode, stopprice, price, lot);
                        }
                    }
                    i++;
                }
                #endregion
                
            }
            catch(Exception ex)
            {
                Config.cfg.SetLog(string.Format("{0} :    {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ToString()), this.GetType(), System.Reflection.MethodBase.GetCurrentMethod());
            }
            // Reached on no match, on a match beyond slot 9, or after a logged exception inside
            // the loop.
            return 0;
        }
    }

}
