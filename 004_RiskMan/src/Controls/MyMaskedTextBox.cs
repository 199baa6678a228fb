/*
 * Text box that caps input at eight characters, the width of HH:mm:ss, and rejects typed
 * characters other than digits and colons. It filters characters only. The order and the values
 * are not validated, so 99:99 is accepted.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace RiskMan.Controls
{
    /// <summary>
    /// Поле ввода времени "HH:mm:ss": только цифры и двоеточия
    /// </summary>
    public class MyMaskedTextBox : TextBox
    {
        public MyMaskedTextBox()
        {
            MaxLength = 8;
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            foreach (char c in e.Text)
                if (!char.IsDigit(c) && c != ':')
                    e.Handled = true;
            base.OnPreviewTextInput(e);
        }
    }
}
