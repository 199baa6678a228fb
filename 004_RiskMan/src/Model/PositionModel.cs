/*
 * Plain position record with auto-properties; strings start null, Count at 0 and both flags at
 * false.
 */
using System;

namespace RiskMan.DataClass.Models
{
    /// <summary>
    /// Параметры позиции
    /// </summary>
    public class PositionModel
    {
        public String Account { get; set; }
        public String ClientCode { get; set; }
        public String Seccode { get; set; }
        public Int32 Count { get; set; }
        public Boolean Message { get; set; }
        public Boolean MessageRegim { get; set; }
    }
}
