/*
 * Wraps the TRANS2QUIK API to connect to a QUIK terminal and send trading transactions as
 * semicolon-separated KEY=VALUE command strings. Connect registers the status and reply callbacks
 * and then connects. IsConnected is changed by Connect, by both callbacks and by Disconnect, and
 * every send method does nothing unless it is true. Most order methods increment a shared transId
 * counter, which Connect seeds randomly, and return it when the send succeeds, or 0 otherwise. The
 * transaction's outcome arrives later through TransactionReplyCallback, which prunes the shared
 * stop-loss list and raises events.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using RiskMan.Providers.Trans2QuikAPI_6;

namespace RiskMan.Providers.QuikIO
{
	public class QuikTerminal_6:AbstractEventHandlers
	{
		// делегаты, отданные TRANS2QUIK, живут, пока живет соединение
		private RiskMan.Providers.Trans2QuikAPI_6.Trans2Quik.CONNECTION_STATUS_CALLBACK statusCallback;
		private RiskMan.Providers.Trans2QuikAPI_6.Trans2Quik.TRANSACTION_REPLY_CALLBACK replyCallback;
		public bool IsConnected;
		/// <summary>
		/// Receives the numeric error code from whichever API call ran last; each call overwrites
		/// it.
		/// </summary>
		private Int32 error;
		private string acc;
		/// <summary>
		/// One 256-character buffer is passed with its capacity to every API call, so its text only
		/// reflects the most recent call.
		/// </summary>
		StringBuilder msg = new StringBuilder(256);
		/// <summary>
		/// Counter used as TRANS_ID by the numbered send methods; each send increments it first, so
		/// ids from one session increase by one.
		/// </summary>
		private int transId;
		public string Key = "";
		public string Path = "";
		private RiskMan.DataClass.Data data;
		public QuikTerminal_6(string key, RiskMan.DataClass.Data data)
		{
			Key = key;
			IsConnected = false;
			this.data = data;
		}

		
		/// <summary>
		/// Sends a market order (TYPE=M, PRICE=0) under the fixed TRANS_ID 90009 and discards the
		/// result, so the caller gets no id and can only match the reply by that fixed value.
		/// </summary>
		public void MMMarket(char type, string classcode, string seccode, int lot, string account, string clientcode)
		{
			
			if (IsConnected)
			{
				string CMD = "TRANS_ID=90009; ACCOUNT="+account+"; CLIENT_CODE="+clientcode+"; SECCODE=" + seccode +
							"; CLASSCODE=" + classcode +
							"; ACTION=NEW_ORDER; OPERATION=" + type +
							"; PRICE=" + 0 + "; " +
							"QUANTITY=" + lot+";TYPE=M"; //M
				Trans2Quik.SEND_ASYNC_TRANSACTION(CMD, out error, msg, msg.Capacity);
			}
		}
		/// <summary>
		/// Same market order as MMMarket, but with a fresh transId that is returned when the send
		/// succeeds; 0 means not connected or the send failed.
		/// </summary>
		public int MMMarketID(char type, string classcode, string seccode, int lot, string account, string clientcode)
		{
			if (IsConnected)
			{
				transId++;
				// For example, with transId at 123456 the command begins "TRANS_ID=123457;
				// ACCOUNT=...".
				string CMD = "TRANS_ID="+transId+"; ACCOUNT=" + account + "; CLIENT_CODE=" + clientcode + "; SECCODE=" + seccode +
							"; CLASSCODE=" + classcode +
							"; ACTION=NEW_ORDER; OPERATION=" + type +
							"; PRICE=" + 0 + "; " +
							"QUANTITY=" + lot + ";TYPE=M"; //M
				Trans2Quik.Result res = Trans2Quik.SEND_ASYNC_TRANSACTION(CMD, out error, msg, msg.Capacity);
				if (res == Trans2Quik.Result.SUCCESS)
					return transId;
			}
			return 0;
		}
		public void Connect(string path)
		{
			this.Path = path;
			Random rnd = new Random();
			// Random.Next excludes its upper bound, so the first id lies between 10000 and 999998
			// and the first send uses one more than that.
			transId = rnd.Next(10000, 999999);
			// The delegate is assigned to the field in the same expression, so the object passed
			// to native code stays referenced for the life of this instance.
			if (Trans2Quik.SET_CONNECTION_STATUS_CALLBACK(statusCallback = StatusCallback, out error, msg, msg.Capacity) != Trans2Quik.Result.SUCCESS)
			{ IsConnected = false; return; }
			if (Trans2Quik.SET_TRANSACTIONS_REPLY_CALLBACK(replyCallback = TransactionReplyCallback, out error, msg, msg.Capacity) != Trans2Quik.Result.SUCCESS)
			{ IsConnected = false; return; }
			bool fail = false;
			Trans2Quik.Result res=Trans2Quik.Result.SUCCESS;
			try
			{
				res = Trans2Quik.CONNECT(path, out error, msg, msg.Capacity);
				// The status event is raised with the CONNECT result whether or not it succeeded,
				// carrying the API's message text.
				OnChangedStatus(msg.ToString(), this.Key, true, res);
			}
			catch(Exception ex)
			{
				// A thrown exception is swallowed and the method returns early, so IsConnected
				// keeps whatever value it had before.
				fail = true;
			}

			if (fail)
				return;
			// ALREADY_CONNECTED_TO_QUIK counts as connected; any other result code leaves the
			// terminal marked disconnected.
			switch (res)
			{
				default:
					IsConnected = false;
					break;
				case Trans2Quik.Result.SUCCESS:
					IsConnected = true;
					break;
				case Trans2Quik.Result.ALREADY_CONNECTED_TO_QUIK:
					IsConnected = true;
					break;
			}
		}
		
		/// <summary>
		/// Forwards every status event to listeners, then updates IsConnected only for the three
		/// listed events; all other events leave it unchanged. Exceptions are swallowed so none
		/// reach the native caller.
		/// </summary>
		void StatusCallback(Trans2Quik.Result evnt, Int32 err, string m)
		{
			try
			{
				OnChangedStatus(m, this.Key, true, evnt);
				switch (evnt)
				{
					case(Trans2Quik.Result.QUIK_DISCONNECTED):
						{
							IsConnected = false;
							break;
						}
					case (Trans2Quik.Result.DLL_DISCONNECTED):
						{
							IsConnected = false;
							break;
						}
					case (Trans2Quik.Result.QUIK_CONNECTED):
						{
							IsConnected = true;
							break;
						}
				}
			}
			catch (Exception ex) 
			{ }

			
		}
		private void TransactionReplyCallback(Trans2Quik.Result r, Int32 err, Int32 rc, Int32 tid, double order_id, string msg)
		{
			// If several stop orders share the tid, the client code of the last match wins; with
			// no match acc stays null.
			acc = null;
			foreach (TheDoubleStop.Models.StopOrderModel m in data.StopLossOrderList)
			{
				if (m.TID == tid)
				{
					acc = m.ClientCode.ToString();
				}
			}
			// A non-positive order_id means no order was created, so stop orders with that tid are
			// dropped. TRANS_ID 500, which CancelStopOrder always uses, is exempt. For example, a
			// reply with tid 123457 and order_id 0 removes every entry whose TID is 123457.
			if (order_id <= 0 && tid!=500)
			{
				List<TheDoubleStop.Models.StopOrderModel> list = new List<TheDoubleStop.Models.StopOrderModel>();
				for (int i = 0; i < data.StopLossOrderList.Count; i++)
				{
					if (data.StopLossOrderList[i].TID != tid)
						list.Add(data.StopLossOrderList[i]);
				}
				// The list is replaced with a new instance rather than edited in place, so code
				// still holding the old list reference will not see the removal.
				data.StopLossOrderList = list;
			}
			OnTransStatus((object)r, tid, order_id, msg);
			OnTransStatusAcc((object)r, tid, order_id, msg, acc);
			RiskMan.Config.cfg.SetLog(msg, GetType(), System.Reflection.MethodInfo.GetCurrentMethod());
			// Replies also drive connection state: a SUCCESS reply marks the terminal connected
			// and the two not-connected codes mark it disconnected.
			switch (r)
			{
				default:
					break;
				case Trans2Quik.Result.DLL_NOT_CONNECTED:
					IsConnected = false;
					break;
				case Trans2Quik.Result.QUIK_NOT_CONNECTED:
					IsConnected = false;
					break;
				case Trans2Quik.Result.SUCCESS:
					IsConnected = true;
					break;
			}
			
		}
		
		public void Disconnect()
		{
			try
			{
				// IsConnected is cleared only if DISCONNECT does not throw; the result code itself
				// is not checked.
				Trans2Quik.DISCONNECT(out error, msg, msg.Capacity);
				IsConnected = false;
			}
			catch (Exception ex) { }
		}
		
		public int SendStopOrder(char operation, double stopprice, double price, int lot, string secCode, string classCode, string account, string clientcode)
		{
			if (IsConnected)
			{
				transId++;
				// FormattableString.Invariant formats the doubles with a '.' decimal separator
				// regardless of the current culture.
				Trans2Quik.Result res = Trans2Quik.SEND_ASYNC_TRANSACTION(FormattableString.Invariant($"ACTION=NEW_STOP_ORDER; ACCOUNT={account}; TRANS_ID={transId}; CLASSCODE={classCode}; SECCODE={secCode}; OPERATION={operation}; QUANTITY={lot}; CLIENT_CODE={clientcode}; STOPPRICE={stopprice}; PRICE={price};")
					, out error, msg, msg.Capacity);
				if (res == Trans2Quik.Result.SUCCESS)
					return transId;
			}
			return 0;
		}
		
		#region Stop-Take
		public int SendTakeProfit(char op, double stopprice, string clientcode, string seccode, string classcode, string account, int lot,double offset,double spread,string units)
		{
			if (IsConnected)
			{
				transId++;
				// The same units string is sent as both OFFSET_UNITS and SPREAD_UNITS.
				Trans2Quik.Result res = Trans2Quik.SEND_ASYNC_TRANSACTION(
						FormattableString.Invariant($"ACTION=NEW_STOP_ORDER;TRANS_ID               ={transId};STOP_ORDER_KIND=TAKE_PROFIT_STOP_ORDER;STOPPRICE              ={stopprice};CLIENT_CODE            ={clientcode};OPERATION              ={op};SECCODE                ={seccode};CLASSCODE              ={classcode};ACCOUNT                ={account};QUANTITY               ={lot};OFFSET                 ={offset};OFFSET_UNITS={units};SPREAD={spread};SPREAD_UNITS={units};")
						, out error, msg, msg.Capacity);
				if (res == Trans2Quik.Result.SUCCESS)
					return transId;
			}
			return 0;
		}
		public int SendStopAndTake(char op, string classcode, string seccode, string account, string clientcode, int lot, double price, double stopprice, double offset, string units, double spread, string byMarket, double stopprice2)
		{
			if (IsConnected)
			{
				transId++;
				// byMarket is sent as both MARKET_TAKE_PROFIT and MARKET_STOP_LIMIT, so the
				// take-profit and stop-limit parts share one market setting.
				Trans2Quik.Result res = Trans2Quik.SEND_ASYNC_TRANSACTION(FormattableString.Invariant($"ACTION=NEW_STOP_ORDER;TRANS_ID          ={transId};CLASSCODE         ={classcode};SECCODE           ={seccode};ACCOUNT           ={account};CLIENT_CODE       ={clientcode};OPERATION         ={op};QUANTITY          ={lot};PRICE             ={price};STOPPRICE         ={stopprice};STOP_ORDER_KIND=TAKE_PROFIT_AND_STOP_LIMIT_ORDER;OFFSET            ={offset};OFFSET_UNITS      ={units};SPREAD            ={spread};SPREAD_UNITS      ={units};MARKET_TAKE_PROFIT={byMarket};STOPPRICE2        ={stopprice2};MARKET_STOP_LIMIT ={byMarket};")
					, out error, msg, msg.Capacity);
				if (res == Trans2Quik.Result.SUCCESS)
					return transId;
			}
			return 0;
		}
		#endregion
		public int SendOrder(char operation, double price, int lot, string secCode, string classCode, string account, string clientcode)
		{
			if (IsConnected)
			{
				transId++;
				Trans2Quik.Result res = Trans2Quik.SEND_ASYNC_TRANSACTION(
					FormattableString.Invariant($"ACCOUNT={account}; CLIENT_CODE={clientcode}; TYPE=L; TRANS_ID={transId}; CLASSCODE={classCode}; SECCODE={secCode}; ACTION=NEW_ORDER; OPERATION={operation}; PRICE={price}; QUANTITY={lot};")
					, out error, msg, msg.Capacity);
				if (res == Trans2Quik.Result.SUCCESS)
					return transId;
			}
			return 0;
		}
		/// <summary>
		/// Returns null on success, the API message or "result, error" on failure, and "No
		/// Connection" when not connected. It always uses TRANS_ID 500, which the reply callback
		/// skips when pruning stop orders.
		/// </summary>
		public string CancelStopOrder(long number, string secCode, string classCode, string account, string clientcode)
		{
			if (IsConnected)
			{
				// The placeholders are filled out of order: {3} receives the constant
				// KILL_STOP_ORDER and {2} the stop order number.
				string CMD = "ACTION={3}; CLASSCODE={0}; SECCODE={1}; STOP_ORDER_KEY={2}; TRANS_ID=500; ACCOUNT={4}; CLIENT_CODE={5};";
				Trans2Quik.Result res = Trans2Quik.SEND_ASYNC_TRANSACTION(
					string.Format(CMD, classCode, secCode, number, "KILL_STOP_ORDER",account,clientcode)
					, out error, msg, msg.Capacity);
				if (res == Trans2Quik.Result.SUCCESS)
					return null;
				else
				{
					System.Diagnostics.Debug.WriteLine(res + ", " + error + ", " + msg);
					if(msg.Length!=0)
						return msg.ToString();
					else
						return res + ", " + error;
				}
			}
			return "No Connection";
		}
		public string CancelOrder(long number, string secCode, string classCode)
		{
			if (IsConnected)
			{
				// Uses the fixed TRANS_ID 5 and sends no ACCOUNT or CLIENT_CODE; the return
				// convention matches CancelStopOrder.
				string CMD = "CLASSCODE={0}; SECCODE={1}; TRANS_ID=5; ACTION=KILL_ORDER; ORDER_KEY={2};";
				Trans2Quik.Result res = Trans2Quik.SEND_ASYNC_TRANSACTION(
					string.Format(CMD, classCode, secCode, number)
					, out error, msg, msg.Capacity);
				if (res == Trans2Quik.Result.SUCCESS)
					return null;
				else
				{
					System.Diagnostics.Debug.WriteLine(res + ", " + error + ", " + msg);
					if (msg.Length != 0)
						return msg.ToString();
					else
						return res + ", " + error;
				}
			}
			return "No Connection";
		}
		#region MARKET ORDER
		/// <summary>
		/// Despite the name, this sends a limit order (TYPE=L) at the given price under the fixed
		/// TRANS_ID 90009, and the result is discarded.
		/// </summary>
		public void Market(char type, double price, string classcode, string seccode, int lot, string account, string clientcode)
		{
			if (IsConnected)
			{
				string CMD = "TRANS_ID=90009; ACCOUNT=" + account + "; CLIENT_CODE=" + clientcode + "; SECCODE=" + seccode +
							"; CLASSCODE=" + classcode +
							"; ACTION=NEW_ORDER; OPERATION=" + type +
							"; PRICE=" + price.ToString(CultureInfo.InvariantCulture) + "; " +
							"QUANTITY=" + lot+";TYPE=L";
				Trans2Quik.SEND_ASYNC_TRANSACTION(CMD, out error, msg, msg.Capacity);
			}
		}
		#endregion
		#region Linked
		/// <param name="price">limit_price</param>
		/// <param name="linked_price">следующий ордер за цену</param>
		public int SendLinkedOrder(string account,string classcode,string seccode,char op,int lot, string clientcode, double stop_price, double price, double linked_price)
		{
			if (IsConnected)
			{
				transId++;
				// Creates a stop order with a linked limit order;
				// KILL_IF_LINKED_ORDER_PARTLY_FILLED is always NO.
				Trans2Quik.Result res = Trans2Quik.SEND_ASYNC_TRANSACTION("ACTION=NEW_STOP_ORDER; STOP_ORDER_KIND=WITH_LINKED_LIMIT_ORDER; "+
						FormattableString.Invariant($"ACCOUNT= {account}; TRANS_ID={transId}; CLASSCODE={classcode}; SECCODE={seccode}; OPERATION={op}; QUANTITY={lot}; CLIENT_CODE={clientcode}; STOPPRICE={stop_price}; PRICE={price}; LINKED_ORDER_PRICE={linked_price}; KILL_IF_LINKED_ORDER_PARTLY_FILLED=NO;")
					, out error, msg, msg.Capacity);
				if (res == Trans2Quik.Result.SUCCESS)
					return transId;
			}
			return 0;
		}
		#endregion
		#region move order
		/// <summary>
		/// Sends MOVE_ORDERS with MODE=0 for a single order, giving its new price and quantity; it
		/// returns the transId, or 0 on failure.
		/// </summary>
		internal int SendMoveOrder(string classcode, string seccode, long number, double price,int lot)
		{
			if (IsConnected)
			{
				transId++;
				Trans2Quik.Result res = Trans2Quik.SEND_ASYNC_TRANSACTION("ACTION=MOVE_ORDERS;TRANS_ID="+transId+";CLASSCODE="+classcode+
					"; SECCODE="+seccode+"; MODE=0; FIRST_ORDER_NUMBER="+number+"; FIRST_ORDER_NEW_PRICE="+price.ToString(CultureInfo.InvariantCulture)+
					"; FIRST_ORDER_NEW_QUANTITY="+lot+";"
					, out error, msg, msg.Capacity);
				if (res == Trans2Quik.Result.SUCCESS)
					return transId;
			}
			return 0;
		}
		#endregion
		#region
		/// <summary>
		/// The stop condition is always "&lt;=" against the other security's price, and OPERATION
		/// is always B regardless of the caller. lot is a double and goes into QUANTITY through
		/// invariant formatting.
		/// </summary>
		public int SendSOWithOtherEmitent(string classcode, string seccode, string stoppriceclasscode, string stoppriceseccode, string account, string clientcode, double stopprice, double price, double lot)
		{
			if (IsConnected)
			{
				transId++;
				Trans2Quik.Result res = Trans2Quik.SEND_ASYNC_TRANSACTION("ACTION=NEW_STOP_ORDER;STOP_ORDER_KIND=CONDITION_PRICE_BY_OTHER_SEC;"+
						FormattableString.Invariant($"ACCOUNT= {account};QUANTITY={lot};TRANS_ID={transId};CLASSCODE={classcode};SECCODE={seccode};STOPPRICE_CLASSCODE={stoppriceclasscode};STOPPRICE_SECCODE={stoppriceseccode};STOPPRICE_CONDITION=<=;OPERATION=B;CLIENT_CODE={clientcode};STOPPRICE={stopprice};PRICE={price};")
					, out error, msg, msg.Capacity);
				if (res == Trans2Quik.Result.SUCCESS)
					return transId;
			}
			return 0;
		}
		#endregion

	}
}
