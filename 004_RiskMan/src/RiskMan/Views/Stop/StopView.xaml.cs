/*
 * Drives the stop table: it binds the data provider's StopList to DataGrid_SL and lets the user
 * add, edit, copy, delete, check, start and stop rows. It can also filter the grid by client code.
 * On load it starts a DispatcherTimer whose ticks run LogicMethod, which builds positions and
 * starts or removes stops for running rows within the trading session, and then UpdataLines, which
 * refreshes each row's CurrentPos. All of this state lives in the data provider, reached through
 * the main window, so the grid, the dialogs and the timer all act on the same lists.
 */
using RiskMan.Config;
using RiskMan.DataClass.Models;
using RiskMan.DataClass.Models.RM;
using RiskMan.DataClass.Models.Quik;
using RiskMan.Views;
using RiskMan.Views.Dialogs;
using RiskMan.Views.Stop;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using TheDoubleStop.Models;

namespace RiskMan.Views.Stop
{
    /// <summary>
    /// Логика взаимодействия для StopView.xaml
    /// </summary>
    public partial class StopView : AvalonDock.DocumentContent
    {
        /// <summary>
        /// Таймер обновления таблицы 
        /// </summary>
        private DispatcherTimer _dsUpdate;

        /// <summary>
        /// Строка для ограничения количества знаков после запятой для убытка
        /// </summary>
        private string _formate;

        /// <summary>
        /// Хранит коды инструментов
        /// </summary>
        public List<string> SeccodeList = new List<string>();

        /// <summary>
        /// Button_Start_Click asks it whether the "SL" account count fits the licenses, and
        /// Button_Stop_Click calls RemoveAccountLicense with the same key.
        /// </summary>
        private VerificationLicense vers = new VerificationLicense();

        /// <summary>
        /// Every handler and the timer reach the data provider, terminals and log list box through
        /// this field.
        /// </summary>
        private MainWindow mainWindow;

        private static object locker = new object();

        /// <summary>
        /// Конструктор контрола "Автоматического выполнения стоп-заявок"
        /// </summary>
        public StopView ()
        {
            // Set first, because every handler and timer tick relies on it.
            mainWindow = MainWindow.StaticRiskMan;

            InitializeComponent ();

            Title = Config.cfg.MainfunctionStop;

        }

        /// <summary>
        /// Метод - таймер для обновления таймера
        /// </summary>
        private void UpdataLines (object sender, EventArgs args)
        {
            // Skips the refresh while the data provider does not exist yet.
            if (mainWindow._dataProvider != null)
            {
                //Если список стопов не пустой
                for (var i = 0; i < mainWindow._dataProvider.StopList.Count; i++)
                {
                    // On each tick, every stop row gets its current position recomputed from its
                    // security, account and client code.
                    mainWindow._dataProvider.StopList[i].CurrentPos = mainWindow._dataProvider.GetCurPosition (
                                                                            mainWindow._dataProvider.StopList[i].Seccode,
                                                                            mainWindow._dataProvider.StopList[i].Account,
                                                                            mainWindow._dataProvider.StopList[i].ClientCode
                                                                        );
                }
            }
        }

        /// <summary>
        /// Метод для получения списка кодов инструментов
        /// </summary>       
        private List<string> GetSeccodeList (ObservableCollection<CurrentParamModel> list)
        {
            // The Unknown placeholder is put first, ahead of the real codes; duplicate codes in
            // CurrentList are kept.
            List<string> list_seccode = new List<string> { Config.cfg.Unknown };
            for (var i = 0; i < list.Count; i++)
            {
                list_seccode.Add (list[i].Seccode);
            }
            return list_seccode;
        }

        /// <summary>
        /// Кнопка для создания новой строки
        /// </summary>
        private void Button_AddRow_Click (object sender, RoutedEventArgs e)
        {
            var stop = new StopListModel();
            // The dialog edits a fresh StopListModel in add mode, with false as its last argument.
            var item = new newStItem (stop, mainWindow._dataProvider, false);

            item.ShowDialog ();

            // A row is added only when the dialog left an Account on it, so closing without
            // choosing an account adds nothing; the log line is still written.
            if (item.stop.Account != null)
            {
                mainWindow._dataProvider.StopList.Add (item.stop);
            }

            update ();
            Config.cfg.SetLog ("Добавлена строка в таблице стопов", this.mainWindow.ListBox_Logs, this.GetType (), MethodBase.GetCurrentMethod ());
        }

