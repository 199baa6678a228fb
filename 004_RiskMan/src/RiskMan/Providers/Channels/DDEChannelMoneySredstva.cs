/*
 * Parses DDE tables of cash limits into LimitByCashModel rows and keeps the data provider's
 * LimiteByMoneySredstva list up to date. The first row seen while Namespace is empty is stored as
 * the column header. Later rows are filled by matching each cell's header name. A completed row
 * replaces every existing entry with the same CodeClient, Firm, Group and Valute, or is appended
 * when none matches. Disconnected clears the header and restarts DDE.
 */
using System;
using System.Collections.Generic;
using QuikIntegration.dde;
using RiskMan.DataClass.Models;
using XlDde;

namespace RiskMan.Providers.Channels
{
    class DDEChannelMoneySredstva : XlDdeChannel
    {        
        /// <summary>
        /// A provider-owned list, reassigned at each call. Entries are replaced or appended
        /// directly on the calling thread, with no dispatcher involved.
        /// </summary>
        private List<LimitByCashModel> list;
        public DDEChannelMoneySredstva() { }        
        protected override void ProcessTable(XlTable xt, string topic)
        {
            list = MainWindow.StaticRiskMan._dataProvider.LimiteByMoneySredstva;

            try
            {
                for (int i = 0; i < xt.Rows; ++i)
                {
                    // A new model per row. It is nulled for the header row or when IsSend rejects
                    // a cell.
                    LimitByCashModel limitByCashModel = new LimitByCashModel();
                    List<string> LstNs = new List<string>();
                    for (int j = 0; j < xt.Columns; ++j)
                    {
                        // Read before any test so the value stays aligned with column j, even
                        // while the row is being skipped.
                        xt.ReadValue();
                        // Header row: only row 0, and only when no column names are stored yet.
                        if (base.Namespace.Count == 0 && i == 0)
                        {
                            limitByCashModel = null;
                            LstNs.Add(xt.StringValue);
                        }
                        else
                        {
                            // A null model means the rest of the row is read but not parsed.
                            if (limitByCashModel != null && IsSend(xt))
                            {
                                try
                                {
                                    // The four text columns (FIRMID, CURRCODE, TAG, CLIENT_CODE)
                                    // form the merge key below. The remaining columns are read as
                                    // floats.
                                    if (base.Namespace[j] == "FIRMID")
                                    {
                                        limitByCashModel.Firm = xt.StringValue;
                                    }
                                    if (base.Namespace[j] == "CURRCODE")
                                    {
                                        limitByCashModel.Valute = xt.StringValue;
                                    }
                                    if (base.Namespace[j] == "TAG") 
                                    {
                                        limitByCashModel.Group = xt.StringValue;
                                    }
                                    if (base.Namespace[j] == "CLIENT_CODE")
                                    {
                                        limitByCashModel.CodeClient = xt.StringValue;
                                    }
                                    if (base.Namespace[j] == "OPENBAL") 
                                    {
                                        limitByCashModel.EnterOstatok = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "OPENLIMIT") 
                                    {
                                        limitByCashModel.EnterLimite = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "CURRENTBAL")
                                    {
                                        limitByCashModel.CurrentOstatok = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "CURRENTLIMIT")
                                    {
                                        limitByCashModel.CurrentLimite = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "LOCKED") 
                                    {
                                        limitByCashModel.Blocked = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "TOTAL")
                                    {
                                        limitByCashModel.Full = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "AVAILABLE")
                                    {
                                        limitByCashModel.Dostupno = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "BALANCE")
                                    {
                                        limitByCashModel.Balance = xt.FloatValue;
                                    }
                                }
                                catch (ArgumentOutOfRangeException) 
                                {
                                    // Raised when the row has more columns than Namespace holds.
                                    // The model is kept with the fields set so far. The dialog
                                    // appears once while IsShowMessage is false, but every failing
                                    // cell is logged.
                                    var msg = "\"Таблица лимитов по денежным средствам\" в разных терминалах настроены по разному. \n\rДля правильной настройки таблице ознакомьтесь с инструкцией.\n\rНеобходимо чтоб название и количество выводимых параметров совпадало.";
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
                                   // Other errors show a dialog but leave the model set, so the
                                   // row may still be merged with some fields missing.
                                   new Views.Dialogs.DialogMessage(ex.Message, "DDEChannelMoneySredstva");
                                }
                            }
                            else 
                            {
                                limitByCashModel = null;
                            }
                        }
                        
                    }
                    // The header is committed before the merge here. The order does not matter
                    // because the header row always carries a null model.
                    if (LstNs.Count > 0)
                        base.Namespace = new List<string>(LstNs);
                    if (limitByCashModel != null) 
                    {
                        // Every matching entry is replaced by the new object, not updated in
                        // place. If two entries shared the key, both would become this same
                        // instance.
                        bool exits = false;
                        
                            for (int IndexRw = 0; IndexRw < list.Count; IndexRw++)
                            {
                                // For example, an entry for client 1, firm F, tag T and currency C
                                // is replaced by a new row with those four values. A row differing
                                // only in currency is appended as its own entry.
                                if (list[IndexRw].CodeClient == limitByCashModel.CodeClient && list[IndexRw].Firm == limitByCashModel.Firm && list[IndexRw].Group == limitByCashModel.Group && list[IndexRw].Valute == limitByCashModel.Valute)
                                {
                                    exits = true;
                                    list[IndexRw] = limitByCashModel;
                                }
                            }
                            if (!exits) 
                            {
                                
                                    // Appended only when no entry had all four key values.
                                    list.Add(limitByCashModel);
                                
                            }
                        
                    }
                }
            }
            catch (Exception ex) {                
               // An exception escaping the per-cell handlers abandons the rest of this table.
               // Replacements already made stay.
               new Views.Dialogs.DialogOkCancel(ex.Message, "DDEChannelMoneySredstva");
            }
        }

        /// <summary>
        /// Clearing Namespace first makes the next table's row 0 be read as a header after
        /// reconnection.
        /// </summary>
        public override void Disconnected(bool isConnected)
        {
            base.Namespace.Clear();
            QuikUtil.StartDDE();
        }
    }
}
