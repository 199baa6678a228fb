/*
 * Manages the investor risk-settings grid in a dockable document. The rows are the data provider's
 * RMInvestorItems collection, held in _list, so adding, editing or removing here changes the
 * shared collection. Run subscribes each checked item's Terminals_OnTerminalsTransaction handler
 * to the terminals' transaction event and sets Run, after a license count check. Stop releases the
 * license and unsubscribes checked items. Clicks on rows and on the header checkbox set Check,
 * which marks the rows the buttons act on, and each handler ends by rebinding both grids through
 * update.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Collections.ObjectModel;
using RiskMan.DataClass.Models;
using TheControllerRisk.Settings;

using RiskMan.DataClass;
using RiskMan.Views.RMInvestor;
using System.Windows.Threading;
using RiskMan.Views.Dialogs;
using RiskMan.Providers.QuikIO;
using AvalonDock;
using Microsoft.Win32;

using System.Xml.Serialization;
using System.Windows.Media.Animation;

namespace RiskMan.Views.RMInvestor
{
    /// <summary>
    /// Логика взаимодействия для RMInvestor.xaml
    /// </summary>
  
    public partial class RMInvestor : DocumentContent
    {
        InvestorsLogic _logic = new InvestorsLogic();
        Data _data;
        /// <summary>
        /// Set before InitializeComponent, so it always points at the most recently constructed
        /// panel.
        /// </summary>
        public static RMInvestor stRMInvestor;
        ObservableCollection<SettingsInvestor> _list;
        MainWindow mainWindow;
        VerificationLicense vers = new VerificationLicense();

        public RMInvestor()
        {
            stRMInvestor = this;
            InitializeComponent();
     
            this.mainWindow = MainWindow.StaticRiskMan;
            _data = MainWindow.StaticRiskMan._dataProvider;
            _list = MainWindow.StaticRiskMan._dataProvider.RMInvestorItems;
            // Enables Run and Stop only from the terminal state at construction; the returned flag
            // is not used here.
            CheckConnect();
            update();
        }
        #region выгрузка подключений
        private void buttonUnrun_Click(object sender, RoutedEventArgs e)
        {
            // The license release is called once, before the loop, whether or not any row is
            // checked.
            vers.RemoveAccountLicense(this.mainWindow, "RMinvestor");
            for (int i = 0; i < _list.Count; i++)
            {
                if (_list[i].Check == true)
                {
                    _list[i].Run = false;
                    // A new delegate for the same method and target compares equal to the
                    // subscribed one, so -= removes the existing subscription.
                    MainWindow.StaticRiskMan.Terminals.OnTerminalsTransaction -= new QuiksTransEventHandler(_list[i].Terminals_OnTerminalsTransaction);

                }

            }
            update();
        }
        #endregion
        #region Выполнение подключения
        private void buttonRun_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // If the check reports too few licenses, a dialog is shown and no item is started.
                if (!vers.CountAccountLicense(this.mainWindow, "RMinvestor"))
                {
                    new DialogOkCancel("Количество запускаемых счетов больше, чем приобретено лицензий. Одна лицензия - один счет ММВБ и один счет ФОРТС", "Предупреждение");
                    return;
                }
            }
            catch
            {
            }
            for (int i = 0; i < _list.Count; i++)
            {
                if (_list[i].Check == true)
                {
                    // Removing before adding keeps at most one subscription per item: two Run
                    // clicks give remove (none), add, then remove, add, leaving one handler.
                    MainWindow.StaticRiskMan.Terminals.OnTerminalsTransaction -= new QuiksTransEventHandler(_list[i].Terminals_OnTerminalsTransaction);
                    MainWindow.StaticRiskMan.Terminals.OnTerminalsTransaction += new QuiksTransEventHandler(_list[i].Terminals_OnTerminalsTransaction);
                    _list[i].Run = true;
                }

            }
            update();
        }
        #endregion
        #region Добавление
        private void buttonAdd_Click(object sender, RoutedEventArgs e)
        {
            SettingsInvestor item=null;
                      
            // Passes a null item and false to the static Show; this handler only rebinds
            // afterwards.
            ViewAddRMInvestorItem.Show(item, false);
            update();
        }
        #endregion
        #region Редактирование
        private void buttonEdit_Click(object sender, RoutedEventArgs e)
        {
            if (dataGridRMInvestor.SelectedItems.Count == 1)
            {

                SettingsInvestor item = dataGridRMInvestor.SelectedItem as SettingsInvestor;

                ViewAddRMInvestorItem AddRMInvestorItem = new ViewAddRMInvestorItem(item, true);
                // SelectedIndex is used as an index into _list because the grid is bound to the
                // same collection; the row is replaced only when the dialog result is OK.
                if (AddRMInvestorItem.Result == System.Windows.Forms.DialogResult.OK) _list[dataGridRMInvestor.SelectedIndex] = AddRMInvestorItem.ResultItem;
                update();

            }
            else
            {

            }
        }
        #endregion
        #region двойной щелчок по элементу таблицы
        private void dataGridRMInvestor_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {


            if (dataGridRMInvestor.SelectedItems.Count == 1)
            {

                SettingsInvestor item = dataGridRMInvestor.SelectedItem as SettingsInvestor;

                ViewAddRMInvestorItem AddRMInvestorItem = new ViewAddRMInvestorItem(item, true);
                if (AddRMInvestorItem.Result == System.Windows.Forms.DialogResult.OK) _list[dataGridRMInvestor.SelectedIndex] = AddRMInvestorItem.ResultItem;
                update();

            }
            else
            {

            }

        }
        #endregion
        #region Удаление
        private void buttonDelete_Click(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < _list.Count; i++)
            {
                if (_list[i].Check == true)
                {
                    // The null check lets checked rows be deleted even when no terminals object
                    // exists.
                    if (MainWindow.StaticRiskMan.Terminals != null)
                        MainWindow.StaticRiskMan.Terminals.OnTerminalsTransaction -= new QuiksTransEventHandler(_list[i].Terminals_OnTerminalsTransaction);
                    _list.RemoveAt(i);
                    // Steps back after RemoveAt so the next item, now shifted into slot i, is
                    // checked: with two checked rows, removing row 0 moves the second to 0, i
                    // becomes -1, then 0 again.
                    i--;
                }
            }
            update();
        }
        #endregion
        #region Мышь вверх
        private void dataGridRMInvestor_MouseUp(object sender, MouseButtonEventArgs e)
        {
            for (int i = 0; i < dataGridRMInvestor.SelectedItems.Count; i++)
            {

                // Flips Check for every selected row, so clicking an already checked selection
                // unchecks it.
                if ((dataGridRMInvestor.SelectedItems[i] as SettingsInvestor).Check == false) (dataGridRMInvestor.SelectedItems[i] as SettingsInvestor).Check = true;
                else (dataGridRMInvestor.SelectedItems[i] as SettingsInvestor).Check = false;
            }
            update();
        }
        #endregion
        #region Обновить таблице

        /// <summary>
        /// Both grids are bound to the same provider collection, so a row shows identically in
        /// each.
        /// </summary>
        public void update()
        {
            dataGridRMInvestor.ItemsSource = MainWindow.StaticRiskMan._dataProvider.RMInvestorItems;
            dataGridActive.ItemsSource = MainWindow.StaticRiskMan._dataProvider.RMInvestorItems;
        }
        #endregion
        #region Проверка наличие терминалов
        public bool CheckConnect()
        {
            bool isTerminals = false;
            if (MainWindow.StaticRiskMan.Terminals == null) isTerminals = false;
            else
            {
                // Run and Stop are enabled only when at least one terminal reports a connection.
                if (MainWindow.StaticRiskMan.Terminals.CountConnected() > 0) isTerminals = true;
                else isTerminals = false;
            }
            buttonRun.IsEnabled = isTerminals;
            buttonUnrun.IsEnabled = isTerminals;
            return isTerminals;
        }
        #endregion
        #region Выделение всех строк
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            bool check = false;
            // IsChecked is a nullable bool; an indeterminate (null) state counts as unchecked, so
            // every row is cleared.
            if ((sender as CheckBox).IsChecked == true) check = true;
            for (int i = 0; i < _list.Count;i++ )
            {
               _list[i].Check = check;
            }
            update();

        }
        #endregion 
    }
}
