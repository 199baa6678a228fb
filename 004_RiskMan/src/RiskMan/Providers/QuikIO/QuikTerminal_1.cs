/*
 * Wraps the TRANS2QUIK API for one QUIK terminal. Connect registers the status and reply
 * callbacks, then connects and sets IsConnected. The send methods check IsConnected, build a
 * semicolon-separated transaction string and submit it asynchronously; most return the transId so
 * a caller can match it to the later reply. The library then calls TransactionReplyCallback, which
 * finds the client code in data.StopLossOrderList, prunes stop entries whose transaction created
 * no order, raises events, logs, and updates IsConnected. All calls share the transId counter, the
 * msg buffer and the error field, so their values reflect the most recent call.
 */
using System;
using System.Text;
using System.Globalization;
using System.Collections.Generic;
using Trans2QuikAPI_1;
using RiskMan.Config;
using RiskMan.DataClass;
using RiskMan.DataClass.Models.Quik;
using System.Reflection;
using TheDoubleStop.Models;

namespace RiskMan.Providers.QuikIO
{
    //Класс для взаимодействия терминала QUIK и программы
    public class QuikTerminal_1 : AbstractEventHandlers
    {
        // делегаты, отданные TRANS2QUIK, живут, пока живет соединение
        private Trans2QuikAPI_1.Trans2Quik.CONNECTION_STATUS_CALLBACK statusCallback;
        private Trans2QuikAPI_1.Trans2Quik.TRANSACTION_REPLY_CALLBACK replyCallback;
        /// <summary>
        /// Its Capacity (256) is passed to every API call as the maximum length of error text.
        /// Because one buffer is reused, it holds the text from whichever call ran last.
        /// </summary>
        private StringBuilder msg = new StringBuilder(256);//Используемое сообщение
        /// <summary>
        /// Written by Connect, Disconnect and both callbacks. Every send method does nothing or
        /// returns 0 / "No Connection" while it is false.
        /// </summary>
        public bool IsConnected;//Признак того, что соединение установлено
        private int error;//Номер ошибки
        public string Key = "";//Ключ для события.
        public string Path = "";//Путь к терминалу.
        private string acc;//Аккаунт исполнения.
        /// <summary>
        /// Incremented just before each numbered transaction is built, so the string and the
        /// returned value carry the same id. Connect reseeds it randomly; the fixed ids 90009, 500
        /// and 5 in other methods do not touch it.
        /// </summary>
        private int transId = 0;

        /// <summary>
        /// Supplies StopLossOrderList, which the reply callback both reads and replaces.
        /// </summary>
        private Data data;

        //Конструктор,задающий свойства
        public QuikTerminal_1(string key, Data data)
        {
            Key = key;
            IsConnected = false;
            this.data = data;
        }


        //Выставление рыночной заявки
        public void MMMarket(char type, string classcode, string seccode, int lot, string account, string clientcode)
        {
            if (IsConnected)
            {
                // Uses the fixed TRANS_ID 90009 and ignores the send result, so the caller gets no
                // id to match a reply. PRICE=0 with TYPE=M makes this a market order.
                string str = "TRANS_ID=90009; ACCOUNT=" + account + "; CLIENT_CODE=" + clientcode + "; SECCODE=" + seccode + "; CLASSCODE=" + classcode + "; ACTION=NEW_ORDER; OPERATION=" + type + "; PRICE=" + 0 + "; QUANTITY=" + lot + ";TYPE=M";
                Trans2Quik.SEND_ASYNC_TRANSACTION(str, out error, msg, msg.Capacity);
            }
        }

