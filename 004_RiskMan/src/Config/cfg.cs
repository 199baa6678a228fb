/*
 * Holds shared UI captions, DDE topic names and status strings as mutable static fields, plus
 * helpers: daily file logging with an optional echo to a ListBox, number parsing that accepts a
 * point or a comma, price format strings, deep copy through BinaryFormatter, and machine
 * identifiers. Every SetLog overload ends in SetLog(string, Type, MethodBase), which appends one
 * line to a per-day text file. The ListBox overloads add the on-screen echo on top of that.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Controls;

namespace RiskMan.Config
{
    /// <summary>
    /// Общие настройки и строки программы: заголовки документов, каналы DDE, статусы и операции
    /// </summary>
    public class cfg
    {
        //Заголовки документов
        public static string MainfunctionRm = "Риск менеджер";
        public static string MainfunctionStop = "Стопы";
        public static string MainTerminalsSetting = "Настройки терминалов";
        public static string MainMenuTtp = "Текущие параметры";
        public static string MainMenuOrders = "Заявки";
        public static string MainMenuLimitByAccountsFuture = "Лимиты по счетам (срочный рынок)";

        //DDE сервер и темы
        public static string DdeServer = "rbkmdde";
        /// <summary>
        /// Topic names used with DdeServer. TheControllerRisk.Settings.cfg copies most of them
        /// under older names.
        /// </summary>
        public static string DdeChannelCurrentList = "currentlist";
        public static string DdeChannelDealsList = "deallist";
        public static string DdeChannelLimiteToEmitent = "limitemitentlist";
        public static string DdeChannelPositionToClientAccount = "fortspotitions";
        public static string DdeChannelStopOrders = "stoporders";
        public static string DdeChannelOrders = "orders";
        public static string DdeChannelLimiteByAccount = "limitebyaccount";
        public static string DdeChannelportfel = "portfel";
        public static string DdeLimeiteByCash = "limitebymoneysredstvam";
        /// <summary>
        /// Half-second period. TheControllerRisk.Settings.cfg declares its own 500 ms value instead
        /// of copying this field, so changing one does not change the other.
        /// </summary>
        public static TimeSpan UpdateStoptableInterval = TimeSpan.FromMilliseconds(500);

        //Типы лимитов
        public static string ZalogMoney = "Залоговые ден.средства";
        public static string KliringMoney = "Клиринговые ден.средства";
        public static string KliringZalogMoney = "Клиринговые залоговые ден.средства";

        //Типы стоп-заявок и единицы
        public static string Unknown = "Не выбран";
        public static string StopLimit = "Стоп-лимит";
        public static string TakeProfit = "Тэйк-профит";
        public static string LinkedOrder = "Связанная заявка";
        public static string StopTakeOrder = "Тэйк-профит и стоп-лимит";
        public static string TakeProfitLimitOrder = "Тейк-профит(Лимит. заявка)";
        public static string ValutPrice = "Валюта цены";
        public static string Persent = "Процентах";
        public static string Rub = "Рублях";

        //Риск менеджер
        public static string TypeEnterLimitRmCalcRmBasic = "Обычный";
        public static string TypeEnterLimitRmTrallingProfit = "Трейлинг профит";
        public static string TypeEnterLimitRmDealTrallingProfit = "Трейлинг профит по сделкам";
        public static string SizeMmvbLot = "Лоты";
        public static string SizeMmvbStock = "Акции";
        public static string Mode0 = "ВМ + НД";
        public static string Mode1 = "ВМ за клиринг";
        public static string Mode2 = "НД";

        //Операции
        public static string Buy = "Купля";
        public static string Sell = "Продажа";

        //Состояние заявки
        public static string Active = "Активна";
        public static string Performed = "Исполнена";
        public static string Cancel = "Снята";
        public static string AddToTs = "Выставлена заявка в ТС";
        public static string RemoveFormTs = "Отвергнута ТС";

        /// <summary>Запись в лог за день и в список на форме (через его Dispatcher)</summary>
        public static void SetLog(string p, ListBox listBox, Type type, MethodBase method)
        {
            // The file line is written first. The list add is then queued through the ListBox's
            // Dispatcher, so this method can be called from any thread. BeginInvoke does not wait,
            // and DateTime.Now is read only when the dispatcher runs the lambda, so the on-screen
            // time can differ slightly from the file line's time.
            SetLog(p, type, method);
            if (listBox != null)
                listBox.Dispatcher.BeginInvoke(new Action(() => listBox.Items.Add(DateTime.Now + "   " + p)));
        }

        public static void SetLog(string p, ListBox listBox, Type type, MethodBase method, string text)
        {
            // Null or empty text adds nothing. Otherwise the two are joined with a space: p "Order
            // failed" and text "42" give "Order failed 42".
            SetLog(string.IsNullOrEmpty(text) ? p : p + " " + text, listBox, type, method);
        }

        public static void SetLog(string p, ListBox listBox)
        {
            // No type or method is passed, so the file line gets no source prefix.
            SetLog(p, listBox, null, null);
        }

        /// <summary>Запись в лог за день</summary>
        public static void SetLog(string p, Type type, MethodBase method)
        {
            try
            {
                // Goes to the RiskMan folder under the shared documents folder. CreateDirectory
                // does nothing when the folder already exists.
                string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "RiskMan");
                Directory.CreateDirectory(dir);
                // The file name comes from the current local date as yyyyMMdd.txt, so a new file
                // starts after midnight.
                string name = DateTime.Now.ToString("yyyyMMdd") + ".txt";
                // The prefix is "Namespace.Type.Method: " when both are given, "Namespace.Type: "
                // with only a type, and empty whenever type is null, even if a method is passed.
                string source = type == null ? "" : type.FullName + (method == null ? "" : "." + method.Name) + ": ";
                // DateTime.Now is read again here, so near midnight the line's time can belong to
                // a different day than the file name.
                File.AppendAllText(Path.Combine(dir, name), DateTime.Now + "   " + source + p + Environment.NewLine);
            }
            catch (Exception)
            {
            }
        }

        public static void SetLog(string p)
        {
            // File only, with no source prefix.
            SetLog(p, null, null);
        }

        /// <summary>
        /// Перевод из текста элемента управления в double (точка или запятая)
        /// </summary>
        public static double ToDoubleFormControls(string text)
        {
            // Null or empty gives 0. Whitespace-only text passes this check, trims to an empty
            // string below, and Convert throws FormatException.
            if (string.IsNullOrEmpty(text))
                return 0;
            // Commas become points and the invariant culture is used, so "1,5" and "1.5" both give
            // 1.5. Text with a thousands separator such as "1,234.5" becomes "1.234.5" and throws.
            return Convert.ToDouble(text.Replace(",", ".").Trim(), System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Установка формата отображения цены
        /// </summary>
        /// <param name="accuracy">Цифр после запятой</param>
        public static string SetFormate(int accuracy)
        {
            // Gives a composite format string for string.Format. Accuracy 2 gives "{0:0.00}", zero
            // or negative gives "{0:0}", and anything above 6 is capped at six zeros.
            return accuracy <= 0 ? "{0:0}" : "{0:0." + new string('0', Math.Min(accuracy, 6)) + "}";
        }

        public static double getDouble(string frmt, double pr)
        {
            // Rounds by formatting the value and parsing the text back, both in the current
            // culture. For example, SetFormate(2) with 3.14159 gives 3.14.
            return Convert.ToDouble(string.Format(frmt, pr));
        }

        /// <summary>Полная копия объекта через сериализацию</summary>
        public static T DeepClone<T>(T obj)
        {
            using (var ms = new MemoryStream())
            {
#pragma warning disable SYSLIB0011
                // Every object reachable from obj must be [Serializable], as the models here are,
                // or Serialize throws. The result is a new object graph built from the stream.
                var formatter = new BinaryFormatter();
                formatter.Serialize(ms, obj);
                // Rewinds so Deserialize reads from the start of what was just written.
                ms.Position = 0;
                return (T)formatter.Deserialize(ms);
#pragma warning restore SYSLIB0011
            }
        }

        /// <summary>Идентификатор компьютера</summary>
        public static string GetID()
        {
            // The machine name with the processor count appended and no separator: "PC1" with 8
            // processors gives "PC18".
            return Environment.MachineName + Environment.ProcessorCount;
        }

        /// <summary>MAC-адрес первого сетевого интерфейса</summary>
        public static string GetMacAddress()
        {
            // Takes the first non-loopback interface in the order the system lists them, whatever
            // its state. When there is none, the result is an empty string.
            var nic = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
            return nic == null ? "" : nic.GetPhysicalAddress().ToString();
        }
    }
}
