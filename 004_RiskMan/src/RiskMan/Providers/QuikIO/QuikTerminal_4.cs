/*
 * Wraps the TRANS2QUIK native API to connect to a QUIK terminal and send it trading transactions
 * as semicolon-separated KEY=VALUE strings: market, limit, stop, take-profit, linked, conditional
 * and move orders, plus cancels of orders and stop orders. Connect has to run first: it registers
 * the status and reply callbacks, seeds a random transaction counter and sets IsConnected, which
 * every send and cancel method checks before doing anything. Most send methods increment the
 * shared transId counter and send asynchronously. They return that id on a successful send and 0
 * otherwise, so the caller can match it with later replies. Replies arrive in
 * TransactionReplyCallback, which looks up and prunes stop orders in the shared Data object and
 * raises the status events of the base class. The error code and msg buffer are reused by every
 * native call.
 */
using System;
using System.Text;
using System.Globalization;
using System.Windows;
using System.Collections.Generic;
using RiskMan.DataClass.Models.Quik;
using TheDoubleStop.Models;

namespace RiskMan.Providers.QuikIO
{
    /// <summary>
    /// Each instance holds one connection, identified by Key. The key is passed with each status
    /// event so listeners can tell terminals apart.
    /// </summary>
    public class QuikTerminal_4 : AbstractEventHandlers
    {
        // делегаты, отданные TRANS2QUIK, живут, пока живет соединение
        private Trans2QuikAPI_4.Trans2Quik.CONNECTION_STATUS_CALLBACK statusCallback;
        private Trans2QuikAPI_4.Trans2Quik.TRANSACTION_REPLY_CALLBACK replyCallback;
        /// <summary>
        /// Receives the native error code of the most recent call. CancelStopOrder and CancelOrder
        /// report it when no message text comes back.
        /// </summary>
        int error;
        /// <summary>
        /// Shared message buffer that the native calls write into; its Capacity (256) is passed as
        /// the buffer size. Its text is read after Connect and after a failed cancel.
        /// </summary>
        StringBuilder msg = new StringBuilder(256);
        /// <summary>
        /// Holds the client code of the stop order matched by the latest reply, or null when no
        /// stored stop order has that transaction id. It is set and read only inside
        /// TransactionReplyCallback.
        /// </summary>
        string acc;
        public string Key = "";
        /// <summary>
        /// Set by Connect, Disconnect and both callbacks; every send and cancel method does nothing
        /// while it is false.
        /// </summary>
        public bool IsConnected;
        /// <summary>
        /// Counter for TRANS_ID values, seeded at random in Connect and incremented before each
        /// numbered transaction. For example, a seed of 52000 gives 52001 to the first SendOrder
        /// and 52002 to the next numbered send. The seed is at least 10000, so a returned id never
        /// equals the 0 that signals failure.
        /// </summary>
        int transId;
        public string Path = "";
        /// <summary>
        /// Shared application data; the reply callback reads its StopLossOrderList and may replace
        /// it.
        /// </summary>
        RiskMan.DataClass.Data data;
        /// <summary>
        /// Does not connect; IsConnected stays false until Connect succeeds.
        /// </summary>
        public QuikTerminal_4(string key, RiskMan.DataClass.Data data)
        {
            this.Key = key;
            this.IsConnected = false;
            this.data = data;

        }

