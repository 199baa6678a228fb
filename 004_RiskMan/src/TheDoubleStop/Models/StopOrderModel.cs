using System;

namespace TheDoubleStop.Models
{
    /// <summary>
    /// Plain data holder with no validation. Until filled, strings are null, numbers zero and Time
    /// is DateTime.MinValue.
    /// </summary>
    public class StopOrderModel
    {
        public long Number { get; set; } // номер стоп-заявки
        public DateTime Time { get; set; } // время активации
        public string TypeStop { get; set; } // тип стоп-заявки
        public string Seccode { get; set; } // код бумаги
        public string TradeAccount { get; set; } // торговый счет
        public string ClientCode { get; set; } // код клиента
        public string Operation { get; set; } // операция
        public double StopPrice { get; set; } // стоп-цена
        public double Price { get; set; } // цена исполнения
        public int Count { get; set; } // всего лотов
        public int AciveCount { get; set; } // осталось лотов
        public int PerformedCount { get; set; } // исполнено лотов
        public string Comment { get; set; } // комментарий
        public long NumberOrder { get; set; } // связанная заявка
        public string Status { get; set; } // статус

        //*********************** параметры для TheControllerRisk

        public string Result { get; set; } // резульат выставления стоп заявки
        public string UID { get; set; } // уникальный идентификатор стоп-заявки из задержанных
        /// <summary>
        /// Stored as int, while Number and NumberOrder are long.
        /// </summary>
        public int TID { get; set; } // уником. номер транзакции пользователя, указанный при отправке стоп-заявки
        public string StatusTransaction { get; set; } // статус транзакции


        /// <summary>
        /// These three carry no comment and are set nowhere in this class.
        /// </summary>
        public double OtsupMaxMin { get; set; }
        public double Spread { get; set; }
        public TimeSpan TimeKillOrRemove { get; set; }
    }
}
