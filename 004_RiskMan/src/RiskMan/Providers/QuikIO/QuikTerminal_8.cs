/*
 * Wraps a TRANS2QUIK connection to a QUIK terminal: Connect registers the status and
 * transaction-reply callbacks and then connects to the terminal at a path, and the order methods
 * build semicolon-separated transaction strings and send them asynchronously. IsConnected is
 * shared state: Connect sets it from the connect result, both callbacks keep updating it, and
 * every send method checks it first and does nothing when it is false. Most send methods increment
 * a shared transId seeded randomly in Connect, and return it on a successful send or 0 otherwise,
 * so callers can match later replies by TID. Replies arrive in TransactionReplyCallback, which
 * finds the client code of the matching stop order in data.StopLossOrderList, drops that order
 * when the reply carries no order number, and raises the base class events.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.IO;
using Trans2QuikAPI_8;
using NLog;
using RiskMan.Config;
using RiskMan.DataClass.Models.Quik;
using RiskMan.DataClass;
using TheDoubleStop.Models;
namespace RiskMan.Providers.QuikIO
{
    public class QuikTerminal_8:AbstractEventHandlers
    {
        // делегаты, отданные TRANS2QUIK, живут, пока живет соединение
        private Trans2QuikAPI_8.Trans2Quik.CONNECTION_STATUS_CALLBACK statusCallback;
        private Trans2QuikAPI_8.Trans2Quik.TRANSACTION_REPLY_CALLBACK replyCallback;
        /// <summary>
        /// Written by Connect, Disconnect and both callbacks; read as a gate by every sending
        /// method.
        /// </summary>
        public bool IsConnected;
        /// <summary>
        /// One output buffer shared by all library calls; its Capacity (256) is passed as the
        /// buffer size, and the cancel methods read whatever text the call left in it.
        /// </summary>
        StringBuilder msg = new StringBuilder(256);
        /// <summary>
        /// Receives the extended error code of the latest library call; only the cancel methods
        /// read it, for their fallback message.
        /// </summary>
        int error;
        public string Key="";
        /// <summary>
        /// Client code found for the TID of the reply being handled; reset to null at the start of
        /// each reply.
        /// </summary>
        string acc;
        /// <summary>
        /// Supplies StopLossOrderList, which the reply callback reads and may replace.
        /// </summary>
        Data data;
        public string Path ="";
        public QuikTerminal_8(string key, Data data)
        {
            Key = key;
            IsConnected = false;
            this.data = data;
        }
        /// <summary>
        /// Sends a market order (TYPE=M, PRICE=0) with the fixed TRANS_ID 90009 and discards the
        /// library result, so the caller gets no feedback on the send.
        /// </summary>
        public void MMMarket(char type, string classcode, string seccode, int lot, string account, string clientcode)
        {
            if (IsConnected)
            {
                string transaction_str = "TRANS_ID=90009; ACCOUNT=" + account + "; CLIENT_CODE=" + clientcode + "; SECCODE=" + seccode + "; CLASSCODE=" + classcode + "; ACTION=NEW_ORDER; OPERATION=" + type + "; PRICE=" + 0 + "; QUANTITY=" + lot + ";TYPE=M";
                Trans2Quik.SEND_ASYNC_TRANSACTION(transaction_str, out error, msg, msg.Capacity);
            }
        }
        /// <summary>
        /// Counter shared by every ID-returning sender; Connect seeds it with Random.Next(10000,
        /// 999999), i.e. 10000 to 999998, and each send increments it before use, so a seed of
        /// 12345 makes the first TRANS_ID 12346.
        /// </summary>
        int transId;
        /// <summary>
        /// Same order as MMMarket but with a fresh transId; the id is consumed even when the send
        /// fails and 0 is returned.
        /// </summary>
        public int MMMarketID(char type, string classcode, string seccode, int lot, string account, string clientcode)
        {
            if (IsConnected)
            {
                transId++;
                string transaction_str = "TRANS_ID=" + transId + "; ACCOUNT=" + account + "; CLIENT_CODE=" + clientcode + "; SECCODE=" + seccode + "; CLASSCODE=" + classcode + "; ACTION=NEW_ORDER; OPERATION=" + type + "; PRICE=" + 0 + "; QUANTITY=" + lot + ";TYPE=M";
                Trans2Quik.Result res=Trans2Quik.SEND_ASYNC_TRANSACTION(transaction_str, out error, msg, msg.Capacity);
                if(res==Trans2Quik.Result.SUCCESS)
                    return transId;
            }
            return 0;
        }
        /// <summary>
        /// Both callbacks must be registered before CONNECT; the || short-circuits, so a failed
        /// status registration skips the reply registration, and either failure returns with
        /// IsConnected false and no connect attempt.
        /// </summary>
        public void Connect(String path)
        {
            Path = path;
            // A new Random on each Connect restarts transaction numbering from a new random point
            // after a reconnect.
            Random r = new Random();
            transId = r.Next(10000, 999999);
            if ((Trans2Quik.SET_CONNECTION_STATUS_CALLBACK(statusCallback = StatusCallback, out error, msg, msg.Capacity) != Trans2Quik.Result.SUCCESS)
                || (Trans2Quik.SET_TRANSACTIONS_REPLY_CALLBACK(replyCallback = TransactionReplyCallback, out error, msg, msg.Capacity) != Trans2Quik.Result.SUCCESS))
            {
                IsConnected = false;
                return;
            }
            bool isErr = false;
            Trans2Quik.Result res = Trans2Quik.Result.SUCCESS;
            try
            {
                res = Trans2Quik.CONNECT(path, out error, msg, msg.Capacity);
                // Handlers are notified before IsConnected is updated below, so they still see the
                // previous value.
                OnChangedStatus(msg.ToString(), Key, true, res);
            }
            catch (Exception ex)
            {
                // If CONNECT throws, IsConnected keeps whatever value it had before.
                isErr = true;
            }
            if (isErr)
                return;
            switch (res)
            {
                case Trans2Quik.Result.SUCCESS:
                // An existing connection counts as success, so calling Connect twice leaves
                // IsConnected true.
                case Trans2Quik.Result.ALREADY_CONNECTED_TO_QUIK:
                    IsConnected = true;
                    break;
                default:
                    IsConnected = false;
                    break;
            }
        }
        /// <summary>
        /// Called by the library on connection changes; QUIK_DISCONNECTED and DLL_DISCONNECTED
        /// clear IsConnected, QUIK_CONNECTED sets it, other codes leave it unchanged, and handler
        /// exceptions are caught so they never reach the library caller.
        /// </summary>
        void StatusCallback(Trans2Quik.Result evnt, int err, string m)
        {
            try
            {
                OnChangedStatus(m, Key, true,  evnt);
                switch (evnt)
                {
                    case Trans2Quik.Result.QUIK_DISCONNECTED:
                        IsConnected = false;
                        break;
                    case Trans2Quik.Result.DLL_DISCONNECTED:
                        IsConnected = false;
                        break;
                    case Trans2Quik.Result.QUIK_CONNECTED:
                        IsConnected = true;
                        break;
                }
            }
            catch (Exception ex)
            {
            }
        }
        void TransactionReplyCallback(Trans2Quik.Result r, int err, int rc, int tid, double order_id, string msg)
        {
            // Reset so a reply whose TID matches no stop order is reported with a null account.
            acc = null;
            // The loop does not break, so if several orders share the TID the last one's client
            // code is used.
            foreach (StopOrderModel ord in data.StopLossOrderList) 
            {
                if (ord.TID == tid) 
                {
                    acc = ord.ClientCode.ToString(); 
                }
            }
            // order_id <= 0 means the transaction got no order number, so stop orders with this
            // TID are dropped by building a new list and swapping the reference; TID 500 is the
            // fixed id of CancelStopOrder, so cancel replies never remove entries. Example: a
            // reply with tid 12346 and order_id 0 drops TID 12346, while tid 500 with order_id 0
            // leaves the list unchanged.
            if (order_id <= 0 && tid != 500)
            {
                List<StopOrderModel> newlist = new List<StopOrderModel>();
                for (int i = 0; i < data.StopLossOrderList.Count; i++)
                    if (data.StopLossOrderList[i].TID != tid)
                    {
                        newlist.Add(data.StopLossOrderList[i]);
                    }
                data.StopLossOrderList = newlist;
            }
            // Events fire after the list update, so handlers already see the list without the
            // rejected order.
            OnTransStatus(r, tid, order_id, msg);
            OnTransStatusAcc(r, tid, order_id, msg, acc);
            Config.cfg.SetLog(msg, this.GetType(), System.Reflection.MethodBase.GetCurrentMethod());
            // A SUCCESS reply also marks the connection live; FAILED leaves the flag as it is.
            switch (r)
            {
                case Trans2Quik.Result.SUCCESS:
                    IsConnected = true;
                    break;
                case Trans2Quik.Result.DLL_NOT_CONNECTED:
                    IsConnected = false;
                    break;
                case Trans2Quik.Result.QUIK_NOT_CONNECTED:
                    IsConnected = false;
                    break;
                case Trans2Quik.Result.FAILED:
                    break;
            }
        }

        /// <summary>
        /// IsConnected is cleared only when DISCONNECT returns without throwing; its result code is
        /// not checked.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                Trans2Quik.DISCONNECT(out error, msg, msg.Capacity);
                IsConnected = false;
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Prices are formatted with InvariantCulture so the decimal separator is always a dot,
        /// e.g. 101.5 becomes "101.5" and never "101,5"; returns the TRANS_ID on a successful send,
        /// else 0.
        /// </summary>
        public int SendStopOrder(char operation, double stopprice, double price, int lot, string secCode, string classCode, string account, string clientcode)
        {
            //Запрос отправляется "Асинхронно" - выход из функции будет произведен без ожидания ответного сообщения об успехе/неудаче транзакции. 
            if (IsConnected)
            {
                transId++;
                Trans2Quik.Result res = Trans2Quik.SEND_ASYNC_TRANSACTION("ACTION=" + "NEW_STOP_ORDER" + "; ACCOUNT=" + account + "; TRANS_ID=" + transId + "; CLASSCODE=" + classCode + "; SECCODE=" + secCode + "; OPERATION=" + operation + "; QUANTITY=" + lot + "; CLIENT_CODE=" + clientcode + "; STOPPRICE=" + stopprice.ToString(CultureInfo.InvariantCulture) + "; PRICE=" + price.ToString(CultureInfo.InvariantCulture) + ";", out error, msg, msg.Capacity);
                if (res == Trans2Quik.Result.SUCCESS)
                    return transId;
            }
            return 0;
        }
        /// <summary>
        /// Sends a take-profit stop order; the single units string is used for both OFFSET_UNITS
        /// and SPREAD_UNITS, and the spaces padding the keys before '=' are part of the sent
        /// string.
        /// </summary>
        public int SendTakeProfit(char op, double stopprice, string clientcode,string seccode, string classcode,string account, int lot,double offset,double spread,string units)
        {
            if (IsConnected)
            {
                transId++;
                Trans2Quik.Result res = Trans2Quik.SEND_ASYNC_TRANSACTION("ACTION=NEW_STOP_ORDER;" +
                           "TRANS_ID               ="+transId+";" +
                            "STOP_ORDER_KIND=TAKE_PROFIT_STOP_ORDER;" +
                           "STOPPRICE              ="+stopprice.ToString(CultureInfo.InvariantCulture)+";" +
                           "CLIENT_CODE            ="+clientcode+";" +
                           "OPERATION              ="+op+";" +
                           "SECCODE                ="+seccode+";" +
                           "CLASSCODE              ="+classcode+";" +
                           "ACCOUNT                ="+account+";" +
                           "QUANTITY               ="+lot+";" +
                           "OFFSET                 ="+offset.ToString(CultureInfo.InvariantCulture)+";" +
                           "OFFSET_UNITS="+units+";" +
                           "SPREAD="+spread.ToString(CultureInfo.InvariantCulture)+";" +
                           "SPREAD_UNITS="+units+";"
                           , out error, msg, msg.Capacity);
                if (res == Trans2Quik.Result.SUCCESS)
                    return transId;
            }
            return 0;
        }
        /// <summary>
        /// Sends a combined take-profit and stop-limit order; byMarket fills both
        /// MARKET_TAKE_PROFIT and MARKET_STOP_LIMIT, stopprice2 goes to STOPPRICE2, and units
        /// serves both offset and spread.
        /// </summary>
        public int SendStopAndTake(char op, string classcode, string seccode, string account, string clientcode, int lot, double price, double stopprice, double offset, string units, double spread, string byMarket, double stopprice2)
        {
            if (IsConnected)
            {
                transId++;
                Trans2Quik.Result res = Trans2Quik.SEND_ASYNC_TRANSACTION("ACTION=NEW_STOP_ORDER;" +
                           "TRANS_ID          =" + transId + ";" +
                           "CLASSCODE         =" + classcode + ";" +
                           "SECCODE           =" + seccode + ";" +
                           "ACCOUNT           =" + account + ";" +
                           "CLIENT_CODE       =" + clientcode + ";" +
                           "OPERATION         =" + op + ";" +
                           "QUANTITY          =" + lot + ";" +
                           "PRICE             =" + price.ToString(CultureInfo.InvariantCulture) + ";" +
                           "STOPPRICE         =" + stopprice.ToString(CultureInfo.InvariantCulture) + ";" +
                           "STOP_ORDER_KIND=TAKE_PROFIT_AND_STOP_LIMIT_ORDER;" +
                           "OFFSET            =" + offset.ToString(CultureInfo.InvariantCulture) + ";" +
                           "OFFSET_UNITS      =" + units + ";" +
                           "SPREAD            =" + spread.ToString(CultureInfo.InvariantCulture) + ";" +
                           "SPREAD_UNITS      =" + units + ";" +
                           "MARKET_TAKE_PROFIT=" + byMarket + ";" +
                           "STOPPRICE2        =" + stopprice2.ToString(CultureInfo.InvariantCulture) + ";" +
                           "MARKET_STOP_LIMIT =" + byMarket + ";"
                           , out error, msg, msg.Capacity);
                if (res == Trans2Quik.Result.SUCCESS)
                    return transId;
            }
            return 0;
        }
        /// <summary>
        /// Sends a limit order (TYPE=L) at the given price; returns the TRANS_ID on a successful
        /// send, else 0.
        /// </summary>
        public int SendOrder(char operation, double price, int lot, string secCode, string classCode, string account, string clientcode)
        {
            if (IsConnected)
            {
                transId++;
                Trans2Quik.Result res = Trans2Quik.SEND_ASYNC_TRANSACTION("ACCOUNT="+account+"; CLIENT_CODE="+clientcode+"; TYPE=L; TRANS_ID=" + transId + "; CLASSCODE=" + classCode + "; SECCODE=" + secCode + "; ACTION=NEW_ORDER; OPERATION=" + operation + "; PRICE=" + price.ToString(CultureInfo.InvariantCulture) + "; QUANTITY=" + lot + ";"
                    , out error, msg, msg.Capacity);
                if (res == Trans2Quik.Result.SUCCESS)
                    return transId;
            }
            return 0;
        }
        /// <summary>
        /// Returns null when the send succeeds, otherwise the library message, or the result name
        /// and error code joined by ", " when the buffer is empty, or "No Connection" when not
        /// connected. Uses the fixed TRANS_ID 500 that the reply callback exempts from removal.
        /// </summary>
        public string CancelStopOrder(long number, string secCode, string classCode, string account, string clientcode)
        {
            if (IsConnected)
            {
                string transaction_str = "ACTION=KILL_STOP_ORDER; CLASSCODE={0}; SECCODE={1}; STOP_ORDER_KEY={2}; TRANS_ID=500; ACCOUNT={3}; CLIENT_CODE={4};";
                Trans2Quik.Result result = Trans2Quik.SEND_ASYNC_TRANSACTION(string.Format(transaction_str, classCode, secCode, number, account, clientcode), out error, msg, msg.Capacity);
                if (result == Trans2Quik.Result.SUCCESS)
                    return null;
                else if (msg.Length != 0)
                    return msg.ToString();
                else
                    return result + ", " + error;
            }
            return "No Connection";
        }
        /// <summary>
        /// Same return convention as CancelStopOrder, but with the fixed TRANS_ID 5 and without
        /// account or client code.
        /// </summary>
        public string CancelOrder(long number, string secCode, string classCode)
        {
            if (IsConnected)
            {
                string transaction_str = "CLASSCODE={0}; SECCODE={1}; TRANS_ID=5; ACTION=KILL_ORDER; ORDER_KEY={2};";
                Trans2Quik.Result result = Trans2Quik.SEND_ASYNC_TRANSACTION(string.Format(transaction_str, classCode, secCode, number), out error, msg, msg.Capacity);
                if (result == Trans2Quik.Result.SUCCESS)
                    return null;
                else if (msg.Length != 0)
                    return msg.ToString();
                else
                    return result + ", " + error;
            }
            return "No Connection";
        }
        /// <summary>
        /// Despite the name, sends a limit order (TYPE=L) at the given price with the fixed
        /// TRANS_ID 90009 and ignores the result.
        /// </summary>
        public void Market(char type, double price, string classcode, string seccode, int lot, string account, string clientcode)
        {
            //classcode,seccode-код класса инструмента и код инструмента
            //lot-кол-во лотов
            //account-код счета
            //clientcode-код клиента для срочного рынка
            if (IsConnected)
            {
                string transaction_str = "TRANS_ID=90009; ACCOUNT=" + account + "; CLIENT_CODE=" + clientcode + "; SECCODE=" + seccode + "; CLASSCODE=" + classcode + "; ACTION=NEW_ORDER; OPERATION=" + type + "; PRICE=" + price.ToString(CultureInfo.InvariantCulture) + "; QUANTITY=" + lot + ";TYPE=L";
                Trans2Quik.SEND_ASYNC_TRANSACTION(transaction_str, out error, msg, msg.Capacity);
            }
        }
        /// <summary>
        /// One string.Format with InvariantCulture formats all three prices with a dot separator;
        /// the stop order carries a linked limit order at linked_price.
        /// </summary>
        public int SendLinkedOrder(string account, string classcode, string seccode, char op, int lot, string clientcode, double stop_price, double price, double linked_price)
        {
            if (IsConnected)
            {
                transId++;
                Trans2Quik.Result res = Trans2Quik.SEND_ASYNC_TRANSACTION(
                    string.Format(CultureInfo.InvariantCulture, "ACTION=NEW_STOP_ORDER; STOP_ORDER_KIND=WITH_LINKED_LIMIT_ORDER; ACCOUNT= {0}; TRANS_ID={1}; CLASSCODE={2}; SECCODE={3}; OPERATION={4}; QUANTITY={5}; CLIENT_CODE={6}; STOPPRICE={7}; PRICE={8}; LINKED_ORDER_PRICE={9}; KILL_IF_LINKED_ORDER_PARTLY_FILLED=NO;",account, transId, classcode, seccode, op, lot, clientcode, stop_price, price, linked_price) ,out error, msg, msg.Capacity);
                if (res == Trans2Quik.Result.SUCCESS)
                    return transId;
            }
            return 0;
        }
        /// <summary>
        /// Sends MOVE_ORDERS with MODE=0 and only the FIRST_ORDER fields, changing price and
        /// quantity of order number; returns the TRANS_ID on a successful send, else 0.
        /// </summary>
        internal int SendMoveOrder(string classcode, string seccode, long number, double price, int lot)
        {
            if (IsConnected)
            {
                transId++;
                Trans2Quik.Result res = Trans2Quik.SEND_ASYNC_TRANSACTION("ACTION=MOVE_ORDERS;TRANS_ID=" + transId + ";CLASSCODE=" + classcode + "; SECCODE=" + seccode +
                    "; MODE=0; FIRST_ORDER_NUMBER=" + number + "; FIRST_ORDER_NEW_PRICE=" + price.ToString(CultureInfo.InvariantCulture) + "; FIRST_ORDER_NEW_QUANTITY=" + lot + ";", out error, msg, msg.Capacity);
                if (res == Trans2Quik.Result.SUCCESS)
                    return transId;
            }
            return 0;
        }
        /// <summary>
        /// Stop order triggered by another instrument's price; the operation is always B and the
        /// condition always "&lt;=", only the instruments, account, prices and quantity vary.
        /// </summary>
        public int SendSOWithOtherEmitent(string classcode, string seccode, string stoppriceclasscode,string stoppriceseccode, string account, string clientcode, double stopprice, double price, double lot)
        {
            if (IsConnected)
            {
                transId++;
                Trans2Quik.Result res = Trans2Quik.SEND_ASYNC_TRANSACTION("ACTION=NEW_STOP_ORDER;STOP_ORDER_KIND=CONDITION_PRICE_BY_OTHER_SEC;ACCOUNT= "+account+";QUANTITY="+lot+";TRANS_ID="+transId+";CLASSCODE="+classcode+";SECCODE="+seccode+";STOPPRICE_CLASSCODE="+stoppriceclasscode+";STOPPRICE_SECCODE="+stoppriceseccode+";STOPPRICE_CONDITION=<=;OPERATION=B;CLIENT_CODE="+clientcode+";STOPPRICE="+stopprice.ToString(CultureInfo.InvariantCulture)+";PRICE="+price.ToString(CultureInfo.InvariantCulture)+";", out error, msg, msg.Capacity);
                if (res == Trans2Quik.Result.SUCCESS)
                    return transId;
            }
            return 0;
        }
    }
}
