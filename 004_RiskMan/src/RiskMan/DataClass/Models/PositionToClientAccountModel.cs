/*
 * Plain data holder for one position record: company, account and security code strings, an
 * expiration timestamp, integer counts for the entry, current and active buy/sell figures, and
 * double-valued price, margin and cost figures. It has no logic, validation or change
 * notification, so each property only stores what callers assign.
 */
using System;

namespace RiskMan.DataClass.Models
{
    public class PositionToClientAccountModel
    {
        public string Company { get; set; }
        public string Account { get; set; }
        public string Seccode { get; set; }
        public DateTime DataExpiration { get; set; }
        public int EnterLongPos { get; set; }
        public int EnterShortPos { get; set; }
        public int EnterEmptyPos { get; set; }
        public int CurrentLongPos { get; set; }
        public int CurrentShortPos { get; set; }
        public int CurrentEmptyPos { get; set; }
        public int ActiveBuy { get; set; }
        public int ActiveSell { get; set; }
        public double MarkCurrentEmptyPos { get; set; }
        public double PlanEmptyPos { get; set; }
        public double VariableMarga { get; set; }
        public double EffectPricePos { get; set; }
        public double CostPos { get; set; }
    }
}
