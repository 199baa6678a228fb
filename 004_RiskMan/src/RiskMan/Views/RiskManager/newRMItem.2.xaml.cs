/*
 * Dialog for creating or editing an RMItem. The constructor lists only those trade accounts not
 * already taken by an existing RMItem (matched on Account and ClientCode), re-adds the item's own
 * pair when editing, fills the combo boxes and preselects values from rmItem. Accepting validates
 * each choice and writes it straight into the same rmItem object, closing only if every check
 * passes. The client-code and mode handlers keep the mode box consistent with whether the chosen
 * trade's Account equals its ClientCode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using RiskMan.DataClass.Models;
using RiskMan.DataClass;
using RiskMan.Views.Dialogs;

namespace RiskMan.Views.RiskManager
{
    public partial class newRMItem : Window
    {
        /// <summary>
        /// After construction, trades holds the filtered list, in the same order as the client-code
        /// combo items.
        /// </summary>
        RMItem rmItem;
        Data   data;
        List<Trade> trades;
        /// <summary>
        /// Initializes a new instance of the newRMItem class.
        /// </summary>
        public newRMItem(RMItem rmItem, Data data,bool isedit)
        {
            // Must run first; the named controls do not exist until the XAML is loaded.
            InitializeComponent();

            this.rmItem = rmItem;
            this.data = data;
            trades = data.GetTradeList();

            // Nested scan of trades against RMItems; a trade is dropped if any RMItem has both the
            // same Account and the same ClientCode.
            List<Trade> tradestemp = new List<Trade>();
            for (int j = 0; j < trades.Count; j++)
            {
                bool b = false;
                for (int i = 0; i < data.RMItems.Count; i++)
                {
                    if (trades[j].Account == data.RMItems[i].Account && trades[j].ClientCode == data.RMItems[i].ClientCode)
                    {
                        b = true;
                    }

                }
                if (!b) tradestemp.Add(trades[j]);


            }
            trades = tradestemp;
            // In edit mode the item's own pair was filtered out above, so it is appended at the
            // end to remain selectable.
            if (isedit)
                trades.Add(new Trade { Account = rmItem.Account, ClientCode = rmItem.ClientCode });

            // The combo shows only client codes, in trade order, so a combo index is also an index
            // into trades.
            ComboBox_ClientCode.ItemsSource = trades.Select((a) => a.ClientCode).ToList();
            ComboBox_TypeRasch.ItemsSource = rmItem.TypeRaschList;
            ComboBox_TypeEnterLimit.ItemsSource = rmItem.TypeEnterLimiteList;
            ComboBox_Modes.ItemsSource = rmItem.VariableList;


            // Replaces 0 with 1 on rmItem itself at open time, so the change remains even if the
            // dialog is cancelled.
            if (rmItem.DrowDown == 0) rmItem.DrowDown =1;
            TextBox_DrawDown.Text = rmItem.DrowDown.ToString();
            txbxProfit.Text = rmItem.ProfitBlock.ToString();

            int i1 = 0;
            foreach (Trade tr in trades)
            {
                if (tr.ClientCode == rmItem.ClientCode)
                {
                    // A trade whose Account equals its ClientCode enables the mode box at index 0;
                    // any other trade locks it at index 3.
                    if (tr.Account == tr.ClientCode)
                    {
                        ComboBox_Modes.IsEnabled = true;
                        ComboBox_Modes.SelectedIndex = 0;
                    }
                    else
                    {
                        ComboBox_Modes.IsEnabled = false;
                        ComboBox_Modes.SelectedIndex = 3;

                    }
                    // Set after the mode index; when ComboBox_Modes_SelectionChanged is hooked to
                    // the mode box, choosing index 3 clears this selection.
                    ComboBox_ClientCode.SelectedIndex = i1;
                }
                i1++;
            }

            // A mode matching the stored Variable overrides the index chosen above; if several
            // items match, the last one wins, and with no match the earlier index stays.
            for (int i = 0; i < ComboBox_Modes.Items.Count; i++)
            {
                if (ComboBox_Modes.Items[i].ToString() == rmItem.Variable) ComboBox_Modes.SelectedIndex = i;
            }

            for (int i = 0; i < ComboBox_TypeRasch.Items.Count; i++)
            {
                if (ComboBox_TypeRasch.Items[i].ToString() == rmItem.TypeRasch) ComboBox_TypeRasch.SelectedIndex = i;
            }
            for (int i = 0; i < ComboBox_TypeEnterLimit.Items.Count; i++)
            {
                if (ComboBox_TypeEnterLimit.Items[i].ToString() == rmItem.TypeEnterLimite) ComboBox_TypeEnterLimit.SelectedIndex = i;
            }


        }

        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
            
        }

        private void Button_Accept_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                // Assigned before any other check, so a later failed check leaves ProfitBlock
                // already changed.
                rmItem.ProfitBlock = Convert.ToDouble(txbxProfit.Text);

                if (ComboBox_ClientCode.SelectedIndex >= 0)
                {
                    rmItem.ClientCode = ComboBox_ClientCode.SelectedValue.ToString();
                    // Reads the full, unfiltered trade list into a local that hides the field.
                    // With several trades sharing the client code, the last one's Account is kept.
                    List<Trade> trades = data.GetTradeList();
                    for (int i = 0; i < trades.Count; i++)
                        if (trades[i].ClientCode == rmItem.ClientCode) rmItem.Account = trades[i].Account;

                }
                else
                {
                    new DialogOkCancel("Выберите код клиента(счет)!", "Ошибка добавления");

                    return;
                }
                // Index 0 is refused here, as it is for the two combos after it; only an index
                // above 0 counts as a choice.
                if(ComboBox_TypeRasch.SelectedIndex>0)
                rmItem.TypeRasch = ComboBox_TypeRasch.SelectedValue.ToString();
                else
                 {
                     new DialogOkCancel("Выберите тип расчета!", "Ошибка добавления");

                     return;
                 }
                if (ComboBox_TypeEnterLimit.SelectedIndex > 0)
                    rmItem.TypeEnterLimite = ComboBox_TypeEnterLimit.SelectedValue.ToString();
                else
                {
                    new DialogOkCancel("Выберите тип расчета лимита!", "Ошибка добавления");

                    return;
                }
                if(ComboBox_Modes.SelectedIndex>0)
                rmItem.Variable = ComboBox_Modes.SelectedValue.ToString();
                else
                 {
                     new DialogOkCancel("Выберите вариант расчета убытков!", "Ошибка добавления");

                     return;
                 }
                // Blank or whitespace-only text sets DrowDown to 10.
                if (TextBox_DrawDown.Text.Trim().Length != 0)
                    rmItem.DrowDown = TheControllerRisk.Settings.cfg.ToDoubleFormControls(TextBox_DrawDown.Text);
                else
                    rmItem.DrowDown = 10;

                // Reached only when every check has passed.
                Close();
            }
            catch (Exception)
            {
                // Any exception ends the handler with the window still open. For example, "abc" in
                // txbxProfit throws FormatException before anything is assigned.
                return;
            }
            
        }

        private void TextBox_DrawDown_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

      
        private void ComboBox_ClientCode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Runs the same Account-equals-ClientCode rule as the constructor for the newly chosen
            // code.
            for(int i=0;i<trades.Count;i++)
            {
                if (ComboBox_ClientCode.SelectedIndex >= 0)
                {
                    if(trades[i].ClientCode == ComboBox_ClientCode.SelectedItem.ToString() )
                    {
                        if (trades[i].Account==trades[i].ClientCode)
                        {
                            ComboBox_Modes.IsEnabled = true;
                            ComboBox_Modes.SelectedIndex = 0;
                        }
                        else
                        {
                            ComboBox_Modes.IsEnabled = false;
                            ComboBox_Modes.SelectedIndex = 3;
                            // Re-selects the matching trade's index after the mode is set to 3,
                            // which may have cleared the client-code selection.
                            ComboBox_ClientCode.SelectedIndex = i;

                        }
                    }
               }
            }


            
        }

        private void ComboBox_Modes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Choosing index 3 directly clears the client-code selection.
            if (ComboBox_Modes.SelectedIndex == 3)
            {
                ComboBox_ClientCode.SelectedIndex = -1;
            }
        }

        private void checkBox1_Checked(object sender, RoutedEventArgs e)
        {
            
        }

        
    }
}
