/*
 * Lets the user maintain the list of QuikItem entries held by the main window's data provider,
 * which is shown in DtgdQuikItems. Adding and editing go through the newQuikView dialog and write
 * the result back into T2QItems. Copying duplicates the selected item and appends "0" to its name
 * until the name is unused. Deleting removes the item at the selected index. Every action edits
 * the shared T2QItems collection directly and relies on the grid's row order matching the
 * collection's order.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RiskMan.DataClass.Models;
using RiskMan.Views.Dialogs;

namespace RiskMan.Config
{
    /// <summary>
    /// Логика взаимодействия для TerminalsSettings.xaml
    /// </summary>
    public partial class TerminalsSettings
    {
        private MainWindow _mainWindow;

        public TerminalsSettings()
        {
            try
            {
                // MainWindow.StaticRiskMan must already be set; the grid is bound to its
                // provider's collection, so edits here change the main window's data.
                _mainWindow = MainWindow.StaticRiskMan;

                InitializeComponent();

                DtgdQuikItems.ItemsSource = _mainWindow._dataProvider.T2QItems;
            }
            catch (Exception ex)
            {
                // Construction errors are logged to the main window's log list box with this type
                // and method, and the window opens without a bound grid.
                cfg.SetLog(ex.Message , MainWindow.StaticRiskMan.ListBox_Logs , GetType() ,System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        private void BtnAddRow_Click(object sender, RoutedEventArgs e)
        {
            // The dialog starts from a blank item with an empty trade list; false selects add
            // mode, where the double-click handler passes true for editing.
            newQuikView newQuikView = new newQuikView(false, new QuikItem { TradeList = new ObservableCollection<Trade>() }, _mainWindow._dataProvider);
            newQuikView.ShowDialog();
            if (newQuikView.DialogResult == true)
            {
                // Only a confirmed dialog with a non-null result adds a row. A new QuikItem built
                // from the result's four fields is passed through cfg.DeepClone, and the cast
                // result is appended.
                if (newQuikView.tmpQuik != null)
                    _mainWindow._dataProvider.T2QItems.Add((QuikItem)RiskMan.Config.cfg.DeepClone(new QuikItem { Name = newQuikView.tmpQuik.Name, Path = newQuikView.tmpQuik.Path, TradeList = newQuikView.tmpQuik.TradeList, Comments = newQuikView.tmpQuik.Comments }));
                // The grid is rebound and refreshed so the new row appears, then made read-only
                // again.
                DtgdQuikItems.IsReadOnly = false;
                DtgdQuikItems.ItemsSource = _mainWindow._dataProvider.T2QItems;
                DtgdQuikItems.Items.Refresh();
                DtgdQuikItems.IsReadOnly = true;
            }
        }

        private void DataGrid_QuikItems_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if ((sender as DataGrid).SelectedItems.Count == 1)
            {
                newQuikView newQuikView = new newQuikView(true, (sender as DataGrid).SelectedItem as QuikItem, _mainWindow._dataProvider);
                newQuikView.ShowDialog();
                // Whenever the dialog leaves a non-null tmpQuik, the row at the grid's
                // SelectedIndex is replaced by a new QuikItem built from its fields.
                if (newQuikView.tmpQuik != null)
                    _mainWindow._dataProvider.T2QItems[((DataGrid)sender).SelectedIndex] = new QuikItem { Name = newQuikView.tmpQuik.Name, Path = newQuikView.tmpQuik.Path, Comments = newQuikView.tmpQuik.Comments, TradeList = newQuikView.tmpQuik.TradeList };

                DtgdQuikItems.ItemsSource = _mainWindow._dataProvider.T2QItems;
            }
        }

        private void DataGrid_QuikItems_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if ((sender as DataGrid).SelectedItems.Count == 1)
            {
                // index is one-based for the prompt text; index - 1 gets back the collection
                // position, clamped at 0.
                int index = (sender as DataGrid).SelectedIndex + 1;
                DtgdQuikItems.UnselectAll();
                if (new DialogYesNo("Вы действительно хотите скопировать строку " + index + "?", "Внимаение").Result == MessageBoxResult.Yes)
                {
                    QuikItem temp = (QuikItem)RiskMan.Config.cfg.DeepClone(_mainWindow._dataProvider.T2QItems[index - 1 < 0 ? 0 : index - 1]);
                    string name = temp.Name;
                    // On any name match, "0" is appended and i is reset, so the search continues
                    // until a full pass finds no match. For example, "A" with "A" and "A0" already
                    // present becomes "A00".
                    for (int i = 0; i < 10; i++)
                    {
                        bool InsertIsOk = false;
                        for (int j = 0; j < _mainWindow._dataProvider.T2QItems.Count; j++)
                        {
                            if (_mainWindow._dataProvider.T2QItems[j].Name == name)
                            {
                                name += "0"; i = 0; InsertIsOk = true; break;
                            }
                        }
                        if (!InsertIsOk) break;
                    }
                    temp.Name = name;
                    // The copy is appended at the end of T2QItems, not next to the original.
                    _mainWindow._dataProvider.T2QItems.Add(temp);
                }
            }
        }

        /// <summary>
        /// Does the same as the right-click copy, but acts on DtgdQuikItems directly rather than on
        /// the event sender.
        /// </summary>
        private void BtnCopy_Click(object sender, RoutedEventArgs e)
        {
            if (DtgdQuikItems.SelectedItems.Count == 1)
            {
                int index = DtgdQuikItems.SelectedIndex + 1;
                DtgdQuikItems.UnselectAll();
                if (new DialogYesNo("Вы действительно хотите скопировать строку " + index + "?", "Внимаение").Result == MessageBoxResult.Yes)
                {
                    QuikItem temp = (QuikItem)RiskMan.Config.cfg.DeepClone(_mainWindow._dataProvider.T2QItems[index - 1 < 0 ? 0 : index - 1]);
                    string name = temp.Name;
                    for (int i = 0; i < 10; i++)
                    {
                        bool InsertIsOk = false;
                        for (int j = 0; j < _mainWindow._dataProvider.T2QItems.Count; j++)
                        {
                            if (_mainWindow._dataProvider.T2QItems[j].Name == name)
                            {
                                name += "0"; i = 0; InsertIsOk = true; break;
                            }
                        }
                        if (!InsertIsOk) break;
                    }
                    temp.Name = name;
                    _mainWindow._dataProvider.T2QItems.Add(temp);
                }
            }
        }

        private void BtnDel_Click(object sender, RoutedEventArgs e)
        {
            if (DtgdQuikItems.SelectedItems.Count == 1)
            {
                // Removes the row without a confirmation prompt. The index is the grid's, so the
                // grid's order must match T2QItems.
                _mainWindow._dataProvider.T2QItems.RemoveAt(DtgdQuikItems.SelectedIndex);
            }
            DtgdQuikItems.ItemsSource = _mainWindow._dataProvider.T2QItems;
        }

    }
}
