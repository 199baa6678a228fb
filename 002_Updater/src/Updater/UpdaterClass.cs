/*
 * Fetches an XML descriptor naming a new version and an archive location, downloads that archive
 * into a shared documents folder and extracts it over the running program's folder. Calls must
 * follow Run, then LoadZipFile, then InstallLoadedFile. Run fills VersionNew and Path. LoadZipFile
 * needs both to name and fetch the file, and it stores the log list, progress bar and buttons.
 * Installation then reads the stored file path and log. Download progress and completion come back
 * through WebClient events, which update those stored controls.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml;
using Ionic.Zip;

namespace UpdaterClass
{
    class Updater
    {
        /// <summary>Адрес version.xml: настройка VersionXmlAddress в Updater.dll.config</summary>
        public string VersionXmlAddress = ConfigurationManager.AppSettings["VersionXmlAddress"] ?? "http://updates.example/userid/SampleUser/version.xml";

        /// <summary>
        /// Set by LoadZipFile and reused by the download event handlers and the install step, which
        /// have no other access to the window.
        /// </summary>
        private ListBox _logListBox;
        private ProgressBar _progressBar;
        private Button _buttonLoad;
        private Button _buttonInstall;

        /// <summary>
        /// Empty until LoadZipFile builds the target path; ExtractZipFile reads the archive from
        /// it.
        /// </summary>
        public string UpdateLoadFilePath = "";

        /// <summary>
        /// Начало работы обновления
        /// </summary>
        public void Run()
        {
            GetVersion();
        }

        /// <summary>
        /// Получаем версию из Xml по указанному адресу
        /// </summary>
        private void GetVersion()
        {
            var doc = new XmlDocument();

            // A descriptor containing a DOCTYPE makes loading throw instead of being processed.
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit };
            // The address is opened directly as a URI, so the fetch is synchronous and blocks the
            // calling thread.
            using (var reader = XmlReader.Create(VersionXmlAddress, settings))
            {
                doc.Load(reader);
            }


            XmlNodeList versionList = doc.GetElementsByTagName("version");//Тег с версией
            XmlNodeList pathList = doc.GetElementsByTagName("path");//Тег с путем

            // Zero or repeated tags clear both values, which the caller treats as a failed check;
            // malformed version text instead makes the Version constructor throw.
            if (versionList.Count == 1 && pathList.Count == 1)
            {
                VersionNew = new Version(versionList.Item(0).InnerText);

                Path = pathList.Item(0).InnerText;
            }
            else
            {
                VersionNew = null;

                Path = null;
            }
        }

        /// <summary>
        /// Загрузка файла из сети
        /// </summary>
        /// <param name="ListBox_Log">Управление выводом сообщений</param>
        /// <param name="progressBar">Прогрессбар</param>
        /// <param name="buttonLoad">Кнопка "Загрузить"</param>
        /// <param name="buttonInstall">Кнопка "Установить"</param>
        public void LoadZipFile(ListBox ListBox_Log, ProgressBar progressBar, Button buttonLoad, Button buttonInstall)
        {
            try
            {
                _logListBox = ListBox_Log;
                _progressBar = progressBar;
                _buttonLoad = buttonLoad;
                _buttonInstall = buttonInstall;

                var client = new WebClient();
                client.DownloadFileCompleted += client_DownloadFileCompleted;
                client.DownloadProgressChanged += client_DownloadProgressChanged;

                //Создаем локальный путь для загрузки

                var folder = System.IO.Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "RiskMan");
                Directory.CreateDirectory(folder);
                UpdateLoadFilePath = System.IO.Path.Combine(folder,
                    string.Format("v{0}_{1}_{2}_{3}.zip",
                        VersionNew.Major, VersionNew.Minor, VersionNew.Build, VersionNew.Revision
                    ));

                // Returns immediately; progress and completion arrive through the handlers
                // attached above, on the UI thread when started from it.
                client.DownloadFileAsync(new Uri(Path), UpdateLoadFilePath);

            }
            catch (Exception exception)
            {
                _logListBox.Items.Add(exception.ToString());
            }
        }

        /// <summary>
        /// Вызывается по окончанию загрузки. Пишем в журнал результат, разблокируем кнопку установки, заблокиурем кнопку загрузки
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // A failed download leaves the load button enabled and the install button hidden, so
            // loading can be tried again.
            if (args.Error != null)
            {
                _logListBox.Items.Add("Ошибка: " + args.Error);
            }
            else
            {
                _buttonInstall.Visibility = Visibility.Visible;
                _buttonLoad.IsEnabled = false;

                _logListBox.Items.Add("Загрузка обновления завершена");
            }
        }

        /// <summary>
        /// Событие с информацией о ходе загрузки, заполняем полоску прогресса
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs args)
        {
            _progressBar.Value = args.ProgressPercentage;
        }

        /// <summary>
        /// Начало установки
        /// </summary>
        public void InstallLoadedFile()
        {
            // Extracts into the folder holding the running assembly, replacing the program's own
            // files; on failure the install button stays enabled for another try.
            if (ExtractZipFile(System.IO.Path.GetDirectoryName(Application.ResourceAssembly.Location)))
            {
                _logListBox.Items.Add("Установка обновления завершена");
                _buttonInstall.IsEnabled = false;
            }
        }

        /// <summary>
        /// Распаковка архива с заменой существующих файлов
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        bool ExtractZipFile(string path)
        {
            try
            {
                using (var zip = ZipFile.Read(UpdateLoadFilePath))
                {
                    // файлы архива ложатся только в папку программы
                    var root = System.IO.Path.GetFullPath(path + System.IO.Path.DirectorySeparatorChar);
                    // Every entry is checked before any is extracted, so one entry resolving
                    // outside the folder, such as ..\x.dll, aborts with nothing written.
                    foreach (ZipEntry e in zip)
                        if (!System.IO.Path.GetFullPath(System.IO.Path.Combine(root, e.FileName)).StartsWith(root, StringComparison.OrdinalIgnoreCase))
                            throw new InvalidDataException("Файл архива вне папки программы: " + e.FileName);
                    foreach (ZipEntry e in zip)
                    {
                        e.Extract(path, ExtractExistingFileAction.OverwriteSilently);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                _logListBox.Items.Add(e.ToString());
                // The exception text goes to the log, and the false result keeps the install
                // button enabled.
                return false;
            }
        }

        public Version VersionNew; //Новая версия

        public string Path; //Путь к файлу установки
    }
}