        /// <summary>
        /// Метод , который собирает коды клиентских счетов из всех сделок
        /// </summary>

        private List<string> GetClientCodes ()
        {
            List<Trade> AllTrades = new List<Trade> ();
            List<string> ClientCodes = new List<string> ();

            for (int i = 0; i < mainWindow._dataProvider.T2QItems.Count; i++)
            {
                for (int j = 0; j < mainWindow._dataProvider.T2QItems[i].TradeList.Count; j++)
                {
                    AllTrades.Add (mainWindow._dataProvider.T2QItems[i].TradeList[j]);
                }
            }


            // Flattens every trade of every T2Q item, then keeps each client code once, in
            // first-seen order. Each check is a linear scan over the codes found so far.
            foreach (var trade in AllTrades)
            {
                bool isTheSame = false;
                foreach (string ClientCode in ClientCodes)
                {
                    if (trade.ClientCode == ClientCode)
                    {
                        isTheSame = true;
                    }
                }
                if (!isTheSame)
                {
                    ClientCodes.Add (trade.ClientCode);
                }

            }

            return ClientCodes;
        }

        /// <summary>
        /// Метод , который собирает коды клиентских счетов из всех сделок
        /// </summary>
        private List<string> GetClientCodesForFilter ()
        {
            List<Trade> AllTrades = new List<Trade> ();
            List<string> ClientCodes = new List<string> ();

            for (int i = 0; i < mainWindow._dataProvider.T2QItems.Count; i++)
            {
                for (int j = 0; j < mainWindow._dataProvider.T2QItems[i].TradeList.Count; j++)
                {
                    AllTrades.Add (mainWindow._dataProvider.T2QItems[i].TradeList[j]);
                }
            }
            // The placeholder is seeded before deduplication, so a trade code equal to it is not
            // added again. Sorting afterwards moves the placeholder along with the other entries,
            // so it need not stay first.
            ClientCodes.Add ("Фильтр не выбран");
            foreach (var trade in AllTrades)
            {
                bool isTheSame = false;
                foreach (string ClientCode in ClientCodes)
                {
                    if (trade.ClientCode == ClientCode)
                    {
                        isTheSame = true;
                    }
                }
                if (!isTheSame)
                {
                    ClientCodes.Add (trade.ClientCode);
                }

            }
            ClientCodes.Sort ();

            return ClientCodes;
        }

        /// <summary>
        /// The same flatten-and-deduplicate pass as the client-code methods, but over trade
        /// accounts, with no placeholder and no sorting.
        /// </summary>
        private List<string> GetAccounts ()
        {
            List<Trade> AllTrades = new List<Trade> ();
            List<string> Accounts = new List<string> ();

            for (int i = 0; i < mainWindow._dataProvider.T2QItems.Count; i++)
            {
                for (int j = 0; j < mainWindow._dataProvider.T2QItems[i].TradeList.Count; j++)
                {
                    AllTrades.Add (mainWindow._dataProvider.T2QItems[i].TradeList[j]);
                }
            }

            foreach (var trade in AllTrades)
            {
                bool isTheSame = false;
                foreach (string ClientCode in Accounts)
                {
                    if (trade.Account == ClientCode)
                    {
                        isTheSame = true;
                    }
                }
                if (!isTheSame)
                {
                    Accounts.Add (trade.Account);
                }

            }

            return Accounts;
        }

        /// <summary>
        /// Метод обновляет таблицу
        /// </summary>
        private void update ()
        {
            // Rebinds the grid to the full StopList, which also drops any client-code filter set
            // by GetFilterClientCode.
            DataGrid_SL.ItemsSource = mainWindow._dataProvider.StopList;
        }

