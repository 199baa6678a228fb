/*
 * Turns DDE tables of trades, delivered as an XlTable, into DealModel objects and appends them to
 * the data provider's DealList. The first row received while the inherited Namespace list is empty
 * is the header. Its cell texts become the column names that later rows are matched against by
 * index. Each later row fills one model cell by cell. A row is dropped when IsSend rejects a cell
 * or a value fails to parse. Disconnected empties Namespace so the next table starts with a header
 * again, then calls QuikUtil.StartDDE.
 */
using System;
using System.Collections.Generic;
using QuikIntegration.dde;
using XlDde;

namespace RiskMan.Providers.Channels
{
    class DDEChannelDealList : XlDdeChannel
    {
        /// <summary>
        /// The data provider owns this list; this class only appends accepted rows to it.
        /// </summary>
        private List<DataClass.Models.Quik.DealModel> list;
        public DDEChannelDealList() { }

        protected override void ProcessTable(XlTable xt, string topic)
        {
            // The list is refetched at the start of each call, so rows go into the provider's
            // current DealList.
            list = MainWindow.StaticRiskMan._dataProvider.DealList;
            try
            {
                // Each row gets a new model and an empty header buffer.
                for (int i = 0; i < xt.Rows; ++i)
                {
                    // Holds the TRADEDATE text until TRADETIME is reached, so the date column must
                    // come before the time column. If time comes first, only " <time>" is
                    // converted, which gives that time on the current date, and the later date
                    // text is never applied.
                    var tTime = "";
                    DataClass.Models.Quik.DealModel dealsModel = new DataClass.Models.Quik.DealModel();
                    List<string> LstNs = new List<string>();
                    for (int j = 0; j < xt.Columns; ++j)
                    {
                        // Every cell is read before any check, including cells of rows already
                        // being skipped. This keeps the value read in step with column j.
                        xt.ReadValue();
                        // Header case, only for row 0 and only when no column names are known yet.
                        // The model is nulled so the header row is never added as a deal.
                        if (base.Namespace.Count == 0 && i == 0) 
                        {
                            dealsModel = null;
                            LstNs.Add(xt.StringValue);
                        }
                        else 
                        {
                            // Once the model is null, the rest of the row is still read but
                            // ignored. A false IsSend on any cell drops the whole row.
                            if (dealsModel != null && IsSend(xt))
                            {
                                try
                                {
                                    // Column names are tested with separate ifs. Columns may come
                                    // in any order, and names matching none of these are ignored.
                                    if (base.Namespace[j] == "TRADEDATE") 
                                    {
                                        tTime = xt.StringValue;
                                    }
                                    if (base.Namespace[j] == "TRADETIME")
                                    {
                                        tTime += " " + xt.StringValue;                                        
                                        // Convert.ToDateTime uses the current culture, so the
                                        // joined "date time" text must be parseable in it.
                                        // Otherwise the general catch below drops the row.
                                        dealsModel.DateTrade = Convert.ToDateTime(tTime);
                                    }
                                    if (base.Namespace[j] == "ORDERNUM") 
                                    {
                                        // The cast truncates the float toward zero.
                                        dealsModel.Order = (long) xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "CLASSCODE")
                                    {
                                        dealsModel.ClassCode = xt.StringValue;
                                    }
                                    if (base.Namespace[j] == "SECCODE")
                                    {
                                        dealsModel.Seccode = xt.StringValue;
                                    }
                                    if (base.Namespace[j] == "BUYSELL") 
                                    {
                                        // Only the exact text BUY maps to Buy. Any other value,
                                        // including an empty cell, maps to Sell.
                                        if (xt.StringValue == "BUY")
                                        {
                                            dealsModel.Operation = Config.cfg.Buy;
                                        }
                                        else
                                        {
                                            dealsModel.Operation = Config.cfg.Sell;
                                        }
                                    }
                                    if (base.Namespace[j] == "ACCOUNT") 
                                    {
                                        dealsModel.Account = xt.StringValue;
                                    }
                                    if (base.Namespace[j] == "PRICE")
                                    {
                                        dealsModel.Price = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "QTY") 
                                    {
                                        // The quantity is truncated to int by the cast.
                                        dealsModel.Count = (int) xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "BROKERREF") 
                                    {
                                        dealsModel.Comment = xt.StringValue;
                                    }
                                    if (base.Namespace[j] == "CLIENTCODE") 
                                    {
                                        dealsModel.ClientCode = xt.StringValue;
                                    }
                                    if (base.Namespace[j] == "VALUE") 
                                    {
                                        dealsModel.Volume = xt.FloatValue;
                                    }
                                }
                                catch (ArgumentOutOfRangeException) 
                                {
                                    // Reached when a data row has more columns than the stored
                                    // header, so Namespace[j] is past its end. The model is kept,
                                    // so the deal is still added with the fields read before that
                                    // column.
                                    var msg = "\"Таблица сделок\" в разных терминалах настроены по разному. \n\rДля правильной настройки таблице ознакомьтесь с инструкцией.\n\rНеобходимо чтоб название и количество выводимых параметров совпадало.";
                                    var caption = "Ошибка";
                                    // The dialog appears only while IsShowMessage is false, but
                                    // the log entry below is written for every offending cell.
                                    if (!IsShowMessage) 
                                    {
                                        IsShowMessage = true;
                                        new Views.Dialogs.DialogMessage(msg, caption);
                                    }
                                    Config.cfg.SetLog(msg, MainWindow.StaticRiskMan.ListBox_Logs, GetType(), System.Reflection.MethodBase.GetCurrentMethod());                                                                        
                                }
                                catch (Exception ex) 
                                {
                                   // Any other failure, such as an unparsable date, shows the
                                   // message and drops this row by nulling the model.
                                   new Views.Dialogs.DialogMessage(ex.Message, "DDEChannelDealList");
                                   dealsModel = null;
                                }
                            }
                            else 
                            {
                                dealsModel = null;
                            }
                        }
                    }
                    // There is no duplicate check. Every accepted row is appended, so a trade
                    // received again is added again.
                    if (dealsModel != null) 
                    {
                        
                            list.Add(dealsModel);
                        
                    }
                    // Only the header row fills LstNs, so Namespace is replaced once, after row 0.
                    // Rows 1 onward in this same table then use it.
                    if (LstNs.Count > 0)
                        base.Namespace = new List<string>(LstNs);
                }
            }
            catch (Exception ex)
            {
                // An exception escaping the per-cell handlers abandons the remaining rows of this
                // table. Rows already appended stay in the list.
                new Views.Dialogs.DialogOkCancel(ex.Message, "DDEChannelDealList");
            }
        }

        /// <summary>
        /// Clearing Namespace makes row 0 of the next table received be read as a fresh header.
        /// </summary>
        public override void Disconnected(bool isConnected)
        {
            base.Namespace.Clear();
            QuikUtil.StartDDE();
        }
    }
}
