/*
 * Plain data holder for one stop order with no logic of its own: each member is an auto-property,
 * so values are whatever the filling code assigns, and unset ones keep their defaults (null
 * strings, zero numbers, DateTime.MinValue, TimeSpan.Zero).
 */
using System;


namespace RiskMan.DataClass.Models.Quik
{
    public class StopOrderModel
    {
        public Int64 Number { get; set;}
        public DateTime Time{ get; set; }
        public string TypeStop { get; set; }
        public string Seccode{ get; set; }         
        public string TradeAccount{ get; set; }
        public string Operation { get; set; }
        public double StopPrice { get; set; }
        public double Price { get; set; }
        public int Count { get; set; }         
        public int AciveCount { get; set; }
        public int PerformedCount { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// NumberOrder is a separate 64-bit value from Number; nothing in this class links or
        /// checks the two against each other.
        /// </summary>
        public Int64 NumberOrder { get; set; }
        public string Status { get; set; }
        public string Result { get; set; }
        public string UID { get; set; }
        public int TID { get; set; }
        public string ClientCode { get; set; }
        public double OtsupMaxMin { get; set; }
        public double Spread { get; set; }
        public TimeSpan TimeKillOrRemove { get; set; }
        public string StatusTransaction { get; set; }

     
    }
}
