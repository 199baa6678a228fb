/*
 * Derives drawdown and profit thresholds for an account's limit settings, as a percentage of
 * current balance or as fixed amounts, then counts how many equal drawdown steps the current loss
 * has crossed. Set Balance before calling UpdateLevels.
 */
using System;
using RiskMan.DataClass.Models;
using RiskMan.DataClass.Models.RM;

namespace RiskMan.Views.RiskManager
{
    class LevelProfit
    {

        AccountLimiteItem item;
        RMItem rMItem;

        public double Balance;
        public double StepLevel;
        public double Stage;
        public double DrowDown;
        public double Profit;
        public double StepDDLevel;


        public LevelProfit(AccountLimiteItem item, RMItem rMItem)
        {
            this.item = item;
            this.rMItem = rMItem;



        }


        public void UpdateLevels(RMItem rMItem)
        {
            this.StepLevel = this.Balance / rMItem.Stage;
            if (rMItem.TypeRasch == TheControllerRisk.Settings.cfg.PERSENT)
            {
                this.DrowDown = (item.CurrentBalans * rMItem.DrowDown / 100);
                this.Profit = (item.CurrentBalans * rMItem.ProfitBlock / 100);
            }
            else
            {
                this.DrowDown = (rMItem.DrowDown);
                this.Profit = (rMItem.ProfitBlock);
            }



            // Example: DrowDown 1000 over 5 stages gives StepDDLevel 200, so a Full of -450 floors
            // to Stage 2.
            StepDDLevel = DrowDown / rMItem.Stage;

            if (item.Full < 0)
                Stage = Math.Floor(Math.Abs(item.Full) / StepDDLevel);

            else
                Stage = 0;

            // Caps Stage at the configured count, and a block jumps straight to it.
            if (Stage > rMItem.Stage || rMItem.IsBlock)
                this.Stage = rMItem.Stage;

            // Reaching ProfitBlock also forces the top stage; TypeRasch picks whether Full or
            // FullPersent is compared.
            if ((rMItem.ProfitBlock > 0) && ((rMItem.ProfitBlock <= item.Full && rMItem.TypeRasch == "Рубли") || (rMItem.ProfitBlock <= item.FullPersent && rMItem.TypeRasch == "Процентах")))
                this.Stage = rMItem.Stage;

        }



    }
}
