using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ScalpIxmevio.Models
{
    /// <summary>
    /// Настройки по счету, коду клиента и инструменту: отступы и спреды заявок
    /// </summary>
    [Serializable]
    public class CodeSettingsItem
    {
        public string Name { get; set; }
        public string Account { get; set; }
        public string ClientCode { get; set; }
        public string Seccode { get; set; }
        public double OrderOtst { get; set; } // отступ лимитной заявки
        public double Spread { get; set; } // спред заявки "по рынку"
        public double SLOtst { get; set; } // отступ стоп-лосса от цены входа
        public double SlSpread { get; set; } // спред стоп-лосса
        public double TakeOtst { get; set; } // отступ тейк-профита от цены входа
        public double SSLOtst { get; set; } // отступ стоп-лимита от цены
        public double SSLSpread { get; set; } // спред стоп-лимита
    }

    [Serializable]
    public class CodeSettingsItems : List<CodeSettingsItem>
    {
    }

    /// <summary>
    /// Список объемов (в процентах от максимального) и выбранный объем и инструмент
    /// </summary>
    [Serializable]
    public class VolumeItems
    {
        public int Lot { get; set; }
        public string Seccode { get; set; }
        /// <summary>
        /// A new instance never starts with a null VolumeList; the volume settings window keeps it
        /// sorted ascending and free of duplicates.
        /// </summary>
        public List<int> VolumeList { get; set; } = new List<int>();
    }

    /// <summary>
    /// Строка таблицы панели: позиция и объемы по счету и инструменту
    /// </summary>
    public class InfoTableItem : INotifyPropertyChanged
    {
        private string _name, _account, _clientCode, _seccode;
        private int _maxVolume, _volume, _curPosition;
        private bool _isTrade;
        private double _sLimitPrice, _curEnter;

        /// <summary>
        /// Every setter raises PropertyChanged even when the value is unchanged, so bound grid
        /// cells refresh on each assignment, repeated ones included.
        /// </summary>
        public string Name { get { return _name; } set { _name = value; OnPropertyChanged("Name"); } }
        public string Account { get { return _account; } set { _account = value; OnPropertyChanged("Account"); } }
        public string ClientCode { get { return _clientCode; } set { _clientCode = value; OnPropertyChanged("ClientCode"); } }
        public string Seccode { get { return _seccode; } set { _seccode = value; OnPropertyChanged("Seccode"); } }
        public int MaxVolume { get { return _maxVolume; } set { _maxVolume = value; OnPropertyChanged("MaxVolume"); } }
        public int Volume { get { return _volume; } set { _volume = value; OnPropertyChanged("Volume"); } }
        public int CurPosition { get { return _curPosition; } set { _curPosition = value; OnPropertyChanged("CurPosition"); } }
        public bool IsTrade { get { return _isTrade; } set { _isTrade = value; OnPropertyChanged("IsTrade"); } }
        public double SLimitPrice { get { return _sLimitPrice; } set { _sLimitPrice = value; OnPropertyChanged("SLimitPrice"); } }
        public double CurEnter { get { return _curEnter; } set { _curEnter = value; OnPropertyChanged("CurEnter"); } }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Setters pass the property name as a literal; renaming a property without changing its
        /// string stops the binding from updating, with no error.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            // The handler is read once by ?., so nothing is raised and nothing throws while no one
            // has subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    /// <summary>
    /// Заявка к отправке
    /// </summary>
    public class Item
    {
        public string Account { get; set; }
        public string ClientCode { get; set; }
        public string Seccode { get; set; }
        public string Classcode { get; set; }
        public string Operation { get; set; }
        public double Price { get; set; }
        public int Lot { get; set; }
    }
}