        //Выставление рыночной заявки
        public int MMMarketID(char type, string classcode, string seccode, int lot, string account, string clientcode)
        {
            if (IsConnected)
            {
                // Same string as MMMarket but with a tracked id. For example, a transId of 10000
                // sends TRANS_ID=10001 and returns 10001 on success.
                transId++;
                string str = "TRANS_ID=" + transId + "; ACCOUNT=" + account + "; CLIENT_CODE=" + clientcode + "; SECCODE=" + seccode + "; CLASSCODE=" + classcode + "; ACTION=NEW_ORDER; OPERATION=" + type + "; PRICE=" + 0 + "; QUANTITY=" + lot + ";TYPE=M";
                var res = Trans2Quik.SEND_ASYNC_TRANSACTION(str, out error, msg, msg.Capacity);
                if (res == Trans2Quik.Result.SUCCESS)
                    return transId;
            }
            // 0 means not sent, either because there is no connection or because the send result
            // was not SUCCESS.
            return 0;
        }

        //Подключение к терминалу
        public void Connect(string path)
        {
            Path = path;
            var r = new Random();
            // Random.Next has an exclusive upper bound, so the seed lies in 10000..999998 and
            // every id issued after Connect stays well clear of 0.
            transId = r.Next(10000, 999999);
            // Each delegate is stored in its field inside the call, so the field keeps it alive
            // while the library holds it. Because || short-circuits, the reply callback is not
            // registered if the status callback fails.
            if (Trans2Quik.SET_CONNECTION_STATUS_CALLBACK(statusCallback = StatusCallback, out error, msg, msg.Capacity) != Trans2Quik.Result.SUCCESS ||
                Trans2Quik.SET_TRANSACTIONS_REPLY_CALLBACK(replyCallback = TransactionReplyCallback, out error, msg, msg.Capacity) != Trans2Quik.Result.SUCCESS)
            {
                // Either registration failed, so CONNECT is not attempted.
                IsConnected = false;
                return;
            }
            //попытка подключения
            bool isError = false;
            Trans2Quik.Result res = Trans2Quik.Result.SUCCESS;
            try
            {
                res = Trans2Quik.CONNECT(path, out error, msg, msg.Capacity);
                // The status event fires with the raw CONNECT result before IsConnected is updated
                // below.
                OnChangedStatus(msg.ToString(), Key, true, res);
            }
            catch (Exception)
            {
                // An exception is swallowed and IsConnected keeps its earlier value.
                isError = true;
            }
            if (isError) return;
            switch (res)
            {
                case Trans2Quik.Result.SUCCESS:
                // A terminal that is already connected counts as connected.
                case Trans2Quik.Result.ALREADY_CONNECTED_TO_QUIK:
                    IsConnected = true;
                    break;
                default:
                    IsConnected = false;
                    break;
            }
        }

