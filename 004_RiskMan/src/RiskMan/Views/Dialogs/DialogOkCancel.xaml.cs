/*
 * Asks the user to confirm or cancel. The constructor blocks in ShowDialog until a button sets
 * Result and closes the window, and the caller then reads Result.
 */
using System.Windows;
using System.Windows.Controls;

namespace RiskMan.Views.Dialogs
{
    /// <summary>
    /// Простое диалоговое окно
    /// </summary>
    public partial class DialogOkCancel : Window
    {
        /// <summary>
        /// Remains MessageBoxResult.None if the window is closed without pressing OK or Cancel.
        /// </summary>
        public MessageBoxResult Result;

        public DialogOkCancel()
        {
            InitializeComponent();
            ShowDialog();
        }
        public DialogOkCancel(object message, string title)
        {
            InitializeComponent();
            this.Title = title;
            messageBox.Text = message.ToString();
            ShowDialog();
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
           Result = MessageBoxResult.OK;
           Close();
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.Cancel;
           Close();
        }

    }
}
