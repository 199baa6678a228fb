/*
 * Holds the fields of one deal with no logic of its own: trade time, order number, class and
 * security codes, operation, account, price, count, comment, client code and volume.
 */
namespace RiskMan.DataClass.Models
{
    using System;

    public class DealModel
    {
        public DealModel() { }
        public DateTime DateTrade { get; set; }
        public long Order { get; set; }
        public string ClassCode { get; set; }
        public string Seccode { get; set; }
        public string Operation { get; set; }
        public string Account { get; set; }
        public double Price { get; set; }
        public int Count { get; set; }
        public string Comment { get; set; }
        public string ClientCode { get; set; }
        public double Volume { get; set; }
    }
}
