/*
 * Dialog that edits one MMVB turnover commission bracket. The item constructor fills the three
 * text boxes from an existing bracket. Accept parses the boxes and writes the values into that
 * same bracket, or into a new one when none was given. It then exposes the result through Item and
 * closes with DialogResult true.
 */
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

        /// <summary>
        /// With this constructor _edit stays null, so Accept creates a new bracket.
        /// </summary>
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
                // All three values are parsed before any field is assigned, so a bad entry leaves
                // the edited bracket untouched.
                double from = cfg.ToDoubleFormControls(TxbxFrom.Text), to = cfg.ToDoubleFormControls(TxbxTo.Text), comission = cfg.ToDoubleFormControls(TxbxComission.Text);
                // An existing bracket is changed in place, so the caller's list already holds the
                // new values when the dialog closes.
                var item = _edit ?? new MmvbComisClass();
                item.FromMonetaryTurn = from;
                item.ToMonetaryTurn = to;
                item.Comission = comission;
                Item = item;
                DialogResult = true;
            }
            catch (FormatException)
            {
                // On a FormatException the dialog stays open and Item keeps its previous value.
                MessageBox.Show("Введите числа", Title);
            }
        }
    }
}
