using System;

namespace RiskMan.DataClass.Models.Quik
{
    /// <summary>
    /// Сделки Quik
    /// </summary>
    public class DealModel
    {
        /// <summary>
        /// Volume is stored as given and is not recomputed from Price and Count. Order is 64-bit,
        /// so numbers beyond Int32 range fit.
        /// </summary>
        public DateTime DateTrade { get; set; }  //дата и время сделки
        public Int64 Order { get; set; } // номер заявки
        public String ClassCode { get; set; }  //класс инструмента
        public String Seccode { get; set; } //код инструмента
        public String Operation { get; set; } //операция
        public String Account { get; set; } // номер ДЕПО
        public Double Price { get; set; } //цена за 1 шт
        public Int32 Count { get; set; } //количество
        public String Comment { get; set; }
        public String ClientCode { get; set; } //код клиента
        public Double Volume { get; set; } // сумма расчетов
    }
}
