/*
 * Code-behind for the dialog that creates or edits a money-and-deals limit for one trading
 * account. The constructor builds the list of client codes that may be chosen. btnSave_Click
 * checks the inputs and writes them into the shared limit object, then sets DialogResult so the
 * caller can read the result. txbxLimitMoney_PreviewTextInput restricts the money field to a
 * decimal number as it is typed.
 */
using RiskMan.DataClass.Models;
using RiskMan.Views.Dialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace RiskMan.Views.LimitMoneyAndDeals
{
    /// <summary>
    /// Логика взаимодействия для newLimitMoneyAndDeals.xaml
    /// </summary>
    public partial class newLimitMoneyAndDeals : Window
    {
        /// <summary>
        /// The model being filled. It is the same object the caller passed in, so a save writes
        /// directly into it.
        /// </summary>
        public LimitMoneyAndDealsModel limit;

       

        MainWindow mainWindow;
        RiskMan.DataClass.Data data;
        List<Trade> trades;

        public newLimitMoneyAndDeals(MainWindow mainWindow, LimitMoneyAndDealsModel limitMoneyAndDealListModel, RiskMan.DataClass.Data data, bool isEdit)
        {
            InitializeComponent();

            this.mainWindow = mainWindow;
            limit = limitMoneyAndDealListModel;
            this.data = data;
            // Only pairs of Account and ClientCode that have no limit yet are offered. For
            // example, with trades A/1 and B/2 and an existing limit for A/1, only B/2 remains.
            // The check runs over every limit for every trade.
            trades = this.data.GetTradeList();

            var selectedTrades = new List<Trade>();

            for (int i = 0; i < trades.Count; i++)
            {
                bool flag = false;

                for (int j = 0; j < data.LimitMoneyAndDealsList.Count; j++)
                {
                    if(trades[i].Account == data.LimitMoneyAndDealsList[j].Account && trades[i].ClientCode == data.LimitMoneyAndDealsList[j].ClientCode)
                    {
                        flag = true;
                    }
                }

                if(!flag)
                selectedTrades.Add(trades[i]);
            }

            trades = selectedTrades;

            // When editing, the edited pair has been filtered out above because it already has a
            // limit, so it is added back to let it be selected and saved again.
            if(isEdit)
                trades.Add(new Trade()
                {
                    Account = limitMoneyAndDealListModel.Account,
                    ClientCode = limitMoneyAndDealListModel.ClientCode
                });

            cmbxSelectAccount.ItemsSource = trades.Select(a => a.ClientCode).ToList();
            if (cmbxSelectAccount.Items.Count > 0) cmbxSelectAccount.SelectedIndex = 0;
            // The first entry is the default. On edit, the model's own ClientCode then replaces
            // it.
            if (isEdit) cmbxSelectAccount.SelectedValue = limitMoneyAndDealListModel.ClientCode;

            string[] types = { "Валюта счета", "Проценты" };

            cmbxType.ItemsSource = types;
            cmbxType.SelectedItem = "Валюта счета";
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Each failed check shows a DialogMessage warning and returns without setting
            // DialogResult, so the dialog stays open for correction.
            if (string.IsNullOrEmpty(cmbxSelectAccount.Text.Trim())){

                DialogMessage dm = new DialogMessage("Выбирите счет", "Предупреждение");
                return;
}
            if(string.IsNullOrEmpty(txbxPause.Text.Trim()))
            {
                DialogMessage dm = new DialogMessage("Не определена пауза для отдыха трейдера", "Предупреждение");
                return;
            }

            // Each of these two pairs of fields depends on the other: filling the count field
            // makes its matching time field required.
            if (!string.IsNullOrEmpty(txbxLossDealsInterval.Text.Trim()))
                if (string.IsNullOrEmpty(txbxLossInterval.Text.Trim())) {
                    DialogMessage dm = new DialogMessage("Определите интервал времени за который считается убыток", "Предупреждение");
                    return;
}
            if (!string.IsNullOrEmpty(txbxLossDealsPeriod.Text.Trim()))
                if (string.IsNullOrEmpty(txbxPeriodLossDeals.Text.Trim())) {
                    DialogMessage dm = new DialogMessage("Определите период времени, за который считаются убыточные сделки", "Предупреждение");
                    return;
}

            limit.ClientCode = cmbxSelectAccount.Text;
            // The account is taken from the first candidate trade whose ClientCode equals the
            // selected text.
            limit.Account = trades.First(a => a.ClientCode == limit.ClientCode).Account;

            limit.LimiMoneyType = cmbxType.Text;

            double result = 0;
            // Empty or unparsable money text is stored as 0 rather than rejected.
            if (double.TryParse(txbxLimitMoney.Text, out result))
                limit.LimitMoney = Convert.ToDouble(txbxLimitMoney.Text);
            else
                limit.LimitMoney = 0;

            // Empty optional fields become 0. TimePause has no fallback because it was required
            // above. Non-integer or out-of-range text throws, and the catch shows a warning.
            // Fields assigned before the failing conversion keep their new values in the shared
            // model.
            try
            {
                limit.LimitDeals = string.IsNullOrEmpty(txbxLimitDeals.Text) ? 0 : Convert.ToInt32(txbxLimitDeals.Text);
                limit.SeriesLossDeals = string.IsNullOrEmpty(txbxSeriesLossDeals.Text) ? 0 : Convert.ToInt32(txbxSeriesLossDeals.Text);
                limit.LossAtInterval = string.IsNullOrEmpty(txbxLossInterval.Text) ? 0 : Convert.ToInt32(txbxLossInterval.Text);
                limit.DealsLossAtPeriod = string.IsNullOrEmpty(txbxLossDealsPeriod.Text) ? 0 : Convert.ToInt32(txbxLossDealsPeriod.Text);
                limit.PeriodLossDeals = string.IsNullOrEmpty(txbxPeriodLossDeals.Text) ? 0 : Convert.ToInt32(txbxPeriodLossDeals.Text);
                limit.TimePause = Convert.ToInt32(txbxPause.Text);
            }
            catch (Exception)
            {
                DialogMessage dm = new DialogMessage("Количество сделок, интервалы и пауза - целые числа", "Предупреждение");
                return;
            }

            // In WPF, setting DialogResult closes the window and makes ShowDialog return true,
            // which tells the caller that limit holds the new values.
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false.
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Each typed chunk must be exactly one digit, '.' or ','. Once the box already holds
        /// either separator, another one is refused. For example, with "12.5" in the box, typing
        /// "," is rejected.
        /// </summary>
        private void txbxLimitMoney_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("^[1234567890.,]$");
            Match match = regex.Match(e.Text);

            if (!match.Success) e.Handled = true;

            if (((TextBox)sender).Text.IndexOf('.') != -1 || ((TextBox)sender).Text.IndexOf(',') != -1)
            {
                if (e.Text.IndexOf('.') != -1 && e.Text == ".") e.Handled = true;
                if (e.Text.IndexOf(',') != -1 && e.Text == ",") e.Handled = true;
            }
        }
    }
}
