/*
 * Converts DDE tables of client portfolios into PortfelModel objects and keeps the data provider's
 * Portfel list current. A header row, taken from row 0 when Namespace is empty, names the columns.
 * Each later row is filled by matching those names to model fields, with some columns kept as text
 * and the rest read as floats. A finished row replaces every entry with the same CodeClient and
 * Firm, or is appended if none has them. Disconnected restarts DDE and then clears Namespace so a
 * new header is read from the next table.
 */
using System;
using System.Collections.Generic;
using QuikIntegration.dde;
using RiskMan.DataClass.Models.Quik;
using XlDde;

namespace RiskMan.Providers.Channels
{
    class DDEChannelPortfel : XlDdeChannel
    {
        /// <summary>
        /// The data provider owns this list. This channel replaces or appends entries in it and
        /// never removes them.
        /// </summary>
        private List<PortfelModel> list;
        public DDEChannelPortfel() { }
        protected override void ProcessTable(XlTable xt, string topic)
        {
            // Refetched at the start of every call, so changes always go to the provider's current
            // Portfel list.
            list = MainWindow.StaticRiskMan._dataProvider.Portfel;
            try
            {
                for (int i = 0; i < xt.Rows; ++i)
                {
                    // A new model per row. It is nulled for the header row or when IsSend rejects
                    // a cell, and null models are never merged.
                    PortfelModel portfelModel = new PortfelModel();
                    List<string> lstNs = new List<string>();
                    for (int j = 0; j < xt.Columns; ++j)
                    {
                        // Each cell is read before any test, so the value stays aligned with
                        // column j even while a rejected row is being skipped.
                        xt.ReadValue();
                        // Header row: only row 0, and only when no column names are stored yet.
                        // Its texts are gathered into lstNs.
                        if (base.Namespace.Count == 0 && i == 0)
                        {
                            portfelModel = null;
                            lstNs.Add(xt.StringValue);
                        }
                        else 
                        {
                            // Once the model is null, the rest of the row is still read but
                            // ignored. A false IsSend on any single cell drops the whole row.
                            if (portfelModel != null && IsSend(xt))
                            {
                                try
                                {
                                    // Firm and CodeClient are the two key fields for the merge
                                    // below. A header lacking either column leaves that field at
                                    // whatever value the model starts with, and all such rows
                                    // match on it.
                                    if (base.Namespace[j] == "FIRMID") 
                                    {
                                        portfelModel.Firm = xt.StringValue;
                                    }
                                    if (base.Namespace[j] == "CLIENTCODE")
                                    {
                                        portfelModel.CodeClient = xt.StringValue;
                                    }
                                    // ISQUALCLIENT, ISMARGIN and ISFUTURES are stored as raw text,
                                    // with no conversion to flags.
                                    if (base.Namespace[j] == "ISQUALCLIENT")
                                    {
                                        portfelModel.BigestLevelRisk = xt.StringValue;
                                    }
                                    if (base.Namespace[j] == "ISMARGIN")
                                    {
                                        portfelModel.TypeClient = xt.StringValue;
                                    }
                                    if (base.Namespace[j] == "ISFUTURES")
                                    {
                                        portfelModel.SrochAccount = xt.StringValue;
                                    }
                                    // From here on most columns are read via FloatValue. Field
                                    // names differ from column names, so these checks are the only
                                    // place the mapping is defined.
                                    if (base.Namespace[j] == "INASSETS")
                                    {
                                        portfelModel.EnterActive = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "LEVERAGE") 
                                    {
                                        portfelModel.Laverage = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "OPENLIMIT") 
                                    {
                                        portfelModel.EnterLimite = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "VALSHORT")
                                    {
                                        portfelModel.Short = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "VALLONG")
                                    {
                                        portfelModel.Long = xt.FloatValue;
                                    }
                                    // Names are compared for exact equality. VALLONG, VALLONGM and
                                    // VALLONGA each fill only their own field, and a prefix never
                                    // matches a longer name.
                                    if (base.Namespace[j] == "VALLONGM")
                                    {
                                        portfelModel.LongMO = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "VALLONGA") 
                                    {
                                        portfelModel.LongO = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "ASSETS")
                                    {
                                        portfelModel.CurrentActives = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "CURLEVERAGE")
                                    {
                                        portfelModel.CurrentLaverage = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "MARGIN")
                                    {
                                        portfelModel.LevelMarga = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "LIMALL")
                                    {
                                        portfelModel.CurrentLimite = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "AVLIMALL") 
                                    {
                                        portfelModel.DostCurrentLimite = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "LOCKEDBUY")
                                    {
                                        portfelModel.BlockBuy = xt.FloatValue;
                                    }
                                    // As with the VALLONG group, LOCKEDBUY, LOCKEDBUYM and
                                    // LOCKEDBUYA are distinct names, each filling a separate
                                    // field.
                                    if (base.Namespace[j] == "LOCKEDBUYM") 
                                    {
                                        portfelModel.BlockBuyMo = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "LOCKEDBUYA") 
                                    {
                                        portfelModel.BlockBuyO = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "LOCKEDSELL")
                                    {
                                        portfelModel.BlockSell = xt.FloatValue;
                                    }
                                    // This column feeds a field whose name does not follow the
                                    // column name. Renaming either side needs this check updated.
                                    if (base.Namespace[j] == "LOCKEDVALUECOEF") 
                                    {
                                        portfelModel.BlockBuyNoMarge = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "INALLASSETS") 
                                    {
                                        portfelModel.EnterSredstva = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "ALLASSETS") 
                                    {
                                        portfelModel.CurrentSredstva = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "PROFITLOSS")
                                    {
                                        portfelModel.ProfitLoss = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "RATECHANGE")
                                    {
                                        portfelModel.PersentChange = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "LIMBUY") 
                                    {
                                        portfelModel.OnBuy = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "LIMSELL")
                                    {
                                        portfelModel.OnSell = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "LIMNONMARGIN") 
                                    {
                                        portfelModel.OnBuyNoMarge = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "LIMBUYA")
                                    {
                                        portfelModel.OnBuyObesp = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "GOFORPOSITIONS")
                                    {
                                        portfelModel.GOPositions = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "GOFORORDERS")
                                    {
                                        portfelModel.GOOrders = xt.FloatValue;
                                    }
                                    // VARMARGIN also appears in the account-limit channel. Each
                                    // channel keeps its own Namespace, so the same name is read
                                    // independently in each table.
                                    if (base.Namespace[j] == "VARMARGIN") 
                                    {
                                        portfelModel.VariableMarg = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "RATEFUTURES") 
                                    {
                                        portfelModel.ActivedOnGO = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "TOTALMONEYBAL") 
                                    {
                                        portfelModel.SummMoneyOstatoc = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "TOTALLOCKEDMONEY") 
                                    {
                                        portfelModel.SummBlock = xt.FloatValue;
                                    }
                                    // CURRTAG is kept as text like the flag columns, not read as a
                                    // float.
                                    if (base.Namespace[j] == "CURRTAG")
                                    {
                                        portfelModel.ParametersRaschet = xt.StringValue;
                                    }
                                }
                                catch (ArgumentOutOfRangeException) 
                                {
                                    // Raised when the row has more cells than Namespace holds. The
                                    // model is kept, so the row still merges with the fields set
                                    // before the failing column. The dialog appears only while
                                    // IsShowMessage is false, but the log entry is written for
                                    // each failing cell.
                                    var msg = "\"Клиентский портфель\" в разных терминалах настроены по разному. \n\rДля правильной настройки таблице ознакомьтесь с инструкцией.\n\rНеобходимо чтоб название и количество выводимых параметров совпадало.";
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
                                   // Other errors, such as a failing value read, show a dialog but
                                   // do not null the model. A partly filled row can still replace
                                   // a stored entry.
                                   new Views.Dialogs.DialogMessage(ex.Message, "DDEChannelPortfel");
                                }
                            }
                            else 
                            {
                                portfelModel = null;
                            }
                        }
                        
                    }
                    // The header is committed before the merge. This is safe because the header
                    // row always has a null model and skips the merge.
                    if (lstNs.Count > 0)
                        base.Namespace = new List<string>(lstNs);
                    // Header rows and rejected rows reach here as null and change nothing.
                    if (portfelModel != null) 
                    {

                        // Set when any stored entry has the same key. The loop keeps scanning
                        // after a hit, so every matching entry is replaced.
                        bool exits = false;
                        
                            for (int IndexRw = 0; IndexRw < list.Count; IndexRw++)
                            {
                                // The key is client code plus firm. For example, a row for client
                                // K at firm F replaces the stored K/F entry, while K at a
                                // different firm is appended as a new entry.
                                if (list[IndexRw].CodeClient == portfelModel.CodeClient && list[IndexRw].Firm == portfelModel.Firm)
                                {
                                    exits = true;
                                    // The whole object is replaced rather than updated field by
                                    // field, on the calling thread. Any holder of the old instance
                                    // keeps the stale values.
                                    list[IndexRw] = portfelModel;
                                }
                            }
                            if (!exits) 
                            {
                                
                                    // Appended only when no stored entry matched both key fields.
                                    list.Add(portfelModel);
                                
                            }
                        
                    }
                }
            }
            catch (Exception ex) {                
                // An exception escaping the per-cell handlers abandons the remaining rows of this
                // table. Entries already replaced or appended stay as they are.
                new Views.Dialogs.DialogOkCancel(ex.Message, "DDEChannelPortfel");
            }
        }

        /// <summary>
        /// Restarts DDE first, then clears Namespace, so the first row of the next table after
        /// reconnection is read as the header.
        /// </summary>
        public override void Disconnected(bool isConnected)
        {
            QuikUtil.StartDDE();
            base.Namespace.Clear();
        }
    }
}
