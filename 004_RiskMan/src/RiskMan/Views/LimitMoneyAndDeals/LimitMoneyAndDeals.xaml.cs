/*
 * Code-behind for the money-and-deals limits view, whose grid is bound to the shared
 * LimitMoneyAndDealsList held by the main window's data provider. The constructor takes the static
 * MainWindow instance, builds the XAML and sets the title from configuration. Adding a row goes
 * through a modal newLimitMoneyAndDeals dialog filled into a fresh model. The model is appended to
 * the shared list only on a true dialog result, after which Update rebinds the grid. The remaining
 * handlers have empty bodies, so those buttons and grid events do nothing.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using AvalonDock;
using RiskMan.DataClass.Models;
using Microsoft.Win32;
using System.Windows.Threading;
using Settings = TheControllerRisk.Settings;

namespace RiskMan.Views.LimitMoneyAndDeals
{
    public partial class LimitMoneyAndDeals
    {
        private MainWindow mainWindow;
        VerificationLicense ver = new VerificationLicense();
        DispatcherTimer _dsUpdate;
        List<PositionModel> positionModel;
        public List<string> SeccodeList = new List<string>();
        string _formate;
        public LimitMoneyAndDeals()
        {
            // Reading the static instance lets this view reach the same _dataProvider as the rest
            // of the program without receiving it as a parameter.
            mainWindow = MainWindow.StaticRiskMan;
            InitializeComponent();
            Title = Settings.cfg.MAINFUNCTION_LIMITMONEYANDDEALS;
        }

        private void buttonStart_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Button_AddRow_Click(object sender, RoutedEventArgs e)
        {
            //объявили модель для заполнения
            LimitMoneyAndDealsModel lmadm = new LimitMoneyAndDealsModel();
            //заполенили форму
            newLimitMoneyAndDeals newLimitMoneyAndDealsform = new newLimitMoneyAndDeals(mainWindow, lmadm, mainWindow._dataProvider, false);
                       
            newLimitMoneyAndDealsform.ShowDialog();

            // DialogResult is a nullable bool, so comparing with true also rejects null, the value
            // left when the dialog is closed without a result.
            if (newLimitMoneyAndDealsform.DialogResult == true)
                mainWindow._dataProvider.LimitMoneyAndDealsList.Add(lmadm);
            // The grid is rebound whether or not a row was added.
            Update();
        }


        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
        }

        #region Общее

        private void LimitMoneyAndDealsViewLayout_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {

        }

        

        private void dtgdLimitStock_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void dtgdLimitStock_MouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void dtgdLimitStock_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void dtgdLimitMoneyAndDeals_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        #endregion          

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
        }

       public void Update()
        {
            // The grid is given the provider's list itself, not a copy.
            dtgdLimitMoneyAndDeals.ItemsSource = mainWindow._dataProvider.LimitMoneyAndDealsList;
        }
    }
}
