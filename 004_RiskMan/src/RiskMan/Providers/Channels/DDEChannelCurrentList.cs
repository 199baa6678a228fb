/*
 * Turns each DDE block from QUIK's current parameters table into entries of the shared
 * CurrentList, matched by the security code in the CODE column. Namespace holds the column names.
 * While it is empty, the first row of a block is read as the header, and later rows are read cell
 * by cell into a map from column name to value. A data row updates the existing item with the same
 * code in place, or adds a new item through the data provider's dispatcher. Disconnected clears
 * the header so the next block starts with a fresh header row, then restarts DDE.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using RiskMan;
using RiskMan.DataClass.Models.Quik;
using XlDde;

namespace RiskMan.Providers.Channels
{
    /// <summary>
    /// Канал "Текущая таблица параметров": строки обновляются на месте по коду бумаги (CODE)
    /// </summary>
    class DDEChannelCurrentList : XlDdeChannel
    {
        protected override void ProcessTable(XlTable xt, string topic)
        {
            // The list reference is taken once per block, and every row of the block works against
            // it.
            var list = MainWindow.StaticRiskMan._dataProvider.CurrentList;
            try
            {
                // Cells arrive in row order, so ReadValue must run exactly once per cell, even in
                // rows that end up skipped, to keep later rows aligned.
                for (int i = 0; i < xt.Rows; i++)
                {
                    var lastStr = new List<string>();
                    var row = new Dictionary<string, XlValue>();
                    bool isSend = true;
                    // Cells beyond the number of known column names are read but not stored.
                    for (int j = 0; j < xt.Columns; j++)
                    {
                        xt.ReadValue();
                        // Only row 0 of a block can become the header, and only while no header is
                        // stored.
                        if (Namespace.Count == 0 && i == 0)
                            lastStr.Add(xt.StringValue);
                        else if (!IsSend(xt))
                            isSend = false;
                        else if (j < Namespace.Count)
                            row[Namespace[j]] = new XlValue { S = xt.StringValue, F = xt.FloatValue };
                    }
                    // A header row replaces Namespace and never reaches the data handling below.
                    if (lastStr.Count > 0)
                    {
                        Namespace = new List<string>(lastStr);
                        continue;
                    }
                    // The whole row is dropped if IsSend rejected any of its cells or if the table
                    // has no CODE column.
                    if (!isSend || !row.ContainsKey("CODE"))
                        continue;

                    CurrentParamModel item = null;
                    // The search does not stop at the first hit, so if a code appears twice, the
                    // last matching item is updated.
                    for (int k = 0; k < list.Count; k++)
                        if (list[k].Seccode == row["CODE"].S)
                            item = list[k];
                    bool isNew = item == null;
                    item = item ?? new CurrentParamModel();
                    // Existing items are updated on the DDE thread; only the Add to the list is
                    // marshalled through the dispatcher.
                    Fill(item, row);
                    if (isNew)
                    {
                        // Falls back to the current thread's dispatcher when the provider has
                        // none.
                        var dispatcher = MainWindow.StaticRiskMan._dataProvider.Dispatcher ?? Dispatcher.CurrentDispatcher;
                        dispatcher.Invoke(new Action(() => list.Add(item)), DispatcherPriority.Normal);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception abandons the rest of the block and is reported in a dialog.
                new RiskMan.Views.Dialogs.DialogOkCancel(ex.Message, "DDEChannelCurrentList");
            }
        }

        /// <summary>
        /// S keeps the cell's text and F its numeric value; Fill picks whichever one each column
        /// needs.
        /// </summary>
        private class XlValue
        {
            public string S;
            public double F;
        }

        /// <summary>
        /// Only columns present in the row are written, so fields for missing columns keep earlier
        /// values and unknown columns are ignored.
        /// </summary>
        private static void Fill(CurrentParamModel item, Dictionary<string, XlValue> row)
        {
            foreach (var cell in row)
            {
                switch (cell.Key)
                {
                    case "CODE": item.Seccode = cell.Value.S; break;
                    case "CLASS_CODE": item.ClassCode = cell.Value.S; break;
                    // The int cast truncates, so for example 2.9 becomes 2.
                    case "SEC_SCALE": item.Accurasy = (int)cell.Value.F; break;
                    case "SEC_PRICE_STEP": item.StepPrice = cell.Value.F; break;
                    case "STEPPRICET": item.StepPricet = cell.Value.F; break;
                    case "PRICEMAX": item.MaxPrice = cell.Value.F; break;
                    case "PRICEMIN": item.MinPrice = cell.Value.F; break;
                    case "LAST": item.LastPrice = cell.Value.F; break;
                    case "LOTSIZE": item.Quantity = (int)cell.Value.F; break;
                    case "PREVPRICE": item.ClosePrice = cell.Value.F; break;
                    case "SELLDEPO": item.GoSell = cell.Value.F; break;
                    case "BUYDEPO": item.GoBuy = cell.Value.F; break;
                    case "SETTLEPRICE": item.SettlePirce = cell.Value.F; break;
                    case "CLPRICE": item.ClPrice = cell.Value.F; break;
                    case "TRADINGSTATUS": item.TradingStatus = cell.Value.S; break;
                    case "CLSTATE": item.ClState = cell.Value.S; break;
                    case "STATUS": item.Status = cell.Value.S; break;
                    // Date and time columns go through Time, which never throws on bad text.
                    case "TRADE_DATE_CODE": item.TradeDateCode = Time(cell.Value.S); break;
                    case "STARTTIME": item.StartTime = Time(cell.Value.S); break;
                    case "ENDTIME": item.EndTime = Time(cell.Value.S); break;
                    case "EVNSTARTTIME": item.EvenStartTime = Time(cell.Value.S); break;
                    case "EVNENDTIME": item.EvenEndTime = Time(cell.Value.S); break;
                    case "MONSTARTTIME": item.MonStartTime = Time(cell.Value.S); break;
                    case "MONENDTIME": item.MonEndTime = Time(cell.Value.S); break;
                }
            }
        }

        /// <summary>Время (дата) из текста QUIK; пустая ячейка - 00:00</summary>
        private static DateTime Time(string s)
        {
            // TryParse's result is ignored: any text it cannot parse, not only an empty cell,
            // yields DateTime.MinValue.
            DateTime time;
            DateTime.TryParse(s, out time);
            return time;
        }

        /// <summary>
        /// Clearing the header makes the first row after reconnecting be read as column names
        /// again.
        /// </summary>
        public override void Disconnected(bool isConnected)
        {
            Namespace.Clear();
            QuikIntegration.dde.QuikUtil.StartDDE();
        }
    }
}
