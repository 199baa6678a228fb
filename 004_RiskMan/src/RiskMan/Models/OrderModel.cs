using System;

namespace RiskMan.Models
{
    /// <summary>
    /// Заявка QUIK (таблица заявок)
    /// </summary>
    [Serializable]
    public class OrderModel
    {
        public long Number { get; set; } // номер заявки
        public DateTime Time { get; set; } // время выставления
        public string Account { get; set; } // торговый счет
        public string ClientCode { get; set; } // код клиента
        public string Seccode { get; set; } // код бумаги
        public string ClassCode { get; set; } // класс бумаги
        public string Operation { get; set; } // операция
        public double Price { get; set; } // цена
        public int Count { get; set; } // количество
        public int OstCount { get; set; } // остаток
        public string Status { get; set; } // состояние
        public int TID { get; set; } // номер транзакции
    }
}
