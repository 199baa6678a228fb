/*
 * Receives the limits-by-security table over DDE and merges its rows into the shared
 * EmitentLimiteList of the main window's data provider. The first row of the first table after
 * start or after Disconnected is taken as column names and stored in Namespace. Each later row is
 * turned into an EmitentLimitModel by matching every cell's column name. The row then replaces
 * every entry with the same Seccode, Account and ClientCode, or is appended when none exists.
 * Disconnected restarts DDE and clears Namespace so headers are read again.
 */
using System;
using System.Collections.Generic;
using RiskMan.Config;
using RiskMan.DataClass.Models;
using RiskMan.Views.Dialogs;
using XlDde;

namespace RiskMan.Providers.Channels
{
    class DDEChannelTableLimiteByEmitent : XlDdeChannel
    {
        /// <summary>
        /// Reference to the provider's shared list, refreshed on every ProcessTable call; updates
        /// land directly in it.
        /// </summary>
        private List<EmitentLimitModel> list;
        public DDEChannelTableLimiteByEmitent()
        { }

        protected override void ProcessTable(XlTable xt, string topic)
        {
            list = MainWindow.StaticRiskMan._dataProvider.EmitentLimiteList;

            try
            {
                for (int i = 0; i < xt.Rows; i++)
                {
                    var item = new EmitentLimitModel();

                    var lastStr = new List<string>();

                    for (int j = 0; j < xt.Columns; j++)
                    {
                        xt.ReadValue();

                        // With no column names yet, row 0 is the header: its texts go to lastStr
                        // and the item is nulled so the row is not stored. Once Namespace is
                        // filled, row 0 of later tables is data.
                        if (Namespace.Count == 0 && i == 0)
                        {
                            item = null;
                            lastStr.Add(xt.StringValue);
                            continue;
                        }

                        // Cell j takes its meaning from Namespace[j]; when the table has more
                        // columns than names, the indexer throws ArgumentOutOfRangeException.
                        // Unknown names leave the item unchanged.
                        if (item != null && IsSend(xt))
                        {
                            try
                            {
                                if (Namespace[j] == "FIRMID")
                                    item.Emitent = xt.StringValue;
                                if (Namespace[j] == "SEC_SHORT_NAME")
                                    item.NameSeccode = xt.StringValue;
                                if (Namespace[j] == "SECURITY")
                                    item.Seccode = xt.StringValue;
                                if (Namespace[j] == "TRDACCID")
                                    item.Account = xt.StringValue;
                                if (Namespace[j] == "CLIENT_CODE")
                                    item.ClientCode = xt.StringValue;
                                // Quantity columns are truncated to int toward zero, for example
                                // 150.8 becomes 150; only WA_POSITION_PRICE keeps its fractional
                                // value.
                                if (Namespace[j] == "OPENBAL")
                                    item.EnterOst = (int) xt.FloatValue;
                                if (Namespace[j] == "OPENLIMIT")
                                    item.EnterLimit = (int)xt.FloatValue;
                                if (Namespace[j] == "CURRENTBAL")
                                    item.CurrentOst = (int)xt.FloatValue;
                                if (Namespace[j] == "CURRENTLIMIT")
                                    item.CurrentLimit = (int)xt.FloatValue;
                                if (Namespace[j] == "LOCKED")
                                    item.Block = (int)xt.FloatValue;
                                if (Namespace[j] == "TOTAL")
                                    item.Full = (int)xt.FloatValue;
                                if (Namespace[j] == "AVAILABLE")
                                    item.Available = (int)xt.FloatValue;
                                if (Namespace[j] == "BALANCE")
                                    item.Balance = (int)xt.FloatValue;
                                if (Namespace[j] == "WA_POSITION_PRICE")
                                    item.PriceAcquisition = xt.FloatValue;



                            }
                            catch (ArgumentOutOfRangeException)
                            {
                                // This is reached when the column layout does not fit the stored
                                // names. The dialog is shown only while IsShowMessage is false and
                                // is then suppressed, while every occurrence is logged.
                                var str =
                                "\"Таблица лимитов по бумагам\" в разных терминалах настроены по разному. \n\rДля правильной настройки таблице ознакомьтесь с инструкцией.\n\rНеобходимо чтоб название и количество выводимых параметров совпадало.";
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

                                // The item is not discarded here, so the row is still merged with
                                // whatever fields were set before the failure.
                                new DialogMessage(e.Message, "DDEChannelTableLimiteByEmitent");

                            }
                        }
                        else
                        {
                            // A cell rejected by IsSend drops the whole row; later cells of the
                            // row are still read but not stored.
                            item = null;
                        }
                    }

                    if (item != null)
                    {
                        bool isExist = false;
                        // Every match on the three-part key is overwritten without breaking, so
                        // duplicates already in the list all point to this item afterwards.
                        for (int j = 0; j < list.Count; j++)
                        {
                            if (list[j].Seccode == item.Seccode && list[j].Account == item.Account && list[j].ClientCode == item.ClientCode)
                            {
                                isExist = true;
                                list[j] = item;
                            }
                        }

                        if (!isExist)
                            list.Add(item);
                    }

                    // lastStr is filled only by a header row, so Namespace is replaced only right
                    // after a header is captured.
                    if (lastStr.Count > 0)
                        Namespace = new List<string>(lastStr);

                }
            }
            catch (Exception e)
            {
                // Any exception that reaches here ends processing of the remaining rows in this
                // table.
                new DialogOkCancel(e.Message, "DDEChannelTableLimiteByEmitent");
            }
        }
        public override void Disconnected(bool isConnected)
        {
            QuikIntegration.dde.QuikUtil.StartDDE();
            // Clearing Namespace makes the next table's first row be read as headers.
            Namespace.Clear();
        }
    }
}
