/*
 * Read-only grid bound at construction directly to the main window data provider's OrderList. No
 * copy of the collection is made.
 */
using AvalonDock;

namespace RiskMan.Views.Tables
{
    /// <summary>
    /// Таблица "Заявки" (только чтение)
    /// </summary>
    public partial class TableOrders : DocumentContent
    {
        public TableOrders()
        {
            InitializeComponent();
            DtgdTable.ItemsSource = MainWindow.StaticRiskMan._dataProvider.OrderList;
        }
    }
}
