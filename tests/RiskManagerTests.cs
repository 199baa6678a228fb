/*
 * Checks the risk manager's per-account arithmetic on the TestData.Filled sample. It covers
 * commission, variation margin, income and profit for a FORTS account and a stock account, and
 * variation margin with no deals. It also covers which deal the stop logic takes as the entry, and
 * which times count as working time for each market. Private members are reached by reflection:
 * RMILogik gets its data through a private field, and StopsClass is created without running a
 * constructor. The working-time test writes session and clearing times into the shared
 * Settings.Default.
 */
using System;
using System.Linq;
using RiskMan;
using RiskMan.DataClass.Models.Quik;
using RiskMan.DataClass.Models.RM;
using RiskMan.Properties;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>Расчеты риск менеджера по счету и рабочее время</summary>
    public class RiskManagerTests
    {
        [Fact]
        public void AccountCalculationsComeFromTheTables()
        {
            var data = TestData.Filled();
            // One FORTS deal of 3 contracts and two SBER deals, with turnovers of 200000 and
            // 1000000, for 1,200,000 in all.
            data.DealList.Add(new DealModel { Account = "SPBFUT001", ClientCode = "SPBFUT001", Seccode = "RIZ6", Count = 3, Volume = 300000 });
            data.DealList.Add(new DealModel { Account = "L01-00000F00", ClientCode = "C1", Seccode = "SBER", Count = 10, Volume = 200000 });
            data.DealList.Add(new DealModel { Account = "L01-00000F00", ClientCode = "C1", Seccode = "SBER", Count = 10, Volume = 1000000 });
            var forts = new RmItem { Account = "SPBFUT001", ClientCode = "SPBFUT001", UseModulKomis = true, ComissionForts = 2 };
            var mmvb = new RmItem { Account = "L01-00000F00", ClientCode = "C1", UseModulKomis = true, ComisMmvbCol = new System.Collections.ObjectModel.ObservableCollection<MmvbComisClass>() };
            var item = new AccountLimiteItem();

            // 3 contracts at 2 each give a commission of 6.
            Assert.Equal(6, item.GetComiss(forts, data));
            Assert.Equal(1200, item.GetVarMarga(forts, data));
            Assert.Equal(300, item.GetDohod(forts, data));
            // Here the profit of 1500 is the margin of 1200 plus the income of 300.
            Assert.Equal(1500, item.GetProfit(forts, data));
            // The stock account's profit is taken while neither commission grid has any steps.
            Assert.Equal(-250, item.GetProfit(mmvb, data));

            // ступени комиссии по обороту 1 200 000: вторая ступень
            data.MmvbComisList.Add(new MmvbComisClass { FromMonetaryTurn = 0, ToMonetaryTurn = 1000000, Comission = 0.05 });
            data.MmvbComisList.Add(new MmvbComisClass { FromMonetaryTurn = 1000000, ToMonetaryTurn = 5000000, Comission = 0.03 });
            // 1,200,000 falls in the 1,000,000–5,000,000 step at 0.03 percent, so 1,200,000 × 0.03
            // / 100 = 360, compared to six decimal places.
            Assert.Equal(360, item.GetComiss(mmvb, data), 6);
            // своя сетка правила важнее общей; оборот выше последней ступени - последняя ставка
            mmvb.ComisMmvbCol.Add(new MmvbComisClass { FromMonetaryTurn = 0, ToMonetaryTurn = 100, Comission = 0.1 });
            // The rule's one step ends at 100, below the turnover, so its last rate of 0.1 percent
            // applies: 1,200,000 × 0.1 / 100 = 1200.
            Assert.Equal(1200, item.GetComiss(mmvb, data), 6);
            mmvb.UseModulKomis = false;
            // With the module switched off, the commission is 0 whatever the grids hold.
            Assert.Equal(0, item.GetComiss(mmvb, data));
        }

        [Fact]
        public void VariationMarginWithoutTodaysDealsFollowsThePositionsSide()
        {
            var data = TestData.Filled();
            data.CurrentList[0].ClPrice = 99500;
            // Close 99500 and last 100500 give the first current row a rise of 1000.
            data.CurrentList[0].LastPrice = 100500;
            var logic = new RiskMan.Views.RiskManager.RMILogik();
            // RMILogik is made with its parameterless constructor, then its private data field is
            // set, so GetCurrentVm reads the sample tables.
            typeof(RiskMan.Views.RiskManager.RMILogik).GetField("data", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(logic, data);
            var rm = new RmItem { Account = "SPBFUT001", ClientCode = "SPBFUT001" };

            // With no deals the margin matches position × (last − close): −3 × 1000 = −3000 for
            // the short and 3 × 1000 = 3000 for the long.
            Assert.Equal(-3000, logic.GetCurrentVm("RIZ6", -3, rm));
            Assert.Equal(3000, logic.GetCurrentVm("RIZ6", 3, rm));
            // Nothing is added to the rule's trade list by the calculation.
            Assert.Empty(rm.TradeList);
        }

        [Fact]
        public void StopsKeepTheLatestDealOfThePositionOnce()
        {
            var position = new RiskMan.DataClass.Models.PositionModel { Account = "SPBFUT001", ClientCode = "SPBFUT001", Seccode = "RIZ6", Count = -2 };
            // конструкторы StopsClass принимают MainWindow: объект без конструктора, позиция в поле
            var stops = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(RiskMan.Views.Stop.StopsClass));
            typeof(RiskMan.Views.Stop.StopsClass).GetField("positionModel", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(stops, position);
            var search = typeof(RiskMan.Views.Stop.StopsClass).GetMethod("Search", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            var deals = new System.Collections.Generic.List<DealModel>
            {
                new DealModel { Account = "SPBFUT001", ClientCode = "SPBFUT001", Seccode = "RIZ6", Operation = RiskMan.Config.cfg.Sell, Price = 100000 },
                new DealModel { Account = "SPBFUT001", ClientCode = "SPBFUT001", Seccode = "RIZ6", Operation = RiskMan.Config.cfg.Buy, Price = 99000 },
            };
            var last = new System.Collections.Generic.List<DealModel>();

            // For a short of 2, Search returns the sell at 100000, not the buy at 99000.
            Assert.Equal(100000, ((DealModel)search.Invoke(stops, new object[] { deals, last })).Price);
            // A second call with the same list must not add the deal again: last holds only
            // deals[0].
            search.Invoke(stops, new object[] { deals, last });
            Assert.Same(deals[0], last.Single());
        }

        [Fact]
        public void WorkingTimeFollowsTheSessionOfTheAccountsMarketAndCoversTheClosingBeforeClearing()
        {
            var data = TestData.Filled();
            Settings.Default.StartFortsSession = "10:00:00";
            Settings.Default.EndFortsSession = "23:50:00";
            Settings.Default.StartDayKliring = "14:00:00";
            Settings.Default.EndDayKliring = "14:05:00";
            Settings.Default.StartEveningKliring = "18:45:00";
            Settings.Default.EndEveningKliring = "19:00:00";
            Settings.Default.StartMmvbSession = "10:00:00";
            Settings.Default.EndMmvbSession = "18:45:00";
            var forts = new WorkingTimeClass("SPBFUT001", data);
            var mmvb = new WorkingTimeClass("L01-00000F00", data);

            // 12:00 is inside the 10:00–23:50 FORTS session.
            Assert.True(forts.IsWork(new TimeSpan(12, 0, 0)));
            // окна RMILogik.TimeClose перед окончанием клирингов
            Assert.True(forts.IsWork(new TimeSpan(14, 4, 30)));
            // 18:59:30 lies inside the 18:45–19:00 evening clearing and still counts as working
            // time.
            Assert.True(forts.IsWork(new TimeSpan(18, 59, 30)));
            // 20:00 is within the session, while 9:00 is before its 10:00 start.
            Assert.True(forts.IsWork(new TimeSpan(20, 0, 0)));
            Assert.False(forts.IsWork(new TimeSpan(9, 0, 0)));
            // The stock account works at 14:02, inside the FORTS day clearing, and is off at
            // 20:00, after its 18:45 close.
            Assert.True(mmvb.IsWork(new TimeSpan(14, 2, 0)));
            Assert.False(mmvb.IsWork(new TimeSpan(20, 0, 0)));

            // StartNight and EndNight are static and equal today's evening clearing bounds, 18:45
            // and 19:00.
            Assert.Equal(DateTime.Today.AddHours(18).AddMinutes(45), WorkingTimeClass.StartNight);
            Assert.Equal(DateTime.Today.AddHours(19), WorkingTimeClass.EndNight);
        }
    }
}
