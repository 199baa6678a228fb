using System;
using System.IO;
using System.Windows.Controls;

namespace TheControllerRisk.Settings
{
    class Config
    {


        public static string START = "Старт";
        public static string STOP = "Стоп";
        public static string BUY = "Купля";
        public static string SELL = "Продажа";
        public static string ACTIVE = "Активна";
        public static string PERFORMED = "Исполнена";
        public static string CANCEL = "Снята";
        public static string ADD_TO_TS = "Выставлена заявка в ТС";
        public static string REMOVE_FORM_TS = "Отвергнута ТС";

        /// <summary>
        /// The view drops the '+' signs from these strings, so each yields four operation letters,
        /// such as B, S, B, S.
        /// </summary>
        public static string MODE_0 = "B+S+B+S";
        public static string MODE_1 = "S+B+S+B";
        public static string MODE_2 = "B+S+S+B";


        //запись в лог и в список на форме
        public static void SetLog(string p, ListBox ListBox_Logs)
        {
            StreamWriter sw = null;

            try
            {
                string filepath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments) + "\\RiskMan\\";
                if (!Directory.Exists(filepath)) { DirectoryInfo mainDir = new DirectoryInfo(filepath); mainDir.Create(); }

                //Уникальный файл для логов
                string filename = DateTime.Now.Year + "" + DateTime.Now.Month + "" + DateTime.Now.Day + ".txt";
                

                // Append mode adds to the day's file; a new file starts whenever the year, month
                // or day in the name changes.
                using (sw = new StreamWriter(filepath + filename, true))
                {
                    sw.WriteLine(DateTime.Now + "   " + p);
                }
                 // The ListBox line is added only after the file write succeeds; any exception
                 // skips it silently.
                 ListBox_Logs.Items.Add("" + DateTime.Now + "   " + p);
            }
            catch (Exception) { }
        }

        public static void SetLog(string p)
        {
            StreamWriter sw = null;

            try
            {
                string filepath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments) + "\\RiskMan\\";
                if (!Directory.Exists(filepath)) { DirectoryInfo mainDir = new DirectoryInfo(filepath); mainDir.Create(); }

                //Уникальный файл для логов
                string filename = DateTime.Now.Year + "" + DateTime.Now.Month + "" + DateTime.Now.Day + ".txt";
                

                using (sw = new StreamWriter(filepath + filename, true))
                {
                    sw.WriteLine(DateTime.Now + "   " + p);
                }

            }
            catch (Exception) { }
        }

        //конвертация любого формата цифры в дабл
        public static double ToDoubleFormControls(string text)
        {
            try
            {
                // Empty text gives 0 rather than an error.
                if (text.Length == 0)
                {
                    return 0;
                }
                else return Convert.ToDouble(text);
            }
            catch (Exception)
            {
                // On a parse failure, the last '.' or ',' found is taken as the separator and
                // swapped for the other one, so "1.5" is retried as "1,5". With neither separator
                // present, the original exception is rethrown.
                char resault = '0';
                for (int i = 0; i < text.Length; i++)
                {
                    if (text[i] == '.' || text[i] == ',') resault = text[i];
                }
                if (resault == '0') throw;
                string[] a = text.Split(resault);
                if (resault == '.')
                    return Convert.ToDouble(a[0] + "," + a[1]);
                else
                    return Convert.ToDouble(a[0] + "." + a[1]);
            }
        }

        //форматирование цифры
        public static string SetFormate(int accuracy)
        {
            // An accuracy of 0 to 6 picks that many decimal places, so 2 gives "{0:0.00}"; any
            // other value falls back to no decimals.
            string frmt = "{0:0}";
            if (accuracy == 0) frmt = "{0:0}";
            if (accuracy == 1) frmt = "{0:0.0}";
            if (accuracy == 2) frmt = "{0:0.00}";
            if (accuracy == 3) frmt = "{0:0.000}";
            if (accuracy == 4) frmt = "{0:0.0000}";
            if (accuracy == 5) frmt = "{0:0.00000}";
            if (accuracy == 6) frmt = "{0:0.000000}";

            return frmt;
        }

        //по формату и дабл конвертирует в дабл
        public static double getDouble(string frmt, double pr)
        {
            // Rounds by formatting and parsing back in the current culture: with "{0:0.00}",
            // 3.14159 becomes "3.14" and then 3.14.
            return Convert.ToDouble(string.Format(frmt, pr));
        }

    }
}
