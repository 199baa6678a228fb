/*
 * Shows the table of Level2ViewModel rows and drives them. The rows are loaded from History at
 * start-up. A 50 ms DispatcherTimer then refreshes each row's account, position, price and stop
 * order from _main._dataProvider, and calls Run on running rows and Stop on the rest. Buttons and
 * grid clicks add a row through RowSettingView, copy or edit a selected row through Clone, delete
 * a row, and toggle isRun. Start, Stop and Delete write the table back through History.Save.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using LevelTwo.Config;
using LevelTwo.ViewModels;
using RiskMan;
using RiskMan.Views.Dialogs;

namespace LevelTwo.Views
{
    /// <summary>
    /// MainView.xaml
    /// </summary>
    public partial class MainView
    {
        #region ПОЛЯ ДАННЫХ
        private MainWindow _main;

        /// <summary>
        /// InitializationContent replaces this with History.Load, so the initial empty collection
        /// lasts only until then.
        /// </summary>
        internal ObservableCollection<Level2ViewModel> TableItems = new ObservableCollection<Level2ViewModel>();

        private DispatcherTimer timer = new DispatcherTimer();
        #endregion

        #region КОНСТРУКТОРЫ
        /// <summary>
        /// Конструктор главного окна
        /// </summary>
        public MainView(MainWindow _main)
        {
            InitializeComponent();
            this._main = _main;
            // The timer starts before the rows are loaded. A DispatcherTimer's Tick runs on this
            // same UI thread, though, so the first Logic call cannot happen before the constructor
            // returns.
            InitializationContent();
            // Binds the loaded rows to the grid right away instead of waiting for the first tick.
            update();
        }
        #endregion

        #region ОБРАБОТЧИКИ СОБЫТИЙ
        /// <summary>
        /// Логика приложения
        /// </summary>
        private void Logic(object sender, EventArgs args)
        {
            // The refresh comes first so that Run sees this tick's position, price and stop state.
            update();
            for (int i = 0; i < TableItems.Count; i++)
            {
                if (TableItems[i].isRun)
                {
                    TableItems[i].Run(_main);
                }
                else {
                    TableItems[i].Stop(_main);
                }
              
            }
        }
        #endregion

        #region ПРОЧИЕ МЕТОДЫ
        public void update() {
            // With no rows, ItemsSource is left as it was; a first row added later is bound on the
            // next timer tick.
            if (TableItems!=null && TableItems.Count!=0)
             {
                for (int i = 0; i < TableItems.Count; i++)
                {
                    // Account is derived again from ClientCode on every refresh, overwriting the
                    // value the settings dialog stored.
                    TableItems[i].Account = _main._dataProvider.GetAccount(TableItems[i].ClientCode);
                    TableItems[i].CurrentPos = _main._dataProvider.GetCurPosition(TableItems[i].Seccode, TableItems[i].Account, TableItems[i].ClientCode);
                    TableItems[i].CurrentPrice = _main._dataProvider.GetLastPrice(TableItems[i].Seccode);
                    // The stop model is replaced by the provider's view of it. This is where the
                    // Status, Number and Count that Run checks come from.
                    TableItems[i].LogicStop = _main._dataProvider.GetData(TableItems[i].LogicStop);
                }
                DataGrid_Level2.ItemsSource = TableItems;
            }
        }
        #endregion

        #region МЕТОДЫ-ДЕЙСТВИЕ
        /// <summary>
        /// Инициализация контента
        /// </summary>
        private void InitializationContent()
        {
            // At 50 ms, Logic runs about twenty times a second, and each run calls the data
            // provider for every row.
            timer.Interval = TimeSpan.FromMilliseconds(50);
            timer.Tick += Logic;
            timer.Start();
            TableItems = History.Load(); 
        }
        #endregion

        #region ОБРАБОТЧКИ КНОПОК
        /// <summary>
        /// Добавить ячейку
        /// </summary>
        private void Button_AddRow_Click(object sender, RoutedEventArgs e)
        {

            var level2 = new Level2ViewModel();
            var levelSettingView = new RowSettingView(_main, level2)
                {
                    Title = "Настройки",
                    Topmost = true
                };
            levelSettingView.ShowDialog();
            // The dialog edits this object in place. isRun is forced to false so a new row never
            // runs before Start is pressed.
            level2.isRun = false;
            // Only an accepted dialog adds the row. Cancel leaves DialogResult unset, and the
            // object is dropped.
            if (levelSettingView.DialogResult == true)
            {
               TableItems.Add(level2);
            }
        }

        /// <summary>
        /// Копирование выбранной ячейки
        /// </summary>
        private void Button_Copy_Click(object sender, RoutedEventArgs e)
        {
            if (DataGrid_Level2.SelectedItems.Count != 1)
            {
                new DialogOkCancel("Выдерите одну строку", "Ошибка");
                return;
            }

            var resultDialog = new DialogYesNo("Скопировать настройки " + (DataGrid_Level2.SelectedIndex + 1) + " строки?", "Внимание");
            if (resultDialog.Result == MessageBoxResult.Yes)
            {
                // The clone keeps the source's settings, including isRun, so copying a running row
                // adds a running row; its Status starts at START.
                var level2 = (Level2ViewModel)((Level2ViewModel)DataGrid_Level2.SelectedItem).Clone();
                TableItems.Add(level2);
                DataGrid_Level2.UnselectAll();
            }
            DataGrid_Level2.UnselectAll();

        }

        /// <summary>
        /// Копия
        /// </summary>
        private void DataGrid_Level2_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (DataGrid_Level2.SelectedItems.Count != 1)
            {
                new DialogOkCancel("Выдерите одну строку", "Ошибка");
                return;
            }

            // Right-click performs the same copy as Button_Copy_Click, without the extra
            // UnselectAll inside the branch.
            var resultDialog = new DialogYesNo("Скопировать настройки " + (DataGrid_Level2.SelectedIndex + 1) + " строки?", "Внимание");
            if (resultDialog.Result == MessageBoxResult.Yes)
            {
                var level2 = (Level2ViewModel)((Level2ViewModel)DataGrid_Level2.SelectedItem).Clone();
                TableItems.Add(level2);
            }
            DataGrid_Level2.UnselectAll();
        }

        /// <summary>
        /// Двойной клик
        /// </summary>
        private void DataGrid_Level2_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (DataGrid_Level2.SelectedItems.Count != 1)
            {
                new DialogOkCancel("Выдерите одну строку", "Ошибка");
                return;
            }

            var resultDialog = new DialogYesNo("Редактировать настройки " + (DataGrid_Level2.SelectedIndex + 1) + " строки?", "Внимание");
            if (resultDialog.Result == MessageBoxResult.Yes)
            {
                // A clone is edited rather than the row itself. After the dialog closes, the clone
                // takes the selected row's place, starting with Status START and an empty
                // LogicStop.
                var level2 = ((Level2ViewModel)DataGrid_Level2.SelectedItem).Clone() as Level2ViewModel;
                var changelevelSettingView = new RowSettingView(_main, level2);
                changelevelSettingView.ShowDialog();
                TableItems[DataGrid_Level2.SelectedIndex] = level2;

                DataGrid_Level2.ItemsSource = TableItems;
            }
            DataGrid_Level2.UnselectAll();
        }

        /// <summary>
        /// Удалить
        /// </summary>
        private void Button_Delete_Click(object sender, RoutedEventArgs e)
        {
            // The table is saved before anything changes and again after the removal.
            History.Save(TableItems);
            if (DataGrid_Level2.SelectedItems.Count == 1)
            {
                var resultDialog = new DialogYesNo("Хотите удалить " + (DataGrid_Level2.SelectedIndex + 1) + " строку?", "Ошибка");
                if (resultDialog.Result == MessageBoxResult.Yes)
                {
                    TableItems.RemoveAt(DataGrid_Level2.SelectedIndex);
                    History.Save(TableItems);
                }
            }
            else
            {
                new DialogOkCancel("Выберите строку", "Ошибка");
            }
        }

        /// <summary>
        /// Стоп
        /// </summary>
        private void Button_Stop_Click(object sender, RoutedEventArgs e)
        {
            // The table is saved before isRun changes, so the file holds the state from before
            // this click.
            History.Save(TableItems);
            if (DataGrid_Level2.SelectedItems.Count == 1)
            {
               TableItems[DataGrid_Level2.SelectedIndex].isRun = false;
            }
        }

        /// <summary>
        /// Старт
        /// </summary>
        private void Button_Start_Click(object sender, RoutedEventArgs e)
        {
            History.Save(TableItems);
            if (DataGrid_Level2.SelectedItems.Count == 1)
            {
                TableItems[DataGrid_Level2.SelectedIndex].isRun = true;
                // Resetting Status sends the row back through Run's initial stop placement on the
                // next tick.
                TableItems[DataGrid_Level2.SelectedIndex].Status = WorkStatus.START;
            }
        }
        #endregion
    }
}
