using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Shapes;
using UpdaterClass;

namespace Updater
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly UpdaterClass.Updater _update = new UpdaterClass.Updater();

        public MainWindow()
        {
            InitializeComponent();

            //Изначально супер-кнопок нет
            button1.Visibility = Visibility.Collapsed;
            button3.Visibility = Visibility.Collapsed;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            RichTextBox_Log.Items.Add("Вас приветствует модуль обновления Риск Менеджера");
            RichTextBox_Log.Items.Add("Нажмите \"загрузить\" для загрузки новой версии.");

        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _update.Run();

                if (_update.VersionNew != null && _update.Path != null)
                {
                    RichTextBox_Log.Items.Add(string.Format("Загружаемая версия: {0} {1} ", _update.VersionNew.ToString(), _update.Path));

                    RichTextBox_Log.Items.Add("Запуск процесса загрузки...");

                    _update.LoadZipFile(RichTextBox_Log, progressBar1, button2, button1); //Загружаем  

                }
                else
                {
                    RichTextBox_Log.Items.Add(string.Format("При загрузке версии произошла ошибка"));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            RichTextBox_Log.Items.Add("Запуск процесса установки...");

            RichTextBox_Log.Items.Add("Файл с обновлением: " + _update.UpdateLoadFilePath);

            _update.InstallLoadedFile();


            button3.Visibility = Visibility.Visible;
        }



        private void button3_Click(object sender, RoutedEventArgs e)
        {
            var startInfo = new ProcessStartInfo();
            startInfo.FileName = System.IO.Path.GetDirectoryName(Application.ResourceAssembly.Location) + "/" + "RiskMan.exe";
            Process.Start(startInfo);
            System.Environment.Exit(1);
        }
    }
}
