/*
 * Checks the data layer on the sample Data that TestData.Filled builds. A save and reload through
 * History must bring back each field set on the robots' lists, including nested collections. Clear
 * must empty the collections the tables are bound to without replacing them. The lookup getters
 * must read the sample tables and fall back to defaults for codes they do not find.
 * Settings.Default is shared state, so the save test first points PathSaveSetting at a folder from
 * TestData.TempDir.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using RiskMan.DataClass;
using RiskMan.DataClass.Models;
using RiskMan.DataClass.Models.RM;
using RiskMan.Properties;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>Слой данных: сохранение списков пользователя и выборки Data, на которых стоят роботы</summary>
    public class DataTests
    {
        [Fact]
        public void HistoryKeepsEveryFieldTheScreensSet()
        {
            Settings.Default.PathSaveSetting = TestData.TempDir();
            var data = TestData.Filled();
            data.T2QItems[0].Comments = "основной";
            data.T2QItems[0].TypeAccount = "Клиентский";
            data.T2QItems[0].MarketPlace = "FORTS";
            // The rule fills one working-time window and its own commission step, so nested
            // collections are round-tripped along with its plain fields.
            data.RMItems.Add(new RmItem
            {
                Account = "SPBFUT001", ClientCode = "SPBFUT001", DrowDown = 5000, MinDeposit = 10000, SizeMmvb = RiskMan.Config.cfg.SizeMmvbLot,
                TypeCalcutation = RiskMan.Config.cfg.Rub, UseModulKomis = true, ComissionForts = 2.5,
                TraderTimeWork = new ObservableCollection<TradeTraderTime> { new TradeTraderTime { StartTradeTime = System.TimeSpan.FromHours(10), EndTradeTime = System.TimeSpan.FromHours(18) } },
                ComisMmvbCol = new ObservableCollection<MmvbComisClass> { new MmvbComisClass { FromMonetaryTurn = 0, ToMonetaryTurn = 1000000, Comission = 0.05 } }
            });
            data.StopList.Add(new StopListModel { Account = "L01-00000F00", ClientCode = "C1", Seccode = "SBER", TypeStop = RiskMan.Config.cfg.StopLimit, StopOtst = 1.5, TakeOtst = 3 });
            data.LimitStockList.Add(new LimitStockModel { Account = "L01-00000F00", ClientCode = "C1", Seccode = "SBER", LimitStock = 100, Regim = "Лонг" });
            data.LimitMoneyAndDealsList.Add(new LimitMoneyAndDealsModel { Account = "SPBFUT001", ClientCode = "SPBFUT001", LimitMoney = 20000, LimitDeals = 7 });
            new RiskMan.DataClass.History(data).Save();

            // Loading into a new, empty Data means every value checked below must have come from
            // the saved files.
            var loaded = new Data();
            new RiskMan.DataClass.History(loaded).Load();
            // Q0 and Q1 are the sample terminals from TestData.Filled, and their order must
            // survive the reload.
            Assert.Equal(new[] { "Q0", "Q1" }, loaded.T2QItems.Select(q => q.Name));
            Assert.Equal(("основной", "Клиентский", "FORTS"), (loaded.T2QItems[0].Comments, loaded.T2QItems[0].TypeAccount, loaded.T2QItems[0].MarketPlace));
            Assert.Equal(Path.GetTempPath(), loaded.T2QItems[0].Path);
            // The second terminal's trade list is restored as well, down to the client code of its
            // first row.
            Assert.Equal("C1", loaded.T2QItems[1].TradeList[0].ClientCode);
            var rm = loaded.RMItems.Single();
            // The rule's trade list comes back empty, while its settings below are restored.
            Assert.Empty(rm.TradeList);
            Assert.Equal(("SPBFUT001", "SPBFUT001", 5000d, 10000d), (rm.Account, rm.ClientCode, rm.DrowDown, rm.MinDeposit));
            Assert.Equal(RiskMan.Config.cfg.SizeMmvbLot, rm.SizeMmvb);
            Assert.Equal(2.5, rm.ComissionForts);
            // The nested working-time window and the rule's own commission step both come back
            // with their values.
            Assert.Equal(System.TimeSpan.FromHours(18), rm.TraderTimeWork[0].EndTradeTime);
            Assert.Equal(0.05, rm.ComisMmvbCol[0].Comission);
            var stop = loaded.StopList.Single();
            // The stop row keeps its type and both offsets: stop 1.5, take 3.
            Assert.Equal(("C1", "SBER", RiskMan.Config.cfg.StopLimit, 1.5, 3d), (stop.ClientCode, stop.Seccode, stop.TypeStop, stop.StopOtst, stop.TakeOtst));
            Assert.Equal(100, loaded.LimitStockList.Single().LimitStock);
            Assert.Equal((20000d, 7), (loaded.LimitMoneyAndDealsList.Single().LimitMoney, loaded.LimitMoneyAndDealsList.Single().LimitDeals));
        }

        [Fact]
        public void ClearEmptiesTheListsTheTablesAreBoundTo()
        {
            var data = TestData.Filled();
            var current = data.CurrentList;
            var limits = data.LimitebyAccount;
            // Clear must empty the existing instances rather than swap in new ones, so that tables
            // bound to them go on showing the live lists.
            data.Clear();
            Assert.Same(current, data.CurrentList);
            Assert.Same(limits, data.LimitebyAccount);
            Assert.Empty(current);
            Assert.Empty(limits);
            // Portfel is emptied as well, although no reference to it was held.
            Assert.Empty(data.Portfel);
        }

        [Fact]
        public void GettersGiveTableValuesAndDefaults()
        {
            var data = TestData.Filled();
            // Positions come from the sample table: a short of 3 on RIZ6 and 20 on SBER. A code
            // with no row gives 0.
            Assert.Equal(-3, data.GetCurPosition("RIZ6", "SPBFUT001", "SPBFUT001"));
            Assert.Equal(20, data.GetCurPosition("SBER", "L01-00000F00", "C1"));
            Assert.Equal(0, data.GetCurPosition("GAZP", "L01-00000F00", "C1"));
            // With 'B' the RIZ6 limit is 90000 and with 'S' it is 110000. An unknown code gives 0
            // either way.
            Assert.Equal(90000, data.GetMaxMinPrice("RIZ6", 'B'));
            Assert.Equal(110000, data.GetMaxMinPrice("RIZ6", 'S'));
            Assert.Equal(0, data.GetMaxMinPrice("GAZP", 'S'));
            // Each account and client pair reads its own balance row.
            Assert.Equal(50000, data.GetBalance("SPBFUT001", "SPBFUT001"));
            Assert.Equal(80000, data.GetBalance("L01-00000F00", "C1"));
            // Margin requirement per code; GAZP has no row and gives 0.
            Assert.Equal(15000, data.GetGO("RIZ6"));
            Assert.Equal(3000, data.GetGO("SBER"));
            Assert.Equal(0, data.GetGO("GAZP"));
            // For a code it does not know, GetClasscode gives an empty string and GetLots gives a
            // lot of 1.
            Assert.Equal("TQBR", data.GetClasscode("SBER"));
            Assert.Equal("", data.GetClasscode("GAZP"));
            Assert.Equal(1, data.GetLots("GAZP"));
            // The trade list holds the sample accounts in table order, the FORTS account first.
            Assert.Equal(new[] { "SPBFUT001", "L01-00000F00" }, data.GetTradeList().Select(t => t.Account));
            Assert.Equal("FORTS", data.GetMarketPlace("SPBFUT001", "SPBFUT001"));
            Assert.Equal("MMVB", data.GetMarketPlace("L01-00000F00", "C1"));

            // цена входа - последняя сделка в сторону позиции; строка лимитов без фирмы - не ФОРТС
            data.DealList.Add(new RiskMan.DataClass.Models.Quik.DealModel { Seccode = "SBER", Operation = RiskMan.Config.cfg.Buy, Price = 300 });
            // For a long of 10 with buys at 300 and then 310, the entry price is 310, the second
            // buy.
            data.DealList.Add(new RiskMan.DataClass.Models.Quik.DealModel { Seccode = "SBER", Operation = RiskMan.Config.cfg.Buy, Price = 310 });
            Assert.Equal(310, data.GetLastPrice("SBER", 10));
            // SPBFUT001 resolves to FORTS from the sample tables.
            Assert.Equal(MarketPlace.FORTS, data.GetFirm(new AccountLimiteItem { Account = "SPBFUT001" }));
            data.LimitebyAccount.Add(new RiskMan.DataClass.Models.Quik.LimitByAccountModel { Account = "L01-00000F00", Company = "MC" });
            Assert.Equal(MarketPlace.NONE, data.GetFirm(new AccountLimiteItem { Account = "L01-00000F00" }));
        }
    }
}
