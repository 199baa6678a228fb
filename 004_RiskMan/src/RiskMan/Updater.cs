/*
 * Checks for an update by reading version.xml from the configured address and comparing it with
 * the running version. If the user says yes, it starts Updater.exe from the application folder and
 * shuts the application down. Run is the entry point: automatic calls respect the CheckUpdate
 * setting and show no dialog when already up to date or on errors. Manual calls always check and
 * report each outcome in a dialog. Errors are logged in both cases.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Xml;
using RiskMan.Properties;
using RiskMan.Views.Dialogs;

namespace RiskMan
{
    /// <summary>
    /// Проверка обновлений: version.xml по адресу из настроек (UpdateAddress); при новой версии - запуск Updater.exe
    /// </summary>
    public class Updater
    {
        private static Updater _instance;

        /// <summary>
        /// Created on the first call and reused afterwards.
        /// </summary>
        public static Updater Instance()
        {
            return _instance ?? (_instance = new Updater());
        }

        /// <summary>Версия из version.xml; null, если в файле не ровно одна версия и один путь</summary>
        public static Version GetVersion(string address)
        {
            var doc = new XmlDocument();
            // DTD processing is prohibited, so a document with a DOCTYPE throws instead of
            // loading. Load errors propagate to Run's catch.
            using (var reader = XmlReader.Create(address, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit }))
                doc.Load(reader);
            var versions = doc.GetElementsByTagName("version");
            // Exactly one version element and one path element must appear anywhere in the
            // document. The path's content is not read here.
            if (versions.Count != 1 || doc.GetElementsByTagName("path").Count != 1)
                return null;
            // Text that is not a version, such as "1.2a", throws, and the exception reaches Run's
            // catch.
            return new Version(versions[0].InnerText);
        }

        /// <summary>Более новая версия, чем current, или null</summary>
        public Version Check(Version current)
        {
            var version = GetVersion(Settings.Default.UpdateAddress);
            // Only a strictly newer version counts: 1.3 against a running 1.2 gives 1.3, and equal
            // versions give null.
            return version != null && version > current ? version : null;
        }

        public void Run(Version current, bool manual)
        {
            if (!manual && !Settings.Default.CheckUpdate)
                return;
            try
            {
                var version = Check(current);
                if (version == null)
                {
                    if (manual)
                        new DialogMessage("Установлена последняя версия " + current, "Обновление");
                    return;
                }
                var text = "Доступна новая версия " + version + ". Обновить?";
                // Manual checks ask through DialogYesNo and automatic ones through
                // DialogUpdateYesNo. Only a Yes result starts the update.
                if ((manual ? new DialogYesNo(text, "Обновление").Result : new DialogUpdateYesNo(text, "Обновление").Result) == MessageBoxResult.Yes)
                {
                    // Updater.exe is taken from the application's base directory and started
                    // through the shell.
                    Process.Start(new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, "Updater.exe")) { UseShellExecute = true });
                    // закрываемся, как при "Выход" (документы и данные сохраняются), чтобы Updater.exe мог заменить файлы
                    Application.Current.Shutdown();
                }
            }
            catch (Exception ex)
            {
                Config.cfg.SetLog("Проверка обновлений: " + ex.Message, GetType(), System.Reflection.MethodBase.GetCurrentMethod());
                if (manual)
                    new DialogMessage("Не удалось проверить обновления: " + ex.Message, "Обновление");
            }
        }
    }
}
