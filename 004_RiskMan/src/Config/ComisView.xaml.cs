using System;
using System.Collections.ObjectModel;
using System.Windows;
using RiskMan.DataClass.Models.RM;

namespace RiskMan.Config
{
    /// <summary>
    /// Ступень комиссии ММВБ по обороту: новая (Item) или изменение выбранной
    /// </summary>
    public partial class ComisView : Window
    {
        /// <summary>Ступень; null при отмене</summary>
        public MmvbComisClass Item;

        private readonly MmvbComisClass _edit;

        public ComisView(ObservableCollection<MmvbComisClass> list)
        {
            InitializeComponent();
        }

        public ComisView(MmvbComisClass item)
        {
            InitializeComponent();
            _edit = item;
            TxbxFrom.Text = item.FromMonetaryTurn.ToString();
            TxbxTo.Text = item.ToMonetaryTurn.ToString();
            TxbxComission.Text = item.Comission.ToString();
        }

        private void BtnAccept_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var item = _edit ?? new MmvbComisClass();
                item.FromMonetaryTurn = cfg.ToDoubleFormControls(TxbxFrom.Text);
                item.ToMonetaryTurn = cfg.ToDoubleFormControls(TxbxTo.Text);
                item.Comission = cfg.ToDoubleFormControls(TxbxComission.Text);
                Item = item;
                DialogResult = true;
            }
            catch (FormatException)
            {
                MessageBox.Show("Введите числа", Title);
            }
        }
    }
}
