/*
 * Saves and restores six of Data's lists as binary .dat files in the folder named by
 * Settings.Default.PathSaveSetting, one file per list. Lists pairs each file name with the live
 * list object. Because of that, Load refills those existing collections in place rather than
 * replacing them. Each list is handled on its own: a failure on one is logged and the others still
 * load or save.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using RiskMan.Properties;

namespace RiskMan.DataClass
{
    /// <summary>
    /// Сохранение и загрузка списков пользователя (терминалы, правила риск менеджера, стопы, лимиты)
    /// в папке Settings.PathSaveSetting
    /// </summary>
    public class History
    {
        private readonly Data _data;

        public History(Data data)
        {
            _data = data;
        }

        /// <summary>Сохраняемые списки Data и имена их файлов</summary>
        private (string, IList)[] Lists
        {
            get
            {
                // Built on each access, so it always refers to the list instances currently held
                // by _data.
                return new (string, IList)[]
                {
                    ("T2QItems", _data.T2QItems), ("RMItems", _data.RMItems), ("StopList", _data.StopList), ("MmvbComisList", _data.MmvbComisList),
                    ("LimitStockList", _data.LimitStockList), ("LimitMoneyAndDealsList", _data.LimitMoneyAndDealsList)
                };
            }
        }

        public void Load()
        {
            foreach (var (name, list) in Lists)
                Load(name, list);
        }

        public void Save()
        {
            foreach (var (name, list) in Lists)
                Save(name, list);
        }

        private static string FileName(string name)
        {
            // For example, "StopList" becomes StopList.dat inside the configured folder.
            return Path.Combine(Settings.Default.PathSaveSetting, name + ".dat");
        }

#pragma warning disable SYSLIB0011
        private static void Save(string name, IList list)
        {
            try
            {
                // CreateDirectory does nothing when the folder already exists.
                Directory.CreateDirectory(Settings.Default.PathSaveSetting);
                // File.Create truncates an existing file. The list is copied into an ArrayList so
                // every file holds the same type, which Load casts back to.
                using (var stream = File.Create(FileName(name)))
                    new BinaryFormatter().Serialize(stream, new ArrayList(list));
            }
            catch (Exception ex)
            {
                // The error is logged with the list name, and the remaining lists are still saved.
                Config.cfg.SetLog("Не удалось сохранить " + name + ": " + ex.Message, typeof(History), null);
            }
        }

        private static void Load(string name, IList list)
        {
            // A missing file leaves the in-memory list exactly as it was.
            if (!File.Exists(FileName(name)))
                return;
            try
            {
                using (var stream = File.OpenRead(FileName(name)))
                {
                    // The whole file is deserialized and cast before Clear, so an unreadable file
                    // leaves the list intact. A failure while adding items can leave it partly
                    // filled.
                    var items = (ArrayList)new BinaryFormatter().Deserialize(stream);
                    list.Clear();
                    foreach (var item in items)
                        list.Add(item);
                }
            }
            catch (Exception ex)
            {
                Config.cfg.SetLog("Не удалось загрузить " + name + ": " + ex.Message, typeof(History), null);
            }
        }
#pragma warning restore SYSLIB0011
    }
}
