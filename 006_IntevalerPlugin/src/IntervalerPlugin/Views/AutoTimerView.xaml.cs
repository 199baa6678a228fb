/*
 * Shows the interval robot's table and drives it. Rows are loaded from XML on construction, then
 * added, edited, deleted or toggled through grid buttons and a settings dialog. TableItems feeds
 * the grid, while LogicItems holds per-row execution state matched to rows by the key Account,
 * ClientCode and Seccode. Both lists are written to XML each time a row is started. A half-second
 * timer pairs every row with its logic items and starts or stops them.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using AvalonDock;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Input;
using System.Collections.Generic;

using RiskMan.Models;

using IntervalerPlugin.Logic;
using IntervalerPlugin.Model;
using RiskMan.DataClass;
using RiskMan.Views.Dialogs;
using RiskMan;
using IntervalerPlugin;

namespace IntervalerPlugin
{
    public partial class AutoTimerView : DocumentContent
    {
        /// <summary>
        /// Grid source; the constructor replaces it with the loaded collection, so this initial
        /// value is discarded.
        /// </summary>
        ObservableCollection<TableItem> TableItems = new ObservableCollection<TableItem>();

        /// <summary>
        /// Execution state per row, kept alongside TableItems by the same three-field key.
        /// </summary>
        List<LogicItem> LogicItems = new List<LogicItem>();

        DispatcherTimer _timer = new DispatcherTimer();

        private MainWindow _main;

        public AutoTimerView(MainWindow _main)
        {

            // Loading happens before InitializeComponent. A missing or unreadable file yields an
            // empty collection rather than null, and loaded rows come back with IsRun false.
            TableItems = XMLHistory.GetXmlData(XMLHistory.FILENAME_TABLEITEMS) as ObservableCollection<TableItem>;
            LogicItems = XMLHistory.GetXmlData(XMLHistory.FILENAME_LOGICITEMS) as List<LogicItem>;

            InitializeComponent();

            this._main = _main;

            _timer.Interval = TimeSpan.FromMilliseconds(500); // срабатывает каждые пол секунды
            _timer.Tick += new EventHandler(_timer_Tick);
            // The timer starts at once, so ticks run even while no row is running; each
            // not-running row then only gets Stop calls.
            _timer.Start();
            Update();
        }

        private void Update()
        {
            // Reassigns the same collection; the grid also follows adds, removes and replacements
            // through ObservableCollection notifications.
            dataGrid1.ItemsSource = TableItems;
        }

        //удаление строки
        private void Button_DelRow_Click(object sender, RoutedEventArgs e)
        {
            if (dataGrid1.SelectedIndex >= 0)
            {
                var row = TableItems[dataGrid1.SelectedIndex];
                // Logic items are removed first, while the selected row can still be read; every
                // logic item sharing the row's key is removed.
                LogicItems.RemoveAll(a => a.Account == row.Account && a.ClientCode == row.ClientCode && a.Seccode == row.Seccode);
                TableItems.RemoveAt(dataGrid1.SelectedIndex);
            }
            Update();
        }


        //запуск/остановка строки
        private void Button_RunRow_Click(object sender, RoutedEventArgs e)
        {

            if (dataGrid1.SelectedIndex >= 0)
            {
                if (TableItems[dataGrid1.SelectedIndex].IsRun == false)
                {

                    // Saving happens only on the start transition, so the files reflect the table
                    // as it was when a row was last launched; stopping does not save.
                    XMLHistory.SetXmlData(XMLHistory.FILENAME_TABLEITEMS, TableItems);
                    XMLHistory.SetXmlData(XMLHistory.FILENAME_LOGICITEMS, LogicItems);


                    // The clicked button's style is swapped between the two rocket styles to match
                    // the new state.
                    TableItems[dataGrid1.SelectedIndex].IsRun = true;
                    ((Button)sender).Style = (Style)Resources["RoketStop_ButtonStyle"];
                }
                else
                {
                    TableItems[dataGrid1.SelectedIndex].IsRun = false;
                    ((Button)sender).Style = (Style)Resources["Roket_ButtonStyle"];
                }
            }
            Update();
        }

        //добавление/обновление строки row
        private void Button_AddRow_Click(object sender, RoutedEventArgs e)
        {
            // A fresh TableItem goes into the dialog, so cancelling leaves the table untouched.
            ViewSettings view = new ViewSettings(new TableItem(), _main);
            view.ShowDialog();

            if (view.DialogResult == true)
            {
                bool isChange = false; // флаг добавления строки или обновления
                for (int i = 0; i < TableItems.Count; i++)
                {
                    // A key match replaces the row instead of adding a duplicate. For example,
                    // adding account A, client C, security S twice leaves one row holding the
                    // second settings.
                    if (TableItems[i].Account == view.tableItem.Account && TableItems[i].ClientCode == view.tableItem.ClientCode && TableItems[i].Seccode == view.tableItem.Seccode)
                    {
                        TableItems[i] = view.tableItem;
                        isChange = true;
                    }
                }
                if (!isChange) TableItems.Add(view.tableItem);


                isChange = false; // флаг добавления строки или обновления
                for (int i = 0; i < LogicItems.Count; i++)
                {
                    if (LogicItems[i].Account == view.tableItem.Account && LogicItems[i].ClientCode == view.tableItem.ClientCode && LogicItems[i].Seccode == view.tableItem.Seccode)
                    {
                        // The logic item is rebuilt, not updated: CurrRow returns to 0, positions
                        // are emptied, and both times restart at StartTime.
                        LogicItems[i] = new LogicItem()
                        {
                            Account = view.tableItem.Account,
                            ClientCode = view.tableItem.ClientCode,
                            Seccode = view.tableItem.Seccode,
                            LastTime = view.tableItem.StartTime,
                            NextTime = view.tableItem.StartTime,

                            CurrRow = 0,
                            Positions = new List<RiskMan.Models.OrderModel>(),
                            Operations = GetOperation(view.tableItem.Mode)
                        };
                        isChange = true;
                    }
                }
                if (!isChange)

                    LogicItems.Add(new LogicItem()
                    {
                        Account = view.tableItem.Account,
                        ClientCode = view.tableItem.ClientCode,
                        Seccode = view.tableItem.Seccode,
                        LastTime = view.tableItem.StartTime,
                        NextTime = view.tableItem.StartTime,

                        CurrRow = 0,
                        Positions = new List<RiskMan.Models.OrderModel>(),
                        Operations = GetOperation(view.tableItem.Mode)
                    });

            }

            Update();
        }

        //парсинг "+B+S+B" в ['B','S','B']
        private List<char> GetOperation(string mode)
        {
            // Drops every '+' and keeps all other characters in order, so "B+S+S+B" becomes
            // ['B','S','S','B']; an empty mode gives an empty list.
            List<char> result = new List<char>();

            foreach (var a in mode)
            {
                if (a != '+') result.Add(a);
            }

            return result;
        }

        //показ окна редактирования строки
        private void dataGrid1_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (dataGrid1.SelectedIndex >= 0)
            {
                // The dialog edits the selected row object itself, so accepted values land on it
                // directly; the assignment below then puts the same object back.
                ViewSettings view = new ViewSettings(dataGrid1.SelectedItem as TableItem, _main);
                view.ShowDialog();

                if (view.DialogResult == true)
                {
                    // Replacement by grid index assumes the logic item at the same index belongs
                    // to this row.
                    LogicItems[dataGrid1.SelectedIndex] = new LogicItem()
                    {
                        Account = view.tableItem.Account,
                        ClientCode = view.tableItem.ClientCode,
                        Seccode = view.tableItem.Seccode,
                        CurrRow = 0,
                        LastTime = view.tableItem.StartTime,
                        NextTime = view.tableItem.StartTime,
                        Operations = GetOperation(view.tableItem.Mode),
                        Positions = new List<RiskMan.Models.OrderModel>()
                    };

                    TableItems[dataGrid1.SelectedIndex] = view.tableItem;
                }
                Update();
            }
            // The selection is cleared whether or not the dialog was accepted.
            dataGrid1.UnselectAll();
        }

        //особо не заморачивался проведением расчетов и прочих действий. Просто оставил стандартный таймер, циммул
        // действия. То есть идет запрос каждые пол секунды к алгоритму, тот проверяет и если нужно проводит
        // какие то попытки выставления заявки.
        public void _timer_Tick(object sender, EventArgs args)
        {
            // On each tick, every row is walked; for every logic item sharing the row's key, a new
            // LogicCalculate is built with the row, the logic item and the main window. It gets
            // Start if the row runs and Stop if not, and no calculator is kept between ticks.
            foreach (var a in TableItems)
            {
                if (a.IsRun)
                {
                    foreach (var b in LogicItems)
                    {
                        if (b.Account == a.Account && b.ClientCode == a.ClientCode && b.Seccode == a.Seccode)
                        {
                            new LogicCalculate(a, b, _main).Start();
                        }
                    }
                }
                else
                {
                    foreach (var b in LogicItems)
                    {
                        if (b.Account == a.Account && b.ClientCode == a.ClientCode && b.Seccode == a.Seccode)
                        {
                            new LogicCalculate(a, b, _main).Stop();
                        }
                    }
                }
            }
        }
    }
}
