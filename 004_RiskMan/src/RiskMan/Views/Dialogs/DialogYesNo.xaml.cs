/*
 * Asks a yes/no question modally. The constructor blocks in ShowDialog, and after the window
 * closes the caller reads Result, which the clicked button sets.
 */
using System.Windows;
using System.Windows.Controls;

namespace RiskMan.Views.Dialogs
{
    /// <summary>
    /// Простое диалоговое окно
    /// </summary>
    public partial class DialogYesNo : Window
    {
        /// <summary>
        /// Left at MessageBoxResult.None when the window is closed without pressing Yes or No.
        /// </summary>
        public MessageBoxResult Result;

        public DialogYesNo()
        {
            InitializeComponent();
            ShowDialog();
        }

        public DialogYesNo(object message, string title)
        {
            InitializeComponent();
            this.Title = title;
            messageBox.Text = message.ToString();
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

    }
}
