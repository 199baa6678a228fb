/*
 * Edits one TableItem in a modal window. The constructor fills client-code, security and mode
 * lists from the main window's data provider and preselects the row's current values. Accept
 * validates the inputs, writes them onto that same object and then sets DialogResult to true.
 * Cancel clears tableItem and closes, so callers read tableItem only after a true result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

using IntervalerPlugin.Model;

using RiskMan.DataClass.Models;
using RiskMan;
using TheControllerRisk.Settings;

namespace IntervalerPlugin
{
    public partial class ViewSettings : Window
    {
        /// <summary>
        /// Public so the caller can read the edited row; it is the object that was passed in, not a
        /// copy.
        /// </summary>
        public TableItem tableItem;
        private MainWindow _main;
        private RiskMan.DataClass.Data data;

        public ViewSettings(Model.TableItem tableItem, MainWindow _main)
        {
            InitializeComponent();
            this.tableItem = tableItem;
            this._main = _main;
            data = _main._dataProvider;
            Update();
        }

        private void Update()
        {
            List<Trade> tradeList = data.GetTradeList();
            // Client codes come from the trade list with one entry per trade, so a code can appear
            // more than once.
            ComboBox_ClientCode.ItemsSource = tradeList.Select(a => a.ClientCode);
            List<string> seccodeList = data.GetSeccodeList();
            ComboBox_Seccode.ItemsSource = seccodeList;

            int i = 0;
            foreach (Trade a in tradeList)
            {
                // Selects the index of the last trade whose code matches; with no match the combo
                // stays unselected.
                if (a.ClientCode == tableItem.ClientCode) ComboBox_ClientCode.SelectedIndex = i;
                i++;
            }

            i = 0;
            foreach (string a in seccodeList)
            {
                if (a == tableItem.Seccode) ComboBox_Seccode.SelectedIndex = i;
                i++;
            }


            // Only hour and minute are shown; a new row shows 0 and 0 because a default DateTime
            // is midnight.
            TextBox_sHH.Text = tableItem.StartTime.Hour.ToString();
            TextBox_sMM.Text = tableItem.StartTime.Minute.ToString();

            TextBox_eHH.Text = tableItem.EndTime.Hour.ToString();
            TextBox_eMM.Text = tableItem.EndTime.Minute.ToString();

 
            TextBox_Interval.Text = tableItem.Interval.ToString();

            i = 0;
            List<string> modeList = new List<string>() { Config.MODE_0, Config.MODE_1, Config.MODE_2 };
            ComboBox_Metod.ItemsSource = modeList;

            foreach (var a in ComboBox_Metod.Items)
            {
                // Mode is matched by text against the three Config strings.
                if (a.ToString() == tableItem.Mode) ComboBox_Metod.SelectedIndex = i;
                i++;
            }

            TextBox_Volume.Text = tableItem.Volume.ToString();

        }

        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.tableItem = null;
            this.Close();
        }

        private void Button_Accept_Click(object sender, RoutedEventArgs e)
        {
            // время ЧЧ:ММ, интервал и объем - числа; до них строка не меняется
            DateTime start, end;
            int interval, volume;
            // Hour and minute are joined as "H:m" and parsed with the invariant culture. For
            // example, "9" and "05" give 09:05 on the current date, while "25" or a blank field
            // fails the parse.
            if (!DateTime.TryParseExact(TextBox_sHH.Text.Trim() + ":" + TextBox_sMM.Text.Trim(), "H:m", CultureInfo.InvariantCulture, DateTimeStyles.None, out start)
                || !DateTime.TryParseExact(TextBox_eHH.Text.Trim() + ":" + TextBox_eMM.Text.Trim(), "H:m", CultureInfo.InvariantCulture, DateTimeStyles.None, out end))
            {
                new RiskMan.Views.Dialogs.DialogOkCancel("Выберите дату корректно", "Ошибка ввода данных");
                return;
            }
            // Volume must be a whole number here even though TableItem stores it as a double.
            if (!int.TryParse(TextBox_Interval.Text, out interval) || !int.TryParse(TextBox_Volume.Text, out volume))
            {
                new RiskMan.Views.Dialogs.DialogOkCancel("Интервал и объем - целые числа", "Ошибка ввода данных");
                return;
            }

            // проверки выбран ли ComboBox
            if (ComboBox_ClientCode.SelectedIndex >= 0)
            {
                // The account comes from the trade list; the last trade with the chosen client
                // code decides it.
                tableItem.ClientCode = ComboBox_ClientCode.SelectedValue.ToString();
                foreach (Trade a in data.GetTradeList())
                {
                    if (tableItem.ClientCode == a.ClientCode) tableItem.Account = a.Account;
                }
            }
            else
            {
                new RiskMan.Views.Dialogs.DialogOkCancel("Выберите корректный счет", "Ошибка ввода данных");
                return;
            }

            if (ComboBox_Seccode.SelectedIndex >= 0)
            {
                tableItem.Seccode = ComboBox_Seccode.SelectedValue.ToString();
            }
            else
            {
                new RiskMan.Views.Dialogs.DialogOkCancel("Выберите инструмент", "Ошибка ввода данных");
                return;
            }

            tableItem.StartTime = start;
            tableItem.EndTime = end;

            tableItem.Interval = interval;



            if (ComboBox_Metod.SelectedIndex >= 0)
            {
                tableItem.Mode = ComboBox_Metod.SelectedValue.ToString();
            }
            else
            {
                new RiskMan.Views.Dialogs.DialogOkCancel("Выберите режим выставления заявок", "Ошибка ввода данных");
                return;
            }

            tableItem.Volume = volume;

            // Setting DialogResult on a window opened with ShowDialog closes it and makes
            // ShowDialog return true.
            DialogResult = true;
        }
    }
}
