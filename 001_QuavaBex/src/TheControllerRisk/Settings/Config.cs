/*
 * Shared constants and helpers. The fields hold DDE server and topic names and the Russian status,
 * operation and menu strings that order and table code compares against. Status strings such as
 * ACTIVE, PERFORMED and CANCEL work only through exact string equality with the status text held
 * in order models. The helpers write log files, convert control text and display formats to
 * doubles, and build price formats. All fields are mutable statics, so assigning one changes it
 * for every caller.
 */
using System;
using RiskMan.Models;
using System.IO;
using System.Windows.Controls;
namespace TheControllerRisk.Settings
{
    class Config
    {
        public static string START = "Старт";
        public static string STOP = "Стоп";
        public static string DDE_SERVER = "rbkmdde";
        public static string CURRENT_LIST_CHANNEL = "currentlist";
        public static string DEALS_LIST_CHANNEL = "deallist";
        public static string TABLE_LIMITE_TO_EMITENT = "limitemitentlist";
        public static string POSITION_TO_CLIENT_ACCOUNT_CHANNEL = "fortspotitions";
        public static string STOP_ORDER_CHANNEL = "stoporders";
        public static string LINKED_ORDER_CHANNEl = "orders";
        public static string LIMITE_BY_ACCOUNT = "limitebyaccount";
        public static TimeSpan UPDATE_STOPTABLE_INTERVAL = TimeSpan.FromMilliseconds(500);
        //==============================================
        //allowed operations
        public static string ZALOG_MONEY = "Залоговые ден.средства";
        public static string UNKNOWN = "Не выбран";
        public static string STOP_LIMIT = "Стоп-лимит";
        public static string TAKE_PROFIT = "Тэйк-профит";
        public static string LINKED_ORDER = "Связанная заявка";
        public static string STOP_TAKE_ORDER = "Тэйк-профит и стоп-лимит";
        public static string VALUT_PRICE = "Валюта цены";
        public static string PERSENT = "Процентах";

        //ОПЕРАЦИЯ
        public static string MAINFUNCTION_RM = "Риск менеджер";
        public static string MAINFUNCTION_STOP = "Стопы";
        public static string MAINFUNCTION_SCALP_STAKAN = "Скальперский стакан";
        public static string MAINSETTING = "Настройки";

        //выходные операции
        public static string BUY = "Купля";
        public static string SELL = "Продажа";

        //состояние стоп заявки
        public static string ACTIVE = "Активна";
        public static string PERFORMED = "Исполнена";
        public static string CANCEL = "Снята";

        /// <summary>
        /// Same text as the result StopItem.IsSend checks for when a performed stop has placed its
        /// order.
        /// </summary>
        public static string ADD_TO_TS = "Выставлена заявка в ТС";
        public static string REMOVE_FORM_TS = "Отвергнута ТС";


        public static string MODE_0 = "ВМ + НД";
        public static string MODE_1 = "ВМ за клиринг"; 

        /// <summary>
        /// Appends a timestamped line to a daily log file under the common documents folder and, if
        /// the write succeeded, to the given list box. Any exception, including a failed write or a
        /// null list box, is swallowed, so logging never interrupts the caller.
        /// </summary>
        public static void SetLog(string p, ListBox ListBox_Logs)
        {
            try
            {
                string SettingsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments) + "\\RiskMan\\";
                if (!Directory.Exists(SettingsPath))
                {
                    var dir = new DirectoryInfo(SettingsPath);
                    dir.Create();
                }

                // Year, month and day are concatenated without zero padding, so month 3 and day 5
                // contribute 35 to the name.
                string Name = "" + DateTime.Now.Year + DateTime.Now.Month + DateTime.Now.Day + ".txt";

                // Open the file.
                using (StreamWriter file = new StreamWriter(SettingsPath + Name, append: true))
                {
                    file.WriteLine(DateTime.Now + "   " + p);
                }
                ListBox_Logs.Items.Add(DateTime.Now + "   " + p);
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Same as the overload above, but writes only to the file.
        /// </summary>
        public static void SetLog(string p)
        {
            try
            {
                string SettingsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments) + "\\RiskMan\\";
                if (!Directory.Exists(SettingsPath))
                {
                    var dir = new DirectoryInfo(SettingsPath);
                    dir.Create();
                }
                string Name = "" + DateTime.Now.Year + DateTime.Now.Month + DateTime.Now.Day + ".txt";
                // Open the file.
                using (StreamWriter file = new StreamWriter(SettingsPath + Name, append: true))
                {
                    file.WriteLine(DateTime.Now + "   " + p);
                }
            }
            catch (Exception)
            {
            }

        }




        /// <summary>
        /// Перевод из текста элемента управления в double
        /// </summary>
        public static double ToDoubleFormControls(string text)
        {
            
            try
            {
                if(text.Length == 0){
                    return 0;
                }
                return Convert.ToDouble(text);
            }
            catch (Exception)
            {
                char fsign = '0';
                for (int i = 0; i < text.Length; i++)
                {
                    if (text[i] == '.' || text[i] == ',')
                    {
                        fsign = text[i];
                    }
                }
                // Text with no separator cannot be repaired this way, so the original exception is
                // rethrown.
                if (fsign == '0')
                    throw;
                // Only the first two pieces are kept, so "1.2.3" is parsed as "1,2"; if the
                // rebuilt text still fails to parse, that exception propagates to the caller.
                string[] arr = text.Split(fsign);

                if (fsign == '.')
                {
                    return Convert.ToDouble(arr[0] + "," + arr[1]);
                }
                else
                {
                    return Convert.ToDouble(arr[0] + "." + arr[1]);
                }
            }
        }




        /// <summary>
        /// Установка формата отображения в лейбле для цены
        /// </summary>
        /// <param name="accuracy">Цифр после запятой</param>
        public static string SetFormate(int accuracy)
        {
            // Maps 0 to 6 decimal digits to a composite format string; any other value, including
            // negatives or 7, falls back to no decimals.
            string frmt = "{0:0}";
            if (accuracy == 0) { frmt = "{0:0}"; }
            if (accuracy == 1) { frmt = "{0:0.0}"; }
            if (accuracy == 2) { frmt = "{0:0.00}"; }
            if (accuracy == 3) { frmt = "{0:0.000}"; }
            if (accuracy == 4) { frmt = "{0:0.0000}"; }
            if (accuracy == 5) { frmt = "{0:0.00000}"; }
            if (accuracy == 6) { frmt = "{0:0.000000}"; }

            return frmt;
        }


        /// <summary>
        /// Rounds a value by formatting it and parsing it back in the current culture: "{0:0.00}"
        /// with 1.236 gives "1.24" and then 1.24.
        /// </summary>
        public static double getDouble(string frmt, double pr)
        {
            return Convert.ToDouble(string.Format(frmt, pr));
        }
    }
}
