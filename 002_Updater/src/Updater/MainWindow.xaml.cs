/*
 * Runs a three-step update from the window's buttons: load fetches the version descriptor and
 * starts the archive download, install extracts the archive over this program's folder, and run
 * starts the main program and exits. One Updater instance carries the downloaded path and the
 * handed-over controls between steps.
 */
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
            buttonInstall.Visibility = Visibility.Collapsed;
            buttonRun.Visibility = Visibility.Collapsed;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ListBox_Log.Items.Add("Вас приветствует модуль обновления Риск Менеджера");
            ListBox_Log.Items.Add("Нажмите \"загрузить\" для загрузки новой версии.");

        }

        private void buttonLoad_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _update.Run();

                // Run leaves both null unless the descriptor holds exactly one version element and
                // one path element.
                if (_update.VersionNew != null && _update.Path != null)
                {
                    ListBox_Log.Items.Add(string.Format("Загружаемая версия: {0} {1} ", _update.VersionNew, _update.Path));

                    ListBox_Log.Items.Add("Запуск процесса загрузки...");

                    // Returns once the download starts; the completion handler later reveals the
                    // install button.
                    _update.LoadZipFile(ListBox_Log, progressBar, buttonLoad, buttonInstall); //Загружаем  

                }
                else
                {
                    ListBox_Log.Items.Add("При загрузке версии произошла ошибка");
                }
            }
            catch (Exception ex)
            {
                // LoadZipFile logs its own exceptions, so errors shown here mostly come from Run,
                // such as a failed descriptor fetch or unparsable version text.
                MessageBox.Show(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        private void buttonInstall_Click(object sender, RoutedEventArgs e)
        {
            ListBox_Log.Items.Add("Запуск процесса установки...");

            ListBox_Log.Items.Add("Файл с обновлением: " + _update.UpdateLoadFilePath);

            _update.InstallLoadedFile();


            // Shown whatever the extraction outcome; a failure appears only in the log.
            buttonRun.Visibility = Visibility.Visible;
        }



        private void buttonRun_Click(object sender, RoutedEventArgs e)
        {
            var startInfo = new ProcessStartInfo();
            // Looks for the main program beside this updater, in the folder the archive was just
            // extracted into.
            startInfo.FileName = System.IO.Path.GetDirectoryName(Application.ResourceAssembly.Location) + "/RiskMan.exe";
            Process.Start(startInfo);
            System.Environment.Exit(1);
        }
    }
}
