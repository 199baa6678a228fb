/*
 * Runs the interval trading for one table row. Each Start call checks the clock, and once the
 * scheduled time comes it sends the next operation of a four-step cycle and stores the resulting
 * order. The schedule and the cycle position live in the LogicItem, so each call continues where
 * the previous one stopped.
 */
using RiskMan;
using RiskMan.DataClass;
using RiskMan.Models;
using System;
using IntervalerPlugin.Model;

namespace IntervalerPlugin.Logic
{
    public class LogicCalculate
    {
        private TableItem row;
        private LogicItem logic;
        private MainWindow main;
        private Data data;

        /// <summary>
        /// Логическая часть
        /// </summary>
        /// <param name="tableItem"></param>
        /// <param name="item"></param>
        /// <param name="_main"></param>
        public LogicCalculate(TableItem tableItem, LogicItem item, MainWindow _main)
        {
            row = tableItem;
            logic = item;
            main = _main;
            data = main._dataProvider;
        }

        /// <summary>
        /// Логика торговли
        /// </summary>
        public void Start()
        {
            if (DateTime.Now >= row.StartTime && DateTime.Now <= row.EndTime)
            {
                if (logic.CurrRow >= 4)
                {
                    logic.CurrRow = 0;
                }
                // The night skip applies only when fewer than four intervals are left before
                // startNight and no cycle is in progress; for example, with an interval of 15 and
                // 50 minutes left, 50/15 = 3.
                if ((int)(main.startNight - logic.LastTime).TotalMinutes / row.Interval < 4)
                {
                    if ((int)(main.startNight - logic.LastTime).TotalMinutes / row.Interval >= 0 && logic.CurrRow == 0)
                    {
                        while (true)
                        {
                            if (logic.NextTime >= main.endNight)
                            {
                                logic.LastTime = logic.NextTime;
                                logic.CurrRow = 0;
                                break;
                            }
                            // Jumps in whole cycles of four intervals, so the operation grid stays
                            // aligned after the break.
                            logic.NextTime = logic.NextTime.AddMinutes(row.Interval * 4);
                        }
                    }
                }

                // A new cycle starts only if more than three intervals remain until EndTime, while
                // an unfinished cycle (CurrRow not 0) continues regardless.
                if ((int)(row.EndTime - logic.LastTime).TotalMinutes / row.Interval > 3 || logic.CurrRow != 0)
                {
                    if (DateTime.Now >= logic.NextTime)
                    {
                        logic.LastTime = logic.NextTime;
                        // The next time is derived from the planned time rather than the current
                        // time, so a late call does not shift the schedule.
                        logic.NextTime = logic.LastTime.AddMinutes(row.Interval);

                        var operation = logic.Operations[logic.CurrRow];
                        if (data.GetMarketPlace(logic.Account, logic.ClientCode) == "FORTS")
                        {
                            logic.Positions.Add(new OrderModel
                            {
                                TID = main.Terminals.SendOrder(logic.Account, logic.ClientCode, operation, data.GetMaxMinPrice(logic.Seccode, operation == 'B' ? /*SELL*/'S' : /*BUY*/'B'), (int)row.Volume, logic.Seccode, data.GetClasscode(logic.Seccode))
                            });
                        }
                        // Advances even when no order was sent because the market is not FORTS.
                        logic.CurrRow++;
                    }
                }
            }
        }
        public void Stop()
        {

        }

    }
}
