/*
 * Receives the stop-order table over DDE and keeps the shared StopOrderList of the main window's
 * data provider up to date. As in the other table channels, the first row received while Namespace
 * is empty supplies the column names. Each later row is built into a StopOrderModel cell by cell
 * through those names, translating buy/sell flags, status codes and status descriptions into cfg
 * values or fixed texts. The finished row replaces every list entry with the same Number or is
 * appended. Disconnected restarts DDE and clears Namespace so the next table's first row is read
 * as headers.
 */
using System;
using System.Collections.Generic;
using RiskMan.Config;
using RiskMan.DataClass.Models.Quik;
using RiskMan.Views.Dialogs;
using XlDde;
using TheDoubleStop.Models;

namespace RiskMan.Providers
{
    class DDEChannelStopOrderList : XlDdeChannel
    {
        /// <summary>
        /// Points at the provider's shared list, fetched again per call; all merges change that
        /// list in place.
        /// </summary>
        private List<StopOrderModel> list;
        public DDEChannelStopOrderList()
        { }

        protected override void ProcessTable(XlTable xt, string topic)
        {
            list = MainWindow.StaticRiskMan._dataProvider.StopOrderList;
            try
            {
                for (int i = 0; i < xt.Rows; i++)
                {
                    var item = new StopOrderModel();

                    var lastStr = new List<string>();

                    for (int j = 0; j < xt.Columns; j++)
                    {
                        xt.ReadValue();

                        // Header row: only when Namespace is empty and this is row 0. Cell texts
                        // go to lastStr and the item is nulled, so nothing from this row enters
                        // the list.
                        if (Namespace.Count == 0 && i == 0)
                        {
                            item = null;
                            lastStr.Add(xt.StringValue);
                            continue;
                        }

                        // Columns are identified by Namespace[j]; more columns than names makes
                        // the indexer throw ArgumentOutOfRangeException, caught below.
                        // Unrecognised names are skipped.
                        if (item != null && IsSend(xt))
                        {
                            try
                            {
                                if (Namespace[j] == "STOP_ORDERNUM")
                                    item.Number = (long) xt.FloatValue;
                                if (Namespace[j] == "STOP_ORDERTIME")
                                    item.Time = DateTime.Parse(xt.StringValue);
                                if (Namespace[j] == "STOP_ORDERKIND")
                                    item.TypeStop = xt.StringValue;
                                if (Namespace[j] == "SECCODE")
                                    item.Seccode = xt.StringValue;
                                if (Namespace[j] == "BUYSELL")
                                {
                                    // Only the exact text "B" means buy; any other value,
                                    // including an empty cell, is stored as cfg.Sell.
                                    if (xt.StringValue == "B")
                                        item.Operation = cfg.Buy;
                                    else
                                        item.Operation = cfg.Sell;
                                }
                                if (Namespace[j] == "ACCOUNT")
                                    item.TradeAccount = xt.StringValue;
                                if (Namespace[j] == "CONDITION_PRICE")
                                    item.StopPrice = xt.FloatValue;
                                if (Namespace[j] == "PRICE")
                                    item.Price = xt.FloatValue;
                                if (Namespace[j] == "QTY")
                                    item.Count = (int) xt.FloatValue;
                                if (Namespace[j] == "BALANCE")
                                    item.AciveCount = (int)xt.FloatValue;
                                if (Namespace[j] == "FILLED_QTY")
                                    item.PerformedCount = (int)xt.FloatValue;
                                if (Namespace[j] == "BROKERREF")
                                    item.Comment = xt.StringValue;
                                if (Namespace[j] == "LINKED_ORDER")
                                    item.NumberOrder = (long) xt.FloatValue;
                                if (Namespace[j] == "STATUS")
                                {
                                    // Both English codes and values already equal to
                                    // cfg.Performed, cfg.Cancel or cfg.Active are accepted; any
                                    // other text leaves Status at whatever the new model holds by
                                    // default.
                                    if (xt.StringValue == "FILLED")
                                        item.Status = cfg.Performed;
                                    if (xt.StringValue == "KILLED")
                                        item.Status = cfg.Cancel;
                                    if (xt.StringValue == "ACTIVE")
                                        item.Status = cfg.Active;
                                    if (xt.StringValue == cfg.Performed)
                                        item.Status = cfg.Performed;
                                    if (xt.StringValue == cfg.Cancel)
                                        item.Status = cfg.Cancel;
                                    if (xt.StringValue == cfg.Active)
                                        item.Status = cfg.Active;
                                }
                                if (Namespace[j] == "STATUS_DESC")
                                {
                                    // English descriptions are mapped to cfg values or fixed
                                    // texts, and already-mapped texts pass through unchanged; an
                                    // unmatched description leaves Result unset.
                                    if (xt.StringValue == "ORDER SENT TO TS")
                                        item.Result = cfg.AddToTs;
                                    if (xt.StringValue == "COORDER KILLED")
                                        item.Result = "Связ. заявка снята";
                                    if (xt.StringValue == "COORDER FILLED")
                                        item.Result = "Связ. заявка исполнена";
                                    if (xt.StringValue == "")
                                        item.Result = "";
                                    if (xt.StringValue == "KILLED")
                                        item.Result = cfg.Cancel;
                                    if (xt.StringValue == "REJECTED BY TS")
                                        item.Result = cfg.RemoveFormTs;
                                    if (xt.StringValue == cfg.AddToTs)
                                        item.Result = cfg.AddToTs;
                                    if (xt.StringValue == "Связ. заявка снята")
                                        item.Result = "Связ. заявка снята";
                                    if (xt.StringValue == "Связ. заявка исполнена")
                                        item.Result = "Связ. заявка исполнена";
                                    if (xt.StringValue == "")
                                        item.Result = "";
                                    if (xt.StringValue == cfg.Cancel)
                                        item.Result = cfg.Cancel;
                                    if (xt.StringValue == cfg.RemoveFormTs)
                                        item.Result = cfg.RemoveFormTs;
                                }
                                if (Namespace[j] == "UID")
                                    item.UID = Convert.ToString((long) xt.FloatValue);
                                // TID is truncated to int toward zero, for example 42.0 becomes
                                // 42.
                                if (Namespace[j] == "TRANSID")
                                    item.TID = (int) xt.FloatValue;
                                if (Namespace[j] == "CLIENTCODE")
                                    item.ClientCode = xt.StringValue;
                                if (Namespace[j] == "OFFSET")
                                    item.OtsupMaxMin = xt.FloatValue;
                                if (Namespace[j] == "SPREAD")
                                    item.Spread = xt.FloatValue;
                            }
                            catch (ArgumentOutOfRangeException)
                            {
                                // The dialog is shown only while IsShowMessage is false and this
                                // sets it, so repeats are logged only. The column loop continues
                                // and the item is kept.
                                var str = "\"Таблица стоп-заявок\" в разных терминалах настроены по разному. \n\rДля правильной настройки таблице ознакомьтесь с инструкцией.\n\rНеобходимо чтоб название и количество выводимых параметров совпадало.";
                                String caption = "Ошибка";
                                if (!IsShowMessage)
                                {
                                    IsShowMessage = true;
                                    new DialogMessage(str, caption);
                                }

                                cfg.SetLog(str, MainWindow.StaticRiskMan.ListBox_Logs, GetType(), System.Reflection.MethodBase.GetCurrentMethod());
                            }
                            catch (Exception e)
                            {

                                // Failures such as DateTime.Parse rejecting STOP_ORDERTIME show
                                // the message but leave item set, so the row is merged with the
                                // fields read before the error.
                                new DialogMessage(e.Message, "DDEChannelStopOrderList");

                            }
                        }
                        else
                        {
                            // A cell rejected by IsSend drops the whole row, while the rest of its
                            // cells are still read.
                            item = null;
                        }
                    }

                    if (item != null)
                    {
                        bool isExist = false;
                        for (int j = 0; j < list.Count; j++)
                        {
                            // Rows are matched by Number alone; every matching entry is replaced
                            // without breaking, and a new Number is appended.
                            if (list[j].Number == item.Number)
                            {
                                isExist = true;
                                list[j] = item;
                            }
                        }

                        if (!isExist)
                            list.Add(item);
                    }

                    // Namespace is replaced only after a header row, the only case that fills
                    // lastStr.
                    if (lastStr.Count > 0)
                        Namespace = new List<string>(lastStr);

                }
            }
            catch (Exception e)
            {
                // An exception escaping to this point stops processing of the remaining rows.
                new DialogOkCancel(e.Message, "DDEChannelStopOrderList");
            }
        }
        public override void Disconnected(bool isConnected)
        {
            QuikIntegration.dde.QuikUtil.StartDDE();
            // Clearing Namespace re-arms header capture for the next table.
            Namespace.Clear();
        }
    }
}