        /// <summary>
        /// Событие выбора счета
        /// </summary>
        private void TadeAccount_SelectionChanged (object sender, SelectionChangedEventArgs e)
        {
            // Runs only for a selected stop row and a real account choice. It gathers the client
            // code of every trade on that account, duplicates included, as the row's choices. It
            // then resets ClientCode to the placeholder, so a code from the earlier account is not
            // kept.
            if (DataGrid_SL.SelectedItem is StopListModel && ((System.Windows.Controls.ComboBox)sender).SelectedValue != null && ((System.Windows.Controls.ComboBox)sender).SelectedValue.ToString () != Config.cfg.Unknown)
            {
                string selAccount = ((System.Windows.Controls.ComboBox)sender).SelectedValue.ToString ();
                List<string> tempAccount = new List<string> ();

                for (int i = 0; i < mainWindow._dataProvider.T2QItems.Count; i++)
                {
                    for (int j = 0; j < mainWindow._dataProvider.T2QItems[i].TradeList.Count; j++)
                    {
                        if (mainWindow._dataProvider.T2QItems[i].TradeList[j].Account == selAccount)
                        {
                            tempAccount.Add (mainWindow._dataProvider.T2QItems[i].TradeList[j].ClientCode);
                        }
                    }
                }
                ((StopListModel)DataGrid_SL.SelectedItem).ClientCodeList = tempAccount;
                ((StopListModel)DataGrid_SL.SelectedItem).ClientCode = Config.cfg.Unknown;
            }

        }



        /// <summary>
        /// Событие "Активация" редактируемой строки
        /// </summary>
        private void DataGrid_StopList_MouseDoubleClick (object sender, MouseButtonEventArgs e)
        {
            if ((sender as DataGrid).SelectedItems.Count == 1)
            {
                // Edit mode, with true as the last argument, passes the selected row itself to the
                // dialog.
                newStItem item = new newStItem ((sender as DataGrid).SelectedItem as StopListModel, mainWindow._dataProvider, true);

                item.ShowDialog ();

                // The row is found by object identity in StopList. A filtered grid holds the same
                // row objects, so this works under a filter too; an index of -1 replaces nothing.
                int changeRow = mainWindow._dataProvider.StopList.IndexOf ((sender as DataGrid).SelectedItem as StopListModel);

                for (int i = 0; i < mainWindow._dataProvider.StopList.Count; i++)
                {
                    if (changeRow == i)
                    {
                        mainWindow._dataProvider.StopList[i] = item.stop;
                    }
                }

                update ();

                Config.cfg.SetLog ("Отредактирована строка в таблице стопов", this.mainWindow.ListBox_Logs,
                    this.GetType (),
                    MethodBase.GetCurrentMethod ());
            }
        }


        /// <summary>
        /// Копировать правой кнопкой мыши
        /// </summary>

        private void DataGrid_SL_MouseRightButtonUp (object sender, MouseButtonEventArgs e)
        {
            if ((sender as DataGrid).SelectedItems.Count == 1)
            {
                // index is the 1-based grid row shown in the prompt. sourceIndex is the row's
                // position in StopList, and the two differ once a filter is on.
                int index = (sender as DataGrid).SelectedIndex + 1;
                int sourceIndex = mainWindow._dataProvider.StopList.IndexOf ((sender as DataGrid).SelectedItem as StopListModel);

                DataGrid_SL.UnselectAll ();
                DialogYesNo diag = new DialogYesNo ("Вы действительно хотите скопировать строку " + index + "?", "Внимаение");
                if (diag.Result == MessageBoxResult.Yes)
                {
                    StopListModel alh;

                    if (sourceIndex >= 0)
                    {
                        // When the row is not in StopList (sourceIndex is -1), the first stop is
                        // cloned instead.
                        alh = (StopListModel)Config.cfg.DeepClone (mainWindow._dataProvider.StopList[sourceIndex]);
                    }
                    else
                    {
                        alh = (StopListModel)Config.cfg.DeepClone (mainWindow._dataProvider.StopList[0]);
                    }

                    // Copying a running row is refused with a message; only a stopped clone is
                    // appended.
                    if (!alh.IsStart)
                    {
                        mainWindow._dataProvider.StopList.Add (alh);
                    }
                    else
                    {
                        new DialogOkCancel ("Для продолжения копирования нужно остановить копируемю строку", "Ошибка");
                    }


                }
            }
        }

