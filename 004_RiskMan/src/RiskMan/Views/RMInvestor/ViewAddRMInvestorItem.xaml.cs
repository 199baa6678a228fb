/*
 * Modal dialog that creates a new SettingsInvestor or produces edited values for an existing one.
 * The constructor fills the controls and then blocks in ShowDialog, so Show reads Result only
 * after the window closes. LoadData builds the account list from trades not yet monitored, and the
 * combo box indexes line up with the trades list so that buttonSave_Click can index trades
 * directly. On save, a fresh ResultItem is filled from the controls. It is added to
 * RMInvestorItems only when creating; in edit mode the caller takes ResultItem itself.
 */
using RiskMan.DataClass;
using RiskMan.DataClass.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using RiskMan.Models;

namespace RiskMan.Views.RMInvestor
{
    public partial class ViewAddRMInvestorItem : Window
    {
        private SettingsInvestor _item;
        /// <summary>
        /// Returns OK only when a save succeeded. Closing the window any other way keeps the
        /// initial Cancel.
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(SettingsInvestor item, bool edit)
        {
            ViewAddRMInvestorItem arm = new ViewAddRMInvestorItem(item, edit);
            return arm.Result;
        }
        
        public System.Windows.Forms.DialogResult Result = System.Windows.Forms.DialogResult.Cancel;
        /// <summary>
        /// Always a new object, even in edit mode, so the item passed in is never modified by this
        /// dialog.
        /// </summary>
        public SettingsInvestor ResultItem = new SettingsInvestor();
        bool _edit = false;
        public ViewAddRMInvestorItem(SettingsInvestor item, bool edit)
        {
            InitializeComponent();
            _edit = edit;
            _item = item;
            LoadData();
            
            this.ShowDialog();
        }

