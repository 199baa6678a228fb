/*
 * Edits the application's mail and trading-session settings, which are kept in
 * Properties.Settings.Default. The constructor copies the stored values into the text boxes, and
 * Saveproperties writes the boxes back and persists them. Both the test button and window closing
 * save through Saveproperties. Closing first rewrites every session and clearing time as a
 * time-of-day string, and keeps the window open while any of them fails to parse. SendMail reads
 * only the stored settings, so the boxes must be saved before it sends anything.
 */
using System;
using System.Net;
using System.Net.Mail;
using System.Windows;

using System.ComponentModel;
using RiskMan.Views.Dialogs;

namespace RiskMan.Config
{
    /// <summary>
    /// Логика взаимодействия для MainSetting.xaml
    /// </summary>
    public partial class MainSetting
    {
        public MainSetting()
        {
            InitializeComponent();

            // Empty strings and a non-positive port leave the boxes at their markup defaults
            // rather than blanking them.
            if (!string.IsNullOrEmpty(Properties.Settings.Default.MailFrom))
                TxbxMailFrom.Text = Properties.Settings.Default.MailFrom;

            if (!string.IsNullOrEmpty(Properties.Settings.Default.MailTo))
                TxbxMailTo.Text = Properties.Settings.Default.MailTo;

            if (!string.IsNullOrEmpty(Properties.Settings.Default.MailServer))
                TxbxMailServer.Text = Properties.Settings.Default.MailServer;

            if (Properties.Settings.Default.MailPort > 0)
                TxbxProt.Text = Properties.Settings.Default.MailPort.ToString();

            if (!string.IsNullOrEmpty(Properties.Settings.Default.MailPas))
                TxbxPassword.Text = Properties.Settings.Default.MailPas;

            ChbxSendToMail.IsChecked = Properties.Settings.Default.MailSend;

            // Times are stored as strings and shown as TimeOfDay, so a stored "10:00" appears as
            // "10:00:00". A parse failure leaves that box and every later one unfilled, and the
            // exception is swallowed.
            try
            {
                TxbxStartMmvbSesseon.Text = Convert.ToDateTime(Properties.Settings.Default.StartMmvbSession).TimeOfDay.ToString();
                TxbxEndMmvbSesseon.Text = Convert.ToDateTime(Properties.Settings.Default.EndMmvbSession).TimeOfDay.ToString();
                TxbxStartFortsSesseon.Text = Convert.ToDateTime(Properties.Settings.Default.StartFortsSession).TimeOfDay.ToString();
                TxbxEndFortsSesseon.Text = Convert.ToDateTime(Properties.Settings.Default.EndFortsSession).TimeOfDay.ToString();

                TxbxStartFortsDayKliring.Text = Convert.ToDateTime(Properties.Settings.Default.StartDayKliring).TimeOfDay.ToString();
                TxbxEndFortsDayKliring.Text = Convert.ToDateTime(Properties.Settings.Default.EndDayKliring).TimeOfDay.ToString();
                TxbxStartFortsEveningKliring.Text = Convert.ToDateTime(Properties.Settings.Default.StartEveningKliring).TimeOfDay.ToString();
                TxbxEndFortsEveningKliring.Text = Convert.ToDateTime(Properties.Settings.Default.EndEveningKliring).TimeOfDay.ToString();
                
            }
            catch { }
        }

        /// <summary>
        /// Sends a message whose subject is str and which has no body, using the server, port,
        /// sender, password and recipient from the saved settings over SSL. Any failure, including
        /// bad settings, is swallowed, so the caller gets no sign the mail was not sent.
        /// </summary>
        public void SendMail(string str)
        {
            try
            {
                SmtpClient smtp = new SmtpClient(Properties.Settings.Default.MailServer, Properties.Settings.Default.MailPort);
                smtp.Credentials = new NetworkCredential(Properties.Settings.Default.MailFrom, Properties.Settings.Default.MailPas);
                smtp.EnableSsl = true;

                var mail = new MailMessage { Subject = str, From = new MailAddress(Properties.Settings.Default.MailFrom) };
                mail.To.Add(new MailAddress(Properties.Settings.Default.MailTo));

                // Send is synchronous, so the calling UI thread waits until the SMTP exchange
                // ends.
                smtp.Send(mail);
            }
            catch
            {
            }
        }

