/*
 * Modal dialog that edits one TableItem passed in by reference. The constructor fills the account
 * and security lists from Data and preselects the row's current values. Accept validates the
 * selections, parses the text boxes and writes every field back, then sets DialogResult; Cancel
 * closes without touching the numeric fields.
 */
using QuavaBex.Models;
using RiskMan.DataClass;
using RiskMan.DataClass.Models;
using RiskMan.Views.Dialogs;
using System;
using System.Linq;
using System.Windows;
using TheControllerRisk;
using TheControllerRisk.Settings;

namespace LevelSettings
{
    /// <summary>
    /// Логика взаимодействия для LevelSettings.xaml
    /// </summary>
    public partial class View : Window
    {
        public TableItem tabItem;
        private Data data;
        public View(QuavaBex.Models.TableItem tabItem, Data data)
        {
            InitializeComponent();
            this.tabItem = tabItem;
            this.data = data;

            var tradeList = data.GetTradeList();
            // Accounts are shown as "ClientCode_Account"; Accept splits this text back on '_' into
            // its two parts.
            ComboBox_ClientCode.ItemsSource = tradeList.Select(a => a.ClientCode+"_"+a.Account);
            var seccodeList = data.GetSeccodeList();
            ComboBox_Seccode.ItemsSource = seccodeList;

            int i = 0;
            // The scan does not stop at a match, so the last matching entry stays selected. With
            // no match, SelectedIndex keeps its default.
            foreach (var item in tradeList)
            {
                if (item.ClientCode +"_"+item.Account == tabItem.ClientCode+"_"+tabItem.Account)
                {
                    ComboBox_ClientCode.SelectedIndex = i;
                }
          
                i++;
            }
            i = 0;
            foreach (var item in seccodeList)
            {
                if (item ==tabItem.Seccode)
                {
                    ComboBox_Seccode.SelectedIndex = i;
                }
                i++;
            }
            i = 0;
            // Operation is matched on the ComboBoxItem content text, which is also what Accept
            // stores back.
            foreach (System.Windows.Controls.ComboBoxItem item in ComboBox_Operation.Items)
            {
                if (item.Content.ToString() == tabItem.Operation)
                {
                    ComboBox_Operation.SelectedIndex = i;
                }
                i++;
            }

            TextBox_Level.Text = tabItem.Level+"";
            TextBox_OtstCancel.Text = tabItem.OtstCancel + "";
            TextBox_Otstup.Text = tabItem.Otstup+"";
            TextBox_Volume.Text = tabItem.Volume + "";
            TextBox_Count.Text = tabItem.CountWorked + "";
            TextBox_PriceActivated.Text = tabItem.PriceActivated + "";
            TextBox_PricePerformed.Text = tabItem.PricePerformed + "";
            TextBox_TakeProfit.Text = tabItem.Profit + "";

        }

        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Missing account or security shows a message and keeps the dialog open without setting
        /// DialogResult.
        /// </summary>
        private void Button_Accept_Click(object sender, RoutedEventArgs e)
        {
            if (ComboBox_ClientCode.SelectedIndex >= 0)
            {
                tabItem.ClientCode = ComboBox_ClientCode.SelectedValue.ToString().Split('_')[0];
                tabItem.Account = ComboBox_ClientCode.SelectedValue.ToString().Split('_')[1];
            }
            else
            {
                new DialogOkCancel("Выберите корректный счет", "Ошибка ввода данных");
                return;
            }
            if (ComboBox_Seccode.SelectedIndex >= 0)
            {
                tabItem.Seccode = ComboBox_Seccode.SelectedValue.ToString();
            }
            else
            {
                new DialogOkCancel("Выберите инструмент", "Ошибка ввода данных");
                return;
            }
            try
            {
                tabItem.Level = Config.ToDoubleFormControls(TextBox_Level.Text);
                tabItem.OtstCancel = Config.ToDoubleFormControls(TextBox_OtstCancel.Text);
                tabItem.Otstup = Config.ToDoubleFormControls(TextBox_Otstup.Text);
                tabItem.Operation = ComboBox_Operation.Text;
                tabItem.Volume = Config.ToDoubleFormControls(TextBox_Volume.Text);
                // The count is truncated, so 2.7 becomes 2.
                tabItem.CountWorked = (int)Config.ToDoubleFormControls(TextBox_Count.Text);
                tabItem.PriceActivated = Config.ToDoubleFormControls(TextBox_PriceActivated.Text);
                tabItem.PricePerformed = Config.ToDoubleFormControls(TextBox_PricePerformed.Text);
                tabItem.Profit = Config.ToDoubleFormControls(TextBox_TakeProfit.Text);
                // Zero values still save; the message only warns that no linked stop will be
                // placed for this row.
                if (tabItem.Profit==0||tabItem.PriceActivated==0||tabItem.PricePerformed==0)
                {
                    new DialogOkCancel("Связанная стоп-заявка выставляться не будет. Введите не нулевые знаяченияч","Внимание! ");
                }
                // Setting DialogResult on a modal WPF window closes it. A parse failure skips this
                // line, and the error is shown and logged instead.
                DialogResult = true;
            }
            catch (Exception ex)
            {
                new DialogOkCancel(ex.ToString(), "При вводе полей возникла ошибка");
                Config.SetLog(ex.ToString());
            }
        }
    }
}
