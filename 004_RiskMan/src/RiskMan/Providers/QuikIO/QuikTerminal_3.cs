/*
 * Wraps a TRANS2QUIK connection to a QUIK terminal. Connect registers the status and
 * transaction-reply callbacks, then connects. The order methods build semicolon-separated
 * transaction strings and send them asynchronously. IsConnected gates every send method and is
 * updated by Connect, Disconnect and both callbacks. Methods that advance transId return that id
 * when the send succeeds and 0 otherwise, so callers can match it against the tid later passed to
 * TransactionReplyCallback. That callback drops StopLossOrderList entries whose transaction
 * produced no order, then raises the transaction events and logs the reply.
 */
namespace RiskMan.Providers.QuikIO
{
    using System;
    using Config;
    using DataClass;
    using DataClass.Models.Quik;
    using System.Text;
    using System.Globalization;
    using Trans2QuikAPI_3;
    using TheDoubleStop.Models;

    public class QuikTerminal_3 : AbstractEventHandlers
    {
        // делегаты, отданные TRANS2QUIK, живут, пока живет соединение
        private Trans2QuikAPI_3.Trans2Quik.CONNECTION_STATUS_CALLBACK statusCallback;
        private Trans2QuikAPI_3.Trans2Quik.TRANSACTION_REPLY_CALLBACK replyCallback;
        /// <summary>
        /// Written from the caller's thread by Connect and Disconnect and from the callbacks; every
        /// send and cancel method reads it first and does nothing, or returns 0 or "No Connection",
        /// while it is false.
        /// </summary>
        public bool IsConnected;
        public string Key = "";
        public string Path = "";
        /// <summary>
        /// Receives the extended error code from each Trans2Quik call; the cancel methods put it in
        /// their failure text when msg is empty.
        /// </summary>
        private int error;
        private string acc;
        /// <summary>
        /// Seeded randomly in Connect and pre-incremented by each id-returning send, so consecutive
        /// transactions get consecutive ids, e.g. 52000, then 52001.
        /// </summary>
        private int transId;
        /// <summary>
        /// Supplies StopLossOrderList, which TransactionReplyCallback both reads and replaces.
        /// </summary>
        private Data data;
        /// <summary>
        /// One message buffer shared by every Trans2Quik call, passed together with its Capacity of
        /// 256 as the buffer size.
        /// </summary>
        private StringBuilder msg = new StringBuilder(256);

        /// <summary>
        /// The key tags the status events this instance raises, so listeners can tell terminals
        /// apart; the connection starts as closed until Connect succeeds.
        /// </summary>
        public QuikTerminal_3(string key, Data data)
        {
            this.Key = key;
            this.IsConnected = false;
            this.data = data;
        }
        
        /// <summary>
        /// Sends a market order (TYPE=M, PRICE=0) under the fixed TRANS_ID 90009 without advancing
        /// transId, and ignores the send result, so the caller gets no id to match a reply against.
        /// </summary>
        public void MMMarket(char type, string classcode, string seccode, int lot, string account, string clientcode)
        {
            if (this.IsConnected)
            {
                string cmd = "TRANS_ID=90009; ACCOUNT=" + account + "; CLIENT_CODE=" + clientcode + "; SECCODE=" + seccode + "; CLASSCODE=" + classcode + "; ACTION=NEW_ORDER; OPERATION=" + type + "; PRICE=" + 0 + "; QUANTITY=" + lot + ";TYPE=M";
                Trans2Quik.SEND_ASYNC_TRANSACTION(cmd, out this.error, this.msg, this.msg.Capacity);
            }
        }

        /// <summary>
        /// Same market order as MMMarket but with a fresh transId; for example, after an id of
        /// 52000 it sends TRANS_ID=52001 and returns 52001 if the send succeeds.
        /// </summary>
        public int MMMarketID(char type, string classcode, string seccode, int lot, string account, string clientcode)
        {
            if (this.IsConnected)
            {
                ++this.transId;
                string cmd = "TRANS_ID=" + this.transId + "; ACCOUNT=" + account + "; CLIENT_CODE=" + clientcode + "; SECCODE=" + seccode + "; CLASSCODE=" + classcode + "; ACTION=NEW_ORDER; OPERATION=" + type + "; PRICE=" + 0 + "; QUANTITY=" + lot + ";TYPE=M";
                Trans2Quik.Result r = Trans2Quik.SEND_ASYNC_TRANSACTION(cmd, out this.error, this.msg, this.msg.Capacity);
                if (r == Trans2Quik.Result.SUCCESS)
                {
                    return this.transId;
                }
            }
            return 0;
        }

