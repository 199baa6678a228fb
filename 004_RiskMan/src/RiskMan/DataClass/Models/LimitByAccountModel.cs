namespace RiskMan.DataClass.Models
{
    /// <summary>
    /// A plain data holder with no change notification. A view bound to an instance is not told
    /// when a property is overwritten.
    /// </summary>
    public class LimitByAccountModel
    {
        public string Company { get; set; }

        public string Account { get; set; }

        /// <summary>
        /// Values other than the two noted here are stored as they come.
        /// </summary>
        public string TypeLimit { get; set; }  //QTY - штуки, MONEY - руб

        public double LiquidityCoeff { get; set; }


        public double LastLimitOpenPosition { get; set; }


        /// <summary>
        /// задает открытые позиции
        /// </summary>
        public double LimitOpenPosition { get; set; }

        /// <summary>
        /// Текущие свободные позиции
        /// </summary>
        public double CurrentEmptyPosition { get; set; }

        /// <summary>
        /// Свободные позиции с учетом стоп-ордеров и лимитных ордеров
        /// </summary>
        public double CurrentEmptyOrder { get; set; }

        /// <summary>
        /// Свободные позиции на открытие
        /// </summary>
        public double CurrentEmptyOpen { get; set; }

        /// <summary>
        /// Запланировать свободные позиции
        /// </summary>
        public double PlanEmptyPosition { get; set; }

        /// <summary>
        /// Вариационная маржа
        /// </summary>
        public double VariableMarga { get; set; }

        /// <summary>
        /// Доход
        /// </summary>
        public double Dohod { get; set; }

        /// <summary>
        /// Бонус по опционам
        /// </summary>
        public double BonusByOption { get; set; }

        /// <summary>
        /// Биржевой сбор
        /// </summary>
        public double BirgaSbor { get; set; }

        /// <summary>
        /// Each value is overwritten by the next full row. Nothing is accumulated across rows.
        /// </summary>
        public double CountGO { get; set; }

    }


}
