/*
 * Derives the trigger and limit prices of protective orders placed around an entry price: a
 * stop-loss on the losing side, a take-profit on the profitable side, and a linked order offset by
 * TakeOtst. Each calculation has two overloads with the same arithmetic. One reads price,
 * operation and security code from a DealModel, and the other takes them as arguments. TypeRasch
 * chooses whether the offsets in a StopListModel are absolute amounts or percentages. Step,
 * precision and last price come from the static MainWindow.StaticRiskMan._dataProvider, which must
 * be set before any call.
 */
using System;
using RiskMan.Config;
using RiskMan.DataClass.Models.Quik;

namespace RiskMan.DataClass.Models.RM
{
    /// <summary>
    /// Result pair for one protective order. Stopprice is the trigger level and Price is the limit
    /// price derived from it. Methods that compute only a trigger leave Price at its default 0.
    /// </summary>
    public class SPrice
    {
        public double Stopprice { get; set; }
        public double Price { get; set; }

        /// <summary>
        /// Stop-loss for a deal. Both fields stay 0 and only the final formatting runs in two
        /// cases: the operation matches neither cfg.Buy nor cfg.Sell, or TypeRasch matches neither
        /// cfg.ValutPrice nor cfg.Persent.
        /// </summary>
        public static SPrice GetStopLimitePrices(StopListModel sl,DealModel dl, int accuraccy)
        {
            // The format comes from the caller's accuraccy. This is separate from the per-security
            // GetAccuraccy used below when snapping to the price step.
            var formate = cfg.SetFormate(accuraccy);
            var SP = new SPrice();
            if (dl.Operation == cfg.Buy)
            {
                // Absolute mode example: entry 100, StopOtst 2 and StopSprd 0.5 give a stop of 98
                // and a limit of 97.5.
                if (sl.TypeRasch == cfg.ValutPrice)
                {
                    SP.Stopprice = dl.Price - sl.StopOtst;
                    // A non-zero Lossless moves the stop to break-even. With Lossless 3 and a last
                    // price of 104, 100 + 3 < 104 holds, so the stop becomes 100. The last price
                    // is looked up by the stop-list's Seccode, while step and precision use the
                    // deal's Seccode.
                    if (sl.Lossless != 0 && dl.Price + sl.Lossless < MainWindow.StaticRiskMan._dataProvider.GetLastPrice(sl.Seccode))
                    {
                        SP.Stopprice = dl.Price;
                    }
                    // This runs after the break-even override, so the spread is measured from
                    // whichever stop was kept. In the example above the limit becomes 99.5.
                    SP.Price = SP.Stopprice - sl.StopSprd;
                }
                if (sl.TypeRasch == cfg.Persent)
                {
                    // When the price step exceeds 1, the percent result is snapped to the step
                    // grid: divide by the step, round the quotient to GetAccuraccy digits, then
                    // multiply back. Example: entry 12345 with StopOtst 1 gives 12221.55. With
                    // step 10 and 0 digits, 1222.155 rounds to 1222, which gives 12220. Steps of 1
                    // or less keep the raw value.
                    if (MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode) > 1)
                    {
                        SP.Stopprice = Math.Round((dl.Price - dl.Price*sl.StopOtst/100)/MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode), 
                            MainWindow.StaticRiskMan._dataProvider.GetAccuraccy(dl.Seccode)) * MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode);
                    }
                    else
                        SP.Stopprice = dl.Price - dl.Price * sl.StopOtst / 100;
                    // Percent form of the break-even test. Lossless 1 on an entry of 200 requires
                    // a last price above 202.
                    if (sl.Lossless != 0 && dl.Price + (dl.Price * sl.Lossless) / 100 < MainWindow.StaticRiskMan._dataProvider.GetLastPrice(sl.Seccode))
                    {
                        SP.Stopprice = dl.Price;
                    }
                    // The limit is taken from the possibly overridden stop and then snapped to the
                    // step in the same way.
                    if (MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode) > 1)
                    {
                        SP.Price = Math.Round((SP.Stopprice - SP.Stopprice * sl.StopSprd / 100)/MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode),
                            MainWindow.StaticRiskMan._dataProvider.GetAccuraccy(dl.Seccode))* MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode);
                    }
                    else
                        SP.Price = SP.Stopprice - SP.Stopprice * sl.StopSprd / 100;
                }
            }

            // Mirror of the buy branch. Stop and limit sit above the entry, because a losing short
            // position moves up.
            if (dl.Operation == cfg.Sell)
            {
                if (sl.TypeRasch == cfg.ValutPrice)
                {
                    SP.Stopprice = dl.Price + sl.StopOtst;
                    // Break-even for a short applies when the last price is below entry minus
                    // Lossless. Example: entry 100 and Lossless 3 need a last price under 97.
                    if (sl.Lossless != 0 && dl.Price - sl.Lossless > MainWindow.StaticRiskMan._dataProvider.GetLastPrice(sl.Seccode))
                    {
                        SP.Stopprice = dl.Price;
                    }
                    // The spread is added, so the limit lies above the stop. A stop of 102 with
                    // StopSprd 0.5 gives 102.5.
                    SP.Price = SP.Stopprice + sl.StopSprd;
                }
                if (sl.TypeRasch == cfg.Persent)
                {
                    if (MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode) > 1)
                    {
                        SP.Stopprice = Math.Round((dl.Price + dl.Price * sl.StopOtst / 100)/MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode),
                            MainWindow.StaticRiskMan._dataProvider.GetAccuraccy(dl.Seccode)) * MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode);
                    }
                    else
                        SP.Stopprice = dl.Price + dl.Price * sl.StopOtst/100;
                    if (sl.Lossless != 0 && dl.Price - (dl.Price*sl.Lossless)/100 > MainWindow.StaticRiskMan._dataProvider.GetLastPrice(sl.Seccode))
                    {
                        SP.Stopprice = dl.Price;
                    }
                    if (MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode) > 1)
                    {
                        SP.Price = Math.Round((SP.Stopprice + SP.Stopprice * sl.StopSprd / 100)/MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode),
                            MainWindow.StaticRiskMan._dataProvider.GetAccuraccy(dl.Seccode)) *MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode);
                    }
                    else
                        SP.Price = SP.Stopprice + SP.Stopprice*sl.StopSprd/100;
                }
            }
            // Both values go through the accuraccy format last, after any step snapping.
            SP.Stopprice = cfg.getDouble(formate, SP.Stopprice);
            SP.Price = cfg.getDouble(formate, SP.Price);
            return SP;
        }
        /// <summary>
        /// Same stop-loss arithmetic as the DealModel overload, using the given price, operation
        /// and seccode. The break-even checks still read the last price of sl.Seccode, not seccode.
        /// </summary>
        public static SPrice GetStopLimitePrices(StopListModel sl, double price, int accuraccy,string operation, string seccode)
        {
            var formate = cfg.SetFormate(accuraccy);
            var SP = new SPrice();
            if (operation == cfg.Buy)
            {
                if (sl.TypeRasch == cfg.ValutPrice)
                {
                    SP.Stopprice = price - sl.StopOtst;
                    if (sl.Lossless != 0 && price + sl.Lossless < MainWindow.StaticRiskMan._dataProvider.GetLastPrice(sl.Seccode))
                    {
                        SP.Stopprice = price;
                    }
                    SP.Price = SP.Stopprice - sl.StopSprd;
                }
                if (sl.TypeRasch == cfg.Persent)
                {
                    if (MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode) > 1)
                    {
                        SP.Stopprice = Math.Round((price - price * sl.StopOtst / 100) / MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode),
                            MainWindow.StaticRiskMan._dataProvider.GetAccuraccy(seccode)) * MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode);
                    }
                    else
                        SP.Stopprice = price - price * sl.StopOtst / 100;
                    // Break-even test in percent form, compared against the last price of
                    // sl.Seccode.
                    if (sl.Lossless != 0 && price + (price * sl.Lossless) / 100 < MainWindow.StaticRiskMan._dataProvider.GetLastPrice(sl.Seccode))
                    {
                        SP.Stopprice = price;
                    }
                    if (MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode) > 1)
                    {
                        SP.Price = Math.Round((SP.Stopprice - SP.Stopprice * sl.StopSprd / 100) / MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode),
                            MainWindow.StaticRiskMan._dataProvider.GetAccuraccy(seccode)) * MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode);
                    }
                    else
                        SP.Price = SP.Stopprice - SP.Stopprice * sl.StopSprd / 100;
                }
            }

            if (operation == cfg.Sell)
            {
                if (sl.TypeRasch == cfg.ValutPrice)
                {
                    SP.Stopprice = price + sl.StopOtst;
                    if (sl.Lossless != 0 && price - sl.Lossless > MainWindow.StaticRiskMan._dataProvider.GetLastPrice(sl.Seccode))
                    {
                        SP.Stopprice = price;
                    }
                    SP.Price = SP.Stopprice + sl.StopSprd;
                }
                if (sl.TypeRasch == cfg.Persent)
                {
                    if (MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode) > 1)
                    {
                        SP.Stopprice = Math.Round((price + price * sl.StopOtst / 100) / MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode),
                            MainWindow.StaticRiskMan._dataProvider.GetAccuraccy(seccode)) * MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode);
                    }
                    else
                        SP.Stopprice = price + price * sl.StopOtst / 100;
                    // Short break-even in percent form. Entry 200 with Lossless 1 needs a last
                    // price under 198.
                    if (sl.Lossless != 0 && price - (price * sl.Lossless) / 100 > MainWindow.StaticRiskMan._dataProvider.GetLastPrice(sl.Seccode))
                    {
                        SP.Stopprice = price;
                    }
                    if (MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode) > 1)
                    {
                        SP.Price = Math.Round((SP.Stopprice + SP.Stopprice * sl.StopSprd / 100) / MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode),
                            MainWindow.StaticRiskMan._dataProvider.GetAccuraccy(seccode)) * MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode);
                    }
                    else
                        SP.Price = SP.Stopprice + SP.Stopprice * sl.StopSprd / 100;
                }
            }
            SP.Stopprice = cfg.getDouble(formate, SP.Stopprice);
            SP.Price = cfg.getDouble(formate, SP.Price);
            return SP;
        }
        /// <summary>
        /// Take-profit trigger for a deal, set on the profitable side of the entry using TakePrAc.
        /// No break-even or spread step applies here.
        /// </summary>
        public static SPrice GetTakeProfitPrices(StopListModel sl, DealModel dl, int accuraccy)
        {
            var formate = cfg.SetFormate(accuraccy);
            var TP = new SPrice();
            if (dl.Operation == cfg.Buy)
            {
                if (sl.TypeRasch == cfg.ValutPrice)
                {
                    // Example: a buy at 100 with TakePrAc 5 triggers at 105. Percent mode with 5
                    // also gives 105, before step snapping.
                    TP.Stopprice = dl.Price + sl.TakePrAc;
                }
                if (sl.TypeRasch == cfg.Persent)
                {
                    if (MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode) > 1)
                    {
                        TP.Stopprice = Math.Round((dl.Price + dl.Price * sl.TakePrAc / 100) / MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode),
                            MainWindow.StaticRiskMan._dataProvider.GetAccuraccy(dl.Seccode)) * MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode);
                    }
                    else
                        TP.Stopprice = dl.Price + dl.Price * sl.TakePrAc / 100;
                }
            }

            if (dl.Operation == cfg.Sell)
            {
                if (sl.TypeRasch == cfg.ValutPrice)
                {
                    // A short's take-profit lies below the entry. A sell at 100 with TakePrAc 5
                    // gives 95.
                    TP.Stopprice = dl.Price - sl.TakePrAc;
                }
                if (sl.TypeRasch == cfg.Persent)
                {
                    if (MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode) > 1)
                    {
                        TP.Stopprice = Math.Round((dl.Price - dl.Price * sl.TakePrAc / 100) / MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode),
                            MainWindow.StaticRiskMan._dataProvider.GetAccuraccy(dl.Seccode)) * MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode);
                    }
                    else
                        TP.Stopprice = dl.Price - dl.Price * sl.TakePrAc / 100;
                }
            }
            TP.Stopprice = cfg.getDouble(formate, TP.Stopprice);
            // Price is never assigned in this method, so it is formatted from its default 0.
            TP.Price = cfg.getDouble(formate, TP.Price);
            return TP;
        }
        /// <summary>
        /// Argument-based twin of the take-profit calculation above. Step and precision lookups use
        /// seccode.
        /// </summary>
        public static SPrice GetTakeProfitPrices(StopListModel sl, double price, int accuraccy, string operation, string seccode)
        {
            var formate = cfg.SetFormate(accuraccy);
            var TP = new SPrice();
            if (operation == cfg.Buy)
            {
                if (sl.TypeRasch == cfg.ValutPrice)
                {
                    TP.Stopprice = price + sl.TakePrAc;
                }
                if (sl.TypeRasch == cfg.Persent)
                {
                    if (MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode) > 1)
                    {
                        TP.Stopprice = Math.Round((price + price * sl.TakePrAc / 100) / MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode),
                            MainWindow.StaticRiskMan._dataProvider.GetAccuraccy(seccode)) * MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode);
                    }
                    else
                        TP.Stopprice = price + price * sl.TakePrAc / 100;
                }
            }

            if (operation == cfg.Sell)
            {
                if (sl.TypeRasch == cfg.ValutPrice)
                {
                    TP.Stopprice = price - sl.TakePrAc;
                }
                if (sl.TypeRasch == cfg.Persent)
                {
                    if (MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode) > 1)
                    {
                        TP.Stopprice = Math.Round((price - price * sl.TakePrAc / 100) / MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode),
                            MainWindow.StaticRiskMan._dataProvider.GetAccuraccy(seccode)) * MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode);
                    }
                    else
                        TP.Stopprice = price - price * sl.TakePrAc / 100;
                }
            }
            TP.Stopprice = cfg.getDouble(formate, TP.Stopprice);
            TP.Price = cfg.getDouble(formate, TP.Price);
            return TP;
        }

        /// <summary>
        /// Trigger for a linked order offset from the entry by TakeOtst, upward for buys and
        /// downward for sells. Only Stopprice is set, and Price is returned at 0 without
        /// formatting.
        /// </summary>
        internal static SPrice GetLinkedOrderPrices(StopListModel sl, DealModel dl, int accuraccy)
        {
            var formate = cfg.SetFormate(accuraccy);
            var LO = new SPrice();
            if (dl.Operation == cfg.Buy)
            {
                if (sl.TypeRasch == cfg.ValutPrice)
                {
                    LO.Stopprice = dl.Price + sl.TakeOtst;
                }
                if (sl.TypeRasch == cfg.Persent)
                {
                    if (MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode) > 1)
                    {
                        // The percent form is written as price * (1 + TakeOtst / 100). A buy at
                        // 200 with TakeOtst 2 gives 204 before step snapping.
                        LO.Stopprice = Math.Round((dl.Price * (1 + sl.TakeOtst / 100)) / MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode), MainWindow.StaticRiskMan._dataProvider.GetAccuraccy(dl.Seccode)) * MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode);
                    }
                    else
                        LO.Stopprice = (dl.Price * (1 + sl.TakeOtst / 100));
                }
            }

            if (dl.Operation == cfg.Sell)
            {
                if (sl.TypeRasch == cfg.ValutPrice)
                {
                    LO.Stopprice = dl.Price - sl.TakeOtst;
                }
                if (sl.TypeRasch == cfg.Persent)
                {
                    if (MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode) > 1)
                    {
                        // The sell side uses 1 - TakeOtst / 100, so TakeOtst 2 on an entry of 200
                        // gives 196.
                        LO.Stopprice = Math.Round((dl.Price * (1 - sl.TakeOtst / 100)) / MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode), MainWindow.StaticRiskMan._dataProvider.GetAccuraccy(dl.Seccode)) * MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode);
                    }
                    else
                        LO.Stopprice = (dl.Price * (1 - sl.TakeOtst / 100));
                }
            }
            // Unlike the stop-loss and take-profit methods, this one passes only Stopprice through
            // the accuraccy format.
            LO.Stopprice = cfg.getDouble(formate, LO.Stopprice);
            return LO;
        }
        /// <summary>
        /// Argument-based twin of GetLinkedOrderPrices, reading step and precision for the given
        /// seccode.
        /// </summary>
        internal static SPrice GetLinkedOrderPrices(StopListModel sl, double price, int accuraccy, string operation, string seccode)
        {
            var formate = cfg.SetFormate(accuraccy);
            var LO = new SPrice();
            if (operation == cfg.Buy)
            {
                if (sl.TypeRasch == cfg.ValutPrice)
                {
                    LO.Stopprice = price + sl.TakeOtst;
                }
                if (sl.TypeRasch == cfg.Persent)
                {
                    if (MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode) > 1)
                    {
                        LO.Stopprice = Math.Round((price * (1 + sl.TakeOtst / 100)) / MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode), MainWindow.StaticRiskMan._dataProvider.GetAccuraccy(seccode)) * MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode);
                    }
                    else
                        LO.Stopprice = (price * (1 + sl.TakeOtst / 100));
                }
            }

            if (operation == cfg.Sell)
            {
                if (sl.TypeRasch == cfg.ValutPrice)
                {
                    LO.Stopprice = price - sl.TakeOtst;
                }
                if (sl.TypeRasch == cfg.Persent)
                {
                    if (MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode) > 1)
                    {
                        LO.Stopprice = Math.Round((price * (1 - sl.TakeOtst / 100)) / MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode), MainWindow.StaticRiskMan._dataProvider.GetAccuraccy(seccode)) * MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode);
                    }
                    else
                        LO.Stopprice = (price * (1 - sl.TakeOtst / 100));
                }
            }
            LO.Stopprice = cfg.getDouble(formate, LO.Stopprice);
            return LO;
        }
    }
}
