/*
 * A WPF dialog that edits the stop settings held in a StopListModel. The constructor fills four
 * combo boxes from the Data source and from the model's own lists, selects the entries that match
 * the model, and copies its numbers into text boxes. Accept writes each selection and parsed
 * number back into the model in a fixed order. On the first failure it shows an error dialog and
 * returns, leaving the window open and keeping any fields already written. Changing the stop type
 * enables only the text boxes that type uses.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using RiskMan.Config;
using RiskMan.DataClass.Models;
using RiskMan.Views.Dialogs;
using System.Windows;
using RiskMan.DataClass.Models.RM;
using RiskMan.DataClass;

namespace RiskMan.Views.Stop
{
    public partial class newStItem : Window
    {
        /// <summary>
        /// Accept writes its values into this field, and the caller reads the edited model back
        /// from it.
        /// </summary>
        public StopListModel stop;
        Data data;
        public newStItem(StopListModel stopListModel, Data data, bool isEdit)
        {
            InitializeComponent();
            this.stop = stopListModel;
            this.data = data;
            var tradelist = data.GetTradeList();
            data.GetSeccodeList();
            // Each entry joins client code and account with an underscore, so "C1" and "A2" become
            // "C1_A2". Accept splits on '_' to get both parts back.
            ComboBox_ClientCode.ItemsSource = tradelist.Select(a => a.ClientCode + "_" + a.Account);
            // A match sets SelectedIndex. If none matches, the box keeps its default, and if
            // several match, the last one wins.
            for (int i = 0; i < ComboBox_ClientCode.Items.Count; i++)
            {
                if (ComboBox_ClientCode.Items[i].ToString() == stopListModel.ClientCode + "_" + stopListModel.Account)
                {
                    ComboBox_ClientCode.SelectedIndex = i;
                }
            }
            ComboBox_Seccode.ItemsSource = data.GetSeccodeList();
            for (int i = 0; i < ComboBox_Seccode.Items.Count; i++)
            {
                if (ComboBox_Seccode.Items[i].ToString() == stopListModel.Seccode)
                {
                    ComboBox_Seccode.SelectedIndex = i;
                }
            }
            // The type lists come from the model, so the model decides which choices are offered.
            ComboBox_TypeRasch.ItemsSource = stop.TypeRaschList;
            for (int i = 0; i < stop.TypeRaschList.Count; i++)
            {
                if (stop.TypeRaschList[i].ToString() == stop.TypeRasch)
                {
                    ComboBox_TypeRasch.SelectedIndex = i;
                }
            }
            ComboBox_TypeStop.ItemsSource = stop.TypeStopList;
            for (int i = 0; i < stop.TypeStopList.Count; i++)
            {
                if (stop.TypeStopList[i].ToString() == stop.TypeStop)
                {
                    // Setting SelectedIndex here fires ComboBox_TypeStop_SelectionChanged, so the
                    // text boxes are enabled or disabled to fit the stored type before the window
                    // is shown.
                    ComboBox_TypeStop.SelectedIndex = i;
                }
            }
            TextBox_StopLimitOtst.Text = stop.StopOtst.ToString();
            TextBox_StopLimitSpread.Text = stop.StopSprd.ToString();
            TextBox_TakeProfitOtst.Text = stop.TakeOtst.ToString();
            TextBox_TakeProfitSpread.Text = stop.TakeSprd.ToString();
            TextBox_PriceActivated.Text = stop.TakePrAc.ToString();
            txbxToTransferBezubitok.Text = stop.Lossless.ToString();
        }

        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close(); 
        }

        private void Button_Accept_Click(object sender, RoutedEventArgs e)
        {
            // Client and account are optional. With no selection, the model keeps its earlier
            // ClientCode and Account.
            if (ComboBox_ClientCode.SelectedIndex >= 0)
            {
                var tradelist = data.GetTradeList();
                foreach (var item in tradelist)
                {
                    // Splitting "C1_A2" gives ["C1", "A2"], and both parts must match a trade-list
                    // entry before it is copied to the model.
                    string[] cliac = ComboBox_ClientCode.SelectedItem.ToString().Split('_');
                    if (item.Account == cliac[1] && item.ClientCode == cliac[0])
                    {
                        stop.ClientCode = item.ClientCode;
                        stop.Account = item.Account;
                    }
                }
            }
            // The test is >= 1, so index 0 is rejected just like no selection. The first entry of
            // the security, stop-type and calculation lists can never be saved.
            if (ComboBox_Seccode.SelectedIndex >= 1)
            {
                stop.Seccode = ComboBox_Seccode.SelectedItem.ToString();
            }
            else
            {
                new DialogOkCancel("Выберите Код Бумаги!", "Ошибка применения параметров");
                    // Returning here leaves the window open, so the user can fix the choice and
                    // press Accept again.
                    return;
            }
            if (ComboBox_TypeStop.SelectedIndex >= 1)
            {
                stop.TypeStop = ComboBox_TypeStop.SelectedItem.ToString();
            }
            else
            {
                new DialogOkCancel("Выберите тип стоп заявки!", "Ошибка применения параметров");
                return;
            }
            if (ComboBox_TypeRasch.SelectedIndex >= 1)
            {
                stop.TypeRasch = ComboBox_TypeRasch.SelectedItem.ToString();
            }
            else
            {
                new DialogOkCancel("Выберите тип расчета цен для стоп заявок!", "Ошибка применения параметров");
                return;
            }
            // Each number is parsed in its own try block, so the error message names the field
            // that failed. Fields parsed before a failure have already been written to the model.
            try
            {
                stop.StopOtst = cfg.ToDoubleFormControls(TextBox_StopLimitOtst.Text);
            }
            catch (Exception)
            {
                new DialogOkCancel("Введите Стоп-Лимит отступ корректно!", "Ошибка применения параметров");
                return;
            }
            try
            {
                stop.StopSprd = cfg.ToDoubleFormControls(TextBox_StopLimitSpread.Text);
            }
            catch (Exception)
            {
                new DialogOkCancel("Введите Стоп-Лимит спред корректно!", "Ошибка применения параметров");
                return;
            }
            try
            {
                stop.TakeOtst = cfg.ToDoubleFormControls(TextBox_TakeProfitOtst.Text);
            }
            catch (Exception)
            {
                new DialogOkCancel("Введите Тейк-профит отступ корректно!", "Ошибка применения параметров");
                return;
            }
            try
            {
                // Lossless is parsed before TakeSprd, so a bad lossless value is reported even
                // when the take-profit spread is also wrong.
                stop.Lossless = cfg.ToDoubleFormControls(txbxToTransferBezubitok.Text);
            }
            catch (Exception)
            {
                new DialogOkCancel("Введите значение переноса в безубыток корректно!", "Ошибка применения параметров");
                return;
            }
            try
            {
                stop.TakeSprd = cfg.ToDoubleFormControls(TextBox_TakeProfitSpread.Text);
            }
            catch (Exception)
            {
                new DialogOkCancel("Введите Тейк-профит спред корректно!", "Ошибка применения параметров");
                return;
            }
            try
            {
                // Every text box is parsed, even one the stop type has disabled, so a disabled box
                // holding bad text still blocks Accept.
                stop.TakePrAc = cfg.ToDoubleFormControls(TextBox_PriceActivated.Text);
            }
            catch (Exception)
            {
                new DialogOkCancel("Введите цену активации!", "Ошибка применения параметров");
                return;
            }
            // The window closes only after all selections and numbers have been checked and
            // written.
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }


        private void ComboBox_TypeStop_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selected type's text decides which boxes can be edited. A text that matches no
            // case leaves the boxes as they were.
            switch (((ComboBox)sender).SelectedValue.ToString())
            {
                // Stop-limit uses its own offset and spread plus the breakeven transfer value.
                case "Стоп-лимит":
                    TextBox_StopLimitOtst.IsEnabled = true;
                    TextBox_StopLimitSpread.IsEnabled = true;
                    TextBox_TakeProfitOtst.IsEnabled = false;
                    TextBox_TakeProfitSpread.IsEnabled = false;
                    TextBox_PriceActivated.IsEnabled = false;
                    txbxToTransferBezubitok.IsEnabled = true;
                    break;
                // Take-profit uses its offset, spread and activation price, and nothing from the
                // stop side.
                case "Тэйк-профит":
                    TextBox_StopLimitOtst.IsEnabled = false;
                    TextBox_StopLimitSpread.IsEnabled = false;
                    TextBox_TakeProfitOtst.IsEnabled = true;
                    TextBox_TakeProfitSpread.IsEnabled = true;
                    TextBox_PriceActivated.IsEnabled = true;
                    txbxToTransferBezubitok.IsEnabled = false;
                    break;
                // A linked order combines the stop-limit fields with the activation price and
                // breakeven value, but not the take-profit offset or spread.
                case "Связанная заявка":
                    TextBox_StopLimitOtst.IsEnabled = true;
                    TextBox_StopLimitSpread.IsEnabled = true;
                    TextBox_TakeProfitOtst.IsEnabled = false;
                    TextBox_TakeProfitSpread.IsEnabled = false;
                    TextBox_PriceActivated.IsEnabled = true;
                    txbxToTransferBezubitok.IsEnabled = true;
                    break;
                // This combined type enables all six boxes.
                case "Тэйк-профит и стоп-лимит":
                    TextBox_StopLimitOtst.IsEnabled = true;
                    TextBox_StopLimitSpread.IsEnabled = true;
                    TextBox_TakeProfitOtst.IsEnabled = true;
                    TextBox_TakeProfitSpread.IsEnabled = true;
                    TextBox_PriceActivated.IsEnabled = true;
                    txbxToTransferBezubitok.IsEnabled = true;
                    break;
                // The limit-order take-profit needs only the activation price.
                case "Тейк-профит(Лимит. заявка)":
                    TextBox_StopLimitOtst.IsEnabled = false;
                    TextBox_StopLimitSpread.IsEnabled = false;
                    TextBox_TakeProfitOtst.IsEnabled = false;
                    TextBox_TakeProfitSpread.IsEnabled = false;
                    TextBox_PriceActivated.IsEnabled = true;
                    txbxToTransferBezubitok.IsEnabled = false;
                    break;
            }
            
        }
    }
}
