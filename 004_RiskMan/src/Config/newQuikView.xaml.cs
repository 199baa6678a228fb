/*
 * Edits a QUIK terminal entry. The constructor fills the name, path and comments, lists the
 * terminal's own trades checked, then appends every other known account/client pair unchecked.
 * Accept builds a new QuikItem from the text boxes and the checked rows, without modifying the
 * passed item, and closes with DialogResult true.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using RiskMan.DataClass;
using RiskMan.DataClass.Models;

namespace RiskMan.Config
{
    /// <summary>
    /// Терминал QUIK: название, папка, комментарий и счета, которыми он торгует
    /// </summary>
    public partial class newQuikView : Window
    {
        /// <summary>Результат; null при отмене</summary>
        public QuikItem tmpQuik;

        /// <summary>
        /// One row per listed trade. Rows hold the Trade objects themselves, so the result shares
        /// them with the source lists.
        /// </summary>
        private readonly List<TradeRow> _rows;

        public newQuikView(bool isEdit, QuikItem item, Data data)
        {
            InitializeComponent();
            Title = isEdit ? "Изменение терминала" : "Новый терминал";
            TxbxName.Text = item.Name;
            TxbxPath.Text = item.Path;
            TxbxComments.Text = item.Comments;
            // A null TradeList is treated as empty.
            var trades = item.TradeList ?? new ObservableCollection<Trade>();
            _rows = trades.Select(t => new TradeRow { Trade = t, IsChecked = true }).ToList();
            // Duplicates are matched on Account plus ClientCode against all rows so far, including
            // rows added earlier in this loop, so a pair repeated in GetTradeAllList is shown
            // once.
            foreach (var t in data.GetTradeAllList())
                if (!_rows.Any(r => r.Trade.Account == t.Account && r.Trade.ClientCode == t.ClientCode))
                    _rows.Add(new TradeRow { Trade = t });
            LstbxTrades.ItemsSource = _rows;
        }

        private void BtnAccept_Click(object sender, RoutedEventArgs e)
        {
            tmpQuik = new QuikItem
            {
                Name = TxbxName.Text,
                Path = TxbxPath.Text,
                Comments = TxbxComments.Text,
                TradeList = new ObservableCollection<Trade>(_rows.Where(r => r.IsChecked).Select(r => r.Trade))
            };
            DialogResult = true;
        }

        public class TradeRow
        {
            public Trade Trade { get; set; }
            public bool IsChecked { get; set; }
            /// <summary>
            /// Shown text, e.g. "A1 / C1".
            /// </summary>
            public string Title { get { return Trade.Account + " / " + Trade.ClientCode; } }
        }
    }
}
