using System;

namespace RiskMan.DataClass.Models.Quik
{
    /// <summary>
    /// Позиции по счетам
    /// </summary>
    public class PositionToClientAccountModel
    {
        public string Company { get; set; } // Имя фирмы (брокера)
        public string Account { get; set; }
        public string Seccode { get; set; }
        public DateTime DataExpiration { get; set; } // Дата истечения
        public int EnterLongPos { get; set; } // Входящая длинная позиция
        public int EnterShortPos { get; set; } // Входящая короткая позиция
        /// <summary>
        /// This rule is not enforced, because the setters are independent. The caller keeps it,
        /// e.g. long 5 and short 2 give 3.
        /// </summary>
        public int EnterEmptyPos { get; set; } // Входящая суммарная позиция            
        //          Входящая суммарная позиция = Входящая длинная позиция – Входящая короткая позиция.
        public int CurrentLongPos { get; set; } // Текущая длинная позиция
        public int CurrentShortPos { get; set; } // Текущая короткая позиция
        /// <summary>
        /// The same rule holds for current positions. For example, long 4 and short 7 give −3, so a
        /// net short position is negative.
        /// </summary>
        public int CurrentEmptyPos { get; set; } // Текущая суммарная позиция            
        //          Текущая суммарная позиция = Текущая длинная позиция – Текущая короткая позиция.
        public int ActiveBuy { get; set; } // Активная заявка
        public int ActiveSell { get; set; } // Активная заявка
        public double MarkCurrentEmptyPos { get; set; } // Расчетная цена текущей позиции
        public double PlanEmptyPos { get; set; } // Плановая переоценка(Плановая чистая позиция)
        public double VariableMarga { get; set; } // Вариационная марж 
        public double EffectPricePos { get; set; } // Эффективная цена позиции
        public double CostPos { get; set; } // Стоимость позиции
    }
}
