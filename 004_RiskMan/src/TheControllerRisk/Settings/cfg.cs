/*
 * Re-exposes the RiskMan.Config.cfg strings and helpers under older upper-case names for plugins
 * and older windows. Each field copies its RiskMan value once, when this class is first used, so
 * later assignments to either class's fields do not reach the other. The methods forward straight
 * through, so logging, parsing and formatting behave exactly as in RiskMan.Config.cfg. Two menu
 * captions exist only here, and the Config class gives markup only the buy and sell strings.
 */
using System;
using System.Windows.Controls;
using RiskMan.Config;

namespace TheControllerRisk.Settings
{
    /// <summary>
    /// Те же настройки под прежними именами (плагины и старые окна): тексты совпадают с RiskMan.Config.cfg
    /// </summary>
    public class cfg
    {
        public static string DDE_SERVER = RiskMan.Config.cfg.DdeServer;
        public static string CURRENT_LIST_CHANNEL = RiskMan.Config.cfg.DdeChannelCurrentList;
        public static string DEALS_LIST_CHANNEL = RiskMan.Config.cfg.DdeChannelDealsList;
        public static string TABLE_LIMITE_TO_EMITENT = RiskMan.Config.cfg.DdeChannelLimiteToEmitent;
        public static string POSITION_TO_CLIENT_ACCOUNT_CHANNEL = RiskMan.Config.cfg.DdeChannelPositionToClientAccount;
        public static string STOP_ORDER_CHANNEL = RiskMan.Config.cfg.DdeChannelStopOrders;
        /// <summary>
        /// Maps to the orders topic, not to a separate linked-order topic.
        /// </summary>
        public static string LINKED_ORDER_CHANNEl = RiskMan.Config.cfg.DdeChannelOrders;
        public static string LIMITE_BY_ACCOUNT = RiskMan.Config.cfg.DdeChannelLimiteByAccount;
        /// <summary>
        /// Its own 500 ms value, not a reference to RiskMan.Config.cfg.UpdateStoptableInterval.
        /// </summary>
        public static TimeSpan UPDATE_LIMITSTOCK_INTERVAL = TimeSpan.FromMilliseconds(500);
        public static string ZALOG_MONEY = RiskMan.Config.cfg.ZalogMoney;
        public static string UNKNOWN = RiskMan.Config.cfg.Unknown;
        public static string STOP_LIMIT = RiskMan.Config.cfg.StopLimit;
        public static string TAKE_PROFIT = RiskMan.Config.cfg.TakeProfit;
        public static string LINKED_ORDER = RiskMan.Config.cfg.LinkedOrder;
        public static string STOP_TAKE_ORDER = RiskMan.Config.cfg.StopTakeOrder;
        public static string TAKE_PROFIT_LIMIT_ORDER = RiskMan.Config.cfg.TakeProfitLimitOrder;
        public static string VALUT_PRICE = RiskMan.Config.cfg.ValutPrice;
        public static string PERSENT = RiskMan.Config.cfg.Persent;
        public static string RUB = RiskMan.Config.cfg.Rub;
        /// <summary>
        /// Captions defined only here, with no RiskMan.Config.cfg counterpart.
        /// </summary>
        public static string MAINFUNCTION_LIMITSTOCK = "Лимиты по бумагам";
        public static string MAINFUNCTION_LIMITMONEYANDDEALS = "Лимиты по деньгам и сделкам";
        public static string MODE_0 = RiskMan.Config.cfg.Mode0;
        public static string MODE_1 = RiskMan.Config.cfg.Mode1;
        public static string MODE_2 = RiskMan.Config.cfg.Mode2;
        public static string BUY = RiskMan.Config.cfg.Buy;
        public static string SELL = RiskMan.Config.cfg.Sell;
        public static string ACTIVE = RiskMan.Config.cfg.Active;
        public static string PERFORMED = RiskMan.Config.cfg.Performed;
        public static string CANCEL = RiskMan.Config.cfg.Cancel;
        public static string ADD_TO_TS = RiskMan.Config.cfg.AddToTs;
        public static string REMOVE_FORM_TS = RiskMan.Config.cfg.RemoveFormTs;

        public static void SetLog(string p, ListBox listBox, Type type, System.Reflection.MethodBase method)
        {
            // The file line gets the type and method prefix, and the ListBox gets the timestamped
            // echo through its Dispatcher.
            RiskMan.Config.cfg.SetLog(p, listBox, type, method);
        }

        public static void SetLog(string p, ListBox listBox)
        {
            RiskMan.Config.cfg.SetLog(p, listBox);
        }

        public static void SetLog(string p)
        {
            RiskMan.Config.cfg.SetLog(p);
        }

        public static double ToDoubleFormControls(string text)
        {
            // Same parsing as RiskMan.Config.cfg: null or empty gives 0, and a comma is read as a
            // decimal point.
            return RiskMan.Config.cfg.ToDoubleFormControls(text);
        }

        public static string SetFormate(int accuracy)
        {
            return RiskMan.Config.cfg.SetFormate(accuracy);
        }

        public static double getDouble(string frmt, double pr)
        {
            // Rounds through formatting: "{0:0.0}" with 2.26 gives 2.3.
            return RiskMan.Config.cfg.getDouble(frmt, pr);
        }
    }

    /// <summary>Операции для разметки плагинов (LevelSettings.xaml)</summary>
    public static class Config
    {
        /// <summary>
        /// Captured at first access, like the fields of cfg above.
        /// </summary>
        public static string BUY = RiskMan.Config.cfg.Buy;
        public static string SELL = RiskMan.Config.cfg.Sell;
    }
}
