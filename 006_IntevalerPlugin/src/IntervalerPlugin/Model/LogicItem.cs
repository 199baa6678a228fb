using System;
using System.Collections.Generic;
using RiskMan.Models;

namespace IntervalerPlugin.Model
{
    /// <summary>
    /// Класс, содержащий логические переменные для каждой строки потока
    /// </summary>
    public class LogicItem
    {
        /// <summary>
        /// Время последней сделки 
        /// </summary>
        public DateTime LastTime;
        /// <summary>
        /// Время следующей сделки
        /// </summary>
        public DateTime NextTime;
        /// <summary>
        /// Список сделок
        /// </summary>
        public List<Char> Operations;

        public string Account;
        public string ClientCode;
        public string Seccode;
        public int CurrRow;
        /// <summary>
        /// Open and Close transactions
        /// </summary>
        public List<OrderModel> Positions = new List<OrderModel>();

        public LogicItem()
        {
            // Both times start at DateTime.MinValue.
            LastTime = new DateTime();
            NextTime = new DateTime();
            Operations = new List<Char>();
            // Seccode is not set here and stays null, unlike Account and ClientCode.
            Account = "";
            ClientCode = "";
            CurrRow = 0;
            Positions = new List<OrderModel>();
        }
        /// <summary>
        /// Преобразовать строку в список действий
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public List<Char> GetOperation(string mode)
        {
            List<Char> list = new List<Char>();
            // Every '+' is skipped and all other characters keep their order, so "B+S" gives
            // ['B','S']; an empty string gives an empty list, and a null mode throws.
            foreach (Char c in mode)
            {
                if (c != '+')
                {
                    list.Add(c);
                }
            }
            // Operations is not changed here.
            return list;
        }
    }
}
