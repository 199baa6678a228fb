/*
 * Computes trigger and limit prices for stop-loss, take-profit and linked orders from an entry
 * price and the settings of a StopListModel. Each calculation has two overloads: one reads price,
 * operation and seccode from a DealModel, and the other takes them directly. Both choose between
 * BUY and SELL, and between absolute (VALUT_PRICE) and percentage (PERSENT) offsets. Step price,
 * rounding digits and last price come from MainWindow.StaticRiskMan._dataProvider, so that
 * provider must exist before any call. Each result is then passed through cfg.getDouble with the
 * format that cfg.SetFormate builds from accuraccy.
 */
namespace RiskMan.DataClass.Models
{
    public class SPrice
    {
        private double _stopprice;
        private double _price;

        /// <summary>
        /// Trigger price; the take-profit and linked-order methods put their target here.
        /// </summary>
        public double Stopprice
        {
            get { return _stopprice; }
            set { _stopprice = value; }
        }

        /// <summary>
        /// Limit price of a stop-loss order, derived from Stopprice and StopSprd; the take-profit
        /// methods leave it at 0 and the linked-order methods never assign it.
        /// </summary>
        public double Price
        {
            get { return _price; }
            set { _price = value; }
        }

        #region Методы

        /// <summary>
        /// Stop-loss prices for a deal: the stop goes StopOtst away from dl.Price against the
        /// position, Lossless can move it to dl.Price, and the limit sits StopSprd further out from
        /// the stop. If the operation matches neither BUY nor SELL, or TypeRasch matches neither
        /// mode, both values stay 0 until formatting.
        /// </summary>
        public static SPrice GetStopLimitePrices(StopListModel sl, DealModel dl, int accuraccy)
        {
            // accuraccy only chooses the output format; the step rounding below uses the
            // security's own GetAccuraccy instead.
            string format = TheControllerRisk.Settings.cfg.SetFormate(accuraccy);
            SPrice sp = new SPrice();


            // BUY and SELL are tested in separate ifs against cfg constants, so an operation equal
            // to neither skips every branch.
            if (dl.Operation == TheControllerRisk.Settings.cfg.BUY)
            {
                if (sl.TypeRasch == TheControllerRisk.Settings.cfg.VALUT_PRICE)
                {
                    // Absolute offset below entry for a long position: dl.Price 100 and StopOtst 2
                    // give a stop of 98.
                    sp.Stopprice = dl.Price - sl.StopOtst;
                    // A Lossless of 0 turns off the move-to-entry check.
                    if (sl.Lossless != 0)
                    {
                        // Once the last price of sl.Seccode is more than Lossless above entry, the
                        // stop moves to entry: with entry 100, Lossless 3 and last price 104, 103
                        // < 104 holds, so the stop becomes 100.
                        if (dl.Price + sl.Lossless < MainWindow.StaticRiskMan._dataProvider.GetLastPrice(sl.Seccode))
                        {
                            sp.Stopprice = dl.Price;
                        }
                    }
                    // The spread comes after the Lossless step so the limit follows the final
                    // stop: 98 - 0.5 gives 97.5, or 99.5 if the stop was moved to 100.
                    sp.Price = sp.Stopprice - sl.StopSprd;
                }

                // Percentage mode: dl.Price 200 with StopOtst 5 gives 200 - 10 = 190 before any
                // step rounding.
                if (sl.TypeRasch == TheControllerRisk.Settings.cfg.PERSENT)
                {

                    // When the step price exceeds 1, the value is divided by the step, rounded to
                    // GetAccuraccy digits and multiplied back. With step 10 and 0 digits, 101234
                    // becomes 10123.4, then 10123, then 101230. Otherwise the raw percentage
                    // result is kept.
                    if (MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode) > 1)
                        sp.Stopprice = System.Math.Round((dl.Price - ((dl.Price * sl.StopOtst) / 100)) / MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode), MainWindow.StaticRiskMan._dataProvider.GetAccuraccy(dl.Seccode)) * MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode);
                    else sp.Stopprice = dl.Price - ((dl.Price * sl.StopOtst) / 100);

