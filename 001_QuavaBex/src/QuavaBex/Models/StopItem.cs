/*
 * Pairs a position's account, client, instrument and balance with its order and stop order, and
 * decides what to do next. Checking finds the matching running row in a TableItem collection.
 * IsSend compares the stop order's status and result text with Config strings and turns them into
 * a Sended code. Once the linked order has executed, it also clears its own stop order and the
 * row's order.
 */
using RiskMan.Models;
using System;
using System.Collections.ObjectModel;
using TheDoubleStop.Models;
using TheControllerRisk.Settings;

namespace QuavaBex.Models
{
    public class StopItem
    {

        public string Account;
        public string ClientCode;
        public string Seccode;
        public int CurOstatok;
        public OrderModel Order;
        public StopOrderModel StopOrder;
        public string Type;
        public char StopType;

        /// <summary>
        /// Returns the index of the last matching running row with nonzero activation price,
        /// execution price and profit, or -1 if none; the loop never breaks, so a later match
        /// overwrites an earlier one.
        /// </summary>
        internal int Checking(ObservableCollection<TableItem> TableItems)
        {
            int i = -1;
            for (int j = 0; j < TableItems.Count; j++)
            {
                if (TableItems[j].Account == Account && TableItems[j].ClientCode == ClientCode && TableItems[j].Seccode == Seccode && 
                    TableItems[j].Operation == Type && TableItems[j].isRun &&
                    TableItems[j].PriceActivated != 0 &&
                    TableItems[j].PricePerformed != 0 &&
                    TableItems[j].Profit != 0)
                {
                    i = j;
                }
            }
            return i;
        }




        /// <summary>
        /// No stop order, or a cancelled one, asks for a send.
        /// </summary>
        internal Sended IsSend(TableItem tableItem)
        {
            var sended = Sended.NULL;
            if (StopOrder != null)//если стоп заявка выставлялась
            {
                if (StopOrder.Status == Config.CANCEL)//Если стоп заявка была снята
                {
                    sended = Sended.SENDING;
                    return sended;
                }

                // Order must be set here. The stop waits while Order.OstCount equals the absolute
                // balance (a balance of -10 matches 10) or is -1; any other count asks for a
                // resend.
                if (StopOrder.Status == Config.ACTIVE)//если стоп заявка выставлена (она трейлит макисмум)
                {
                    //проверка на количетво в заявке и в остатках по акаунту
                    if ((Order.OstCount == Math.Abs(CurOstatok)) || (Order.OstCount == -1))
                    {
                        sended = Sended.WAITING;//просто ждем активации стоп-заявки
                    }
                    else
                    {
                        sended = Sended.SENDING;
                    }
                }

                if (StopOrder.Status == null)
                {
                    sended = Sended.WAITING;
                    return sended;
                }

                if (StopOrder.Status == Config.PERFORMED)//если связанная стоп-заявка исполнена
                {
                    // A performed stop returns NULL. The linked-order result drops both orders, so
                    // the next call returns SENDING. The placed-order result nulls the status, so
                    // the next call returns WAITING.
                    if (StopOrder.Result == "Связ. заявка исполнена")//удаляем стоп заявку если связанная выполнилась 
                    {
                        StopOrder = null;
                        tableItem.Order = null;
                    }
                    else
                        if (StopOrder.Result == "Выставлена заявка в ТС")
                        {
                            StopOrder.Status = null;//ждем пока появится связаная

                        }
                }



            }
            else
            {
                sended = Sended.SENDING;
                return sended;
            }
            return sended;
        }

    }
}
