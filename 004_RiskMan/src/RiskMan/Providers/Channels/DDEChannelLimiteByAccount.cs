/*
 * Reads DDE tables of limits by client account into LimitByAccountModel rows and merges them into
 * the data provider's LimitebyAccount ObservableCollection. The first row received while Namespace
 * is empty supplies the column names. Each later row is filled by matching Namespace[j] against
 * known names. Rows whose limit type equals Config.cfg.ZalogMoney are skipped. Other rows update
 * every existing entry with the same Account, TypeLimit and Company in place, or are added through
 * AddlimiteByAccoountModel, which passes the add to the provider's Dispatcher when called from
 * another thread. Disconnected restarts DDE and empties Namespace so a new header is expected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Threading;
using RiskMan.DataClass.Models.Quik;
using QuikIntegration.dde;
using XlDde;

namespace RiskMan.Providers.Channels
{
    class DDEChannelLimiteByAccount : XlDdeChannel
    {
        /// <summary>
        /// Matches AddlimiteByAccoountModel's signature, so that method can re-invoke itself
        /// through Dispatcher.BeginInvoke with the row as its single argument.
        /// </summary>
        public delegate void CurrentDataModelDelegate(LimitByAccountModel dl);
        /// <summary>
        /// Refetched from the provider on each ProcessTable call. Entries are updated in place or
        /// added here, but never removed.
        /// </summary>
        private ObservableCollection<LimitByAccountModel> observableCollection;
        public DDEChannelLimiteByAccount() { }
        protected override void ProcessTable(XlTable xt, string topic)
        {
            observableCollection = MainWindow.StaticRiskMan._dataProvider.LimitebyAccount;
            try
            {
                for (int i = 0; i < xt.Rows; ++i)
                {
                    // A fresh model per row. It becomes null for the header row or when IsSend
                    // rejects a cell.
                    LimitByAccountModel limitByAccoountModel = new LimitByAccountModel();
                    List<string> LstNs = new List<string>();
                    for (int j = 0; j < xt.Columns; ++j)
                    {
                        // Each cell is read before any test, even in skipped rows, so the value
                        // stays in step with column j.
                        xt.ReadValue();
                        // Only row 0 of a table that arrives with no known column names is a
                        // header. It is collected into LstNs and produces no model.
                        if (base.Namespace.Count == 0 && i == 0)
                        {
                            limitByAccoountModel = null;
                            LstNs.Add(xt.StringValue);
                        }
                        else 
                        {
                            // After the model is nulled, the row's remaining cells are read but
                            // not parsed.
                            if (limitByAccoountModel != null && IsSend(xt))
                            {
                                try
                                {
                                    // Each known column name sets one field. Header names not
                                    // listed here are ignored, and the columns may appear in any
                                    // order.
                                    if (base.Namespace[j] == "FIRMID")
                                    {
                                        limitByAccoountModel.Company = xt.StringValue;
                                    }
                                    if (base.Namespace[j] == "TRDACCID") 
                                    {
                                        limitByAccoountModel.Account = xt.StringValue;
                                    }
                                    if (base.Namespace[j] == "LIMIT_TYPE") 
                                    {
                                        // TypeLimit stays as text. It is compared against
                                        // Config.cfg.ZalogMoney below and is part of the merge
                                        // key.
                                        limitByAccoountModel.TypeLimit = xt.StringValue;
                                    }
                                    if (base.Namespace[j] == "LIQUIDITY_COEFF") 
                                    {
                                        limitByAccoountModel.LiquidityCoeff = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "CBP_PREV_LIMIT") 
                                    {
                                        limitByAccoountModel.LastLimitOpenPosition = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "CBPLIMIT") 
                                    {
                                        limitByAccoountModel.LimitOpenPosition = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "CBPLUSED") 
                                    {
                                        limitByAccoountModel.CurrentEmptyPosition = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "CBPLUSED_FOR_ORDERS") 
                                    {
                                        limitByAccoountModel.CurrentEmptyOrder = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "CBPLUSED_FOR_POSITIONS") 
                                    {
                                        limitByAccoountModel.CurrentEmptyOpen = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "CBPLPLANNED") 
                                    {
                                        limitByAccoountModel.PlanEmptyPosition = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "VARMARGIN") 
                                    {
                                        limitByAccoountModel.VariableMarga = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "ACCRUEDINT") 
                                    {
                                        limitByAccoountModel.Dohod = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "OPTIONS_PREMIUM") 
                                    {
                                        limitByAccoountModel.BonusByOption = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "TS_COMISSION") 
                                    {
                                        limitByAccoountModel.BirgaSbor = xt.FloatValue;
                                    }
                                    if (base.Namespace[j] == "KGO")
                                    {
                                        limitByAccoountModel.CountGo = xt.FloatValue;
                                    }
                                }
                                catch (ArgumentOutOfRangeException) 
                                {
                                    // Raised when Namespace has fewer entries than the row has
                                    // columns. The model is not nulled, so the row still merges
                                    // with the fields set before the failing column. The dialog
                                    // appears only while IsShowMessage is false, but every failing
                                    // cell is logged.
                                    var msg = "\"Таблица ограничений по клиентским счетам\" в разных терминалах настроены по разному. \n\rДля правильной настройки таблице ознакомьтесь с инструкцией.\n\rНеобходимо чтоб название и количество выводимых параметров совпадало.";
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
                                    // Other errors show a dialog but keep the model, so a partly
                                    // filled row can still be merged.
                                    new Views.Dialogs.DialogMessage(ex.Message, "DDEChannelLimiteByAccount");
                                }
                            }
                            else 
                            {
                                limitByAccoountModel = null;
                            }
                        }
                    }                    
                    // Header rows and rejected rows arrive here as null and are skipped.
                    if (limitByAccoountModel != null)
                    {
                        // The continue jumps past the Namespace update at the end of the loop
                        // body. A header row never reaches this point with a model, so no header
                        // is lost.
                        if (limitByAccoountModel.TypeLimit == Config.cfg.ZalogMoney) 
                        {
                           continue;
                        }
                        // Set when any existing entry shares the key. The loop does not stop at
                        // the first hit, so every matching entry is updated.
                        bool IsAdded = false;      
                        for (int f = 0; f < observableCollection.Count; f++)
                        {
                            // The key is Account, TypeLimit and Company together. For example, an
                            // entry with account A, type T and company C is refreshed by a new row
                            // with the same three values. A row with account A, type T2 and
                            // company C is added as a separate entry.
                            if (observableCollection[f].Account == limitByAccoountModel.Account && observableCollection[f].TypeLimit == limitByAccoountModel.TypeLimit && observableCollection[f].Company == limitByAccoountModel.Company)  
                            {
                                IsAdded = true;
                                // Values are copied into the existing object rather than replacing
                                // it, so the same instance stays in the collection and the
                                // collection raises no change event. All non-key fields parsed
                                // above are copied.
                                observableCollection[f].BirgaSbor = limitByAccoountModel.BirgaSbor;
                                observableCollection[f].BonusByOption = limitByAccoountModel.BonusByOption;
                                observableCollection[f].CountGo = limitByAccoountModel.CountGo;
                                observableCollection[f].CurrentEmptyOpen = limitByAccoountModel.CurrentEmptyOpen;
                                observableCollection[f].CurrentEmptyOrder = limitByAccoountModel.CurrentEmptyOrder;
                                observableCollection[f].CurrentEmptyPosition = limitByAccoountModel.CurrentEmptyPosition;
                                observableCollection[f].Dohod = limitByAccoountModel.Dohod;
                                observableCollection[f].LiquidityCoeff = limitByAccoountModel.LiquidityCoeff;
                                observableCollection[f].LastLimitOpenPosition = limitByAccoountModel.LastLimitOpenPosition;
                                observableCollection[f].LimitOpenPosition = limitByAccoountModel.LimitOpenPosition;
                                observableCollection[f].PlanEmptyPosition = limitByAccoountModel.PlanEmptyPosition;
                                observableCollection[f].VariableMarga = limitByAccoountModel.VariableMarga;
                                observableCollection[f].PlanEmptyPosition = limitByAccoountModel.PlanEmptyPosition;
                            }
                        }
                                            
                        // Only rows with a new key get here. The add goes through
                        // AddlimiteByAccoountModel so it happens on the provider's dispatcher
                        // thread.
                        if (!IsAdded) 
                        {                            
                            AddlimiteByAccoountModel(limitByAccoountModel);
                            
                        }

                    }
                    // Set only after the header row. From row 1 on, the collected names drive the
                    // column matching.
                    if (LstNs.Count > 0)
                        base.Namespace = new List<string>(LstNs);
                }
            }
            catch (Exception ex) {               
                // An exception escaping the per-cell handlers abandons the rest of this table.
                // Entries already updated or queued for adding keep those changes.
                new Views.Dialogs.DialogOkCancel(ex.Message, "DDEChannelLimiteByAccount");
            }
        }

        /// <summary>
        /// Restarts DDE and then clears Namespace, so the next table received begins with a header
        /// row.
        /// </summary>
        public override void Disconnected(bool isConnected)
        {
            QuikUtil.StartDDE();
            base.Namespace.Clear();
        }


        /// <summary>
        /// Adds a row to the collection on the thread that owns the data provider's Dispatcher.
        /// Called from another thread, it queues itself with BeginInvoke and returns at once, so
        /// the item appears later, possibly after ProcessTable has moved on to later rows. On the
        /// owning thread it adds directly.
        /// </summary>
        public void AddlimiteByAccoountModel(LimitByAccountModel dl)
        {
            if (!MainWindow.StaticRiskMan._dataProvider.Dispatcher.CheckAccess()) // CheckAccess returns true if you're on the dispatcher thread
            {
                MainWindow.StaticRiskMan._dataProvider.Dispatcher.BeginInvoke(
                    DispatcherPriority.Normal,
                    new CurrentDataModelDelegate(AddlimiteByAccoountModel), dl);
            }
            else
            {
                // This branch runs only on the dispatcher thread.
                observableCollection.Add(dl);
            }
        }
    }
}
