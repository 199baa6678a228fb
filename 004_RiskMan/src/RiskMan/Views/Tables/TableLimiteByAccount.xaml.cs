using AvalonDock;

namespace RiskMan.Views.Tables
{
    /// <summary>
    /// Таблица "Лимиты по счетам (срочный рынок)" (только чтение)
    /// </summary>
    public partial class TableLimiteByAccount : DocumentContent
    {
        public TableLimiteByAccount()
        {
            InitializeComponent();
            DtgdTable.ItemsSource = MainWindow.StaticRiskMan._dataProvider.LimitebyAccount;
        }
    }
}