                    // The same move-to-entry rule, with Lossless read as a percentage of dl.Price:
                    // entry 200 and Lossless 2 need a last price above 204.
                    if (sl.Lossless != 0)
                    {
                        if (dl.Price + ((dl.Price * sl.Lossless) / 100) < MainWindow.StaticRiskMan._dataProvider.GetLastPrice(sl.Seccode))
                        {
                            sp.Stopprice = dl.Price;
                        }
                    }
                    // The spread percentage is taken of the stop after rounding and any Lossless
                    // move, so a stop of 190 with StopSprd 1 gives 188.1 when no step rounding
                    // applies.
                    if (MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode) > 1)
                        sp.Price = System.Math.Round((sp.Stopprice - ((sp.Stopprice * sl.StopSprd) / 100)) / MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode), MainWindow.StaticRiskMan._dataProvider.GetAccuraccy(dl.Seccode)) * MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode);
                    else
                        sp.Price = sp.Stopprice - ((sp.Stopprice * sl.StopSprd) / 100);
                }
            }
            // Short position: every offset is mirrored, so both stop and limit lie above entry.
            if (dl.Operation == TheControllerRisk.Settings.cfg.SELL)
            {
                if (sl.TypeRasch == TheControllerRisk.Settings.cfg.VALUT_PRICE)
                {
                    // dl.Price 100 with StopOtst 2 gives 102, and StopSprd 0.5 then gives a limit
                    // of 102.5.
                    sp.Stopprice = dl.Price + sl.StopOtst;
                    if (sl.Lossless != 0)
                    {
                        // The stop moves to entry once the last price falls below entry minus
                        // Lossless: with entry 100, Lossless 3 and last price 96, 97 > 96 holds,
                        // so the stop becomes 100 and the limit 100.5.
                        if (dl.Price - sl.Lossless > MainWindow.StaticRiskMan._dataProvider.GetLastPrice(sl.Seccode))
                        {
                            sp.Stopprice = dl.Price;
                        }
                    }
                    sp.Price = sp.Stopprice + sl.StopSprd;
                }

                if (sl.TypeRasch == TheControllerRisk.Settings.cfg.PERSENT)
                {
                    // Same step rounding as the long branch, applied to entry plus StopOtst
                    // percent.
                    if (MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode) > 1)
                        sp.Stopprice = System.Math.Round((dl.Price + ((dl.Price * sl.StopOtst) / 100)) / MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode), MainWindow.StaticRiskMan._dataProvider.GetAccuraccy(dl.Seccode)) * MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode);
                    else sp.Stopprice = dl.Price + ((dl.Price * sl.StopOtst) / 100);
                    if (sl.Lossless != 0)
                    {
                        // Percentage form of the short move-to-entry rule: entry 200 and Lossless
                        // 2 need a last price below 196.
                        if (dl.Price - ((dl.Price * sl.Lossless) / 100) > MainWindow.StaticRiskMan._dataProvider.GetLastPrice(sl.Seccode))
                        {
                            sp.Stopprice = dl.Price;
                        }
                    }

                    // The limit sits StopSprd percent above the final stop, rounded to the step in
                    // the same way.
                    if (MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode) > 1)
                        sp.Price = System.Math.Round((sp.Stopprice + ((sp.Stopprice * sl.StopSprd) / 100)) / MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode), MainWindow.StaticRiskMan._dataProvider.GetAccuraccy(dl.Seccode)) * MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode);
                    else
                        sp.Price = sp.Stopprice + ((sp.Stopprice * sl.StopSprd) / 100);
                }
            }

            // Formatting comes after all branches, so it applies to whatever they left, including
            // zeros when no branch matched.
            sp.Stopprice = TheControllerRisk.Settings.cfg.getDouble(format, sp.Stopprice);
            sp.Price = TheControllerRisk.Settings.cfg.getDouble(format, sp.Price);

            return sp;
        }

        /// <summary>
        /// Same stop-loss calculation as the DealModel overload, with price, operation and seccode
        /// passed in. seccode drives the step rounding, while the Lossless check still reads the
        /// last price of sl.Seccode.
        /// </summary>
        public static SPrice GetStopLimitePrices(StopListModel sl, double price, int accuraccy, string operation, string seccode)
        {
            string format = TheControllerRisk.Settings.cfg.SetFormate(accuraccy);
            SPrice sp = new SPrice();


            if (operation == TheControllerRisk.Settings.cfg.BUY)
            {
                if (sl.TypeRasch == TheControllerRisk.Settings.cfg.VALUT_PRICE)
                {
                    sp.Stopprice = price - sl.StopOtst;
                    if (sl.Lossless != 0)
                    {
                        // With price 50 and Lossless 1, the stop moves to 50 only after the last
                        // price rises above 51.
                        if (price + sl.Lossless < MainWindow.StaticRiskMan._dataProvider.GetLastPrice(sl.Seccode))
                        {
                            sp.Stopprice = price;
                        }
                    }
                    sp.Price = sp.Stopprice - sl.StopSprd;
                }

                if (sl.TypeRasch == TheControllerRisk.Settings.cfg.PERSENT)
                {

                    if (MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode) > 1)
                        sp.Stopprice = System.Math.Round((price - ((price * sl.StopOtst) / 100)) / MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode), MainWindow.StaticRiskMan._dataProvider.GetAccuraccy(seccode)) * MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode);
                    else sp.Stopprice = price - ((price * sl.StopOtst) / 100);

                    if (sl.Lossless != 0)
                    {
                        // Lossless here is a percentage of the passed price, as in the DealModel
                        // overload.
                        if (price + ((price * sl.Lossless) / 100) < MainWindow.StaticRiskMan._dataProvider.GetLastPrice(sl.Seccode))
                        {
                            sp.Stopprice = price;
                        }
                    }
                    if (MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode) > 1)
                        sp.Price = System.Math.Round((sp.Stopprice - ((sp.Stopprice * sl.StopSprd) / 100)) / MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode), MainWindow.StaticRiskMan._dataProvider.GetAccuraccy(seccode)) * MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode);
                    else
                        sp.Price = sp.Stopprice - ((sp.Stopprice * sl.StopSprd) / 100);
                }
            }
            // The short branch mirrors the long one with the signs reversed.
            if (operation == TheControllerRisk.Settings.cfg.SELL)
            {
                if (sl.TypeRasch == TheControllerRisk.Settings.cfg.VALUT_PRICE)
                {
                    sp.Stopprice = price + sl.StopOtst;
                    if (sl.Lossless != 0)
                    {
                        if (price - sl.Lossless > MainWindow.StaticRiskMan._dataProvider.GetLastPrice(sl.Seccode))
                        {
                            sp.Stopprice = price;
                        }
                    }
                    // price 100 with StopOtst 2 and StopSprd 0.5 gives a stop of 102 and a limit
                    // of 102.5.
                    sp.Price = sp.Stopprice + sl.StopSprd;
                }

                if (sl.TypeRasch == TheControllerRisk.Settings.cfg.PERSENT)
                {

                    if (MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode) > 1)
                        sp.Stopprice = System.Math.Round((price + ((price * sl.StopOtst) / 100)) / MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode), MainWindow.StaticRiskMan._dataProvider.GetAccuraccy(seccode)) * MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode);
                    else sp.Stopprice = price + ((price * sl.StopOtst) / 100);
                    if (sl.Lossless != 0)
                    {
                        if (price - ((price * sl.Lossless) / 100) > MainWindow.StaticRiskMan._dataProvider.GetLastPrice(sl.Seccode))
                        {
                            sp.Stopprice = price;
                        }
                    }

                    if (MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode) > 1)
                        sp.Price = System.Math.Round((sp.Stopprice + ((sp.Stopprice * sl.StopSprd) / 100)) / MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode), MainWindow.StaticRiskMan._dataProvider.GetAccuraccy(seccode)) * MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode);
                    else
                        sp.Price = sp.Stopprice + ((sp.Stopprice * sl.StopSprd) / 100);
                }
            }

            // Formatting is the last step, as in the DealModel overload.
            sp.Stopprice = TheControllerRisk.Settings.cfg.getDouble(format, sp.Stopprice);
            sp.Price = TheControllerRisk.Settings.cfg.getDouble(format, sp.Price);
            return sp;
        }

        /// <summary>
        /// Take-profit target for a deal: TakePrAc is added to a long's entry and subtracted from a
        /// short's, as an absolute amount or a percentage. Only Stopprice is computed; Price stays
        /// 0 and is still formatted.
        /// </summary>
        public static SPrice GetTakeProfitPrices(StopListModel sl, DealModel dl, int accuraccy)
        {
            string format = TheControllerRisk.Settings.cfg.SetFormate(accuraccy);
            SPrice sp = new SPrice();
            if (dl.Operation == TheControllerRisk.Settings.cfg.BUY)
            {
                // dl.Price 100 and TakePrAc 5 give 105 for a long and 95 for a short.
                if (sl.TypeRasch == TheControllerRisk.Settings.cfg.VALUT_PRICE)
                    sp.Stopprice = dl.Price + sl.TakePrAc;

                // Percentage mode uses the same step rounding as the stop methods: 200 with
                // TakePrAc 5 gives 210.
                if (sl.TypeRasch == TheControllerRisk.Settings.cfg.PERSENT)
                {
                    if (MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode) > 1)
                        sp.Stopprice = System.Math.Round((dl.Price + ((dl.Price * sl.TakePrAc) / 100)) / MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode), MainWindow.StaticRiskMan._dataProvider.GetAccuraccy(dl.Seccode)) * MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode);
                    else 
                        sp.Stopprice = dl.Price + ((dl.Price * sl.TakePrAc) / 100);
                }
            }
            // Take-profit has no Lossless or spread handling.
            if (dl.Operation == TheControllerRisk.Settings.cfg.SELL)
            {
                if (sl.TypeRasch == TheControllerRisk.Settings.cfg.VALUT_PRICE)
                    sp.Stopprice = dl.Price - sl.TakePrAc;

                if (sl.TypeRasch == TheControllerRisk.Settings.cfg.PERSENT)
                {
                    // A short's target is entry minus TakePrAc percent: 200 with 5 gives 190
                    // before step rounding.
                    if (MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode) > 1)
                        sp.Stopprice = System.Math.Round((dl.Price - ((dl.Price * sl.TakePrAc) / 100)) / MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode), MainWindow.StaticRiskMan._dataProvider.GetAccuraccy(dl.Seccode)) * MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode);
                    else 
                        sp.Stopprice = dl.Price - ((dl.Price * sl.TakePrAc) / 100);
                }
            }

            sp.Stopprice = TheControllerRisk.Settings.cfg.getDouble(format, sp.Stopprice);
            sp.Price = TheControllerRisk.Settings.cfg.getDouble(format, sp.Price);

            return sp;
        }

        /// <summary>
        /// Take-profit target from an explicit price, operation and seccode; seccode supplies the
        /// step and the digits for rounding.
        /// </summary>
        public static SPrice GetTakeProfitPrices(StopListModel sl, double price, int accuraccy, string operation, string seccode)
        {
            string format = TheControllerRisk.Settings.cfg.SetFormate(accuraccy);
            SPrice sp = new SPrice();
            if (operation == TheControllerRisk.Settings.cfg.BUY)
            {
                if (sl.TypeRasch == TheControllerRisk.Settings.cfg.VALUT_PRICE)
                    sp.Stopprice = price + sl.TakePrAc;

                if (sl.TypeRasch == TheControllerRisk.Settings.cfg.PERSENT)
                {
                    if (MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode) > 1)
                        sp.Stopprice = System.Math.Round((price + ((price * sl.TakePrAc) / 100)) / MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode), MainWindow.StaticRiskMan._dataProvider.GetAccuraccy(seccode)) * MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode);
                    else
                        sp.Stopprice = price + ((price * sl.TakePrAc) / 100);
                }
            }


            // As in the long branch, only Stopprice is set.
            if (operation == TheControllerRisk.Settings.cfg.SELL)
            {
                if (sl.TypeRasch == TheControllerRisk.Settings.cfg.VALUT_PRICE)
                    sp.Stopprice = price - sl.TakePrAc;

                if (sl.TypeRasch == TheControllerRisk.Settings.cfg.PERSENT)
                {
                    if (MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode) > 1)
                        sp.Stopprice = System.Math.Round((price - ((price * sl.TakePrAc) / 100)) / MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode), MainWindow.StaticRiskMan._dataProvider.GetAccuraccy(seccode)) * MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode);
                    else
                        sp.Stopprice = price - ((price * sl.TakePrAc) / 100);
                }
            }

            sp.Stopprice = TheControllerRisk.Settings.cfg.getDouble(format, sp.Stopprice);
            sp.Price = TheControllerRisk.Settings.cfg.getDouble(format, sp.Price);

            return sp;
        }

        /// <summary>
        /// Linked-order trigger for a deal, placed TakeOtst beyond entry in the profit direction.
        /// Only Stopprice is computed and formatted; Price keeps its default 0 and is not passed
        /// through getDouble.
        /// </summary>
        internal static SPrice GetLinkedOrderPrices(StopListModel sl, DealModel dl, int accuraccy)
        {
            string format = TheControllerRisk.Settings.cfg.SetFormate(accuraccy);
            SPrice sp = new SPrice();
            if (dl.Operation == TheControllerRisk.Settings.cfg.BUY)
            {
                // dl.Price 100 and TakeOtst 3 give 103 for a long and 97 for a short.
                if (sl.TypeRasch == TheControllerRisk.Settings.cfg.VALUT_PRICE)
                    sp.Stopprice = dl.Price + sl.TakeOtst;

                if (sl.TypeRasch == TheControllerRisk.Settings.cfg.PERSENT)
                {
                    // The percentage is written as a factor: 200 * (1 + 5 / 100) gives 210, the
                    // same value the take-profit formula gives.
                    if (MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode) > 1)
                        sp.Stopprice = System.Math.Round((dl.Price * (1 + sl.TakeOtst / 100)) / MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode), MainWindow.StaticRiskMan._dataProvider.GetAccuraccy(dl.Seccode)) * MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode);
                    else 
                        sp.Stopprice = dl.Price * (1 + (sl.TakeOtst / 100));
                }
            }
            if (dl.Operation == TheControllerRisk.Settings.cfg.SELL)
            {
                if (sl.TypeRasch == TheControllerRisk.Settings.cfg.VALUT_PRICE)
                    sp.Stopprice = dl.Price - sl.TakeOtst;

                if (sl.TypeRasch == TheControllerRisk.Settings.cfg.PERSENT)
                {
                    // For a short the factor is 1 - TakeOtst / 100, so 200 with TakeOtst 5 gives
                    // 190 before step rounding.
                    if (MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode) > 1)
                        sp.Stopprice = System.Math.Round((dl.Price * (1 - sl.TakeOtst / 100)) / MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode), MainWindow.StaticRiskMan._dataProvider.GetAccuraccy(dl.Seccode)) * MainWindow.StaticRiskMan._dataProvider.GetStepPrice(dl.Seccode);
                    else 
                        sp.Stopprice = dl.Price * (1 - (sl.TakeOtst / 100));
                }
            }

            // Only the trigger is formatted here.
            sp.Stopprice = TheControllerRisk.Settings.cfg.getDouble(format, sp.Stopprice);

            return sp;
        }

        /// <summary>
        /// Linked-order trigger from an explicit price, operation and seccode, using the same
        /// branches as the DealModel overload.
        /// </summary>
        internal static SPrice GetLinkedOrderPrices(StopListModel sl, double price, int accuraccy, string operation, string seccode)
        {
            string format = TheControllerRisk.Settings.cfg.SetFormate(accuraccy);
            SPrice sp = new SPrice();
            if (operation == TheControllerRisk.Settings.cfg.BUY)
            {
                if (sl.TypeRasch == TheControllerRisk.Settings.cfg.VALUT_PRICE)
                    sp.Stopprice = price + sl.TakeOtst;

                if (sl.TypeRasch == TheControllerRisk.Settings.cfg.PERSENT)
                {
                    // Step price and rounding digits come from the passed seccode.
                    if (MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode) > 1)
                        sp.Stopprice = System.Math.Round((price * (1 + (sl.TakeOtst / 100))) / MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode), MainWindow.StaticRiskMan._dataProvider.GetAccuraccy(seccode)) * MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode);
                    else
                        sp.Stopprice = price * (1 + (sl.TakeOtst / 100));
                }
            }
            if (operation == TheControllerRisk.Settings.cfg.SELL)
            {
                if (sl.TypeRasch == TheControllerRisk.Settings.cfg.VALUT_PRICE)
                    sp.Stopprice = price - sl.TakeOtst;

                if (sl.TypeRasch == TheControllerRisk.Settings.cfg.PERSENT)
                {
                    // Short factor with step rounding: with step 10 and 0 digits, 1000 * 0.97 =
                    // 970 stays 970.
                    if (MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode) > 1)
                        sp.Stopprice = System.Math.Round((price * (1 - (sl.TakeOtst / 100))) / MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode), MainWindow.StaticRiskMan._dataProvider.GetAccuraccy(seccode)) * MainWindow.StaticRiskMan._dataProvider.GetStepPrice(seccode);
                    else
                        sp.Stopprice = price * (1 - (sl.TakeOtst / 100));
                }
            }

            // As in the DealModel overload, Price is left unformatted at its default 0.
            sp.Stopprice = TheControllerRisk.Settings.cfg.getDouble(format, sp.Stopprice);

            return sp;
        }
        #endregion
    }
}
