using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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

        public void Load()
        {
            Load("T2QItems", _data.T2QItems);
            Load("RMItems", _data.RMItems);
            Load("StopList", _data.StopList);
            Load("MmvbComisList", _data.MmvbComisList);
            Load("LimitStockList", _data.LimitStockList);
            Load("LimitMoneyAndDealsList", _data.LimitMoneyAndDealsList);
        }

        public void Save()
        {
            Save("T2QItems", _data.T2QItems);
            Save("RMItems", _data.RMItems);
            Save("StopList", _data.StopList);
            Save("MmvbComisList", _data.MmvbComisList);
            Save("LimitStockList", _data.LimitStockList);
            Save("LimitMoneyAndDealsList", _data.LimitMoneyAndDealsList);
        }

        private static string FileName(string name)
        {
            return Path.Combine(Settings.Default.PathSaveSetting, name + ".dat");
        }

#pragma warning disable SYSLIB0011
        private static void Save<T>(string name, IEnumerable<T> list)
        {
            try
            {
                Directory.CreateDirectory(Settings.Default.PathSaveSetting);
                using (var stream = File.Create(FileName(name)))
                    new BinaryFormatter().Serialize(stream, list.ToList());
            }
            catch (Exception ex)
            {
                Config.cfg.SetLog("Не удалось сохранить " + name + ": " + ex.Message, typeof(History), null);
            }
        }

        private static void Load<T>(string name, ICollection<T> list)
        {
            if (!File.Exists(FileName(name)))
                return;
            try
            {
                using (var stream = File.OpenRead(FileName(name)))
                {
                    var items = (List<T>)new BinaryFormatter().Deserialize(stream);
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
