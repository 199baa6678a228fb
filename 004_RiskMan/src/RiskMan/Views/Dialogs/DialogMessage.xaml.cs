/*
 * Shows a text message in a window that stays on top, displayed as soon as the object is
 * constructed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using RiskMan;

namespace RiskMan.Views.Dialogs
{
    /// <summary>
    /// Простое диалоговое окно
    /// </summary>
    public partial class DialogMessage : Window
    {
        public DialogMessage(string message, string title)
        {
            InitializeComponent();
            this.Title = title;
            messageBox.Text = message;

            Topmost = true;

            // Show is modeless, so the constructor returns while the window stays open.
            Show();
        }
    }


}
