/*
 * Reads DDE tables of orders into OrderModel objects and merges them into the data provider's
 * OrderList ObservableCollection, keyed by order number. The first row received while Namespace is
 * empty becomes the column header. Later rows fill a model cell by cell, translating side and
 * status text into Config.cfg values and joining the date and time columns into one DateTime. A
 * row whose Number already exists replaces that item; a new one is added through a Dispatcher.
 * Disconnected clears Namespace and restarts DDE so the next table starts with a header.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using QuikIntegration.dde;
using RiskMan.Models;
using XlDde;

namespace RiskMan.Providers.Channels
{
    class DDEChannelOrderList : XlDdeChannel
    {      
        /// <summary>
        /// Refetched from the provider at each ProcessTable call.
        /// </summary>
        private ObservableCollection<OrderModel> _observableCollection;
        public DDEChannelOrderList() { }
        protected override void ProcessTable(XlTable xt, string topic)
        {
            _observableCollection = MainWindow.StaticRiskMan._dataProvider.OrderList;
            try
            {
                for (int i = 0; i < xt.Rows; ++i)
                {
                    // A new order per row. It is nulled for the header row or when IsSend rejects
                    // a cell.
                    OrderModel orderModel = new OrderModel();
                    // Holds the ORDERDATE text until ORDERTIME is reached, so the date column must
                    // come before the time column. If time comes first, sTime is still empty and
                    // the parsed value is that time on the current date.
                    var sTime = "";
                    List<string> LstNs = new List<string>();
                    for (int j = 0; j < xt.Columns; ++j)
                    {
                        // Every cell is read before any test, keeping the value in step with
                        // column j even in skipped rows.
                        xt.ReadValue();
                        // Header row: only row 0, and only when no column names are stored yet.
                        if (base.Namespace.Count == 0 && i == 0)
                        {
                            orderModel = null;
                            LstNs.Add(xt.StringValue);
                        }
                        else 
                        {
                            // After the model is nulled, the remaining cells of the row are read
                            // but not parsed.
                            if (orderModel != null && IsSend(xt))
                            {
                                try
                                {
                                    if (base.Namespace[j] == "ACCOUNT")
                                    {
                                        orderModel.Account = xt.StringValue;
                                    }
                                    if (base.Namespace[j] == "SECCODE") 
                                    {
                                        orderModel.Seccode = xt.StringValue;
                                    }
                                    if (base.Namespace[j] == "ORDERNUM") 
                                    {
                                        // Truncated toward zero by the cast. The merge below
                                        // matches on this value.
                                        orderModel.Number = (long) xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "BUYSELL") 
                                    {
                                        // Only the single letter B counts as a buy here. Any other
                                        // text, including an empty cell, becomes Sell. The deal
                                        // channel tests the full word BUY instead.
                                        if (xt.StringValue == "B") {
                                            orderModel.Operation = Config.cfg.Buy;
                                        }
                                        else {
                                            orderModel.Operation = Config.cfg.Sell;
                                        }
                                    }
                                    if (base.Namespace[j] == "BALANCE")
                                    {
                                        orderModel.OstCount = (int) xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "PRICE") 
                                    {
                                        orderModel.Price = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "QTY")
                                    {
                                        orderModel.Count = (int) xt.FloatValue;
                                    }
                                    // Accepts either the codes FILLED, KILLED and ACTIVE or text
                                    // already equal to the configured names. Any other value
                                    // leaves Status unset by this block.
                                    if (base.Namespace[j] == "STATUS")
                                    {
                                        if (xt.StringValue == "FILLED")
                                        {
                                            orderModel.Status = Config.cfg.Performed;
                                        }
                                        if (xt.StringValue == "KILLED") 
                                        {
                                            orderModel.Status = Config.cfg.Cancel;
                                        }
                                        if (xt.StringValue == "ACTIVE")
                                        {
                                            orderModel.Status = Config.cfg.Active;
                                        }
                                        // These checks let the column carry the configured strings
                                        // themselves. For example, a cell equal to
                                        // Config.cfg.Cancel maps to Cancel.
                                        if (xt.StringValue == Config.cfg.Performed)
                                        {
                                            orderModel.Status = Config.cfg.Performed;
                                        }
                                        if (xt.StringValue == Config.cfg.Cancel) 
                                        {
                                            orderModel.Status = Config.cfg.Cancel;
                                        }
                                        if (xt.StringValue == Config.cfg.Active)
                                        {
                                            orderModel.Status = Config.cfg.Active;
                                        }
                                    }
                                    if (base.Namespace[j] == "ORDERDATE")
                                    {
                                        sTime = xt.StringValue;
                                    }                                    
                                    if (base.Namespace[j] == "ORDERTIME")
                                    {
                                        // DateTime.Parse follows the current culture and throws on
                                        // unreadable text. The general catch then shows a dialog
                                        // but keeps the order.
                                        orderModel.Time = DateTime.Parse(sTime + " " + xt.StringValue);
                                    }
                                    if (base.Namespace[j] == "CLIENTCODE")
                                    {
                                        orderModel.ClientCode = xt.StringValue;
                                    }
                                    if (base.Namespace[j] == "TRANSID") 
                                    {
                                        // TRANSID is truncated to int by the cast.
                                        orderModel.TID = (int) xt.FloatValue;
                                    }
                                }
                                catch (ArgumentOutOfRangeException) 
                                {
                                    // Raised when the row has more columns than Namespace holds.
                                    // The order is kept with the fields set so far. The dialog
                                    // appears only while IsShowMessage is false, but every failing
                                    // cell is logged.
                                    var msg = "\"Таблица заявок\" в разных терминалах настроены по разному. \n\rДля правильной настройки таблице ознакомьтесь с инструкцией.\n\rНеобходимо чтоб название и количество выводимых параметров совпадало.";
                                    var caption = "Ошибка";
                                    if (!IsShowMessage) 
                                    {
                                        IsShowMessage = true;
                                        new Views.Dialogs.DialogMessage(msg, caption);
                                    }
                                    Config.cfg.SetLog(msg, MainWindow.StaticRiskMan.ListBox_Logs, GetType(), System.Reflection.MethodBase.GetCurrentMethod());                                                                        
                                }
                                catch (Exception ex) 
                                {
                                   // Other errors show a dialog without nulling the model, so the
                                   // partly filled order still reaches the merge.
                                   new Views.Dialogs.DialogMessage(ex.Message, "DDEChannelOrderList");
                                }
                            }
                            else 
                            {
                                orderModel = null;
                            }
                        }                                                                                                 
                    }
                    // Header rows and rejected rows arrive here as null and are skipped.
                    if (orderModel != null) 
                    {
                        bool exits = false;                        
                           // A linear search by Number. Every item with that number is replaced by
                           // the new object, which raises a Replace change on the collection from
                           // the calling thread.
                           for (int k = 0; k < _observableCollection.Count; k++)
                                if (_observableCollection[k].Number == orderModel.Number)
                                {
                                    exits = true;
                                    _observableCollection[k] = orderModel;
                                }
                            if (!exits) 
                            {
                                // Dispatcher.CurrentDispatcher belongs to the thread running
                                // ProcessTable, so this Invoke runs the add synchronously on that
                                // same thread, not on the provider's Dispatcher.
                                var uiDispatcherUpdater = Dispatcher.CurrentDispatcher;
                                uiDispatcherUpdater.Invoke(new Action(() =>
                                {
                                    _observableCollection.Add(orderModel);
                                }), DispatcherPriority.Normal);
                            }
                        

                    }
                    // Only the header row fills LstNs, so Namespace is set once after row 0 of a
                    // new table.
                    if (LstNs.Count > 0)
                        base.Namespace = new List<string>(LstNs);
                }
            }
            catch (Exception ex) {                
                // An exception escaping the per-cell handlers abandons the remaining rows. Orders
                // already merged stay.
                new Views.Dialogs.DialogOkCancel(ex.Message, "DDEChannelOrderList");
            }
        }

        /// <summary>
        /// Clearing Namespace before restarting DDE makes the next table's row 0 be read as a fresh
        /// header.
        /// </summary>
        public override void Disconnected(bool isConnected)
        {
            base.Namespace.Clear();
            QuikUtil.StartDDE();
        }
    }
}
