using System;

namespace RiskMan.DataClass.Models
{
    /// <summary>
    /// Торговый счет и код клиента
    /// </summary>
    [Serializable]
    public class Trade
    {
        public string Account { get; set; }
        public string ClientCode { get; set; }
    }

    /// <summary>
    /// Площадка счета
    /// </summary>
    public enum MarketPlace
    {
        NONE,
        FORTS,
        MMVB
    }
}