        /// <summary>
        /// Нажатие на кнопку "Копировать"
        /// </summary>
        private void Button_Copy_Click (object sender, RoutedEventArgs e)
        {
            // The same copy flow as the right-click handler, but it reads the selection from
            // DataGrid_SL rather than from the sender.
            if (DataGrid_SL.SelectedItems.Count == 1)
            {
                int index = DataGrid_SL.SelectedIndex + 1;
                int sourceIndex = mainWindow._dataProvider.StopList.IndexOf (DataGrid_SL.SelectedItem as StopListModel);

                DataGrid_SL.UnselectAll ();
                DialogYesNo diag = new DialogYesNo ("Вы действительно хотите скопировать строку " + index + "?", "Внимаение");
                if (diag.Result == MessageBoxResult.Yes)
                {
                    StopListModel alh;

                    if (sourceIndex >= 0)
                    {
                        alh = (StopListModel)Config.cfg.DeepClone (mainWindow._dataProvider.StopList[sourceIndex]);
                    }
                    else
                    {
                        alh = (StopListModel)Config.cfg.DeepClone (mainWindow._dataProvider.StopList[0]);
                    }

                    if (!alh.IsStart)
                    {
                        mainWindow._dataProvider.StopList.Add (alh);
                    }
                    else
                    {
                        new DialogOkCancel ("Для продолжения копирования нужно остановить копируемю строку", "Ошибка");
                    }


                }
            }
        }

        /// <summary>
        /// Нажатие на кнопку "Удалить"
        /// </summary>
        private void Button_Delete_Click (object sender, RoutedEventArgs e)
        {
            List<int> delItem = new List<int>();

            try
            {
                // Нажатие на кнопку "Удалить"
                for (int i = 0; i < mainWindow._dataProvider.StopList.Count; i++)
                {
                    if (((mainWindow._dataProvider.StopList[i])).Check)
                    {
                        mainWindow._dataProvider.StopList.RemoveAt (i);
                        i--;
                    }
                }

                // добавление заявок, из которых дальше будут формироваться комментарии

                for (var i = 0; i < mainWindow._dataProvider.StopLossOrderList.Count; i++)
                {

                    // A stop-loss order survives only if some remaining stop has the same client
                    // code and security. The indices of the other orders are collected first.
                    var isSeccode = false;
                    for (var j = 0; j < mainWindow._dataProvider.StopList.Count; j++)
                    { if (mainWindow._dataProvider.StopLossOrderList[i].ClientCode == mainWindow._dataProvider.StopList[j].ClientCode
                           && mainWindow._dataProvider.StopLossOrderList[i].Seccode == mainWindow._dataProvider.StopList[j].Seccode)
                       {
                           isSeccode = true;
                       }
                    }

                    if (!isSeccode)
                    {
                        delItem.Add(i);
                    }




                }

                // Removes from the highest index down so earlier removals don't shift the ones
                // still pending. Removing 2 and then 5 in ascending order would hit the order that
                // had moved into slot 5.
                for (var i = delItem.Count-1; i >= 0; i--)
                {
                    mainWindow._dataProvider.StopLossOrderList.RemoveAt(delItem[i]);
                }

            }
            catch (Exception)
            {
            }

            // Rebinding shows the full StopList again.
            update ();
        }

        /// <summary>
        /// Изменение состояния единого чекбокса
        /// </summary>
        private void CheckBox_Click (object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < mainWindow._dataProvider.StopList.Count; i++)
            {
                // Every row, including rows hidden by a filter, takes the header checkbox state.
                mainWindow._dataProvider.StopList[i].Check = (sender as CheckBox).IsChecked.Value;
            }
            update ();

        }



        /// <summary>
        /// Нажатие на кнопку остановитиь
        /// </summary>
        private void Button_Stop_Click (object sender, RoutedEventArgs e)
        {
            // Called once per click, before any row is touched and regardless of which rows are
            // checked.
            vers.RemoveAccountLicense (mainWindow, "SL");
            try
            {
                for (int i = 0; i < mainWindow._dataProvider.StopList.Count; i++)
                {
                    // Only checked rows stop. IsRun then no longer matches them, so LogicMethod
                    // leaves their positions alone.
                    if (mainWindow._dataProvider.StopList[i].Check)
                    {
                        mainWindow._dataProvider.StopList[i].IsStart = false;

                    }
                }

            }
            catch (Exception) { }
            update ();
        }



