using System;
using System.Collections.ObjectModel;
using System.Linq;
using RiskMan.Config;

namespace RiskMan.DataClass.Models.RM
{
    /// <summary>
    /// Расчетная строка счета риск менеджера: комиссия, доход, вариационная маржа, баланс
    /// </summary>
    [Serializable]
    public class AccountLimiteItem
    {
        public string Account { get; set; }
        public string ClientCode { get; set; }
        public double Comiss { get; set; } // комиссия за день
        public double Profit { get; set; } // доход и вариационная маржа
        public double CumVM { get; set; } // накопленная вариационная маржа
        public double LastVM { get; set; } // последняя вариационная маржа из таблицы лимитов
        public double CurrentBalance { get; set; } // текущий баланс
        public double CurrentBalans { get; set; }
        public double Deposite { get; set; } // сумма, от которой считается просадка
        public double Full { get; set; } // итог за день
        public double FullPersent { get; set; } // итог за день в процентах
        public double MaxBalance { get; set; } // максимальный итог за день
        public double NextLevel { get; set; }
        public ObservableCollection<InstrumentsAvaragePriceOpen> InstrumetnsPricOpen { get; set; }

        /// <summary>
        /// Комиссия по счету: ММВБ - оборот за день по ставке из сетки комиссий (правила или общей), ФОРТС - контракты на ставку за контракт
        /// </summary>
        public double GetComiss(RmItem rMItem, Data data)
        {
            if (!rMItem.UseModulKomis)
                return 0;
            var deals = data.DealList.Where(a => a.Account == rMItem.Account && a.ClientCode == rMItem.ClientCode).ToList();
            if (rMItem.Account == rMItem.ClientCode)
                return deals.Sum(a => a.Count) * rMItem.ComissionForts;

            double turnover = deals.Sum(a => a.Volume);
            var brackets = rMItem.ComisMmvbCol != null && rMItem.ComisMmvbCol.Count > 0 ? rMItem.ComisMmvbCol : data.MmvbComisList;
            for (int i = 0; i < brackets.Count; i++)
            {
                if (turnover >= brackets[i].FromMonetaryTurn && turnover < brackets[i].ToMonetaryTurn || i == brackets.Count - 1)
                    return turnover * brackets[i].Comission / 100;
            }
            return 0;
        }

        /// <summary>Доход и вариационная маржа по счету</summary>
        public double GetProfit(RmItem rMItem, Data data)
        {
            if (rMItem.Account != rMItem.ClientCode)
                return data.Portfel.Where(a => a.CodeClient == rMItem.ClientCode).Sum(a => a.ProfitLoss);
            return GetDohod(rMItem, data) + GetVarMarga(rMItem, data);
        }

        /// <summary>Накопленный доход по счету срочного рынка</summary>
        public double GetDohod(RmItem rMItem, Data data)
        {
            return data.LimitebyAccount.Where(a => a.Account == rMItem.Account && a.TypeLimit != cfg.ZalogMoney).Sum(a => a.Dohod);
        }

        /// <summary>Вариационная маржа по счету срочного рынка</summary>
        public double GetVarMarga(RmItem rMItem, Data data)
        {
            return data.LimitebyAccount.Where(a => a.Account == rMItem.Account && a.TypeLimit != cfg.ZalogMoney).Sum(a => a.VariableMarga);
        }
    }

    public class AccountLimiteItems : ObservableCollection<AccountLimiteItem>
    {
    }

    /// <summary>
    /// Заявка риск менеджера на закрытие позиции
    /// </summary>
    [Serializable]
    public class TradesOpen
    {
        public int CloseId { get; set; } // номер транзакции
        public string CloseStatusOrder { get; set; } // состояние заявки
        public string CloseSeccode { get; set; } // инструмент
        public DateTime CloseDate { get; set; } // время отправки
        public int CloseBalance { get; set; } // позиция при отправке
    }

    /// <summary>
    /// Разрешенное время торговли трейдера
    /// </summary>
    [Serializable]
    public class TradeTraderTime
    {
        public TimeSpan StartTradeTime { get; set; }
        public TimeSpan EndTradeTime { get; set; }
    }
}
