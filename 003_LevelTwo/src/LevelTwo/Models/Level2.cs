using System;
using System.Collections.Generic;

namespace LevelTwo.Models
{
    /// <summary>
    /// Данные Level2
    /// </summary>
    public class Level2 : ICloneable
    {
        /// <summary>
        /// Счет
        /// </summary>
        public string Account { get; set; }
       
        /// <summary>
        /// Код клиента
        /// </summary>
        public string ClientCode { get; set; }

        /// <summary>
        /// Состояние работы
        /// </summary>
        public bool isRun { get; set; }

        /// <summary>
        /// Торговля запрещена/разрешена
        /// </summary>
        public bool IsTrade { get; set; }

        /// <summary>
        /// Set from the dialog's ModeList choice; null when nothing is picked there.
        /// </summary>
        public string Mode { get; set; }

        /// <summary>
        /// A field, not a property, so MemberwiseClone shares this one list between a row and its
        /// copies.
        /// </summary>
        public List<string> ModeList = new List<string> { "Long", "Short", "LongShort" };

        /// <summary>
        /// Код инструмента
        /// </summary>
        public string Seccode { get; set; }

        /// <summary>
        /// Объем ордера
        /// </summary>
        public double Volume { get; set; }

        /// <summary>
        /// Интервал снятия/постановки
        /// </summary>
        public double Interval { get; set; }

        /// <summary>
        /// Нижний предел открытия
        /// </summary>
        public double MinLevel { get; set; }

        /// <summary>
        /// Верхний предел открытия
        /// </summary>
        public double MaxLevel { get; set; }

        /// <summary>
        /// Отступ от лимитной заявки
        /// </summary>
        public double Otstup { get; set; }

        /// <summary>
        /// Текущая цена
        /// </summary>
        public double CurrentPrice { get; set; }

        /// <summary>
        /// Текущая позиция
        /// </summary>
        public double CurrentPos { get; set; }

        /// <summary>
        /// Текущий уровень открытия
        /// </summary>
        public double CurrentLevel { get; set; }

        /// <summary>
        /// Время следующей возмодной попытки исполнения
        /// </summary>
        public DateTime NextTime { get; set; }

        /// <summary>
        /// Конструктор
        /// </summary>
        public Level2()
        {
            // Rows start stopped until Start is pressed.
            isRun = false;   
        }

        /// <summary>
        /// Интерфейс клонирования
        /// </summary>
        public object Clone()
        {
            // Shallow copy: value fields and strings are independent, while ModeList stays shared
            // with the copy.
            return MemberwiseClone();
        }
    }
}
