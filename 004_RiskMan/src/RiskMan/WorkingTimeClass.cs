using System;
using RiskMan.DataClass;
using RiskMan.DataClass.Models;
using RiskMan.Properties;

namespace RiskMan
{
    /// <summary>
    /// Торговое время счета: сессия его площадки (ФОРТС или ММВБ) по времени из настроек; в клиринг ФОРТС
    /// робот работает, чтобы закрыть позиции перед его окончанием (RMILogik.TimeClose)
    /// </summary>
    public class WorkingTimeClass
    {
        private readonly string _account;
        private readonly Data _data;

        public WorkingTimeClass(string account) : this(account, null)
        {
        }

        public WorkingTimeClass(string account, Data data)
        {
            _account = account;
            _data = data;
        }

        public bool IsWork()
        {
            return IsWork(DateTime.Now.TimeOfDay);
        }

        public bool IsWork(TimeSpan time)
        {
            var s = Settings.Default;
            if ((_data ?? CurrentData()).GetMarketPlace(_account, _account) == MarketPlace.FORTS.ToString())
                return In(time, s.StartFortsSession, s.EndFortsSession);
            return In(time, s.StartMmvbSession, s.EndMmvbSession);
        }

        /// <summary>Начало вечернего клиринга сегодня</summary>
        public static DateTime StartNight
        {
            get { return DateTime.Today + TimeSpan.Parse(Settings.Default.StartEveningKliring); }
        }

        /// <summary>Окончание вечернего клиринга сегодня</summary>
        public static DateTime EndNight
        {
            get { return DateTime.Today + TimeSpan.Parse(Settings.Default.EndEveningKliring); }
        }

        private static bool In(TimeSpan time, string start, string end)
        {
            return time >= TimeSpan.Parse(start) && time < TimeSpan.Parse(end);
        }

        private static Data CurrentData()
        {
            return MainWindow.StaticRiskMan._dataProvider;
        }
    }
}
