/*
 * Window for editing the view's CodeItems list of order settings per account, client code and
 * security. The client combo lists "Account|ClientCode" strings built from the data provider's
 * trades, and the security combo lists its security codes. Fill turns the form back into a
 * CodeSettingsItem. Add appends a filled item, Edit replaces the selected row with a newly filled
 * item, and Delete removes the selected row. Selecting a row copies its values back into the form,
 * and each button refreshes the grid whether or not the list changed.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ScalpIxmevio.Models;

namespace Scalp
{
    /// <summary>
    /// Строки настроек панели: код клиента и инструмент из данных QUIK, отступы и спреды
    /// </summary>
    public partial class ScalpSetting : Window
    {
        private readonly ScalpView _view;

        public ScalpSetting(ScalpView view)
        {
            InitializeComponent();
            _view = view;
            var data = view.mainWindow._dataProvider;
            // Fill splits this text on '|' and takes parts 0 and 1, and the selection handler
            // rebuilds it the same way, so all three must keep this format in step.
            ComboBox_ClientCode.ItemsSource = data.GetTradeList().Select(t => t.Account + "|" + t.ClientCode).ToList();
            ComboBox_Seccode.ItemsSource = data.GetSeccodeList();
            DataGrid_Codes.ItemsSource = _view.CodeItems;
        }

        private bool Fill(CodeSettingsItem item)
        {
            // Both selections are required before anything is written into the item.
            if (ComboBox_ClientCode.SelectedItem == null || ComboBox_Seccode.SelectedItem == null)
            {
                MessageBox.Show("Выберите код клиента и инструмент", Title);
                return false;
            }
            try
            {
                var trade = ComboBox_ClientCode.SelectedItem.ToString().Split('|');
                // Fields are assigned in order, so a number that fails to parse leaves the item
                // partly filled. Callers use the item only when this returns true.
                item.Name = TextBox_Name.Text;
                item.Account = trade[0];
                item.ClientCode = trade[1];
                item.Seccode = ComboBox_Seccode.SelectedItem.ToString();
                item.OrderOtst = Settings.cfg.ToDoubleFormControls(TextBox_OrderOtst.Text);
                item.Spread = Settings.cfg.ToDoubleFormControls(TextBox_Spread.Text);
                item.TakeOtst = Settings.cfg.ToDoubleFormControls(TextBox_TakeOtst.Text);
                item.SLOtst = Settings.cfg.ToDoubleFormControls(TextBox_SLOtst.Text);
                item.SlSpread = Settings.cfg.ToDoubleFormControls(TextBox_SlSpread.Text);
                item.SSLOtst = Settings.cfg.ToDoubleFormControls(TextBox_SSLOtst.Text);
                item.SSLSpread = Settings.cfg.ToDoubleFormControls(TextBox_SSLSpread.Text);
                return true;
            }
            catch (FormatException)
            {
                // Any FormatException from the seven numeric boxes ends here, and the item is not
                // stored.
                MessageBox.Show("Отступы и спреды - числа", Title);
                return false;
            }
        }

        private void Button_Add_Click(object sender, RoutedEventArgs e)
        {
            var item = new CodeSettingsItem();
            // Nothing is added when the form fails validation.
            if (Fill(item))
                _view.CodeItems.Add(item);
            DataGrid_Codes.Items.Refresh();
        }

        private void Button_Edit_Click(object sender, RoutedEventArgs e)
        {
            // A fresh item replaces the selected one rather than changing it, so a failed Fill
            // leaves the stored row untouched.
            var item = new CodeSettingsItem();
            if (DataGrid_Codes.SelectedItem is CodeSettingsItem && Fill(item))
                _view.CodeItems[_view.CodeItems.IndexOf((CodeSettingsItem)DataGrid_Codes.SelectedItem)] = item;
            DataGrid_Codes.Items.Refresh();
        }

        private void Button_Del_Click(object sender, RoutedEventArgs e)
        {
            // Only a CodeSettingsItem is removed; a null selection or any other object is ignored.
            if (DataGrid_Codes.SelectedItem is CodeSettingsItem)
                _view.CodeItems.Remove((CodeSettingsItem)DataGrid_Codes.SelectedItem);
            DataGrid_Codes.Items.Refresh();
        }

        private void DataGrid_Codes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var item = DataGrid_Codes.SelectedItem as CodeSettingsItem;
            if (item == null)
                return;
            TextBox_Name.Text = item.Name;
            // String equality lets this rebuilt text match the combo's entry, so a pair no longer
            // offered by the trade list cannot be selected here.
            ComboBox_ClientCode.SelectedItem = item.Account + "|" + item.ClientCode;
            ComboBox_Seccode.SelectedItem = item.Seccode;
            TextBox_OrderOtst.Text = item.OrderOtst.ToString();
            TextBox_Spread.Text = item.Spread.ToString();
            TextBox_TakeOtst.Text = item.TakeOtst.ToString();
            TextBox_SLOtst.Text = item.SLOtst.ToString();
            TextBox_SlSpread.Text = item.SlSpread.ToString();
            TextBox_SSLOtst.Text = item.SSLOtst.ToString();
            TextBox_SSLSpread.Text = item.SSLSpread.ToString();
        }
    }
}
