/*
 * Edits a trader's allowed trading window. The constructor shows the item's start and end times in
 * two text boxes. Accept parses them back and writes to the same TradeTraderTime object only when
 * both parse and the end is after the start, then closes with DialogResult true.
 */
using System;
using System.Windows;
using RiskMan.DataClass.Models.RM;

namespace RiskMan.Config
{
    /// <summary>
    /// Окно времени торговли трейдера
    /// </summary>
    public partial class TradeTimeView : Window
    {
        /// <summary>
        /// The item is changed in place, so the caller sees the new times through its own
        /// reference. Closing without Accept leaves it unchanged.
        /// </summary>
        private readonly TradeTraderTime _item;

        public TradeTimeView(TradeTraderTime item)
        {
            InitializeComponent();
            _item = item;
            TxbxStart.Text = item.StartTradeTime.ToString();
            TxbxEnd.Text = item.EndTradeTime.ToString();
        }

        private void BtnAccept_Click(object sender, RoutedEventArgs e)
        {
            TimeSpan start, end;
            // For example, 09:00:00 and 18:00:00 pass, while equal times, or an end before the
            // start, show the message and keep the window open.
            if (!TimeSpan.TryParse(TxbxStart.Text, out start) || !TimeSpan.TryParse(TxbxEnd.Text, out end) || end <= start)
            {
                MessageBox.Show("Укажите начало и окончание в виде ЧЧ:ММ:СС, окончание позже начала", Title);
                return;
            }
            _item.StartTradeTime = start;
            _item.EndTradeTime = end;
            DialogResult = true;
        }
    }
}