        private void BthTry_Click(object sender, RoutedEventArgs e)
        {
            // Saving first makes the test message use what is currently typed, not the previously
            // stored values.
            Saveproperties();

            // A test is sent only when all five mail settings are non-empty and the port is
            // positive; otherwise nothing happens.
            if (!string.IsNullOrEmpty(Properties.Settings.Default.MailTo) && !string.IsNullOrEmpty(Properties.Settings.Default.MailFrom)
                && !string.IsNullOrEmpty(Properties.Settings.Default.MailServer) && !string.IsNullOrEmpty(Properties.Settings.Default.MailPas)
                && Properties.Settings.Default.MailPort > 0)
            {
                SendMail("Тестовое письмо");
            }
        }
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            // Clears any cancel set by handlers of the base Closing event, so only a time-parse
            // failure below can keep the window open.
            e.Cancel = false;
        
            try
            {
                // Each box is round-tripped through DateTime so the saved form is uniform; for
                // example "9:5" becomes "09:05:00". Boxes before a failing one are already
                // rewritten when the exception hits.
                TxbxStartMmvbSesseon.Text = Convert.ToDateTime(TxbxStartMmvbSesseon.Text).TimeOfDay.ToString();
                TxbxEndMmvbSesseon.Text = Convert.ToDateTime(TxbxEndMmvbSesseon.Text).TimeOfDay.ToString();
                TxbxStartFortsSesseon.Text = Convert.ToDateTime(TxbxStartFortsSesseon.Text).TimeOfDay.ToString();
                TxbxEndFortsSesseon.Text = Convert.ToDateTime(TxbxEndFortsSesseon.Text).TimeOfDay.ToString();

                TxbxStartFortsDayKliring.Text = Convert.ToDateTime(TxbxStartFortsDayKliring.Text).TimeOfDay.ToString();
                TxbxEndFortsDayKliring.Text = Convert.ToDateTime(TxbxEndFortsDayKliring.Text).TimeOfDay.ToString();
                TxbxStartFortsEveningKliring.Text = Convert.ToDateTime(TxbxStartFortsEveningKliring.Text).TimeOfDay.ToString();
                TxbxEndFortsEveningKliring.Text = Convert.ToDateTime(TxbxEndFortsEveningKliring.Text).TimeOfDay.ToString();
                // Saving runs only after all eight times parse, so an invalid time stops every
                // setting from being saved on close.
                Saveproperties();
            }
            catch
            {
                // Keeping the window open lets the user correct the time; the dialog reports the
                // error.
                e.Cancel = true;
                new DialogOkCancel("Неверно записано время", "Ошибка");
                return;
            }

        }

        private void Saveproperties()
        {
            try
            {
                // Convert.ToBoolean turns an unset (null) check state into false.
                Properties.Settings.Default.MailSend = Convert.ToBoolean(ChbxSendToMail.IsChecked);
                Properties.Settings.Default.MailTo = TxbxMailTo.Text;
                Properties.Settings.Default.MailFrom = TxbxMailFrom.Text;
                Properties.Settings.Default.MailServer = TxbxMailServer.Text;
                Properties.Settings.Default.MailPas = TxbxPassword.Text;
                int port;
                // A port that does not parse keeps the stored port and shows an error, but the
                // remaining settings are still saved.
                if (int.TryParse(TxbxProt.Text, out port))
                    Properties.Settings.Default.MailPort = port;
                else
                    new DialogOkCancel("Неверно записан порт", "Ошибка");
                Properties.Settings.Default.StartMmvbSession = TxbxStartMmvbSesseon.Text;
                Properties.Settings.Default.EndMmvbSession = TxbxEndMmvbSesseon.Text;
                Properties.Settings.Default.StartFortsSession = TxbxStartFortsSesseon.Text;
                Properties.Settings.Default.EndFortsSession = TxbxEndFortsSesseon.Text;

                Properties.Settings.Default.StartDayKliring = TxbxStartFortsDayKliring.Text;
                Properties.Settings.Default.EndDayKliring = TxbxEndFortsDayKliring.Text;
                Properties.Settings.Default.StartEveningKliring = TxbxStartFortsEveningKliring.Text;
                Properties.Settings.Default.EndEveningKliring = TxbxEndFortsEveningKliring.Text;
                // Save persists the values; until then they live only in memory.
                Properties.Settings.Default.Save();
            }
            catch { }
        }
    }
}
