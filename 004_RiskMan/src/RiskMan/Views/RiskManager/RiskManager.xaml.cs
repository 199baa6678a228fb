/*
 * A WPF document pane for editing a grid of risk-manager rows kept in the main window's data
 * provider (RMItems), with per-account limit rows in ACLimiteItems and trades in T2QItems. The
 * user can add, edit, copy, delete, start, stop and block rows. Starting a row only sets IsRun and
 * may reset its limit rows. The actual work happens on a 500 ms timer, started when the pane
 * loads, which passes every running row to RMILogik while a terminal is connected. Account and
 * client-code choices for each row are rebuilt from the trades in T2QItems.
 */
namespace RiskMan.Views.RiskManager
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;
    using AvalonDock;
    using Config;
    using Dialogs;
    using DataClass.Models;
    using DataClass.Models.Quik;
    using DataClass.Models.RM;

    /// <summary>
    /// Mode labels: long/short, short and long, always added in that order when the list is
    /// constructed. Each instance holds its own copy of the three strings.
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

    public partial class RiskManager : DocumentContent
    {
        /// <summary>
        /// Taken from MainWindow.StaticRiskMan at construction. Every handler reaches the shared
        /// collections through mainWindow._dataProvider without a null check, so that static
        /// instance must exist before this pane is created.
        /// </summary>
        private MainWindow mainWindow;
        /// <summary>
        /// Created here but only given an interval, started and wired in RiskManLayout_Loaded.
        /// </summary>
        private DispatcherTimer _dsTimer = new DispatcherTimer();
        /// <summary>
        /// Used by start-all to check the licence count and by stop-all to release the "RM" licence
        /// registration.
        /// </summary>
        private VerificationLicense ver = new VerificationLicense();
        public RiskManager()
        {
            mainWindow = MainWindow.StaticRiskMan;
            this.InitializeComponent();

            this.Title = cfg.MainfunctionRm;
        }

        /// <summary>
        /// Runs every 500 ms. Start/Stop-all are disabled when Terminals is null or no terminal is
        /// connected. When connected, the running rows are filtered out and handed to a newly built
        /// RMILogik. For example, with three rows of which one has IsRun set, Start receives a
        /// one-item list; with none running, nothing is called.
        /// </summary>
        public void _dsTimer_Tick(object sender, EventArgs args)
        {
            bool connect = false;

            if (mainWindow.Terminals != null)
            {
                if (mainWindow.Terminals.CountConnected() > 0)
                    connect = true;
            }

            this.BtnAllStart.IsEnabled = connect;
            this.BtnAllStop.IsEnabled = connect;

            if (connect)
            {
                RMItemsClass items = new RMItemsClass().GetRunnedItems(mainWindow._dataProvider.RMItems);
                if (items.Count > 0)
                {
                    RMILogik rmi = new RMILogik(this.mainWindow, this);
                    rmi.Start(items);
                }
            }
        }

        public void Terminals_OnTerminalsTransaction(object error, Int32 tid, double orderId, string msgError)
        {
        }

        #region События

        /// <summary>
        /// The new item is edited in the dialog with the edit flag false. It is added only when the
        /// dialog returns true and an account was chosen. Update and the log entry run whether or
        /// not the dialog was confirmed.
        /// </summary>
        private void BtnAddRow_Click(object sender, RoutedEventArgs e)
        {
            RmItem item = new RmItem();
            NewRmItem window = new NewRmItem(item, this.mainWindow._dataProvider, false);
            window.ShowDialog();

            if (window.DialogResult == true && item.Account != null)
            {
                this.mainWindow._dataProvider.RMItems.Add(item);
            }

            this.Update();
            cfg.SetLog("Добавлена новая строка риск менеджера", this.mainWindow.ListBox_Logs, this.GetType(), MethodBase.GetCurrentMethod());
        }

        /// <summary>
        /// Rebinds both grids and refreshes every row's account and client-code lists.
        /// CanUserAddRows ends up false, so the grid shows no blank new-item row after rebinding.
        /// </summary>
        public void Update()
        {
            this.DtgdRm.CanUserAddRows = true;

            // GetUpdate returns the same collection instance, so this assignment keeps the same
            // object and only its items' lists change.
            this.mainWindow._dataProvider.RMItems = this.GetUpdate(this.mainWindow._dataProvider.RMItems);

            this.DtgdRm.ItemsSource = this.mainWindow._dataProvider.RMItems;
            this.DgtdCurrentCalculation.ItemsSource = this.mainWindow._dataProvider.ACLimiteItems;

            this.DtgdRm.CanUserAddRows = false;
        }

        /// <summary>
        /// Each row gets freshly built lists. GetAccounts and GetClientCodes rescan every trade for
        /// every row, so the cost grows with rows times trades.
        /// </summary>
        private ObservableCollection<RmItem> GetUpdate(ObservableCollection<RmItem> observableCollection)
        {
            foreach (RmItem item in observableCollection)
            {
                item.AccountList = this.GetAccounts();
                item.ClientCodeList = this.GetClientCodes();
            }
            return observableCollection;
        }

        /// <summary>
        /// Flattens the TradeList of every T2QItem and keeps the first occurrence of each
        /// ClientCode, in trade order. For example, trades with codes A, B, A give [A, B]. With no
        /// trades the list is empty.
        /// </summary>
        private List<string> GetClientCodes()
        {
            List<Trade> trades = new List<Trade>();
            List<string> clients = new List<string>();

            for (int j = 0; j < this.mainWindow._dataProvider.T2QItems.Count; j++)
                for (int q = 0; q < this.mainWindow._dataProvider.T2QItems[j].TradeList.Count; q++)
                    trades.Add(this.mainWindow._dataProvider.T2QItems[j].TradeList[q]);


            bool contains = false;
            foreach (Trade client in trades)
            {
                // Reset for each trade. The inner scan does not stop at the first match, but the
                // outcome is the same.
                contains = false;

                foreach (string clientStr in clients)
                {
                    if (client.ClientCode == clientStr)
                    {
                        contains = true;
                    }
                }
                if (contains == false)
                {
                    clients.Add(client.ClientCode);
                }
            }

            return clients;
        }

        /// <summary>
        /// Same flatten-and-deduplicate pass as GetClientCodes, keyed on Account instead of
        /// ClientCode, keeping first-seen order.
        /// </summary>
        private List<string> GetAccounts()
        {
            List<Trade> trades = new List<Trade>();
            List<string> clients = new List<string>();

            for(int j =  0; j < this.mainWindow._dataProvider.T2QItems.Count; j++)
                for (int q = 0; q < this.mainWindow._dataProvider.T2QItems[j].TradeList.Count; q++)
                    trades.Add(this.mainWindow._dataProvider.T2QItems[j].TradeList[q]);

            for (int i = 0; i < trades.Count; i++)
            {
                bool contains = false;
                for (int j = 0; j < clients.Count; j++)
                {
                    if (trades[i].Account == clients[j])
                    {
                        contains = true;
                    }
                }
                if (contains == false)
                {
                    clients.Add(trades[i].Account);
                }
            }

            return clients;
        }

        /// <summary>
        /// Uses the grid's SelectedIndex directly as the index into RMItems, so grid rows and
        /// collection positions must line up. Limit rows are removed first, while the selected row
        /// can still be read.
        /// </summary>
        private void Button_DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            if (this.DtgdRm.SelectedIndex < 0)
                return;
            for (int i = 0; i < this.mainWindow._dataProvider.ACLimiteItems.Count; i++)
            {
                if (this.mainWindow._dataProvider.ACLimiteItems[i].Account == this.mainWindow._dataProvider.RMItems[this.DtgdRm.SelectedIndex].Account &&
                   this.mainWindow._dataProvider.ACLimiteItems[i].ClientCode == this.mainWindow._dataProvider.RMItems[this.DtgdRm.SelectedIndex].ClientCode)
                {
                    this.mainWindow._dataProvider.ACLimiteItems.RemoveAt(i);
                    // Steps back so the element that shifted into position i is tested next. If
                    // entries 2 and 3 both match, removing 2 moves the old 3 into slot 2, which
                    // would otherwise be skipped.
                    i--;
                }
            }

            this.mainWindow._dataProvider.RMItems.RemoveAt(this.DtgdRm.SelectedIndex);

            this.DtgdRm.ItemsSource = this.mainWindow._dataProvider.RMItems;
        }

        /// <summary>
        /// True when CurrentList has at least one entry with this seccode. Any exception during the
        /// query yields false.
        /// </summary>
        private bool IsParam(string seccode)
        {
            try
            {
                List<CurrentParamModel> par = this.mainWindow._dataProvider.CurrentList.Where(a => a.Seccode == seccode)
                                                                         .ToList();
                if (par.Count != 0)
                    return true;
            }
            catch (Exception) { }
            return false;
        }

        /// <summary>
        /// Runs only when a value is chosen, a row is selected and the value is not cfg.Unknown.
        /// Client codes are collected from trades with that account without de-duplication, so a
        /// code appears once per matching trade.
        /// </summary>
        private void Account_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (((ComboBox)sender).SelectedValue != null && this.DtgdRm.SelectedIndex >= 0 && ((ComboBox)sender).SelectedValue.ToString() != cfg.Unknown)
            {
                string account = ((ComboBox)sender).SelectedValue.ToString();
                List<string> clients = new List<string>();
                for (int j = 0; j < this.mainWindow._dataProvider.T2QItems.Count; j++)
                    for (int q = 0; q < this.mainWindow._dataProvider.T2QItems[j].TradeList.Count; q++)
                    {
                        if (this.mainWindow._dataProvider.T2QItems[j].TradeList[q].Account == account)
                        {
                            clients.Add(this.mainWindow._dataProvider.T2QItems[j].TradeList[q].ClientCode);
                        }
                    }

                this.mainWindow._dataProvider.RMItems[this.DtgdRm.SelectedIndex].ClientCodeList = clients;
                // Clears the earlier client choice so the row cannot keep a client code belonging
                // to the previous account.
                this.mainWindow._dataProvider.RMItems[this.DtgdRm.SelectedIndex].ClientCode = cfg.Unknown;
            }
        }

        #endregion

        /// <summary>
        /// Opens the editor on the selected row itself with the edit flag true. Changes go straight
        /// into the bound item, and nothing is added to RMItems afterwards.
        /// </summary>
        private void DtgdRm_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (this.DtgdRm.SelectedIndex >= 0)
            {
                var selrm = ((DataGrid)sender).SelectedItem as RmItem;
                NewRmItem window = new NewRmItem(selrm, this.mainWindow._dataProvider, true);
                window.ShowDialog();
            }
        }

        private void DtgdRm_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if ((sender as DataGrid).SelectedItems.Count == 1)
            {
                // One-based number for the message. It is turned back into a zero-based index
                // below and clamped at 0.
                int selectedIndex = (sender as DataGrid).SelectedIndex + 1;
                this.DtgdRm.UnselectAll();

                DialogYesNo copyStr = new DialogYesNo("Вы действительно хотите скопировать строку " + selectedIndex + "?", "Внимаение");
                if (copyStr.Result == MessageBoxResult.Yes)
                {
                    // DeepClone gives an independent copy, so editing the copy does not change the
                    // source row. The copy is appended at the end of RMItems.
                    RmItem selectedRmItem = (RmItem)cfg.DeepClone<RiskMan.DataClass.Models.RM.RmItem>(this.mainWindow._dataProvider.RMItems[selectedIndex - 1 < 0 ? 0 : selectedIndex - 1]);

                    // Copying is refused while the source row is running, and the user is shown a
                    // message instead.
                    if (!selectedRmItem.IsRun)
                    {
                        this.mainWindow._dataProvider.RMItems.Add(selectedRmItem);
                    }
                    else
                    {
                        DialogOkCancel answer = new DialogOkCancel("Для продолжения копирования нужно остановить копируемю строку", "Ошибка");
                    }
                }
            }
        }

        #region Кнопки

        /// <summary>
        /// Same copy flow as the right-click handler, but confirmed with an OK/Cancel dialog and
        /// the OK result.
        /// </summary>
        private void BtnCopy_Click(object sender, RoutedEventArgs e)
        {
            if (this.DtgdRm.SelectedItems.Count == 1)
            {
                int selectedIndex = this.DtgdRm.SelectedIndex + 1;
                this.DtgdRm.UnselectAll();

                DialogOkCancel copyStr = new DialogOkCancel("Вы действительно хотите скопировать строку "+selectedIndex+"?", "Внимание");
                if (copyStr.Result == MessageBoxResult.OK)
                {
                    RmItem selectedRmItem = (RmItem)cfg.DeepClone<RiskMan.DataClass.Models.RM.RmItem>(this.mainWindow._dataProvider.RMItems[selectedIndex - 1 < 0 ? 0 : selectedIndex - 1]);

                    if (!selectedRmItem.IsRun)
                    {
                        this.mainWindow._dataProvider.RMItems.Add(selectedRmItem);
                    }
                    else
                    {
                        DialogOkCancel answer = new DialogOkCancel("Для продолжения копирования нужно остановить копируемю строку", "Ошибка");
                    }
                }
            }
        }

        /// <summary>
        /// Removes every checked row from RMItems together with its matching limit rows. It does
        /// not just clear IsRun. The index steps back after each removal so the next row is not
        /// skipped.
        /// </summary>
        private void BtnStop_Click(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < this.mainWindow._dataProvider.RMItems.Count; i++)
            {
                if (this.mainWindow._dataProvider.RMItems[i].Check)
                {
                    for (int j = 0; j < this.mainWindow._dataProvider.ACLimiteItems.Count; j++)
                    {
                        if (this.mainWindow._dataProvider.ACLimiteItems[j].Account == this.mainWindow._dataProvider.RMItems[i].Account &&
                             this.mainWindow._dataProvider.ACLimiteItems[j].ClientCode == this.mainWindow._dataProvider.RMItems[i].ClientCode)
                        {
                            this.mainWindow._dataProvider.ACLimiteItems.RemoveAt(j);
                            j--;
                        }
                    }

                    this.mainWindow._dataProvider.RMItems.RemoveAt(i);
                    i--;
                }
            }

            this.DtgdRm.ItemsSource = this.mainWindow._dataProvider.RMItems;
        }

        /// <summary>
        /// Copies the header checkbox state into every row's Check flag.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < this.mainWindow._dataProvider.RMItems.Count; i++)
            {
                this.mainWindow._dataProvider.RMItems[i].Check = (sender as CheckBox).IsChecked.Value;
            }

            this.DtgdRm.ItemsSource = this.mainWindow._dataProvider.RMItems;
        }

        /// <summary>
        /// Releases the "RM" licence registration first, then clears IsRun on checked rows. The
        /// rows stay in the grid, and unchecked running rows keep running.
        /// </summary>
        private void BtnAllStop_Click(object sender, RoutedEventArgs e)
        {
            ver.RemoveAccountLicense(this.mainWindow, "RM");
            for (int i = 0; i < this.mainWindow._dataProvider.RMItems.Count; i++)
            {
                if (this.mainWindow._dataProvider.RMItems[i].Check)
                    this.mainWindow._dataProvider.RMItems[i].IsRun = false;
            }

            this.DtgdRm.ItemsSource = this.mainWindow._dataProvider.RMItems;
        }

        private void BtnAllStart_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens unless the user confirms with OK.
            DialogOkCancel rezultAction = new DialogOkCancel("Возможно будет закрыта часть ваших позиций и снята часть заявок", "Внимание");
            if (rezultAction.Result != MessageBoxResult.OK)
                return;

            try
            {
                // When the licence count is exceeded, the user is warned and no row starts. An
                // exception from the check is swallowed, so starting continues in that case.
                if (!ver.CountAccountLicense(this.mainWindow, "RM"))
                {
                    DialogOkCancel count = new DialogOkCancel("Количество запускаемых счетов больше, чем приобретено лицензий. Одна лицензия - один счет ММВБ и один счет ФОРТС", "Предупреждение");
                    return;
                }
            }
            catch { }

            for (int i = 0; i < this.mainWindow._dataProvider.RMItems.Count; i++)
            {
                if (this.mainWindow._dataProvider.RMItems[i].Check && !this.mainWindow._dataProvider.RMItems[i].IsRun)
                {
                    // Floors the drawdown at 1.0. For example, 0.5 becomes 1.0 and 3.0 is left
                    // unchanged.
                    if (this.mainWindow._dataProvider.RMItems[i].DrowDown < 1.0)
                    {
                        this.mainWindow._dataProvider.RMItems[i].DrowDown = 1.0;
                    }

                    // One checked row with an unknown account, client code, calculation type or
                    // variable aborts the loop. Rows handled earlier in the same pass keep IsRun
                    // set.
                    if (this.mainWindow._dataProvider.RMItems[i].Account == cfg.Unknown ||
                        this.mainWindow._dataProvider.RMItems[i].ClientCode == cfg.Unknown ||
                        this.mainWindow._dataProvider.RMItems[i].TypeCalcutation == cfg.Unknown ||
                        this.mainWindow._dataProvider.RMItems[i].Variable == cfg.Unknown)
                    {
                        DialogOkCancel null_e = new DialogOkCancel("Выберите счет, режим расчета убытком и тип расчета убытков", "Ошибка");
                        return;
                    }

                    this.mainWindow._dataProvider.RMItems[i].IsRun = true;


                    // The lambda reads i, but ToList runs the query at once, while i still points
                    // at this row.
                    List<AccountLimiteItem> acc = this.mainWindow._dataProvider.ACLimiteItems
                                                                                .Where(a => a.Account == this.mainWindow._dataProvider.RMItems[i].Account &&
                                                                                            a.ClientCode == this.mainWindow._dataProvider.RMItems[i].ClientCode)
                                                                                .ToList();
                    for (int j = 0; j < acc.Count; j++)
                    {
                        // In trailing-profit mode the row's limit rows restart from the current
                        // balance. Full and FullPersent are zeroed, and Deposite takes
                        // CurrentBalance. For example, a balance of 105000 becomes the new deposit
                        // of 105000.
                        if (this.mainWindow._dataProvider.RMItems[i].TypeEnterLimite == "Трейлинг профит")
                        {
                            acc[j].FullPersent = 0.0;
                            acc[j].Full = 0.0;
                            acc[j].Deposite = acc[j].CurrentBalance;
                        }
                    }
                }
            }

            this.DtgdRm.ItemsSource = this.mainWindow._dataProvider.RMItems;
        }

        #endregion

        /// <summary>
        /// Update fills the grids before the first tick.
        /// </summary>
        private void RiskManLayout_Loaded(object sender, RoutedEventArgs e)
        {
            this.Update();

            this._dsTimer.Interval = TimeSpan.FromMilliseconds(500);
            this._dsTimer.Start();
            // Removing the handler before adding it means a repeated Loaded event leaves exactly
            // one Tick subscription instead of running the tick logic twice.
            this._dsTimer.Tick -= new EventHandler(_dsTimer_Tick);
            this._dsTimer.Tick += new EventHandler(_dsTimer_Tick);
        }

        /// <summary>
        /// Flips IsBlock on each checked row. Unchecked rows are left as they are.
        /// </summary>
        private void BtnBlocking_Click(object sender, RoutedEventArgs e)
        {
            foreach(RmItem item in this.mainWindow._dataProvider.RMItems)
            {
                if (item.Check)
                    if (item.IsBlock)
                        item.IsBlock = false;
                    else
                        item.IsBlock = true;
            }
        }
    }

    /// <summary>
    /// A plain list of rows used to carry the running subset to RMILogik.
    /// </summary>
    class RMItemsClass : List<RmItem>
    {
        public RMItemsClass()
            : base()
        {

        }

        /// <summary>
        /// Ignores its own contents and returns a new list of the rows in obColl whose IsRun is
        /// set, in collection order. It returns an empty list when none are running.
        /// </summary>
        public RMItemsClass GetRunnedItems(ObservableCollection<RmItem> obColl)
        {
            RMItemsClass returnList = new RMItemsClass();

            for (int i = 0; i < obColl.Count; i++)
            {
                if (obColl[i].IsRun)
                    returnList.Add(obColl[i]);
            }

            return returnList;
        }
    }
}
