/*
 * Dialog that edits a given Level2ViewModel in place. Client codes and security codes come from
 * the data provider, and the numeric fields are prefilled from the row. Accept validates the
 * input, writes it back to the same object and sets DialogResult to true, which closes the dialog.
 * Cancel closes it without setting DialogResult.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LevelTwo.ViewModels;
using RiskMan;
using RiskMan.DataClass;
using RiskMan.DataClass.Models;
using RiskMan.Views.Dialogs;
using TheControllerRisk;

namespace LevelTwo.Views
{
    public partial class RowSettingView
    {
        #region ПОЛЯ ДАННЫХ
        private Level2ViewModel level2;

        private MainWindow main;

        private Data data; 
        #endregion

        /// <summary>
        /// Инициализация. Получение классов для работы.
        /// </summary>
        /// <param name="_main">Начальное окно для получения данных</param>
        /// <param name="level2">Объект для получения параметров торгов</param>
        public RowSettingView(MainWindow _main, Level2ViewModel level2)
        {
            InitializeComponent();
            main = _main;
            data = _main._dataProvider;
            this.level2 = level2;

            InitializeControls();
        }

        /// <summary>
        /// Инициализация ячеек данных
        /// </summary>
        private void InitializeControls()
        {
            // The combo boxes receive their lists but no selection from the row. A choice must
            // therefore be made again even when editing, because Accept requires both
            // SelectedIndex values to be at least zero.
            ComboBox_ClientCode.ItemsSource = data.GetTradeList().Select(a => a.ClientCode);
            ComboBox_Seccode.ItemsSource = data.GetSeccodeList();

            TextBox_Volume.Text = level2.Volume.ToString();
            TextBox_Interval.Text = level2.Interval.ToString();
            TextBox_MinLevel.Text = level2.MinLevel.ToString();
            TextBox_MaxLevel.Text = level2.MaxLevel.ToString();
            ComboBox_ModeList.ItemsSource = level2.ModeList;

            CheckBox_IsTrade.IsChecked = level2.isTrade;
        }

        /// <summary>
        /// Кнопка отмены
        /// </summary>
        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the field only detaches this dialog from the row. The caller's object is
            // unchanged, and DialogResult stays unset.
            level2 = null;
            Close();
        }

        /// <summary>
        /// Кнопка принять
        /// </summary>
        private void Button_Accept_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Volume, MaxLevel and MinLevel must convert to positive numbers. Interval, Mode
                // and the order of MinLevel and MaxLevel are not checked.
                if (ComboBox_Seccode.SelectedIndex >= 0 && 
                    ComboBox_ClientCode.SelectedIndex >= 0 && 
                    Settings.cfg.ToDoubleFormControls(TextBox_Volume.Text) > 0 &&
                    Settings.cfg.ToDoubleFormControls(TextBox_MaxLevel.Text) > 0 && 
                    Settings.cfg.ToDoubleFormControls(TextBox_MinLevel.Text) > 0)
                {
                    level2.ClientCode = ComboBox_ClientCode.SelectedItem.ToString();
                    // Account is looked up from the chosen client code rather than entered by the
                    // user.
                    level2.Account = data.GetAccount(level2.ClientCode);
                    level2.Seccode = ComboBox_Seccode.SelectedItem.ToString();
                    level2.Volume = Settings.cfg.ToDoubleFormControls(TextBox_Volume.Text);
                    level2.Interval = Settings.cfg.ToDoubleFormControls(TextBox_Interval.Text);
                    level2.MinLevel = Settings.cfg.ToDoubleFormControls(TextBox_MinLevel.Text);
                    level2.MaxLevel = Settings.cfg.ToDoubleFormControls(TextBox_MaxLevel.Text);
                    level2.isTrade = CheckBox_IsTrade.IsChecked.Value;
                    // The as cast yields null when no mode is selected.
                    level2.Mode = ComboBox_ModeList.SelectedItem as string;
                    DialogResult = true;
                }
                else
                {
                    new DialogOkCancel("Проверьте правильность веденной информации и повторите снова", "Ошибка");
                }
            }
            catch (Exception ex)
            {
             // Any exception ends up here. Fields assigned before it stay written to the caller's
             // object, and DialogResult is not set.
             new DialogOkCancel(ex.ToString(), "Ошибка");
                level2 = null;
            }
        }

        /// <summary>
        /// загрузка окна
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
