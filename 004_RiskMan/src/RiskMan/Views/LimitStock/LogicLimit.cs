/*
 * Enforces per-security position limits for one position, matched to entries in the data
 * provider's LimitStockList by client code and security. Start logs a forbidden trading direction
 * once and warns about a volume excess once. It uses the position's MessageRegim and Message flags
 * to avoid repeats. When closing is allowed, it sends an order that brings the position back to
 * the limit. Pending orders are tracked on the limit itself through ID, Status and TimeSend, which
 * are reused on each later call of Start. Inspection reports positions with no matching limit. The
 * static logLimitStock field keeps the latest message text.
 */
using RiskMan.DataClass.Models;
using System;
using System.Linq;
using System.Windows.Threading;
using RiskMan.DataClass;
using System.Windows.Media.Animation;

namespace RiskMan.Views.LimitStock
{
    class LogicLimit
    {
        PositionModel positionModel;
        MainWindow mainWindow;
        string _formate;

        /// <summary>
        /// Shared by every instance. Each constructor resets it to null. It then holds the last
        /// message, prefixed with DateTime.Now.
        /// </summary>
        public static string logLimitStock;

        public LogicLimit(PositionModel positionModel, MainWindow mianWindow)
        {
            this.positionModel = positionModel;
            mainWindow = mianWindow;
            logLimitStock = null;
        }

        public LogicLimit(PositionModel positionModel, MainWindow mainWindow, string _formate)
        {
            this.positionModel = positionModel;
            this.mainWindow = mainWindow;
            this._formate = _formate;
            logLimitStock = null;
        }


        /// <summary>
        /// Intended to be called repeatedly for the same position. The order-tracking state on each
        /// limit carries over between calls.
        /// </summary>
        public void Start()
        {
            foreach (LimitStockModel limit in mainWindow._dataProvider.LimitStockList)
            {
                if (limit.ClientCode == positionModel.ClientCode && limit.Seccode == positionModel.Seccode)
                {
                    // "Лонг" forbids a negative count and "Шорт" forbids a positive one.
                    // MessageRegim makes the log entry happen only once per violation.
                    if (positionModel.Count != 0)
                        if (((limit.Regim == "Лонг") && (positionModel.Count < 0)) || ((limit.Regim == "Шорт") && (positionModel.Count > 0)))
                        {
                            if (positionModel.MessageRegim == false)
                            {
                                positionModel.MessageRegim = true;

                                TheControllerRisk.Settings.cfg.SetLog("Лимиты по бумагам. По счету " + limit.ClientCode + " торговля в не разрешенную сторону по инстументу " + limit.Seccode + ". " +
                                     "Текущий лимит " + positionModel.Count + ", установленный режим " + limit.Regim, mainWindow.ListBox_Logs, GetType(), System.Reflection.MethodBase.GetCurrentMethod());

                                logLimitStock = DateTime.Now + " По счету " + limit.ClientCode + " торговля в не разрешенную сторону по инстументу " + limit.Seccode + ". " +
                                     "Текущий лимит " + positionModel.Count + ", установленный режим " + limit.Regim;
                            }
                        }

                    // Clearing MessageRegim once the position is back on the allowed side lets a
                    // later violation be logged again.
                    if ((limit.Regim == "Лонг" && positionModel.Count >= 0) ||
                        (limit.Regim == "Шорт" && positionModel.Count <= 0) ||
                        (limit.Regim == "Лонг/Шорт" && Math.Abs(positionModel.Count) <= Math.Abs(positionModel.Count)))
                        if (positionModel.MessageRegim == true)
                            positionModel.MessageRegim = false;

                    // A volume excess is judged by absolute size. For example, a count of -12
                    // against a LimitStock of 10 is an excess.
                    if (limit.LimitStock < Math.Abs(positionModel.Count))
                    {
                        if (positionModel.Message == false)
                        {
                            positionModel.Message = true;

                            new RiskMan.Views.Dialogs.DialogMessage("По счету " + limit.ClientCode + 
                                " Превышен объем по инструменту " + limit.Seccode + ". Текущий лимит " + 
                                positionModel.Count + ", установленные лимиты " + limit.LimitStock, "Лимиты по бумагам");

                            TheControllerRisk.Settings.cfg.SetLog("Лимиты по бумагам. По счету " + limit.ClientCode +
                                " Превышен объем по инструменту " + limit.Seccode + ". Текущий лимит " +
                                positionModel.Count + ", установленные лимиты " + limit.LimitStock, mainWindow.ListBox_Logs, GetType(), System.Reflection.MethodBase.GetCurrentMethod());

                            logLimitStock = DateTime.Now + " По счету " + limit.ClientCode +
                                " Превышен объем по инструменту " + limit.Seccode + ". Текущий лимит " +
                                positionModel.Count + ", установленные лимиты " + limit.LimitStock;
                        }

                        // Each call moves the limit through a small state cycle. Status null means
                        // an order is sent and Status becomes "unknown". While "unknown", the real
                        // status is looked up, and after 10 seconds the order is dropped. Once the
                        // status is PERFORMED, it is reset 3 seconds after sending, so a remaining
                        // excess triggers a new order.
                        if (limit.IsAllowClose)
                        {
                            if (limit.Status == "unknown")
                            {
                                // A lookup that finds no order with this ID keeps "unknown". The
                                // 10-second timeout below then resets the state regardless of the
                                // status found.
                                limit.Status = ChangeStatusOrder(limit.ID, limit.Account, limit.ClientCode);

                                if (limit.TimeSend < (DateTime.Now - new TimeSpan(0, 0, 10)))
                                {
                                    limit.Status = null;
                                    limit.ID = 0;
                                }
                            }

                            if (limit.Status == TheControllerRisk.Settings.cfg.PERFORMED)
                            {
                                if (limit.TimeSend < (DateTime.Now - new TimeSpan(0, 0, 3)))
                                {
                                    limit.Status = null;
                                    limit.ID = 0;
                                }
                            }

                            // This can run in the same call right after one of the resets above.
                            if (limit.Status == null)
                            {
                                // Two routes are used. When the account equals the client code,
                                // SendOrder is called with a price from GetMaxMinPrice, asked with
                                // the opposite side letter: 'B' for a sell and 'S' for a buy.
                                // Otherwise SendMMMarketID is called with "LS".
                                if (limit.Account == limit.ClientCode)
                                {
                                    char operation = '\0';
                                    int quantity = 0;

                                    GetQuantityAndOperation(limit, ref operation, ref quantity);

                                    limit.ID = mainWindow.Terminals.SendOrder(limit.Account, limit.ClientCode, operation, mainWindow._dataProvider.GetMaxMinPrice(limit.Seccode, operation == 'S' ? 'B' : 'S'), quantity,
                                        limit.Seccode, mainWindow._dataProvider.GetClasscode(limit.Seccode));

                                    limit.Status = "unknown";
                                    limit.TimeSend = DateTime.Now;
                                }
                                else
                                {
                                    char operation = '\0';
                                    int quantity = 0;

                                    GetQuantityAndOperation(limit, ref operation, ref quantity);

                                    limit.ID = mainWindow.Terminals.SendMMMarketID(limit.Account, limit.ClientCode, operation, quantity,
                                        limit.Seccode, mainWindow._dataProvider.GetClasscode(limit.Seccode), "LS");

                                    limit.Status = "unknown";
                                    limit.TimeSend = DateTime.Now;
                                }
                            }
                        }

                            
                    }


                    // The excess warning is re-armed using the provider's current position for the
                    // account and client, not positionModel.Count.
                    if (limit.LimitStock >= Math.Abs(mainWindow._dataProvider.GetCurPosition(limit.Seccode, limit.Account, limit.ClientCode)))
                        if (positionModel.Message == true)
                            positionModel.Message = false;
                }
            }
        }

