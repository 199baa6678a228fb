/*
 * Holds one security limit row as plain auto-properties, with no validation or notification.
 */
namespace RiskMan.DataClass.Models
{
    /// <summary>
    /// Декларируемые активы
    /// </summary>
    public class EmitentLimitModel
    {
        public string Emitent { get; set; } // Имя Эмитента
        public string NameSeccode { get; set; }
        public string Seccode { get; set; }
        public string Account { get; set; }
        public string ClientCode { get; set; }
        /// <summary>
        /// Balance and limit figures are ints, so they cannot hold fractional quantities; only
        /// PriceAcquisition is a double.
        /// </summary>
        public int EnterOst { get; set; }
        public int EnterLimit { get; set; }
        public int CurrentOst { get; set; }
        public int CurrentLimit { get; set; }
        public int Block { get; set; }
        public int Full { get; set; }
        public int Available { get; set; }
        public int Balance { get; set; }
        public double PriceAcquisition { get; set; }
    }
}