        /// <summary>
        /// The seed is drawn from 10000 to 999998, giving each connection its own id range.
        /// </summary>
        public void Connect(string path)
        {
            this.Path = path;
            var random = new Random();
            this.transId = random.Next(10000, 999999);

            // The new delegate is stored in a field before being handed to the DLL, so the garbage
            // collector cannot collect it while the callback is registered.
            var result = Trans2Quik.SET_CONNECTION_STATUS_CALLBACK(statusCallback = new Trans2Quik.CONNECTION_STATUS_CALLBACK(this.StatusCallback), out this.error, this.msg, this.msg.Capacity);

            // Because of short-circuit evaluation, the reply callback is registered only if the
            // status callback succeeded; if either registration fails, CONNECT is never attempted.
            if ((result != Trans2Quik.Result.SUCCESS) || (Trans2Quik.SET_TRANSACTIONS_REPLY_CALLBACK(replyCallback = new Trans2Quik.TRANSACTION_REPLY_CALLBACK(this.TransactionReplyCallback), out this.error, this.msg, this.msg.Capacity) != Trans2Quik.Result.SUCCESS))
            {
                this.IsConnected = false;
                return;
            }

            var fail = false;
            var connectResult = Trans2Quik.Result.SUCCESS;

            try
            {
                // The status event fires with the DLL's message text whatever the connect result
                // is.
                connectResult = Trans2Quik.CONNECT(path, out this.error, this.msg, this.msg.Capacity);
                this.OnChangedStatus(this.msg.ToString(), this.Key, true, connectResult);
            }
            catch (Exception)
            {
                // If CONNECT throws, IsConnected keeps whatever value it had before this call.
                fail = true;
            }
            if (!fail)
            {
                switch (connectResult)
                {
                    // Being already connected counts as success, so calling Connect twice leaves
                    // the terminal usable.
                    case Trans2Quik.Result.SUCCESS:
                    case Trans2Quik.Result.ALREADY_CONNECTED_TO_QUIK:
                        this.IsConnected = true;
                        return;
                }
                this.IsConnected = false;
            }
        }

