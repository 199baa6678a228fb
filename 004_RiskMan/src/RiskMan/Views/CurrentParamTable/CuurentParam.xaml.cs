/*
 * Shows the current-parameter table as a dockable document, with its grid bound to the main
 * window's CurrentList.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.ComponentModel;
using RiskMan.DataClass.Models;
using AvalonDock;
using RiskMan.DataClass;
using RiskMan.Views.CurrentParamTable;

namespace RiskMan.Views.CurrentParamTable
{
    /// <summary>
    /// Логика взаимодействия для CuurentParam.xaml
    /// </summary>
    public partial class CuurentParam : DocumentContent, INotifyPropertyChanged
    {
        MainWindow mainWindow;
        DispatcherTimer _dsUpdate;
        

        public CuurentParam()
        {
            // Reads the static main window before building the view, so the main window and its
            // data provider must exist before this document is created.
            this.mainWindow = MainWindow.StaticRiskMan;
            InitializeComponent();
            dtgdCurParam.ItemsSource = mainWindow._dataProvider.CurrentList;
        }


        #region Обновление таблицы

        private void CurrentParam_Loaded(object sender, RoutedEventArgs e)
        {

        }
        #endregion

     
    }


}
