/*
 * Asks a yes/no question about updating, but only when the saved CheckUpdate setting is on.
 * Otherwise no window appears and Result is No. The constructor blocks in ShowDialog until a
 * button sets Result.
 */
using System.Windows;
using System.Windows.Controls;
using RiskMan.Properties;

namespace RiskMan.Views.Dialogs
{
    /// <summary>
    /// Простое диалоговое окно
    /// </summary>
    public partial class DialogUpdateYesNo : Window
    {
        public MessageBoxResult Result;

        public DialogUpdateYesNo()
        {
            InitializeComponent();
            CheckBox_CheckUpdate.IsChecked = Settings.Default.CheckUpdate;
            // Returning before ShowDialog makes the constructor finish at once, so the caller
            // reads No without the user being asked.
            if (CheckBox_CheckUpdate.IsChecked == false)
            {
                Result = MessageBoxResult.No;
                return;
            }
            ShowDialog();
        }

        public DialogUpdateYesNo(object message, string title)
        {
            InitializeComponent();
            this.Title = title;
            messageBox.Text = message.ToString();

            CheckBox_CheckUpdate.IsChecked = Settings.Default.CheckUpdate;
            if (CheckBox_CheckUpdate.IsChecked == false)
            {
                Result = MessageBoxResult.No;
                return;
            }
            ShowDialog();
        }

        private void buttonNo_Click(object sender, RoutedEventArgs e)
        {
           Result = MessageBoxResult.No;
            Close();
        }

        private void buttonYes_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.Yes;
           Close();
        }


        
        /// <summary>
        /// Saves the setting on every click, so the choice persists even if the window is then
        /// closed without Yes or No.
        /// </summary>
        private void CheckBox_CheckUpdate_Click(object sender, RoutedEventArgs e)
        {
            // A null IsChecked is stored as false.
            Settings.Default.CheckUpdate = CheckBox_CheckUpdate.IsChecked ?? (false);
            Settings.Default.Save();
        }

    }
}
