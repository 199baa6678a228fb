/*
 * Receives the client-account positions table over DDE and merges its rows into the shared
 * FortsPositionsList held by the main window's data provider. The first row of the first table
 * after start or after Disconnected is read as the column header and kept in Namespace. Later rows
 * are mapped cell by cell through those names into PositionToClientAccountModel objects. Each row
 * either replaces every existing entry with the same Seccode, Account and Company or is appended.
 * Disconnected restarts DDE through QuikUtil and clears Namespace, so the next table's first row
 * is read as a header again.
 */
using System;
using System.Collections.Generic;
using RiskMan.Config;
using RiskMan.DataClass.Models.Quik;
using RiskMan.Views.Dialogs;
using XlDde;

namespace RiskMan.Providers.Channels
{
    class DDEChannelPositionToClientAccount : XlDdeChannel
    {
        /// <summary>
        /// Reference to the shared list, fetched again on each ProcessTable call; rows are written
        /// straight into that list object.
        /// </summary>
        private List<PositionToClientAccountModel> list;
        public DDEChannelPositionToClientAccount()
        { }

        protected override void ProcessTable(XlTable xt, string topic)
        {
            list = MainWindow.StaticRiskMan._dataProvider.FortsPositionsList;

            try
            {
                for (int i = 0; i < xt.Rows; i++)
                {
                    var item = new PositionToClientAccountModel();

                    var lastStr = new List<string>();

                    for (int j = 0; j < xt.Columns; j++)
                    {
                        xt.ReadValue();

                        // Header capture happens only when no names are known and this is the
                        // table's first row. The item is nulled so the header is never stored, and
                        // each cell's text is queued in lastStr to become Namespace after the row.
                        // If Namespace is already filled, row 0 is treated as data.
                        if (Namespace.Count == 0 && i == 0)
                        {
                            item = null;
                            lastStr.Add(xt.StringValue);
                            continue;
                        }

                        // Column j is named by Namespace[j]; a table with more columns than known
                        // names makes the indexer throw ArgumentOutOfRangeException, handled
                        // below. Names matching none of these checks are ignored.
                        if (item != null && IsSend(xt))
                        {
                            try
                            {
                                if (Namespace[j] == "FIRMID")
                                    item.Company = xt.StringValue;
                                if (Namespace[j] == "TRDACCID")
                                    item.Account = xt.StringValue;
                                if (Namespace[j] == "SECCODE")
                                    item.Seccode = xt.StringValue;
                                if (Namespace[j] == "SEC_EXPIRY_DATE")
                                    item.DataExpiration = DateTime.Parse(xt.StringValue);
                                // The (int) casts truncate toward zero, so 12.9 becomes 12 and
                                // -3.7 becomes -3.
                                if (Namespace[j] == "START_BUY")
                                    item.EnterLongPos = (int) xt.FloatValue;
                                if (Namespace[j] == "START_SELL")
                                    item.EnterShortPos = (int)xt.FloatValue;
                                if (Namespace[j] == "START_NET")
                                    item.EnterEmptyPos = (int)xt.FloatValue;
                                if (Namespace[j] == "TODAY_BUY")
                                    item.CurrentLongPos = (int)xt.FloatValue;
                                if (Namespace[j] == "TODAY_SELL")
                                    item.CurrentShortPos = (int)xt.FloatValue;
                                if (Namespace[j] == "TOTAL_NET")
                                    item.CurrentEmptyPos = (int)xt.FloatValue;
                                if (Namespace[j] == "OPEN_BUYS")
                                    item.ActiveBuy = (int)xt.FloatValue;
                                if (Namespace[j] == "OPEN_SELLS")
                                    item.ActiveSell = (int)xt.FloatValue;
                                if (Namespace[j] == "CBPLUSED")
                                    item.MarkCurrentEmptyPos = xt.FloatValue;
                                if (Namespace[j] == "CBPLPLANNED")
                                    item.PlanEmptyPos = xt.FloatValue;
                                if (Namespace[j] == "VARMARGIN")
                                    item.VariableMarga = xt.FloatValue;
                                if (Namespace[j] == "AVRPOSNPRICE")
                                    item.EffectPricePos = xt.FloatValue;
                                if (Namespace[j] == "POSITIONVALUE")
                                    item.CostPos = xt.FloatValue;
                            }
                            catch (ArgumentOutOfRangeException)
                            {
                                // The dialog appears only while IsShowMessage is false and this
                                // sets it, so later mismatches reach only the log. The loop goes
                                // on to the next column, and the item is kept.
                                var str = "\"Позиции по клиентским счетам\" в разных терминалах настроены по разному. \n\rДля правильной настройки таблице ознакомьтесь с инструкцией.\n\rНеобходимо чтоб название и количество выводимых параметров совпадало.";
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
                                // Other failures, such as DateTime.Parse rejecting the
                                // SEC_EXPIRY_DATE text, show the message but leave item set, so
                                // the row is still merged with the fields read so far.
                                new DialogMessage(e.Message, "DDEChannelPositionToClientAccount");
                            }

                        }
                        else
                        {
                            // Once IsSend rejects any cell the whole row is dropped, though
                            // ReadValue is still called for its remaining cells.
                            item = null;
                        }
                    }

                    if (item != null)
                    {
                        bool isExist = false;

                        // The scan does not stop at the first match: every entry with this key is
                        // replaced by the same item, and the row is appended only if none matched.
                        for (int j = 0; j < list.Count; j++)
                        {
                            if (list[j].Seccode == item.Seccode && list[j].Account == item.Account && list[j].Company == item.Company)
                            {
                                isExist = true;
                                list[j] = item;
                            }
                        }

                        if (!isExist)
                            list.Add(item);
                    }

                    // Only a header row fills lastStr, so Namespace changes only when a header has
                    // just been captured.
                    if (lastStr.Count > 0)
                        Namespace = new List<string>(lastStr);

                }
            }
            catch (Exception e)
            {
                // An exception reaching here abandons the rest of the table's rows.
                new DialogOkCancel(e.Message, "DDEChannelPositionToClientAccount");
            }
        }
        public override void Disconnected(bool isConnected)
        {
            QuikIntegration.dde.QuikUtil.StartDDE();
            // Emptying Namespace re-arms header capture for the next table received.
            Namespace.Clear();
        }
    }
}