        /// <summary>
        /// Computes the trade that reduces the position to exactly the limit. With Count 15 and
        /// LimitStock 10, the result is 'S' for 5. With Count -15, it is 'B' for |-15 + 10| = 5. A
        /// zero count leaves both outputs unchanged.
        /// </summary>
        private void GetQuantityAndOperation(LimitStockModel item, ref char operation, ref int quantity)
        {
            if (positionModel.Count > 0)
            {
                operation = 'S';
                quantity = Math.Abs(positionModel.Count - item.LimitStock);
            }

            if (positionModel.Count < 0)
            {
                operation = 'B';
                quantity = Math.Abs(positionModel.Count + item.LimitStock);
            }
        }

        /// <summary>
        /// A matching limit counts only while the position is non-zero. Otherwise the message is
        /// written once, guarded by the same Message flag that Start uses for volume warnings.
        /// </summary>
        internal void Inspection()
        {
            bool flagListLimits = false;

            foreach (LimitStockModel limit in mainWindow._dataProvider.LimitStockList)
                if (limit.ClientCode == positionModel.ClientCode && limit.Seccode == positionModel.Seccode
                    && positionModel.Count != 0) flagListLimits = true;

            if(!flagListLimits)
            {
                if (positionModel.Message == false)
                {
                    positionModel.Message = true;

                    TheControllerRisk.Settings.cfg.SetLog("Лимиты по бумагам. По счету " + positionModel.ClientCode + 
                        " совершена операция по инструменту " + positionModel.Seccode + " не входящего в список разрешенных", mainWindow.ListBox_Logs, GetType(), System.Reflection.MethodBase.GetCurrentMethod());
                    logLimitStock = DateTime.Now + " По счету " + positionModel.ClientCode + 
                        " совершена операция по инструменту " + positionModel.Seccode + " не входящего в список разрешенных"; 
                }
            }
        }

        /// <summary>
        /// Scans every order for the account and client. It returns the status of the last order
        /// whose TID equals ID, or "unknown" when there is none.
        /// </summary>
        private string ChangeStatusOrder(int ID, string _Account, string _ClientCode)
        {
            string status = "unknown";

            foreach (RiskMan.Models.OrderModel item in mainWindow._dataProvider.GetOrderListAll(_Account, _ClientCode))
            {
                if (item.TID == ID)
                {
                    status = item.Status;
                }
            }

            return status;
        }
    }
}