        /// <summary>
        /// Событие "Нажатие на кнопку "СТАРТ"
        /// </summary>
        private void Button_Start_Click (object sender, RoutedEventArgs e)
        {
            try
            {
                // A failed license check refuses the start. An exception from the check is
                // swallowed and the start goes ahead.
                if (!vers.CountAccountLicense (mainWindow, "SL"))
                {
                    new DialogOkCancel ("Количество запускаемых счетов больше, чем приобретено лицензий. Одна лицензия - один счет ММВБ и один счет ФОРТС", "Предупреждение");
                    return;
                }
            }
            catch
            {
                //Заглушка чтобы не выбрасывало ошибку, когда нажимали на опции, а еще не выбрали счёт
            }
            try
            {
                bool isSpecifracc = false;

                // Works on a snapshot of the checked rows. Each stopped row is started unless a
                // row with the same security, stop type, account and client code is already
                // running.
                var list = mainWindow._dataProvider.StopList.Where (n => n.Check == true).ToList ();
                for (int i = 0; i < list.Count; i++)
                {
                    if (!list[i].IsStart)
                    {
                        // Started rows change the shared objects, so this query sees them. With
                        // two checked, stopped rows that have identical keys, the first starts,
                        // the second is skipped, and one warning appears after the loop.
                        var items = mainWindow._dataProvider.StopList.Where (a => a.Seccode == list[i].Seccode &&
                                                                                                    a.TypeStop == list[i].TypeStop &&
                                                                                                    a.Account == list[i].Account &&
                                                                                                    a.ClientCode == list[i].ClientCode &&
                                                                                                    a.IsStart == true).ToList ();

                        if (items.Count != 0)
                        {
                            isSpecifracc = true;
                            continue;
                        }
                        else
                            list[i].IsStart = true;
                    }
                }
                if (isSpecifracc)
                {
                    new DialogMessage ("Несколько однаковых по типу, счету и бумаге стопов не могут быть запущены обновременно ", "Внимание!");


                }

            }
            catch (Exception) { }
        }