        //Обработчик статуса подключения
        void StatusCallback(Trans2Quik.Result evnt, int err, string m)
        {
            try
            {
                // Handlers run before IsConnected changes, so they still see the previous value.
                OnChangedStatus(m, Key, true, evnt);//вызов события изменения статуса терминала
                // Codes not listed here, such as DLL_CONNECTED, leave IsConnected unchanged.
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
            catch (Exception)
            {
                // Exceptions from event handlers are swallowed here and do not reach the library's
                // calling thread.
                return;
            }
        }


        //Обработчик статусов и ошибок при взаимодействии с терминалом
        void TransactionReplyCallback(Trans2Quik.Result r, int err, int rc, int tid, double order_id, string msg)
        {
            // Reset on every reply. It stays null when no stop entry carries this tid.
            acc = null;
            // If several entries share the tid, the last one in list order supplies the client
            // code.
            foreach (StopOrderModel item in data.StopLossOrderList)
            {
                if (item.TID == tid)
                    acc = item.ClientCode.ToString();
            }
            // An order_id of 0 or less means no order was created. Tid 500 is the fixed id
            // CancelStopOrder uses, so cancel replies never prune the list. For example, a reply
            // with tid 10001 and order_id 0 removes every entry whose TID is 10001.
            if (order_id <= 0 && tid != 500)
            {
                var lst = new List<StopOrderModel>();
                for (int i = 0; i < data.StopLossOrderList.Count; i++)
                {
                    if (data.StopLossOrderList[i].TID != tid)
                    {
                        lst.Add(data.StopLossOrderList[i]);
                    }
                }
                // The list is replaced with a new instance rather than edited in place, so code
                // holding the old reference keeps the old contents.
                data.StopLossOrderList = lst;
            }
            // Two events are raised, the second carrying the client code found above, or null.
            OnTransStatus(r, tid, order_id, msg);//событые об ошибке
            OnTransStatusAcc(r, tid, order_id, msg, acc);
            cfg.SetLog(msg, GetType(), MethodBase.GetCurrentMethod());
            // A SUCCESS reply marks the link as up. FAILED and unlisted codes leave IsConnected as
            // it is.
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
       

        //Прерывание соединения к терминалу
        public void Disconnect()
        {
            try
            {
                // The result code is ignored. IsConnected becomes false only if DISCONNECT does
                // not throw.
                Trans2Quik.DISCONNECT(out error, msg, msg.Capacity);
                IsConnected = false;
            }
            catch (Exception)
            {
                return;
            }
        }


        //Выставление стоп заявки
        public int SendStopOrder(char operation, double stopprice, double price, int lot, string secCode, string classCode, string account, string clientcode)
        {
            if (IsConnected)
            {
                transId++;
                // InvariantCulture makes the prices use '.' as the decimal separator whatever the
                // machine's locale.
                string s = string.Format(CultureInfo.InvariantCulture, "ACTION={0}; ACCOUNT={1}; TRANS_ID={2}; CLASSCODE={3}; SECCODE={4}; OPERATION={5}; QUANTITY={6}; CLIENT_CODE={7}; STOPPRICE={8}; PRICE={9};", "NEW_STOP_ORDER", account, transId, classCode, secCode, operation, lot, clientcode, stopprice, price);
                Trans2Quik.Result res = Trans2Quik.SEND_ASYNC_TRANSACTION(s, out error, msg, msg.Capacity);
                if (res == Trans2Quik.Result.SUCCESS)
                    return transId;
            }
            return 0;
        }
        
        //Выставление стоп заявки take profit
        public int SendTakeProfit(char op, double stopprice, string clientcode, string seccode, string classcode, string account, int lot, double offset, double spread, string units)
        {
            if (IsConnected)
            {
                transId++;
                // The padded key names are sent exactly as written. units fills both OFFSET_UNITS
                // and SPREAD_UNITS, so offset and spread share one unit.
                string s = string.Format(CultureInfo.InvariantCulture, "ACTION=NEW_STOP_ORDER;TRANS_ID               ={0};STOP_ORDER_KIND=TAKE_PROFIT_STOP_ORDER;STOPPRICE              ={1};CLIENT_CODE            ={2};OPERATION              ={3};SECCODE                ={4};CLASSCODE              ={5};ACCOUNT                ={6};QUANTITY               ={7};OFFSET                 ={8};OFFSET_UNITS={9};SPREAD={10};SPREAD_UNITS={11};", transId, stopprice, clientcode, op, seccode, classcode, account, lot, offset, units, spread, units);
                Trans2Quik.Result res = Trans2Quik.SEND_ASYNC_TRANSACTION(s, out error, msg, msg.Capacity);
                if (res == Trans2Quik.Result.SUCCESS)
                    return transId;
            }
            return 0;
        }

        //Выставление стоп заявки take profit / parent stop limit order
        public int SendStopAndTake(char op, string classcode, string seccode, string account, string clientcode, int lot, double price, double stopprice, double offset, string units, double spread, string byMarket, double stopprice2)
        {
            if (IsConnected)
            {
                transId++;
                // Builds a combined take-profit and stop-limit order: units fills both unit keys,
                // byMarket fills both MARKET_* keys, and STOPPRICE2 carries the second trigger
                // price.
                string s = string.Format(CultureInfo.InvariantCulture,
                    "ACTION=NEW_STOP_ORDER;" +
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
                    "MARKET_STOP_LIMIT ={15};"
                    , 
                    transId,
                    classcode, 
                    seccode, 
                    account, 
                    clientcode, 
                    op,
                    lot,
                    price,
                    stopprice,
                    offset, 
                    units, 
                    spread, 
                    units, 
                    byMarket, 
                    stopprice2, 
                    byMarket);
                Trans2Quik.Result res = Trans2Quik.SEND_ASYNC_TRANSACTION(s, out error, msg, msg.Capacity);
                if (res == Trans2Quik.Result.SUCCESS)
                    return transId;
            }
            return 0;
        }

        //Отправка заявки
        public int SendOrder(char operation, double price, int lot, string secCode, string classCode, string account, string clientcode)
        {
            if (IsConnected)
            {
                transId++;
                // TYPE=L sends a limit order at the given price.
                string s = string.Format(CultureInfo.InvariantCulture, "ACCOUNT={0}; CLIENT_CODE={1}; TYPE=L; TRANS_ID={2}; CLASSCODE={3}; SECCODE={4}; ACTION=NEW_ORDER; OPERATION={5}; PRICE={6}; QUANTITY={7};", account, clientcode, transId, classCode, secCode, operation, price, lot);
                Trans2Quik.Result res = Trans2Quik.SEND_ASYNC_TRANSACTION(s, out error, msg, msg.Capacity);
                if (res == Trans2Quik.Result.SUCCESS)
                    return transId;
            } 
            return 0;
        }

        //Отмена стоп заявки
        public string CancelStopOrder(long number, string secCode, string classCode, string account, string clientcode)
        {
            if (IsConnected)
            {
                // TRANS_ID is fixed at 500 and is not taken from transId; the reply callback
                // excludes this id from stop-list pruning.
                string s = "ACTION=KILL_STOP_ORDER; CLASSCODE={0}; SECCODE={1}; STOP_ORDER_KEY={2}; TRANS_ID=500; ACCOUNT={3}; CLIENT_CODE={4};";
                Trans2Quik.Result res =
                    Trans2Quik.SEND_ASYNC_TRANSACTION(string.Format(s, classCode, secCode, number, account, clientcode), out error, msg, msg.Capacity);
                // null means the request was queued. Otherwise the caller gets the library's
                // message, or the result and error code when the message is empty.
                if (res == Trans2Quik.Result.SUCCESS)
                {
                    return null;
                }
                if (msg.Length != 0)
                    return msg.ToString();
                return res + ", " + error;
            }
            return "No Connection";
        }

        //Отмена обычной заявки
        public string CancelOrder(long number, string secCode, string classCode)
        {
            if (IsConnected)
            {
                // Uses the fixed TRANS_ID 5 and sends no ACCOUNT or CLIENT_CODE. The return
                // convention matches CancelStopOrder.
                string s = "CLASSCODE={0}; SECCODE={1}; TRANS_ID=5; ACTION=KILL_ORDER; ORDER_KEY={2};";
                Trans2Quik.Result res =
                    Trans2Quik.SEND_ASYNC_TRANSACTION(string.Format(s, classCode, secCode, number), out error, msg, msg.Capacity);
                if (res == Trans2Quik.Result.SUCCESS)
                {
                    return null;
                }
                if (msg.Length != 0)
                    return msg.ToString();
                return res + ", " + error;
            }
            return "No Connection";
        }

        //Выставление лимитной заявки
        public void Market(char type, double price, string classcode, string seccode, int lot, string account, string clientcode)
        {
            if (IsConnected)
            {
                // Despite the method's name, TYPE=L sends a limit order at price, using the fixed
                // TRANS_ID 90009 and ignoring the result.
                string str = "TRANS_ID=90009; ACCOUNT=" + account + "; CLIENT_CODE=" + clientcode + "; SECCODE=" + seccode + "; CLASSCODE=" + classcode + "; ACTION=NEW_ORDER; OPERATION=" + type + "; PRICE=" + price.ToString(CultureInfo.InvariantCulture) + "; QUANTITY=" + lot + ";TYPE=L";
                Trans2Quik.SEND_ASYNC_TRANSACTION(str, out error, msg, msg.Capacity);
            }
        }
        
        //Выставление заявки со связанной заявкой
        public int SendLinkedOrder(string account, string classcode, string seccode, char op, int lot, string clientcode, double stop_price, double price, double linked_price)
        {
            if (IsConnected)
            {
                transId++;
                // KILL_IF_LINKED_ORDER_PARTLY_FILLED=NO keeps the stop order alive after the
                // linked limit order is partly filled.
                string s = string.Format(CultureInfo.InvariantCulture, "ACTION=NEW_STOP_ORDER; STOP_ORDER_KIND=WITH_LINKED_LIMIT_ORDER; ACCOUNT= {0}; TRANS_ID={1}; CLASSCODE={2}; SECCODE={3}; OPERATION={4}; QUANTITY={5}; CLIENT_CODE={6}; STOPPRICE={7}; PRICE={8}; LINKED_ORDER_PRICE={9}; KILL_IF_LINKED_ORDER_PARTLY_FILLED=NO;", account, transId, classcode, seccode, op, lot,clientcode, stop_price, price, linked_price);
                Trans2Quik.Result res = Trans2Quik.SEND_ASYNC_TRANSACTION(s, out error, msg, msg.Capacity);
                if (res == Trans2Quik.Result.SUCCESS)
                    return transId;
            }
            return 0;
        }
        
        //Перенос заявки
        internal int SendMoveOrder(string classcode, string seccode, long number, double price, int lot)
        {
            if (IsConnected)
            {
                transId++;
                // MODE=0 with FIRST_ORDER_* moves only the single order identified by number,
                // giving it a new price and quantity.
                string s = "ACTION=MOVE_ORDERS;TRANS_ID=" + transId + ";CLASSCODE=" + classcode + "; SECCODE=" + seccode + "; MODE=0; FIRST_ORDER_NUMBER=" + number + "; FIRST_ORDER_NEW_PRICE=" + price.ToString(CultureInfo.InvariantCulture) + "; FIRST_ORDER_NEW_QUANTITY=" + lot + ";";
                Trans2Quik.Result res = Trans2Quik.SEND_ASYNC_TRANSACTION(s, out error, msg, msg.Capacity);
                if (res == Trans2Quik.Result.SUCCESS)
                    return transId;
            }
            return 0;
        }

        //Выставление стоп заявки по условию по другой бумаге
        public int SendSOWithOtherEmitent(string classcode, string seccode, string stoppriceclasscode, string stoppriceseccode, string account, string clientcode, double stopprice, double price, double lot)
        {
            if (IsConnected)
            {
                transId++;
                // The stop fires on another security's price, taken from STOPPRICE_CLASSCODE and
                // STOPPRICE_SECCODE. The condition is fixed at <= and the operation is always a
                // buy.
                Trans2Quik.Result res = Trans2Quik.SEND_ASYNC_TRANSACTION("ACTION=NEW_STOP_ORDER;STOP_ORDER_KIND=CONDITION_PRICE_BY_OTHER_SEC;ACCOUNT= " + account + ";QUANTITY=" + lot + ";TRANS_ID=" + transId + ";CLASSCODE=" + classcode + ";SECCODE=" + seccode + ";STOPPRICE_CLASSCODE=" + stoppriceclasscode + ";STOPPRICE_SECCODE=" + stoppriceseccode + ";STOPPRICE_CONDITION=<=;OPERATION=B;CLIENT_CODE=" + clientcode + ";STOPPRICE=" + stopprice.ToString(CultureInfo.InvariantCulture) + ";PRICE=" + price.ToString(CultureInfo.InvariantCulture) + ";", out error, msg, msg.Capacity);
                if (res == Trans2Quik.Result.SUCCESS)
                    return transId;
            }
            return 0;
        }
    }

}
