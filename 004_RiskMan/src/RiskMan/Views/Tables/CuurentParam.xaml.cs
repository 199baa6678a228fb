/*
 * A dock document whose grid shows the CurrentList collection held by the main window's data
 * provider.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using AvalonDock;
using RiskMan.Models;

namespace RiskMan.Views.Tables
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
                // MainWindow.StaticRiskMan must already be set before this view is built, because
                // the grid's source is read from it.
                mainWindow = MainWindow.StaticRiskMan;
           
			InitializeComponent();

            // The grid is bound to the collection itself, not to a copy of it.
            DtgdCurrentParam.ItemsSource = mainWindow._dataProvider.CurrentList;
        }

        private void CurrentParam_Loaded(object sender, RoutedEventArgs e)
        {

        }

    }
}