        /// <summary>
        /// Sends a market order (TYPE=M, PRICE=0) under the fixed TRANS_ID 90009. The send result
        /// is not passed back to the caller, and replies to it cannot be told apart from those of
        /// Market.
        /// </summary>
        public void MMMarket(char type, string classcode, string seccode, int lot, string account, string clientcode)
        {
            if (IsConnected)
            {
                #region tr
                string tr = "TRANS_ID=90009" +
                            "; ACCOUNT=" + account +
                            "; CLIENT_CODE=" + clientcode +
                            "; SECCODE=" + seccode +
                            "; CLASSCODE=" + classcode +
                            "; ACTION=NEW_ORDER" +
                            "; OPERATION=" + type +
                            "; PRICE=" + 0 +
                            "; QUANTITY=" + lot +
                            ";TYPE=M";
                #endregion
                #region send
                Trans2QuikAPI_4.Trans2Quik.Result r =
                        Trans2QuikAPI_4.Trans2Quik.SEND_ASYNC_TRANSACTION(tr, out error, msg, msg.Capacity);

                #endregion
            }
        }
        /// <summary>
        /// Sends the same market order as MMMarket but numbers it from transId, so the caller gets
        /// an id to match in TransactionReplyCallback. Returns 0 when not connected or when the
        /// send fails.
        /// </summary>
        public int MMMarketID(char type, string classcode, string seccode, int lot, string account, string clientcode)
        {
            if (IsConnected)
            {
                #region tr
                // The counter advances even when the send then fails, so that id is skipped rather
                // than reused.
                transId++;
                string tr = "TRANS_ID=" + transId +
                            "; ACCOUNT=" + account +
                            "; CLIENT_CODE=" + clientcode +
                            "; SECCODE=" + seccode +
                            "; CLASSCODE=" + classcode +
                            "; ACTION=NEW_ORDER" +
                            "; OPERATION=" + type +
                            "; PRICE=" + 0 +
                            "; QUANTITY=" + lot +
                            ";TYPE=M";
                #endregion
                #region send
                Trans2QuikAPI_4.Trans2Quik.Result r =
                        Trans2QuikAPI_4.Trans2Quik.SEND_ASYNC_TRANSACTION(tr, out error, msg, msg.Capacity);
                if (r == Trans2QuikAPI_4.Trans2Quik.Result.SUCCESS)
                {
                    return transId;
                }

                #endregion
            }
            return 0;
        }
        /// <summary>
        /// Must be called before any send. Both callbacks are registered first; if either
        /// registration fails the method returns with IsConnected false and CONNECT is never tried.
        /// </summary>
        public void Connect(string path)
        {
            this.Path = path;
            Random rng = new Random();
            // The upper bound of Next is exclusive, so the seed lies between 10000 and 999998.
            transId = rng.Next(10000, 999999);
            #region callbacks
            // Assigning the delegates to fields inside the argument list keeps them referenced
            // from this object, so the garbage collector cannot free them while native code may
            // still call them. Because || short-circuits, the reply callback is not registered
            // when registering the status callback fails.
            if (Trans2QuikAPI_4.Trans2Quik.SET_CONNECTION_STATUS_CALLBACK
                    (statusCallback = StatusCallback, out error, msg, msg.Capacity) !=
                        Trans2QuikAPI_4.Trans2Quik.Result.SUCCESS ||
                        Trans2QuikAPI_4.Trans2Quik.SET_TRANSACTIONS_REPLY_CALLBACK
                        (replyCallback = TransactionReplyCallback, out error, msg, msg.Capacity) !=
                            Trans2QuikAPI_4.Trans2Quik.Result.SUCCESS)
            {
                IsConnected = false;
                return;
            }
            #endregion
            bool ConnectWithException = false;
            // This initial value of r is never read: CONNECT overwrites it, or, if CONNECT throws,
            // the method returns first.
            Trans2QuikAPI_4.Trans2Quik.Result r = Trans2QuikAPI_4.Trans2Quik.Result.SUCCESS;
            try
            {
                r = Trans2QuikAPI_4.Trans2Quik.CONNECT(path, out error, msg, msg.Capacity);
                // Listeners get the native message and result for every attempt, failed ones
                // included.
                this.OnChangedStatus(msg.ToString(), Key, true, r);
            }
            catch (Exception)
            {
                ConnectWithException = true;
            }
            // When CONNECT throws, no status event fires and IsConnected keeps its previous value.
            if (ConnectWithException)
            {
                return;
            }
            // ALREADY_CONNECTED_TO_QUIK counts as connected, so calling Connect a second time
            // still leaves the flag set.
            if (r == Trans2QuikAPI_4.Trans2Quik.Result.SUCCESS || r == Trans2QuikAPI_4.Trans2Quik.Result.ALREADY_CONNECTED_TO_QUIK)
            {
                IsConnected = true;
            }
            else
            {
                IsConnected = false;
            }
        }
        /// <summary>
        /// The native library calls this on connection changes. It forwards each event to listeners
        /// first, then updates IsConnected; results other than the three listed cases leave the
        /// flag unchanged. Exceptions are swallowed so that none propagate back into the native
        /// caller.
        /// </summary>
        void StatusCallback(Trans2QuikAPI_4.Trans2Quik.Result evnt, int err, string m)
        {
            try
            {
                this.OnChangedStatus(m, this.Key, true, evnt);
                switch (evnt)
                {
                    // disconnected
                    case Trans2QuikAPI_4.Trans2Quik.Result.QUIK_DISCONNECTED:
                        IsConnected = false;
                        break;
                    case Trans2QuikAPI_4.Trans2Quik.Result.DLL_DISCONNECTED:
                        IsConnected = false;
                        break;
                    // connected, trans2quik api connected to Quik
                    case Trans2QuikAPI_4.Trans2Quik.Result.QUIK_CONNECTED:
                        IsConnected = true;
                        break;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// The native library calls this for each transaction reply. It first finds the client code
        /// of the stop order whose TID equals tid; when several match, the last one wins. Then, if
        /// the reply carries no order number, it drops every stored stop order with that TID.
        /// Replies with tid 500, the fixed id CancelStopOrder uses, never prune the list.
        /// Afterwards it raises both status events, logs the message and updates IsConnected from
        /// the result.
        /// </summary>
        void TransactionReplyCallback(Trans2QuikAPI_4.Trans2Quik.Result r, int err, int rc, int tid, double order_id, string msg)
        {
            acc = null;
            foreach (StopOrderModel item in data.StopLossOrderList)
            {
                if (item.TID == tid)
                {
                    acc = item.ClientCode.ToString();
                }
            }
            // Example: a reply with tid 52003 and order_id 0 removes the stop order with TID 52003
            // from the list, while the same reply with order_id 1234 keeps it.
            if (order_id <= 0 && tid != 500)
            {
                // Builds a new list and swaps it into data instead of removing items in place, so
                // the old list object is left unchanged for anything still holding it.
                List<StopOrderModel> list = new List<StopOrderModel>();
                for (int i = 0; i < data.StopLossOrderList.Count; i++)
                {
                    if (data.StopLossOrderList[i].TID != tid)
                    {
                        list.Add(data.StopLossOrderList[i]);
                    }
                }
                data.StopLossOrderList = list;
            }
            this.OnTransStatus(r, tid, order_id, msg);
            this.OnTransStatusAcc(r, tid, order_id, msg, acc);
            RiskMan.Config.cfg.SetLog(msg, this.GetType(), System.Reflection.MethodBase.GetCurrentMethod());
            switch (r)
            {
                case Trans2QuikAPI_4.Trans2Quik.Result.SUCCESS:
                    // A successful reply shows the link works, so it also marks the connection as
                    // up.
                    IsConnected = true;
                    break;
                case Trans2QuikAPI_4.Trans2Quik.Result.DLL_NOT_CONNECTED:
                    IsConnected = false;
                    break;
                case Trans2QuikAPI_4.Trans2Quik.Result.QUIK_NOT_CONNECTED:
                    IsConnected = false;
                    break;
                // FAILED leaves IsConnected as it is; the flag changes only for SUCCESS and the
                // two not-connected results.
                case Trans2QuikAPI_4.Trans2Quik.Result.FAILED:
                    break;
            }
        }
        // Отключение от TRANS2QUIK
        public void Disconnect()
        {
            // The flag is cleared only when DISCONNECT returns normally; if it throws, IsConnected
            // keeps its value.
            try
            {
                Trans2QuikAPI_4.Trans2Quik.DISCONNECT(out error, msg, msg.Capacity);
                IsConnected = false;
            }
            catch (Exception)
            {
                // ignored
            }
        }
        // Отправить иструкцию
        public int SendStopOrder(char operation, double stopprice, double price, int lot, string secCode, string classCode, string account, string clientcode)
        {
            if (IsConnected)
            {
                transId++;
                // Builds a plain NEW_STOP_ORDER with a stop price and a limit price.
                // InvariantCulture keeps the decimal separator a dot, e.g. 101.5 rather than
                // "101,5" under a comma-decimal locale.
                string sendStopOrder = string.Format(CultureInfo.InvariantCulture, "ACTION={0}; ACCOUNT={1}; TRANS_ID={2}; CLASSCODE={3}; SECCODE={4}; OPERATION={5}; QUANTITY={6}; CLIENT_CODE={7}; STOPPRICE={8}; PRICE={9};", "NEW_STOP_ORDER", account, transId, classCode, secCode, operation, lot, clientcode, stopprice, price);

                Trans2QuikAPI_4.Trans2Quik.Result r = Trans2QuikAPI_4.Trans2Quik.SEND_ASYNC_TRANSACTION(sendStopOrder, out error, msg, msg.Capacity);
                if (r == Trans2QuikAPI_4.Trans2Quik.Result.SUCCESS)
                {
                    return transId;
                }
            }
            return 0;
        }
        public int SendTakeProfit(char op, double stopprice, string clientcode, string seccode, string classcode, string account, int lot, double offset, double spread, string units)
        {
            if (IsConnected)
            {
                transId++;
                // The same units value is sent as both OFFSET_UNITS and SPREAD_UNITS. The spaces
                // before "=" in several keys are part of the literal sent to the terminal.
                string sendTakeProfit = string.Format(CultureInfo.InvariantCulture, "ACTION=NEW_STOP_ORDER;" +
                    "TRANS_ID               ={0};" +
                    "STOP_ORDER_KIND=TAKE_PROFIT_STOP_ORDER;" +
                    "STOPPRICE              ={1};" +
                    "CLIENT_CODE            ={2};" +
                    "OPERATION              ={3};" +
                    "SECCODE                ={4};" +
                    "CLASSCODE              ={5};" +
                    "ACCOUNT                ={6};" +
                    "QUANTITY               ={7};" +
                    "OFFSET                 ={8};" +
                    "OFFSET_UNITS={9};" +
                    "SPREAD={10};" +
                    "SPREAD_UNITS={11};",
                    transId, stopprice, clientcode, op, seccode, classcode, account, lot, offset, units, spread, units);

                Trans2QuikAPI_4.Trans2Quik.Result r = Trans2QuikAPI_4.Trans2Quik.SEND_ASYNC_TRANSACTION(sendTakeProfit, out error, msg, msg.Capacity);
                if (r == Trans2QuikAPI_4.Trans2Quik.Result.SUCCESS)
                {
                    return transId;
                }
            }
            return 0;
        }
        public int SendStopAndTake(char op, string classcode, string seccode, string account, string clientcode, int lot, double price, double stopprice, double offset, string units, double spread, string byMarket, double stopprice2)
        {
            if (IsConnected)
            {
                transId++;
                // Builds a combined take-profit and stop-limit order. The units argument fills
                // both OFFSET_UNITS and SPREAD_UNITS, and byMarket fills both MARKET_TAKE_PROFIT
                // and MARKET_STOP_LIMIT, so both parts share one unit setting and one market flag.
                string sendStopAndTake = string.Format(CultureInfo.InvariantCulture, "ACTION=NEW_STOP_ORDER;" +
                    "TRANS_ID          ={0};" +
                    "CLASSCODE         ={1};" +
                    "SECCODE           ={2};" +
                    "ACCOUNT           ={3};" +
                    "CLIENT_CODE       ={4};" +
                    "OPERATION         ={5};" +
                    "QUANTITY          ={6};" +
                    "PRICE             ={7};" +
                    "STOPPRICE         ={8};" +
                    "STOP_ORDER_KIND=TAKE_PROFIT_AND_STOP_LIMIT_ORDER;" +
                    "OFFSET            ={9};" +
                    "OFFSET_UNITS      ={10};" +
                    "SPREAD            ={11};" +
                    "SPREAD_UNITS      ={12};" +
                    "MARKET_TAKE_PROFIT={13};" +
                    "STOPPRICE2        ={14};" +
                    "MARKET_STOP_LIMIT ={15};",
                    transId, classcode, seccode, account, clientcode, op, lot, price, stopprice,
                    offset, units, spread, units, byMarket, stopprice2, byMarket);

                Trans2QuikAPI_4.Trans2Quik.Result r = Trans2QuikAPI_4.Trans2Quik.SEND_ASYNC_TRANSACTION(sendStopAndTake, out error, msg, msg.Capacity);
                if (r == Trans2QuikAPI_4.Trans2Quik.Result.SUCCESS)
                {
                    return transId;
                }
            }
            return 0;
        }
        public int SendOrder(char operation, double price, int lot, string secCode, string classCode, string account, string clientcode)
        {
            if (IsConnected)
            {
                transId++;
                // TYPE=L with an explicit price makes this a limit order. The id returned here is
                // the tid that TransactionReplyCallback later receives.
                string sendOrder = string.Format(CultureInfo.InvariantCulture, "ACCOUNT={0}; CLIENT_CODE={1}; TYPE=L; TRANS_ID={2}; CLASSCODE={3}; SECCODE={4}; ACTION=NEW_ORDER; OPERATION={5}; PRICE={6}; QUANTITY={7};", account, clientcode, transId, classCode, secCode, operation, price, lot);
                Trans2QuikAPI_4.Trans2Quik.Result r = Trans2QuikAPI_4.Trans2Quik.SEND_ASYNC_TRANSACTION(sendOrder, out error, msg, msg.Capacity);

                if (r == Trans2QuikAPI_4.Trans2Quik.Result.SUCCESS)
                {
                    return transId;
                }
            }
            return 0;
        }

        // Kill stop order
        public string CancelStopOrder(long number, string secCode, string classCode, string account, string clientcode)
        {
            if (IsConnected)
            {
                // Every stop-order kill uses TRANS_ID 500, which TransactionReplyCallback exempts
                // from pruning the stop-order list, and the counter is not touched. The method
                // returns null on a successful send, otherwise the native message, otherwise
                // "result, error code", and "No Connection" when not connected.
                string cancelStopOrder = "ACTION=KILL_STOP_ORDER; CLASSCODE={0}; SECCODE={1}; STOP_ORDER_KEY={2}; TRANS_ID=500; ACCOUNT={3}; CLIENT_CODE={4};";
                Trans2QuikAPI_4.Trans2Quik.Result r = Trans2QuikAPI_4.Trans2Quik.SEND_ASYNC_TRANSACTION(String.Format(cancelStopOrder, classCode, secCode, number, account, clientcode), out error, msg, msg.Capacity);

                if (r == Trans2QuikAPI_4.Trans2Quik.Result.SUCCESS)
                {
                    return null;
                }
                else if (msg.Length != 0)
                {
                    return msg.ToString();
                }
                else
                {
                    return r + ", " + error;
                }
            }
            else
            {
                return "No Connection";
            }
        }

        public string CancelOrder(long number, string secCode, string classCode)
        {
            if (IsConnected)
            {
                // Uses the fixed TRANS_ID 5 and sends no ACCOUNT or CLIENT_CODE; its return values
                // follow the same scheme as CancelStopOrder.
                string cancelOrder = "CLASSCODE={0}; SECCODE={1}; TRANS_ID=5; ACTION=KILL_ORDER; ORDER_KEY={2};";
                Trans2QuikAPI_4.Trans2Quik.Result r = Trans2QuikAPI_4.Trans2Quik.SEND_ASYNC_TRANSACTION(String.Format(cancelOrder, classCode, secCode, number), out error, msg, msg.Capacity);

                if (r == Trans2QuikAPI_4.Trans2Quik.Result.SUCCESS)
                {
                    return null;
                }
                else if (msg.Length != 0)
                {
                    return msg.ToString();
                }
                else
                {
                    return r + ", " + error;
                }
            }
            else
            {
                return "No Connection";
            }
        }

        // Market
        public void Market(char type, double price, string classcode, string seccode, int lot, string account, string clientcode)
        {
            if (IsConnected)
            {
                #region tr
                // Unlike MMMarket, this sends a limit order (TYPE=L) at the given price, formatted
                // with InvariantCulture. It also uses the fixed id 90009 and does not pass the
                // send result back.
                string tr = "TRANS_ID=90009" +
                            "; ACCOUNT=" + account +
                            "; CLIENT_CODE=" + clientcode +
                            "; SECCODE=" + seccode +
                            "; CLASSCODE=" + classcode +
                            "; ACTION=NEW_ORDER" +
                            "; OPERATION=" + type +
                            "; PRICE=" + price.ToString(CultureInfo.InvariantCulture) +
                            "; QUANTITY=" + lot +
                            ";TYPE=L";
                #endregion
                #region send
                Trans2QuikAPI_4.Trans2Quik.Result r =
                        Trans2QuikAPI_4.Trans2Quik.SEND_ASYNC_TRANSACTION(tr, out error, msg, msg.Capacity);

                #endregion
            }
        }
        // Linked Order
        public int SendLinkedOrder(string account, string classcode, string seccode,
                             char op, int lot, string clientcode,
                             double stop_price, double price, double linked_price)
        {
            if (IsConnected)
            {
                transId++;
                // Sends a stop order with a linked limit order. stop_price, price and linked_price
                // go to STOPPRICE, PRICE and LINKED_ORDER_PRICE, and
                // KILL_IF_LINKED_ORDER_PARTLY_FILLED is always NO.
                string linkedstoporder = string.Format(CultureInfo.InvariantCulture, "ACTION=NEW_STOP_ORDER; STOP_ORDER_KIND=WITH_LINKED_LIMIT_ORDER; " +
                    "ACCOUNT= {0}; TRANS_ID={1}; " +
                    "CLASSCODE={2}; SECCODE={3}; OPERATION={4}; QUANTITY={5}; " +
                    "CLIENT_CODE={6}; " +
                    "STOPPRICE={7}; PRICE={8}; LINKED_ORDER_PRICE={9}; " +
                    "KILL_IF_LINKED_ORDER_PARTLY_FILLED=NO;",
                    account, transId, classcode, seccode, op, lot, clientcode, stop_price, price, linked_price);

                Trans2QuikAPI_4.Trans2Quik.Result r =
                    Trans2QuikAPI_4.Trans2Quik.SEND_ASYNC_TRANSACTION(linkedstoporder, out error, msg, msg.Capacity);
                if (r == Trans2QuikAPI_4.Trans2Quik.Result.SUCCESS)
                {
                    return transId;
                }
            }
            return 0;
        }

        /// <summary>
        /// Moves a single existing order, identified by its exchange number, to a new price and
        /// quantity; only the FIRST_ORDER fields are filled. Returns the new id, or 0 when not
        /// connected or when the send fails.
        /// </summary>
        internal int SendMoveOrder(string classcode, string seccode, long number, double price, int lot)
        {
            if (IsConnected)
            {
                transId++;
                Trans2QuikAPI_4.Trans2Quik.Result r =
                         Trans2QuikAPI_4.Trans2Quik.SEND_ASYNC_TRANSACTION("ACTION=MOVE_ORDERS;" +
                                                                  "TRANS_ID=" + transId + ";" +
                                                                  "CLASSCODE=" + classcode + "; " +
                                                                  "SECCODE=" + seccode + "; " +
                                                                  "MODE=0; " +
                                                                  "FIRST_ORDER_NUMBER=" + number + "; " +
                                                                  "FIRST_ORDER_NEW_PRICE=" + price.ToString(CultureInfo.InvariantCulture) + "; " +
                                                                  "FIRST_ORDER_NEW_QUANTITY=" + lot + ";",
                                                                  out error, msg, msg.Capacity);
                if (r == Trans2QuikAPI_4.Trans2Quik.Result.SUCCESS)
                {
                    return transId;
                }
            }
            return 0;
        }
        public int SendSOWithOtherEmitent(string classcode, string seccode, string stoppriceclasscode, string stoppriceseccode, string account, string clientcode, double stopprice, double price, double lot)
        {
            if (IsConnected)
            {
                #region tr
                transId++;
                // Places a stop order on classcode/seccode that fires when the price of the
                // STOPPRICE_ security is at or below stopprice. The operation is always a buy
                // (OPERATION=B).
                string tr = "ACTION=NEW_STOP_ORDER" +
                            ";STOP_ORDER_KIND=CONDITION_PRICE_BY_OTHER_SEC" +
                            ";ACCOUNT= " + account +
                            ";QUANTITY=" + lot +
                            ";TRANS_ID=" + transId +
                            ";CLASSCODE=" + classcode +
                            ";SECCODE=" + seccode +
                            ";STOPPRICE_CLASSCODE=" + stoppriceclasscode +
                            ";STOPPRICE_SECCODE=" + stoppriceseccode +
                            ";STOPPRICE_CONDITION=<=" +
                            ";OPERATION=B" +
                            ";CLIENT_CODE=" + clientcode +
                            ";STOPPRICE=" + stopprice.ToString(CultureInfo.InvariantCulture) +
                            ";PRICE=" + price.ToString(CultureInfo.InvariantCulture) +
                            ";";

                #endregion
                #region send
                Trans2QuikAPI_4.Trans2Quik.Result r =
                         Trans2QuikAPI_4.Trans2Quik.SEND_ASYNC_TRANSACTION(tr, out error, msg, msg.Capacity);
                // As with the other numbered sends, the id is returned only on a successful send;
                // otherwise the method falls through to return 0.
                if (r == Trans2QuikAPI_4.Trans2Quik.Result.SUCCESS)
                {
                    return transId;
                }

                #endregion
            }
            return 0;
        }

    }
}