        /// <summary>
        /// Called by the DLL when the connection state changes; it forwards the event first, then
        /// updates IsConnected. Other results leave the flag untouched. Exceptions are swallowed so
        /// none propagate back into the DLL.
        /// </summary>
        private void StatusCallback(Trans2QuikAPI_3.Trans2Quik.Result evnt, int err, string m)
        {
            try
            {
                this.OnChangedStatus(m, this.Key, true, evnt);
                switch (evnt)
                {
                    case Trans2QuikAPI_3.Trans2Quik.Result.QUIK_DISCONNECTED:
                    case Trans2QuikAPI_3.Trans2Quik.Result.DLL_DISCONNECTED:
                        this.IsConnected = false;
                        return;

                    case Trans2QuikAPI_3.Trans2Quik.Result.QUIK_CONNECTED:
                        this.IsConnected = true;
                        return;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Called by the DLL for each transaction reply, identified by the TRANS_ID that was sent.
        /// </summary>
        private void TransactionReplyCallback(Trans2QuikAPI_3.Trans2Quik.Result r, int err, int rc, int tid, double order_id, string msg)
        {
            this.acc = null;
            // The loop does not stop at the first match, so if several stop orders share the tid,
            // the last one's client code is used.
            foreach (var model in this.data.StopLossOrderList)
            {
                if (model.TID == tid)
                {
                    this.acc = model.ClientCode.ToString();
                }
            }
            // An order_id of zero or less means no order was created, so the stop orders sent
            // under this tid are dropped. Cancel replies (tid 500) are exempt, so a failed cancel
            // never removes the order it targeted.
            if ((order_id <= 0.0) && (tid != 500))
            {
                var list = new System.Collections.Generic.List<StopOrderModel>();
                for (var i = 0; i < this.data.StopLossOrderList.Count; i++)
                {
                    if (this.data.StopLossOrderList[i].TID != tid)
                    {
                        list.Add(this.data.StopLossOrderList[i]);
                    }
                }
                // The list is rebuilt and replaced rather than edited in place, and acc was
                // captured earlier, so the account event still reports the removed order's client.
                this.data.StopLossOrderList = list;
            }
            this.OnTransStatus(r, tid, order_id, msg);
            this.OnTransStatusAcc(r, tid, order_id, msg, this.acc);
            Config.cfg.SetLog(msg, GetType(), System.Reflection.MethodBase.GetCurrentMethod());
            // A successful reply also marks the terminal as connected; other results leave the
            // flag as it is.
            switch (r)
            {
                case Trans2QuikAPI_3.Trans2Quik.Result.SUCCESS:
                    this.IsConnected = true;
                    return;

                case Trans2QuikAPI_3.Trans2Quik.Result.DLL_NOT_CONNECTED:
                case Trans2QuikAPI_3.Trans2Quik.Result.QUIK_NOT_CONNECTED:
                    this.IsConnected = false;
                    break;
            }
        }

        /// <summary>
        /// The flag is cleared only if DISCONNECT returns without throwing; otherwise the exception
        /// is swallowed and the flag keeps its old value.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                Trans2Quik.DISCONNECT(out this.error, this.msg, this.msg.Capacity);
                this.IsConnected = false;
            }
            catch (Exception)
            {
            }
        }

        public int SendStopOrder(char operation, double stopprice, double price, int lot, string secCode, string classCode, string account, string clientcode)
        {
            if (this.IsConnected)
            {
                ++this.transId;
                // FormattableString.Invariant formats doubles with a dot, so 101.5 is always sent
                // as STOPPRICE=101.5 regardless of the machine's culture.
                string cmd = FormattableString.Invariant($"ACTION=NEW_STOP_ORDER; ACCOUNT={account}; TRANS_ID={this.transId}; CLASSCODE={classCode}; SECCODE={secCode}; OPERATION={operation}; QUANTITY={lot}; CLIENT_CODE={clientcode}; STOPPRICE={stopprice}; PRICE={price};");
                Trans2Quik.Result r = Trans2Quik.SEND_ASYNC_TRANSACTION(cmd, out this.error, this.msg, this.msg.Capacity);
                if (r == Trans2Quik.Result.SUCCESS)
                {
                    return this.transId;
                }
            }
            return 0;
        }

        public int SendTakeProfit(char op, double stopprice, string clientcode, string seccode, string classcode, string account, int lot, double offset, double spread, string units)
        {
            if (this.IsConnected)
            {
                ++this.transId;
                // The same units value is used for both OFFSET_UNITS and SPREAD_UNITS.
                string cmd = FormattableString.Invariant($"ACTION=NEW_STOP_ORDER;TRANS_ID               ={this.transId};STOP_ORDER_KIND=TAKE_PROFIT_STOP_ORDER;STOPPRICE              ={stopprice};CLIENT_CODE            ={clientcode};OPERATION              ={op};SECCODE                ={seccode};CLASSCODE              ={classcode};ACCOUNT                ={account};QUANTITY               ={lot};OFFSET                 ={offset};OFFSET_UNITS={units};SPREAD={spread};SPREAD_UNITS={units};");
                Trans2Quik.Result r = Trans2Quik.SEND_ASYNC_TRANSACTION(cmd, out this.error, this.msg, this.msg.Capacity);
                if (r == Trans2Quik.Result.SUCCESS)
                {
                    return this.transId;
                }
            }
            return 0;
        }

        public int SendStopAndTake(char op, string classcode, string seccode, string account, string clientcode, int lot, double price, double stopprice, double offset, string units, double spread, string byMarket, double stopprice2)
        {
            if (this.IsConnected)
            {
                ++this.transId;
                // Builds a combined take-profit and stop-limit order: byMarket sets both
                // MARKET_TAKE_PROFIT and MARKET_STOP_LIMIT, and units sets both unit fields.
                var cmd = FormattableString.Invariant($"ACTION=NEW_STOP_ORDER;TRANS_ID          ={this.transId};CLASSCODE         ={classcode};SECCODE           ={seccode};ACCOUNT           ={account};CLIENT_CODE       ={clientcode};OPERATION         ={op};QUANTITY          ={lot};PRICE             ={price};STOPPRICE         ={stopprice};STOP_ORDER_KIND=TAKE_PROFIT_AND_STOP_LIMIT_ORDER;OFFSET            ={offset};OFFSET_UNITS      ={units};SPREAD            ={spread};SPREAD_UNITS      ={units};MARKET_TAKE_PROFIT={byMarket};STOPPRICE2        ={stopprice2};MARKET_STOP_LIMIT ={byMarket};");
                Trans2Quik.Result r = Trans2Quik.SEND_ASYNC_TRANSACTION(cmd, out this.error, this.msg, this.msg.Capacity);
                if (r == Trans2Quik.Result.SUCCESS)
                {
                    return this.transId;
                }
            }
            return 0;
        }

        public int SendOrder(char operation, double price, int lot, string secCode, string classCode, string account, string clientcode)
        {
            if (this.IsConnected)
            {
                ++this.transId;
                // A limit order (TYPE=L) at the given price, formatted invariantly.
                string cmd = FormattableString.Invariant($"ACCOUNT={account}; CLIENT_CODE={clientcode}; TYPE=L; TRANS_ID={this.transId}; CLASSCODE={classCode}; SECCODE={secCode}; ACTION=NEW_ORDER; OPERATION={operation}; PRICE={price}; QUANTITY={lot};");
                Trans2Quik.Result r = Trans2Quik.SEND_ASYNC_TRANSACTION(cmd, out this.error, this.msg, this.msg.Capacity);
                if (r == Trans2Quik.Result.SUCCESS)
                {
                    return this.transId;
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns null when the send succeeds, "No Connection" when not connected, and otherwise
        /// the DLL message or, if that is empty, the result name and error code joined by ", ".
        /// </summary>
        public string CancelStopOrder(long number, string secCode, string classCode, string account, string clientcode)
        {
            if (!this.IsConnected)
            {
                return "No Connection";
            }
            // TRANS_ID 500 is the value TransactionReplyCallback exempts from pruning.
            string cmd = "ACTION=KILL_STOP_ORDER; CLASSCODE={0}; SECCODE={1}; STOP_ORDER_KEY={2}; TRANS_ID=500; ACCOUNT={3}; CLIENT_CODE={4};";
            Trans2Quik.Result r = Trans2Quik.SEND_ASYNC_TRANSACTION(string.Format(cmd, classCode, secCode, number, account, clientcode), out this.error, this.msg, this.msg.Capacity);
            if (r == Trans2Quik.Result.SUCCESS)
            {
                return null;
            }
            return (this.msg.Length != 0) ? this.msg.ToString() : (r + ", " + this.error);
        }

        /// <summary>
        /// Same return rules as CancelStopOrder, but sent under the fixed TRANS_ID 5, which is not
        /// exempt from pruning in the reply callback.
        /// </summary>
        public string CancelOrder(long number, string secCode, string classCode)
        {
            if (!this.IsConnected)
            {
                return "No Connection";
            }
            string cmd = "CLASSCODE={0}; SECCODE={1}; TRANS_ID=5; ACTION=KILL_ORDER; ORDER_KEY={2};";
            Trans2Quik.Result r = Trans2Quik.SEND_ASYNC_TRANSACTION(string.Format(cmd, classCode, secCode, number), out this.error, this.msg, this.msg.Capacity);
            if (r == Trans2Quik.Result.SUCCESS)
            {
                return null;
            }
            return (this.msg.Length != 0) ? this.msg.ToString() : (r + ", " + this.error);
        }

        /// <summary>
        /// A limit order at the given price under the fixed TRANS_ID 90009, with the send result
        /// ignored.
        /// </summary>
        public void Market(char type, double price, string classcode, string seccode, int lot, string account, string clientcode)
        {
            if (this.IsConnected)
            {
                string cmd = "TRANS_ID=90009; ACCOUNT=" + account + "; CLIENT_CODE=" + clientcode + "; SECCODE=" + seccode + "; CLASSCODE=" + classcode + "; ACTION=NEW_ORDER; OPERATION=" + type + "; PRICE=" + price.ToString(CultureInfo.InvariantCulture) + "; QUANTITY=" + lot + ";TYPE=L";
                Trans2Quik.SEND_ASYNC_TRANSACTION(cmd, out this.error, this.msg, this.msg.Capacity);
            }
        }

        public int SendLinkedOrder(string account, string classcode, string seccode, char op, int lot, string clientcode, double stop_price, double price, double linked_price)
        {
            if (this.IsConnected)
            {
                ++this.transId;
                // KILL_IF_LINKED_ORDER_PARTLY_FILLED=NO is sent with every linked order.
                string cmd = FormattableString.Invariant($"ACTION=NEW_STOP_ORDER; STOP_ORDER_KIND=WITH_LINKED_LIMIT_ORDER; ACCOUNT= {account}; TRANS_ID={this.transId}; CLASSCODE={classcode}; SECCODE={seccode}; OPERATION={op}; QUANTITY={lot}; CLIENT_CODE={clientcode}; STOPPRICE={stop_price}; PRICE={price}; LINKED_ORDER_PRICE={linked_price}; KILL_IF_LINKED_ORDER_PARTLY_FILLED=NO;");
                Trans2Quik.Result r = Trans2Quik.SEND_ASYNC_TRANSACTION(cmd, out this.error, this.msg, this.msg.Capacity);
                if (r == Trans2Quik.Result.SUCCESS)
                {
                    return this.transId;
                }
            }
            return 0;
        }

        /// <summary>
        /// Sets order number to a new price and quantity; it returns the new transId only when the
        /// send succeeds, else 0.
        /// </summary>
        internal int SendMoveOrder(string classcode, string seccode, long number, double price, int lot)
        {
            if (!this.IsConnected)
            {
                return 0;
            }
            ++this.transId;
            var cmd = "ACTION=MOVE_ORDERS;TRANS_ID="
                + this.transId
                + ";CLASSCODE="
                + classcode
                + "; SECCODE="
                + seccode
                + "; MODE=0; FIRST_ORDER_NUMBER="
                + number
                + "; FIRST_ORDER_NEW_PRICE="
                + price.ToString(CultureInfo.InvariantCulture)
                + "; FIRST_ORDER_NEW_QUANTITY="
                + lot + ";";

            var r = Trans2Quik.SEND_ASYNC_TRANSACTION(cmd, out this.error, this.msg, this.msg.Capacity);
            if (r != Trans2Quik.Result.SUCCESS)
            {
                return 0;
            }
            return this.transId;
        }

        public int SendSOWithOtherEmitent(string classcode, string seccode, string stoppriceclasscode, string stoppriceseccode, string account, string clientcode, double stopprice, double price, double lot)
        {
            if (this.IsConnected)
            {
                ++this.transId;
                // The operation is always a buy (OPERATION=B), triggered when the price of the
                // security named by stoppriceclasscode and stoppriceseccode reaches STOPPRICE or
                // below; lot is a double written with default formatting.
                string cmd = "ACTION=NEW_STOP_ORDER;STOP_ORDER_KIND=CONDITION_PRICE_BY_OTHER_SEC;ACCOUNT= " + account + ";QUANTITY=" + lot + ";TRANS_ID=" + this.transId + ";CLASSCODE=" + classcode + ";SECCODE=" + seccode + ";STOPPRICE_CLASSCODE=" + stoppriceclasscode + ";STOPPRICE_SECCODE=" + stoppriceseccode + ";STOPPRICE_CONDITION=<=;OPERATION=B;CLIENT_CODE=" + clientcode + ";STOPPRICE=" + stopprice.ToString(CultureInfo.InvariantCulture) + ";PRICE=" + price.ToString(CultureInfo.InvariantCulture) + ";";
                Trans2Quik.Result r = Trans2Quik.SEND_ASYNC_TRANSACTION(cmd, out this.error, this.msg, this.msg.Capacity);
                if (r == Trans2Quik.Result.SUCCESS)
                {
                    return this.transId;
                }
            }
            return 0;
        }
    }
}
