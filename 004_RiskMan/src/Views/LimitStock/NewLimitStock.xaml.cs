/*
 * Dialog for setting per-instrument stock limits for one client code. Both constructors list
 * clients from trades whose Account and ClientCode pair has no entry yet in data.LimitStockList,
 * putting the edited pair back when isEdit is set. The second constructor also shows an existing
 * collection of Limits rows and drops their instruments from the choices. Add and Delete move
 * instruments between the grid rows (coll) and the offered choices (tmpSeccodeList). Save merges
 * the rows into the main window's LimitStockList by Seccode and ClientCode, removes that client's
 * entries no longer in the rows, and sets a true dialog result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using RiskMan.DataClass;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using RiskMan.DataClass.Models;


namespace RiskMan.Views.LimitStock
{
    public partial class newLimitStock
    {
        /// <summary>
        /// Rows shown in the grid. The second constructor replaces this with the caller's
        /// collection, so rows added or deleted here also appear in the caller's object.
        /// </summary>
        private ObservableCollection<Limits> coll = new ObservableCollection<Limits>();
        /// <summary>
        /// Instruments still offered in the instrument box. Add removes an instrument from it and
        /// Delete puts it back at the end.
        /// </summary>
        private ObservableCollection<string> tmpSeccodeList = new ObservableCollection<string>();
        public LimitStockModel limit;
        private MainWindow mainWindow;
        private Data data;
        private List<Trade> trades;

        public newLimitStock(MainWindow mainWindow, LimitStockModel limitListModel,Data data,bool isEdit)
        {
            InitializeComponent();
            this.mainWindow = mainWindow;
            limit = limitListModel;
            this.data = data;
            trades = data.GetTradeList();
            List<string> allSeccodeList = data.GetSeccodeList();
            List<Trade> tmpTrades = new List<Trade>();
            // Keeps a trade only when no limit entry has both the same Account and the same
            // ClientCode. With an entry (A1, C1), trade (A1, C1) is dropped while (A1, C2) stays;
            // trades repeating a pair stay repeated.
            for (int i = 0; i < trades.Count; i++)
            {
                bool isExist = false;
                for (int j = 0; j < data.LimitStockList.Count; j++)
                {
                    if (trades[i].Account == data.LimitStockList[j].Account && trades[i].ClientCode == data.LimitStockList[j].ClientCode)
                    {
                        isExist = true;
                    }
                }
                if (!isExist)
                   tmpTrades.Add(trades[i]);
            }
            trades = tmpTrades;
            // The edited client's own pair was filtered out above, so it is added back to keep it
            // selectable.
            if (isEdit)
                trades.Add(new Trade() { Account = limitListModel.Account, ClientCode = limitListModel.ClientCode });
            // Only client codes are listed; Save later finds the Account by looking the chosen
            // code up in the full trade list.
            cmbxSelectAccount.ItemsSource = trades.Select(a=>a.ClientCode).ToList();
            if (cmbxSelectAccount.Items.Count > 0)
                cmbxSelectAccount.SelectedIndex = 0;
            // In edit mode this overrides the default first item and selects the entry equal to
            // the model's ClientCode.
            if (isEdit)
                cmbxSelectAccount.SelectedValue = limitListModel.ClientCode;
            cmbxSelectInstrument.ItemsSource = data.GetSeccodeList();  


            // Every instrument is offered here, with none removed. If the model's Seccode appears
            // more than once, the last match stays selected.
            for (int i = 0; i < cmbxSelectInstrument.Items.Count; i++)
            {
                tmpSeccodeList.Add(cmbxSelectInstrument.Items[i].ToString());
                if (cmbxSelectInstrument.Items[i].ToString() == limitListModel.Seccode)
                    cmbxSelectInstrument.SelectedIndex = i;
            }

            string[] regims = { "Лонг/Шорт", "Шорт", "Лонг" };
            cmbxRegim.ItemsSource = regims;


            // This constructor always starts unchecked, whereas the other reads the model's
            // IsAllowClose; cmbxRegim is left without a selection here.
            chbxIsAllowClose.IsChecked = false;
        }

        public newLimitStock(ObservableCollection<Limits> tmpColl,MainWindow mainWindow, LimitStockModel limitListModel, Data data,bool isEdit)
        {
            InitializeComponent();
            this.mainWindow = mainWindow;
            limit = limitListModel;
            this.data = data;
            trades = data.GetTradeList();
            List<string> allSeccodeList = data.GetSeccodeList();
            List<Trade> tmpTrades = new List<Trade>();
            for (int i = 0; i < trades.Count; i++)
            {
                bool isExist = false;
                for (int j = 0; j < data.LimitStockList.Count; j++)
                {
                    if (trades[i].Account == data.LimitStockList[j].Account && trades[i].ClientCode == data.LimitStockList[j].ClientCode)
                    {
                        isExist = true;
                    }
                }
                if (!isExist)
                    tmpTrades.Add(trades[i]);
            }
            trades = tmpTrades;
            if (isEdit)
            {
                trades.Add(new Trade() { Account = limitListModel.Account, ClientCode = limitListModel.ClientCode });
                cmbxSelectAccount.ItemsSource = trades.Select(a => a.ClientCode).ToList();
                cmbxSelectAccount.SelectedValue = limit.ClientCode;
            }
            else
            {
                cmbxSelectAccount.ItemsSource = trades.Select(a => a.ClientCode).ToList();
                cmbxSelectAccount.SelectedIndex = 0;
            }
            cmbxSelectInstrument.ItemsSource = data.GetSeccodeList();


            for (int i = 0; i < cmbxSelectInstrument.Items.Count; i++)
            {
                  tmpSeccodeList.Add(cmbxSelectInstrument.Items[i].ToString());
               
            }
            
            // Removes instruments that already have a row. After a removal, i is stepped back so
            // the item that moved into slot i is checked next, and the break leaves the row loop.
            // Example: with choices [A, B, C] and a row for A, A is removed at 0, i becomes -1,
            // and the next pass checks B at 0.
            for (int i = 0; i < tmpSeccodeList.Count; i++)
            {
                foreach (Limits limit in tmpColl)
                {
                    if (limit.instrument == tmpSeccodeList[i])
                    {
                        tmpSeccodeList.Remove(tmpSeccodeList[i]);
                        i--;
                        break;
                    }

                }
                 
            }

            // The combo is bound to the ObservableCollection itself, so later Remove and Add calls
            // on it show up in the list.
            cmbxSelectInstrument.ItemsSource = tmpSeccodeList;
         
            this.coll = tmpColl;
            dtgdLimit.ItemsSource = coll;
            dtgdLimit.Items.Refresh();

            string[] regims = { "Лонг/Шорт", "Шорт", "Лонг" };
            cmbxRegim.ItemsSource = regims;
            cmbxRegim.SelectedItem = "Лонг/Шорт";
            // This one checkbox value is applied to every row on Save.
            chbxIsAllowClose.IsChecked = Convert.ToBoolean(limit.IsAllowClose);
         
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void btnAddRow_Click(object sender, RoutedEventArgs e)
        {
            //Проверка не пустых полей
            if (!string.IsNullOrEmpty(cmbxSelectInstrument.Text.Trim()) && int.TryParse(txbxLimitQuantity.Text.Trim(), out _) && !string.IsNullOrEmpty(cmbxRegim.Text.Trim()))
            {
                coll.Add(new Limits() { instrument = cmbxSelectInstrument.Text.Trim(), limit = txbxLimitQuantity.Text.Trim(), regim = cmbxRegim.Text });
                dtgdLimit.ItemsSource = coll;
                dtgdLimit.Items.Refresh();
                // Same removal as in the second constructor, so an instrument that now has a row
                // leaves the choices.
                for (int i = 0; i < tmpSeccodeList.Count; i++)
                {
                    foreach (Limits limit in coll)
                    {
                        if (limit.instrument == tmpSeccodeList[i])
                        {
                            tmpSeccodeList.Remove(tmpSeccodeList[i]);
                            i--;
                            break;
                        }

                    }
                }
                cmbxSelectInstrument.ItemsSource = tmpSeccodeList;
              
            }
            else
                new Dialogs.DialogMessage("Проверьте правильность заполнения полей", "Предупреждение");
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // With no rows, the dialog just closes without a result and the shared list is left
            // unchanged.
            if (coll.Count > 0)
            {
                // Inside this loop, coll names the current row; the collection being iterated is
                // the field.
                foreach (Limits coll in coll)
                {
                    LimitStockModel positionModel;
                    // The client is the same for every row, so a missing selection stops on the
                    // first row, before anything has been written.
                    if (cmbxSelectAccount.SelectedIndex >= 0)
                    {
                        positionModel = new LimitStockModel();
                        positionModel.ClientCode = cmbxSelectAccount.SelectedValue.ToString();
                        List<Trade> tmpTrades = data.GetTradeList();
                        // Takes the Account of the last trade with this client code from the full,
                        // unfiltered trade list; with no match, Account keeps its default.
                        for (int i = 0; i < tmpTrades.Count; i++)
                            if (tmpTrades[i].ClientCode == positionModel.ClientCode)                                
                                positionModel.Account = tmpTrades[i].Account;                        
                           
                    }
                    else
                    {
                        new Dialogs.DialogOkCancel("Выберите код клиента(счет)!", "Ошибка добавления");
                        return;
                    }
                    // Rows with an empty instrument are skipped and never saved.
                    if (!string.IsNullOrEmpty(coll.instrument))
                    {
                       
                        bool isExist =false;
                        positionModel.Regim = coll.regim;
                        positionModel.Seccode = coll.instrument;
                        positionModel.LimitStock = Convert.ToInt32(coll.limit);
                        positionModel.IsAllowClose = Convert.ToBoolean(chbxIsAllowClose.IsChecked);
                        // A match on Seccode and ClientCode is updated in place, each property
                        // only when it differs. The loop does not stop at a match, so duplicate
                        // entries are all updated.
                        foreach (LimitStockModel model in mainWindow._dataProvider.LimitStockList)
                        {
                            if (model.Seccode == positionModel.Seccode && model.ClientCode == positionModel.ClientCode)
                            {
                                isExist = true;
                                if (model.LimitStock != positionModel.LimitStock)
                                {
                                    model.LimitStock = positionModel.LimitStock;
                                }
                                if (model.Regim != positionModel.Regim)
                                {
                                    model.Regim = positionModel.Regim;
                                }
                                if (model.IsAllowClose != positionModel.IsAllowClose)
                                {
                                    model.IsAllowClose = positionModel.IsAllowClose;
                                }
                            }

                        }
                        if (!isExist)
                            mainWindow._dataProvider.LimitStockList.Add(positionModel);                                                              
                    }
                }

                // Removes the chosen client's entries whose Seccode has no row in coll. Each outer
                // pass removes at most one entry and then breaks, because changing a collection
                // during a foreach over it makes the enumerator throw. Running the original count
                // of passes is enough: with five entries of which two are stale, the first two
                // passes remove them.
                int InDataProvider = mainWindow._dataProvider.LimitStockList.Count;
                for (int i = 0; i < InDataProvider; i++)
                {
                    foreach (LimitStockModel model in mainWindow._dataProvider.LimitStockList)
                    {
                        if (model.ClientCode == cmbxSelectAccount.SelectedValue.ToString())
                        {
                            bool isExistInItemSource = false;
                            foreach (Limits limit in coll)
                            {
                                
                                if (model.Seccode == limit.instrument)
                                    isExistInItemSource = true;
                            }
                            if (!isExistInItemSource)
                            {
                                mainWindow._dataProvider.LimitStockList.Remove(model);
                                break;
                            }
                        }
                    }
                }
              
                // Set only after a save with rows, so callers can tell a save from a cancel.
                DialogResult = true;
            }
            Close();
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // The row to delete is found by Equals against the first selected item; Limits does
            // not override Equals, so this is a same-object test.
            if (coll.Count > 0)
                if (dtgdLimit.SelectedCells.Count > 0)
                {
                    foreach (Limits i in coll)
                        if (i.Equals(dtgdLimit.SelectedItems[0]))
                        {
                            // A non-empty instrument goes back to the end of the choices, not to
                            // its old place. The break is needed because coll was just changed
                            // inside its own foreach.
                            if (i.instrument != null && i.instrument!= string.Empty)
                                tmpSeccodeList.Add(i.instrument.ToString());
                            coll.Remove(i);
                            break;
                        }                                           
                    cmbxSelectInstrument.ItemsSource = tmpSeccodeList;
                }
        }

    }

    /// <summary>
    /// One grid row; the quantity is kept as text and turned into a number only when saved.
    /// </summary>
    public class Limits
    {
        public string instrument { get; set; }
        public string limit { get; set; }
        public string regim { get; set; }         
    }

    /// <summary>
    /// Same three regime labels, in the same order, as the arrays the constructors assign to
    /// cmbxRegim.
    /// </summary>
    public class RegimList : List<string>
    {
        public RegimList()
        {
            this.Add("Лонг/Шорт");
            this.Add("Шорт");
            this.Add("Лонг");
        }
    }
}
