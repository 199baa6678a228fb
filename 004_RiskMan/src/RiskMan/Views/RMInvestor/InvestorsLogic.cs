/*
 * Polls the investor items once a second through a DispatcherTimer started in the constructor. On
 * each tick, and only while RMInvestor.stRMInvestor.CheckConnect() is true, it calls Calc on every
 * item with Run set, then calls Updata only when Calc returns true. The collection is fetched
 * again on every tick, so a replaced collection on the provider is picked up.
 */
using System;
using RiskMan.DataClass.Models;
using System.Collections.ObjectModel;
using System.Windows.Threading;

namespace RiskMan.Views.RMInvestor
{
    public class InvestorsLogic
    {
        private ObservableCollection<SettingsInvestor> _list;
        DispatcherTimer _timer = new DispatcherTimer();

        public InvestorsLogic()
        {
          
            _timer.Interval = TimeSpan.FromMilliseconds(1000);
            _timer.Tick += Timer_Tick;
            _timer.Start();
        }

        public void CreateTerminalHandler()
        {
            
        }

        /// <summary>
        /// Ticks run on the dispatcher thread that created the timer, so a slow Calc delays the
        /// next tick rather than overlapping with it.
        /// </summary>
        public void Timer_Tick(object sender, EventArgs args)
        {
            if (RMInvestor.stRMInvestor.CheckConnect())
            {
                _list = MainWindow.StaticRiskMan._dataProvider.RMInvestorItems;

                for (int i = 0; i < _list.Count; i++)
                {
                    if (_list[i].Run)
                    {
                        if (_list[i].Calc())
                        {
                            _list[i].Updata();
                        }
                    }
                }
            }

        }
    }
}
