/*
 * Turns share limits and futures positions from the data provider into PositionModel records. It
 * also answers lookups against the provider's StopList by security code, account and running flag.
 * LogicMethod in the other part of StopView merges the two GetCount results into one list and asks
 * IsRun about each position before it starts or removes stops.
 */
using RiskMan.Config;
using RiskMan.DataClass.Models;
using RiskMan.DataClass.Models.Quik;
using RiskMan.DataClass.Models.RM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;


namespace RiskMan.Views.Stop
{
    public partial class StopView : AvalonDock.DocumentContent
    {
        /// <summary>
        /// Метод , котоырй выкачивает позиции по акциям
        /// </summary>
        /// <returns></returns>
        public List<PositionModel> GetCount (List<EmitentLimitModel> list)
        {
            // Builds one position per limit, in list order. Count is CurrentOst divided by what
            // GetLots returns for that security, so a limit of 30 with a GetLots value of 10 gives
            // a Count of 3.
            List<PositionModel> pm = new List<PositionModel>();

            for (var i = 0; i<list.Count;i++)
            {
                pm.Add(new PositionModel()
                {
                    Account = list[i].Account,
                    ClientCode = list[i].ClientCode,
                    Seccode = list[i].Seccode,
                    Count = list[i].CurrentOst / mainWindow._dataProvider.GetLots (list[i].Seccode)
                });
            }

            return pm;
        }

        /// <summary>
        /// Метод , котоырй выкачивает позиции по фьючам
        /// </summary>
        /// <returns></returns>
        private IEnumerable<PositionModel> GetCount(List<PositionToClientAccountModel> list)
        {
            List<PositionModel> pm = new List<PositionModel>();

            for (var i = 0; i < list.Count; i++)
            {
                // Unlike the share overload, Count is taken straight from CurrentEmptyPos, with no
                // division by lots.
                pm.Add(new PositionModel()
                {
                    Account = list[i].Account,
                    ClientCode = list[i].Account,
                    Seccode = list[i].Seccode,
                    Count = list[i].CurrentEmptyPos
                });
            }

            return pm;
        }

        public DealModel GetLastDeal(List<DealModel> list, PositionModel pm)
        {
            DealModel Deal = new DealModel();

            string status = "";

            // The sign of Count picks the deal direction: negative means Sell and positive means
            // Buy. A zero count leaves status empty, so only deals whose Operation is empty can
            // match.
            if (pm.Count < 0)
                status = Config.cfg.Sell;

            if (pm.Count > 0)
                status = Config.cfg.Buy;

            // Walks from the end, so the latest matching deal in the list wins. With no match, a
            // fresh DealModel is returned rather than null.
            for (var i = list.Count - 1; i >= 0; i--)
            {
                if (list[i].Operation == status && list[i].Seccode == pm.Seccode)
                {
                    return list[i];
                }
            }

            return new DealModel();

        }

        public bool SearchingStop(string seccode)
        {
            // Returns true on the first stop with this security code, whatever its account or
            // running state.
            for (var i = 0; i < mainWindow._dataProvider.StopList.Count; i++)
            {
                if (mainWindow._dataProvider.StopList[i].Seccode == seccode)
                {
                    return true;
                }
            }

            return false;

        }

        public bool IsRun(PositionModel pm)
        {
            for(var i =0;i<mainWindow._dataProvider.StopList.Count;i++)
            { 
                // All three must hold: same security, same account and IsStart set. A stopped row
                // for the same security does not count.
                if(mainWindow._dataProvider.StopList[i].Seccode == pm.Seccode && mainWindow._dataProvider.StopList[i].Account == pm.Account && mainWindow._dataProvider.StopList[i].IsStart == true)
                {
                    return mainWindow._dataProvider.StopList[i].IsStart;
                }
            }
            return false;
        }

        public List<StopListModel> GetStops(string seccode)
        {
            List<StopListModel> sm = new List<StopListModel>();


            // Collects every stop for the security in StopList order. An unknown code gives an
            // empty list, not null.
            for (var i = 0; i < mainWindow._dataProvider.StopList.Count; i++)
            {
                if (mainWindow._dataProvider.StopList[i].Seccode == seccode)
                {
                    sm.Add(mainWindow._dataProvider.StopList[i]);
                }
            }

            return sm;
        }
    }
    }