        List<RiskMan.DataClass.Models.Trade> trades = new List<RiskMan.DataClass.Models.Trade>();
        public void LoadData()
        {
            // New-item defaults are a drawdown of 10000 and a starting deposit of 100000.
            if (_edit == false)
            {
                textBoxDrowDown.Text = "10000";
                textBoxStartDeposite.Text = "100000";

                Data _data = MainWindow.StaticRiskMan._dataProvider;
                trades = _data.GetTradeList();

                // Removes every trade whose Account and ClientCode pair is already monitored. The
                // i-- step re-examines the element that shifted into slot i.
                for (int i = 0; i < trades.Count; i++)
                {
                    for (int j = 0; j < _data.RMInvestorItems.Count; j++)
                    {
                        if (_data.RMInvestorItems[j].Account == trades[i].Account && _data.RMInvestorItems[j].ClientCode == trades[i].ClientCode)
                        {
                            trades.RemoveAt(i);
                            i--;
                            break;
                        }
                    }
                }
                // Entries are shown as ClientCode_Account, in the same order as trades, which
                // keeps SelectedIndex valid as an index into trades.
                comboBoxAccount.ItemsSource = trades.Select(a => a.ClientCode + "_" + a.Account);

                comboBoxTypeCalc.ItemsSource = new TypeCalcClass();
                comboBoxTypeLimit.ItemsSource = new TypeLimiteClass();

            }
            else
            {
                TextBoxComisBlock.Text = _item.ComisBlock.ToString();
                CheckBoxComisBlock.IsChecked = _item.RunComicBlock;
                CheckBox_Consider_VM_ND.IsChecked = _item.ConsiderVMND;

                textBoxDrowDown.Text = _item.Drowdown.ToString();
                textBoxStartDeposite.Text = _item.Deposite.ToString();

                Data _data = MainWindow.StaticRiskMan._dataProvider;
                trades = _data.GetTradeList();

                // The edited item's own pair is filtered out here along with the others, because
                // it already sits in RMInvestorItems.
                for (int i = 0; i < trades.Count; i++)
                {
                    for (int j = 0; j < _data.RMInvestorItems.Count; j++)
                    {
                        if (_data.RMInvestorItems[j].Account == trades[i].Account && _data.RMInvestorItems[j].ClientCode == trades[i].ClientCode)
                        {
                            trades.RemoveAt(i);
                            i--;
                            break;
                        }
                    }
                }

                // Re-adding the edited pair at the end keeps it selectable, and the foreach below
                // then selects that last position.
                trades.Add(new Trade() { Account = _item.Account, ClientCode = _item.ClientCode });
                comboBoxAccount.ItemsSource = trades.Select(a => a.ClientCode + "_" + a.Account);
                int y=0;
                foreach (RiskMan.DataClass.Models.Trade t in trades)
                {
                    if (t.ClientCode == _item.ClientCode && t.Account == _item.Account)
                    {
                        
                        comboBoxAccount.SelectedIndex = y;
                    }
                    y++;
                }
     
                comboBoxTypeCalc.ItemsSource = new TypeCalcClass();
                // Index 0 when TypeCalc equals the first entry, otherwise index 1.
                comboBoxTypeCalc.SelectedIndex = _item.TypeCalc == new TypeCalcClass()[0] ? 0 : 1;
                comboBoxTypeLimit.ItemsSource = new TypeLimiteClass();
                comboBoxTypeLimit.SelectedIndex = _item.TypeLimite == new TypeLimiteClass()[0] ? 0 : 1;
                // Ticked for any TypeGO other than 1, mirroring the 1 or 2 written on save.
                checkBoxGO.IsChecked = (_item.TypeGO == 1 ? false : true);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            Result = System.Windows.Forms.DialogResult.Cancel;
            Close();
        }

        private void buttonSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // All three combo boxes need a selection; otherwise the thrown message is logged
                // and the dialog stays open.
                if (comboBoxAccount.SelectedIndex >= 0 && comboBoxTypeCalc.SelectedIndex >= 0 && comboBoxTypeLimit.SelectedIndex >= 0)
                {
                    ResultItem.Account = trades[comboBoxAccount.SelectedIndex].Account;
                    ResultItem.ClientCode = trades[comboBoxAccount.SelectedIndex].ClientCode;
                    ResultItem.Check = true;
                    ResultItem.Deposite = Convert.ToDouble(textBoxStartDeposite.Text);
                    ResultItem.Drowdown = Convert.ToDouble(textBoxDrowDown.Text);
                    ResultItem.Status = RiskMan.DataClass.Models.StatusEnum.WORK;
                    ResultItem.TypeCalc = new TypeCalcClass()[comboBoxTypeCalc.SelectedIndex];
                    ResultItem.TypeLimite = new TypeLimiteClass()[comboBoxTypeLimit.SelectedIndex];

                    // An unticked box stores 1 and a ticked box stores 2.
                    ResultItem.TypeGO = checkBoxGO.IsChecked == false ? 1 : 2;

                    ResultItem.ConsiderVMND = (bool)CheckBox_Consider_VM_ND.IsChecked;
                    ResultItem.RunComicBlock = (bool)CheckBoxComisBlock.IsChecked;
                    // With comission blocking off, ComisBlock is reset to 0 rather than parsed
                    // from the text box.
                    if ((bool)CheckBoxComisBlock.IsChecked == true)
                        ResultItem.ComisBlock = Convert.ToDouble(TextBoxComisBlock.Text);
                    else ResultItem.ComisBlock = 0;
                }
                else throw new Exception("Проверьте корректность введенных данных");

                // Only new items are appended to RMInvestorItems here.
                if (_edit == false)
                    MainWindow.StaticRiskMan._dataProvider.RMInvestorItems.Add(ResultItem);

                Result = System.Windows.Forms.DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                // Every failure in saving ends here: the message goes to the main window's log
                // list and nothing is closed.
                TheControllerRisk.Settings.cfg.SetLog(ex.Message, MainWindow.StaticRiskMan.ListBox_Logs, this.GetType(), System.Reflection.MethodInfo.GetCurrentMethod());
            }
        }
    }

    /// <summary>
    /// The order matters: index 0 is the value SettingsInvestor.Calc treats as money mode, and
    /// index 1 is read as percent mode.
    /// </summary>
    class TypeCalcClass : System.Collections.ObjectModel.ObservableCollection<string>
    {
        public TypeCalcClass()
        {
            this.Add("Рубли");
            this.Add("Проценты");
        }
    }
    /// <summary>
    /// Holds a single entry, so index 0 is the only valid selection.
    /// </summary>
    class TypeLimiteClass : System.Collections.ObjectModel.ObservableCollection<string>
    {
        public TypeLimiteClass()
        {
            this.Add("Обычный");
        }
    }
}
