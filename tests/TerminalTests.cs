/*
 * Drives the QUIK connection through single terminal slots and through the QuikTerminals router.
 * The results are read back from Trans2Quik.Orders in the TRANS2QUIK API assemblies aliased Quik0
 * and Quik1. Orders is static, keyed by order number, and holds the fields of each transaction.
 * Every send raises OnStatusTrans and OnStatusTransAcc before it returns, so the tests read
 * replies by list index right after each call. Orders outlives a single test, so the router test
 * compares counts with values taken before it sends.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using RiskMan.DataClass;
using RiskMan.Providers.QuikIO;
using Xunit;
using Quik0 = Trans2QuikAPI_0.Trans2Quik;
using Quik1 = Trans2QuikAPI_1.Trans2Quik;

namespace Enterprise.Tests
{
    /// <summary>Подключение к QUIK: ячейки QuikTerminal_N и маршрутизация QuikTerminals (с заменой TRANS2QUIK)</summary>
    public class TerminalTests
    {
        [Fact]
        public void SlotConnectsToExistingFolderAndReportsMissingOne()
        {
            var terminal = new QuikTerminal_8("T", new Data());
            var statuses = new List<string>();
            terminal.OnStatusChanged += (m, n, c, s) => statuses.Add(s.ToString());
            // A folder that does not exist must leave the slot disconnected, and the last status
            // must be QUIK_TERMINAL_NOT_FOUND.
            terminal.Connect(Path.Combine(Path.GetTempPath(), "no-such-quik-folder"));
            Assert.False(terminal.IsConnected);
            Assert.Equal("QUIK_TERMINAL_NOT_FOUND", statuses[statuses.Count - 1]);

            // The system temp folder always exists, so here the connection succeeds:
            // QUIK_CONNECTED is reported along the way and SUCCESS last.
            terminal.Connect(Path.GetTempPath());
            Assert.True(terminal.IsConnected);
            Assert.Contains("QUIK_CONNECTED", statuses);
            Assert.Equal("SUCCESS", statuses[statuses.Count - 1]);
            terminal.Disconnect();
            Assert.False(terminal.IsConnected);
        }

        [Fact]
        public void EveryTransactionKindReachesTheTerminalAndItsReplyComesBack()
        {
            // Switching the current culture to one with a comma decimal separator shows whether
            // prices are formatted independently of the culture. 100.5 must arrive as "100.5", not
            // "100,5".
            var culture = CultureInfo.CurrentCulture;
            var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            CultureInfo.CurrentCulture = comma;
            var data = new Data();
            var terminal = new QuikTerminal_0("Q0", data);
            var replies = new List<(string result, int tid, double order)>();
            var accReplies = new List<string>();
            terminal.OnStatusTrans += (e, tid, order, msg) => replies.Add((e.ToString(), tid, order));
            terminal.OnStatusTransAcc += (e, tid, order, msg, acc) => accReplies.Add(acc);
            terminal.Connect(Path.GetTempPath());

            int limit = terminal.SendOrder('B', 100.5, 2, "RIZ6", "SPBFUT", "SPBFUT001", "SPBFUT001");
            int market = terminal.MMMarketID('S', "SPBFUT", "RIZ6", 1, "SPBFUT001", "SPBFUT001");
            int stop = terminal.SendStopOrder('S', 95, 94, 2, "RIZ6", "SPBFUT", "SPBFUT001", "SPBFUT001");
            int linked = terminal.SendLinkedOrder("SPBFUT001", "SPBFUT", "RIZ6", 'S', 2, "SPBFUT001", 95, 94, 110);
            int take = terminal.SendTakeProfit('S', 110, "SPBFUT001", "RIZ6", "SPBFUT", "SPBFUT001", 2, 1, 1, "PRICE_UNITS");
            // Each of the five sends gives exactly one reply, in send order, with the transaction
            // ID that the send returned.
            Assert.Equal(5, replies.Count);
            Assert.All(replies, r => Assert.Equal("SUCCESS", r.result));
            Assert.Equal(new[] { limit, market, stop, linked, take }, replies.ConvertAll(r => r.tid).ToArray());

            // The order number in a reply keys that order's field set in Quik0.Orders. The limit
            // order has TYPE "L", and the market order has TYPE "M".
            var limitOrder = Quik0.Orders[replies[0].order];
            Assert.Equal("NEW_ORDER", limitOrder["ACTION"]);
            Assert.Equal("100.5", limitOrder["PRICE"]);
            Assert.Equal("L", limitOrder["TYPE"]);
            Assert.Equal("M", Quik0.Orders[replies[1].order]["TYPE"]);
            Assert.Equal("NEW_STOP_ORDER", Quik0.Orders[replies[2].order]["ACTION"]);
            Assert.Equal("WITH_LINKED_LIMIT_ORDER", Quik0.Orders[replies[3].order]["STOP_ORDER_KIND"]);
            Assert.Equal("TAKE_PROFIT_STOP_ORDER", Quik0.Orders[replies[4].order]["STOP_ORDER_KIND"]);

            // The move is the sixth reply (index 5). It must rewrite both PRICE and QUANTITY of
            // the existing limit order.
            terminal.SendMoveOrder("SPBFUT", "RIZ6", (long)replies[0].order, 101, 5);
            Assert.Equal("SUCCESS", replies[5].result);
            Assert.Equal(("101", "5"), (Quik0.Orders[replies[0].order]["PRICE"], Quik0.Orders[replies[0].order]["QUANTITY"]));

            // A successful cancel returns null and removes the order from the terminal.
            Assert.Null(terminal.CancelOrder((long)replies[0].order, "RIZ6", "SPBFUT"));
            Assert.Null(terminal.CancelStopOrder((long)replies[2].order, "RIZ6", "SPBFUT", "SPBFUT001", "SPBFUT001"));
            Assert.False(Quik0.Orders.ContainsKey(replies[0].order));
            Assert.False(Quik0.Orders.ContainsKey(replies[2].order));

            // Cancelling the same order again must fail. Every reply so far also raised the
            // account event, so the two lists have the same length.
            terminal.CancelOrder((long)replies[0].order, "RIZ6", "SPBFUT");
            Assert.Equal("FAILED", replies[replies.Count - 1].result);
            Assert.Equal(replies.Count, accReplies.Count);

            // ответ несет код клиента своей стоп-заявки, и только своей, даже если она отвергнута
            data.StopLossOrderList.Add(new TheDoubleStop.Models.StopOrderModel { TID = take + 2, ClientCode = "C1" });
            // The stop-order entry added above is keyed by the TID this send is expected to get,
            // so its reply carries "C1".
            terminal.SendStopOrder('S', 95, 94, 2, "RIZ6", "SPBFUT", "SPBFUT001", "C1");
            Assert.Equal("C1", accReplies[accReplies.Count - 1]);
            // No stop-order entry matches this plain order, so its account reply is null.
            terminal.SendOrder('B', 100, 1, "RIZ6", "SPBFUT", "SPBFUT001", "SPBFUT001");
            Assert.Null(accReplies[accReplies.Count - 1]);
            data.StopLossOrderList.Add(new TheDoubleStop.Models.StopOrderModel { TID = take + 4, ClientCode = "C2" });
            // Order 999999 does not exist, so the move fails. The reply still carries C2, and the
            // test expects that entry to be gone from StopLossOrderList afterwards.
            terminal.SendMoveOrder("SPBFUT", "RIZ6", 999999, 101, 1);
            Assert.Equal(("FAILED", "C2"), (replies[replies.Count - 1].result, accReplies[accReplies.Count - 1]));
            Assert.Empty(data.StopLossOrderList.FindAll(s => s.TID == take + 4));

            terminal.Disconnect();
            // After Disconnect, CancelOrder returns the text "No Connection" and SendOrder returns
            // 0 instead of a transaction ID.
            Assert.Equal("No Connection", terminal.CancelOrder(1, "RIZ6", "SPBFUT"));
            Assert.Equal(0, terminal.SendOrder('B', 100, 1, "RIZ6", "SPBFUT", "SPBFUT001", "SPBFUT001"));
            // Restoring the culture keeps the comma separator from reaching later tests.
            CultureInfo.CurrentCulture = culture;
        }

        [Fact]
        public void QuikTerminalsRoutesByAccountAndClientCode()
        {
            // In Filled data, terminal Q0 trades account SPBFUT001 and Q1 trades L01-00000F00 for
            // client C1. The routing checks below depend on that.
            var data = TestData.Filled();
            var terminals = new QuikTerminals(data);
            terminals.TransQuikItems_0 = new QuikTerminal_0("Q0", data);
            terminals.TransQuikItems_1 = new QuikTerminal_1("Q1", data);
            terminals.TransQuikItems_0.Connect(Path.GetTempPath());
            terminals.TransQuikItems_1.Connect(Path.GetTempPath());
            Assert.Equal(2, terminals.CountConnected());
            int before0 = Quik0.Orders.Count, before1 = Quik1.Orders.Count;

            // The stock order for L01-00000F00/C1 must go to Q1 only. Q0's order count stays
            // unchanged.
            Assert.NotEqual(0, terminals.SendOrder("L01-00000F00", "C1", 'B', 300, 1, "SBER", "TQBR"));
            Assert.Equal(before0, Quik0.Orders.Count);
            Assert.Equal(before1 + 1, Quik1.Orders.Count);

            // The futures stop for SPBFUT001 goes to Q0.
            Assert.NotEqual(0, terminals.SentStopOrder("SPBFUT001", "SPBFUT001", 'S', 95, 94, 1, "RIZ6", "SPBFUT"));
            Assert.Equal(before0 + 1, Quik0.Orders.Count);

            // An account that no terminal trades returns 0, and neither terminal gets an order.
            Assert.Equal(0, terminals.SendOrder("UNKNOWN", "C9", 'B', 300, 1, "SBER", "TQBR"));
            Assert.Equal(before0 + 1, Quik0.Orders.Count);
            Assert.Equal(before1 + 1, Quik1.Orders.Count);

            // Disconnect reports success, and it also clears the slot to null, not just closing
            // the connection.
            Assert.True(terminals.Disconnect());
            Assert.Equal(0, terminals.CountConnected());
            Assert.Null(terminals.TransQuikItems_0);
        }
    }
}
