/*
 * Builds shared inputs for the tests: a Data object filled with QUIK-style tables, and fresh temp
 * folders. The assembly attribute turns off parallel test runs. This matters because the tests
 * share static state: Trans2Quik order tables, the current culture, and the saved Settings. Filled
 * links each terminal name to the account it trades through T2QItems, which QuikTerminals uses to
 * route orders.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using RiskMan.DataClass;
using RiskMan.DataClass.Models;
using RiskMan.DataClass.Models.Quik;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Enterprise.Tests
{
    /// <summary>Data с заполненными таблицами QUIK: ФОРТС-счет SPBFUT001 и ММВБ-счет L01-00000F00 / клиент C1</summary>
    internal static class TestData
    {
        /// <summary>
        /// Each call returns a new Data object, so a test that changes its lists does not affect
        /// other tests.
        /// </summary>
        public static Data Filled()
        {
            var data = new Data();
            // RIZ6 is a SPBFUT future with zero decimal places. SBER is a TQBR share with two, so
            // both price formats are covered.
            data.CurrentList.Add(new CurrentParamModel { Seccode = "RIZ6", ClassCode = "SPBFUT", LastPrice = 100000, MaxPrice = 110000, MinPrice = 90000, GoSell = 15000, Quantity = 1, StepPrice = 10, StepPricet = 13, Accurasy = 0 });
            data.CurrentList.Add(new CurrentParamModel { Seccode = "SBER", ClassCode = "TQBR", LastPrice = 300, MaxPrice = 330, MinPrice = 270, Quantity = 10, StepPrice = 0.01, StepPricet = 0.01, Accurasy = 2 });
            // A CurrentEmptyPos of -3 gives SPBFUT001 a short net position of three RIZ6
            // contracts.
            data.FortsPositionsList.Add(new PositionToClientAccountModel { Account = "SPBFUT001", Seccode = "RIZ6", CurrentEmptyPos = -3 });
            data.EmitentLimiteList.Add(new EmitentLimitModel { Account = "L01-00000F00", ClientCode = "C1", Seccode = "SBER", Balance = 20, CurrentOst = 200 });
            // The two rows share the account and company and differ only in limit type and
            // amounts. The second row's type comes from cfg.ZalogMoney, so a reader that picks a
            // row by type can be told apart by its values: 7000/999/999 against 50000/1200/300.
            data.LimitebyAccount.Add(new LimitByAccountModel { Account = "SPBFUT001", Company = "SPBFUT000", TypeLimit = "Ден.средства", PlanEmptyPosition = 50000, VariableMarga = 1200, Dohod = 300 });
            data.LimitebyAccount.Add(new LimitByAccountModel { Account = "SPBFUT001", Company = "SPBFUT000", TypeLimit = RiskMan.Config.cfg.ZalogMoney, PlanEmptyPosition = 7000, VariableMarga = 999, Dohod = 999 });
            data.Portfel.Add(new PortfelModel { CodeClient = "C1", Firm = "MC0000000000", EnterSredstva = 80000, OnBuy = 40000, ProfitLoss = -250 });
            // Both terminals point at the system temp folder, which always exists, so Connect
            // succeeds for both. The single Trade in each TradeList ties Q0 to SPBFUT001 and Q1 to
            // L01-00000F00/C1.
            data.T2QItems.Add(new QuikItem { Name = "Q0", Path = Path.GetTempPath(), TradeList = new ObservableCollection<Trade> { new Trade { Account = "SPBFUT001", ClientCode = "SPBFUT001" } } });
            data.T2QItems.Add(new QuikItem { Name = "Q1", Path = Path.GetTempPath(), TradeList = new ObservableCollection<Trade> { new Trade { Account = "L01-00000F00", ClientCode = "C1" } } });
            return data;
        }

        public static string TempDir()
        {
            // The "N" GUID format is 32 hex digits with no hyphens, so every call gets a new,
            // empty folder. The folders are not deleted afterwards.
            var dir = Path.Combine(Path.GetTempPath(), "enterprise-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