        private void DataGrid_SL_SelectionChanged (object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Срабатывает после выделения строки для изменения выделения чекбоксом 
        /// </summary>
        private void DataGrid_SL_MouseUp (object sender, MouseButtonEventArgs e)
        {
            // A mouse-up on a single selected row flips its Check flag and then reapplies the
            // current client-code filter.
            if ((sender as DataGrid).SelectedItems.Count == 1)
            {
                var selected = (sender as DataGrid).SelectedItem as StopListModel;

                var result = (selected.Check) ? false : true;

                selected.Check = result;

                GetFilterClientCode ();
            }



        }

        private void DataGrid_SL_CellEditEnding (object sender, DataGridCellEditEndingEventArgs e)
        {


        }

        /// <summary>
        /// Событие "Загрузка представления авторизации"
        /// </summary>
        private void StopViewLayout_Loaded (object sender, RoutedEventArgs e)
        {
            // An earlier timer is stopped first, so loading the view again doesn't leave two
            // timers firing.
            _dsUpdate?.Stop ();
            _dsUpdate = new DispatcherTimer ();

            _dsUpdate.Interval = Config.cfg.UpdateStoptableInterval;

            _dsUpdate.Start ();

            // Handlers run in the order they were added: LogicMethod first, then UpdataLines.
            _dsUpdate.Tick += LogicMethod;

            _dsUpdate.Tick += UpdataLines;

            SeccodeList = GetSeccodeList (mainWindow._dataProvider.CurrentList);

            DataGrid_SL.ItemsSource = mainWindow._dataProvider.StopList;
            cmbxFiltrAccount.ItemsSource = GetClientCodesForFilter ();
            // Selects the last entry of the sorted list, which raises SelectionChanged and so
            // applies the filter. With no trades the list holds only the placeholder, and index 0
            // shows every row.
            cmbxFiltrAccount.SelectedIndex = GetClientCodesForFilter ().Count - 1;
        }

        private void cmbxFiltrAccount_SelectionChanged (object sender, SelectionChangedEventArgs e)
        {
            GetFilterClientCode ();
        }

        /// <summary>
        /// Метод фильтрации по клиентскому счету 
        /// </summary>
        private void GetFilterClientCode ()
        {
            // Any value other than the placeholder shows a ToList snapshot of the matching rows.
            // Rows added later appear only once the filter is reapplied or update runs.
            if (cmbxFiltrAccount.SelectedItem.ToString () != "Фильтр не выбран")
            {
                DataGrid_SL.ItemsSource = mainWindow._dataProvider.StopList.Where (a => a.ClientCode == cmbxFiltrAccount.SelectedItem.ToString ()).ToList ();

            }
            else
            {
                DataGrid_SL.ItemsSource = mainWindow._dataProvider.StopList;
            }
        }

        /// <summary>
        /// Метод таймер для условий 
        /// </summary>
        public void LogicMethod (object sender, EventArgs args)
        {
            // Если все терминалы отключены
            var flagRun = false;

            // Start and Stop stay enabled only while at least one terminal is connected. With no
            // Terminals object, the buttons are disabled and no stop logic runs on this tick.
            if (mainWindow.Terminals == null)
            {
                flagRun = false;

            }
            else
            {
                if (mainWindow.Terminals.CountConnected () > 0)
                {
                    flagRun = true;
                }
                else
                {
                    flagRun = false;
                }
            }
            Button_Start.IsEnabled = flagRun;
            Button_Stop.IsEnabled = flagRun;

            if (flagRun)
            {
                // Share positions come first and futures positions are appended; each position is
                // then handled on its own.
                List<PositionModel> pm = GetCount (mainWindow._dataProvider.EmitentLimiteList);
                pm.AddRange (GetCount (mainWindow._dataProvider.FortsPositionsList));


                for (var j = 0; j < pm.Count; j++)
                {
                    //округления для формирования комментария убытка

                    _formate = Config.cfg.SetFormate (mainWindow._dataProvider.GetAccuraccy (pm[j].Seccode));

                   // Orders in Cancel status are dropped from StopLossOrderList before each
                   // position is handled.
                   Clear(mainWindow._dataProvider.StopLossOrderList);

                    //Проверяем входит ли наша торговая сессия
                    var work = new WorkingTimeClass (pm[j].Account);

                    // Nothing happens outside the account's working session, or when no running
                    // stop matches the position's security and account.
                    if (work.IsWork ())
                    {
                        var isRun = IsRun(pm[j]);

                        if (isRun)
                        {
                            // A non-zero count builds a StopsClass with the security's format
                            // string and calls Start. A flat position (Count 0) builds one without
                            // the format and calls Remove.
                            if (pm[j].Count != 0)
                            {
                                new StopsClass(pm[j], this.mainWindow, _formate).Start();
                            }
                            else
                            {
                                    new StopsClass(pm[j], mainWindow).Remove();                             
                            }
                        }
                    }

                }

            }
        }

        /// <summary>
        /// удаляем лишние заявки и заявки которые не нашли себе места
        /// </summary>
        private void Clear(List<StopOrderModel> list)
        {
            // The provider's list is replaced by a new filtered list rather than edited in place.
            mainWindow._dataProvider.StopLossOrderList = list.Where(a => a.Status != Config.cfg.Cancel).ToList();
        }

        //добавление сделки в список для того , чтобы запомнить последнюю сделку по каждой бумаге. 
        private List<DealModel> GetList (DealModel deal, List<DealModel> list)
        {
            // Overwrites every entry that has the deal's security, or appends the deal when none
            // matches, and returns the same list object. For example, a list holding a deal for
            // security A plus a new deal for A still has one A entry, now the new deal.
            bool flag = false;
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Seccode == deal.Seccode)
                {
                    flag = true;
                    list[i] = deal;
                }
            }

            if (!flag)
            {
                list.Add (deal);
            }

            return list;

        }

    }
}
