/*
 * Wraps a Level2 model for data binding and holds the trading logic for one row. Every property
 * reads and writes straight through to the wrapped model and raises a change notice only when the
 * value changes. MainView.update refreshes Account, CurrentPos, CurrentPrice and LogicStop on each
 * timer tick, and Run is then called for a running row. On the START status Run places a first
 * stop order at MinLevel or MaxLevel and moves to WAIT. After that it cancels, resizes or resends
 * orders as the price moves. LogicStop, Status and NextTime carry state from one tick to the next.
 */
using System;
using RiskMan;
using RiskMan.DataClass.Models;
using RiskMan.DataClass.Models.Quik;
using RiskMan.Models;
using TheControllerRisk;
using TheDoubleStop.Models;

namespace LevelTwo.ViewModels
{
    public class Level2ViewModel : ViewModelBase, ICloneable
    {
        /// <summary>
        /// The wrapped model. Every bound property below reads and writes this object, and Clone
        /// makes a shallow copy of it for the new view model.
        /// </summary>
        private LevelTwo.Models.Level2 level2;
        /// <summary>
        /// Последняя сделка
        /// </summary>
        public DealModel LastDeals;

        /// <summary>
        /// Ордер для снятия/установки
        /// </summary>
        public OrderModel LogicOrder;

        /// <summary>
        /// The stop order this row manages. Run replaces it with an instance holding the TID
        /// returned on sending and the status ACTIVE, or with an empty instance after a cancel or
        /// fill. MainView.update replaces it on each tick with whatever _dataProvider.GetData
        /// returns for it.
        /// </summary>
        public StopOrderModel LogicStop = new StopOrderModel();
        
        /// <summary>
        /// Статус мониторинга
        /// </summary>
        public WorkStatus Status = WorkStatus.START;

        /// <summary>
        /// Конструктор объединенных данных
        /// </summary>
        public Level2ViewModel()
        {
            // The field has no initializer, so it is always null here, and the parameterless
            // constructor always starts with a fresh model.
            if (level2 == null)
            {
                level2 = new LevelTwo.Models.Level2();
            }
        }

        /// <summary>
        /// Конструктор объединенных данных
        /// </summary>
        public Level2ViewModel(LevelTwo.Models.Level2 level2)
        {
            // A null argument is replaced with a fresh model, so the wrapped model is never null
            // after either constructor.
            if (level2 == null)
            {
                level2 = new LevelTwo.Models.Level2();
            }
            this.level2 = level2;
        }

        /// <summary>
        /// Счет
        /// </summary>
        public string Account
        {
            get { return level2.Account; }

            set
            {
                // All setters follow this pattern. The notice is raised only on a real change, so
                // the refresh in MainView, which reassigns Account, CurrentPos and CurrentPrice
                // every 50 ms, does not notify the grid when a value is unchanged.
                if (level2.Account != value)
                {
                    level2.Account = value;
                    OnPropertyChanged("Account");
                }
            }
        }

        /// <summary>
        /// Код клиенита
        /// </summary>
        public string ClientCode
        {
            get { return level2.ClientCode; }

            set
            {
                if (level2.ClientCode != value)
                {
                    level2.ClientCode = value;
                    OnPropertyChanged("ClientCode");
                }
            }
        }

        /// <summary>
        /// Кнопка "Старт\Стоп"
        /// </summary>
        public bool isRun
        {
            get { return level2.isRun; }

            set
            {
                if (level2.isRun != value)
                {
                    level2.isRun = value;
                    OnPropertyChanged("isRun");
                }
            }
        }

        /// <summary>
        ///  Торговля
        /// </summary>
        public bool isTrade
        {
            get { return level2.IsTrade; }

            set
            {
                if (level2.IsTrade != value)
                {
                    level2.IsTrade = value;
                    OnPropertyChanged("isTrade");
                }
            }
        }

        /// <summary>
        ///  Режим работы программы
        /// </summary>
        public string Mode
        {
            get { return level2.Mode; }

            set
            {
                if (level2.Mode != value)
                {
                    level2.Mode = value;
                    OnPropertyChanged("Mode");
                }
            }
        }

        /// <summary>
        /// Returns the model's own list instance. The setter compares references, not contents, and
        /// a clone shares this same list with its source because MemberwiseClone is shallow.
        /// </summary>
        public System.Collections.Generic.List<string> ModeList
        {
            get { return level2.ModeList; }

            set
            {
                if (level2.ModeList != value)
                {
                    level2.ModeList = value;
                    OnPropertyChanged("ModeList");
                }
            }
        }
        /// <summary>
        /// Код инструмента
        /// </summary>
        public string Seccode
        {
            get { return level2.Seccode; }

            set
            {
                if (level2.Seccode != value)
                {
                    level2.Seccode = value;
                    OnPropertyChanged("Seccode");
                }
            }
        }

        /// <summary>
        /// Объем открытия
        /// </summary>
        public double Volume
        {
            get { return level2.Volume; }

            set
            {
                if (level2.Volume != value)
                {
                    level2.Volume = value;
                    OnPropertyChanged("Volume");
                }
            }
        }

        /// <summary>
        /// Интервал снятия/постановки
        /// </summary>
        public double Interval
        {
            get { return level2.Interval; }

            set
            {
                if (level2.Interval != value)
                {
                    level2.Interval = value;
                    OnPropertyChanged("Interval");
                }
            }
        }

        /// <summary>
        /// Минимальный предел открытия
        /// </summary>
        public double MinLevel
        {
            get { return level2.MinLevel; }

            set
            {
                if (level2.MinLevel != value)
                {
                    level2.MinLevel = value;
                    OnPropertyChanged("MinLevel");
                }
            }
        }

        /// <summary>
        /// Максимальный предел открытия
        /// </summary>
        public double MaxLevel
        {
            get { return level2.MaxLevel; }

            set
            {
                if (level2.MaxLevel != value)
                {
                    level2.MaxLevel = value;
                    OnPropertyChanged("MaxLevel");
                }
            }
        }

        /// <summary>
        /// Отступ
        /// </summary>
        public double Otstup
        {
            get { return level2.Otstup; }

            set
            {
                if (level2.Otstup != value)
                {
                    level2.Otstup = value;
                    OnPropertyChanged("Otstup");
                }
            }
        }

        /// <summary>
        /// Текущая цена
        /// </summary>
        public double CurrentPrice
        {
            get { return level2.CurrentPrice; }

            set
            {
                if (level2.CurrentPrice != value)
                {
                    level2.CurrentPrice = value;
                    OnPropertyChanged("CurrentPrice");
                }
            }
        }

        /// <summary>
        /// Текущая позиция
        /// </summary>
        public double CurrentPos
        {
            get { return level2.CurrentPos; }

            set
            {
                if (level2.CurrentPos != value)
                {
                    level2.CurrentPos = value;
                    OnPropertyChanged("CurrentPos");
                }
            }
        }

        /// <summary>
        /// Текущий уровень открытия
        /// </summary>
        public double CurrentLevel
        {
            get { return level2.CurrentLevel; }

            set
            {
                if (level2.CurrentLevel != value)
                {
                    level2.CurrentLevel = value;
                    OnPropertyChanged("CurrentLevel");
                }
            }
        }

        /// <summary>
        /// Время следующей возмодной попытки исполнения
        /// </summary>
        public DateTime NextTime
        {
            get { return level2.NextTime; }

            set
            {
                if (level2.NextTime != value)
                {
                    level2.NextTime = value;
                    OnPropertyChanged("NextTime");
                }
            }
        }

        /// <summary>
        /// Интерфейс клонирования
        /// </summary>
        public object Clone()
        {
            // Only the model is copied. The new view model starts with a fresh LogicStop, Status
            // START and no LastDeals or LogicOrder, while isRun, CurrentLevel, NextTime and the
            // settings carry over.
            return new Level2ViewModel((LevelTwo.Models.Level2) level2.Clone());
        }

        /// <summary>
        /// Исполнение логики отработки от работы и состояний (снятие\постановка заявки)
        /// </summary>
        internal void Run(MainWindow _main)
        {
            // This is the first pass after Start: with an open position, a stop is placed at one
            // of the limits and the status switches to WAIT. When CurrentPos is zero nothing runs
            // and Status stays START, so this branch is tried again on the next tick.
            if (Status==WorkStatus.START && CurrentPos != 0)
            {
                #region  проставление ордеров

                // For a long position the stop sells. Example with MinLevel 100 and MaxLevel 110:
                // a price of 115 puts the stop at 110, and a price of 105 puts it at 100. A price
                // of 95 places nothing, sets the level to 100 and delays the next attempt by
                // Interval minutes.
                if (CurrentPos > 0)
                {
                    var cur = _main._dataProvider.GetLastPrice(Seccode, (int) CurrentPos);
                    // Above MaxLevel the stop goes at MaxLevel. Its size, here and in every order
                    // below, is twice the absolute position: CurrentPos 3 gives 6, which would
                    // leave a position of -3 if fully filled.
                    if (cur > MaxLevel)
                    {
                        CurrentLevel = MaxLevel;
                        //проставленым стопом закрывают позицию, для этого надо Sell!
                       var s= _main.Terminals.SentStopOrder(Account, ClientCode, 'S', CurrentLevel,
                            _main._dataProvider.GetMaxMinPrice(Seccode, 'B'),
                            (int) Math.Abs(CurrentPos*2),
                            Seccode,
                            _main._dataProvider.GetClasscode(Seccode));
                        // Only TID and the ACTIVE status are stored here. Number, which
                        // CancelStopOrder uses later, is not set in this method.
                        LogicStop=new StopOrderModel(){TID = s , Status = Settings.cfg.ACTIVE};
                    }
                    else
                    {
                        CurrentLevel = MinLevel;
                        if(cur>MinLevel)
                        {
                            //проставленым стопом закрывают позицию, для этого надо Sell!
                            var s =_main.Terminals.SentStopOrder(Account, ClientCode, 'S', CurrentLevel,
                            _main._dataProvider.GetMaxMinPrice(Seccode, 'B'),
                            (int) Math.Abs(CurrentPos*2),
                            Seccode,
                            _main._dataProvider.GetClasscode(Seccode));
                            LogicStop = new StopOrderModel() { TID = s, Status = Settings.cfg.ACTIVE };
                        } else
                        {
                            // At or below MinLevel no stop is placed. NextTime then sets when the
                            // time-based section may try again once Status is WAIT.
                            NextTime = DateTime.Now.AddMinutes(Interval);
                        }
                    }
                }
                // A short position mirrors the long case with buy stops. With MinLevel 100 and
                // MaxLevel 110, a price of 95 puts the stop at 100 and 105 puts it at 110. A price
                // of 115 places nothing and delays by Interval.
                if (CurrentPos < 0)
                {
                    var cur = _main._dataProvider.GetLastPrice(Seccode, (int)CurrentPos);
                    if (cur < MinLevel)
                    {
                        CurrentLevel = MinLevel;
                        var s = _main.Terminals.SentStopOrder(Account, ClientCode, 'B', CurrentLevel,
                        _main._dataProvider.GetMaxMinPrice(Seccode, 'S'),
                        (int)Math.Abs(CurrentPos * 2),
                        Seccode,
                        _main._dataProvider.GetClasscode(Seccode));
                        LogicStop = new StopOrderModel() { TID = s, Status = Settings.cfg.ACTIVE };
                    }
                    else
                    {
                        CurrentLevel = MaxLevel;
                        if (cur < MaxLevel)
                        {
                            var s =_main.Terminals.SentStopOrder(Account, ClientCode, 'B', CurrentLevel,
                            _main._dataProvider.GetMaxMinPrice(Seccode, 'S'),
                            (int)Math.Abs(CurrentPos * 2),
                            Seccode,
                            _main._dataProvider.GetClasscode(Seccode));
                            LogicStop = new StopOrderModel() { TID = s, Status = Settings.cfg.ACTIVE };
                        }
                        else
                        {
                            NextTime = DateTime.Now.AddMinutes(Interval);
                        }
                    }
                }

                #endregion

               // This is set whether or not a stop was sent, so the initial placement runs once
               // per Start; only Button_Start_Click sets START again.
               Status=WorkStatus.WAIT;
            }
            else if (Status!=WorkStatus.START)
            {
                #region агрессивное снятие переставление по цене
                // When the price reaches a limit that differs from the current level, the existing
                // stop is cancelled by its Number and cleared, and the next placement is delayed
                // by Interval. Example: with level 100 and MaxLevel 110, a price of 111 cancels
                // the stop and moves the level to 110.
                if (CurrentPrice >= MaxLevel)
                {
                    if (CurrentLevel != MaxLevel)
                    {
                        _main.Terminals.CancelStopOrder(LogicStop.Number, Seccode,
                            _main._dataProvider.GetClasscode(Seccode), Account, ClientCode);
                        LogicStop = new StopOrderModel();
                        NextTime = DateTime.Now.AddMinutes(Interval);
                    }
                    // The level is assigned even when unchanged, so after this section it matches
                    // the last limit the price has reached.
                    CurrentLevel = MaxLevel;
                }

                if (CurrentPrice <= MinLevel)
                {
                    if (CurrentLevel != MinLevel)
                    {
                        _main.Terminals.CancelStopOrder(LogicStop.Number, Seccode,
                            _main._dataProvider.GetClasscode(Seccode), Account, ClientCode);
                        LogicStop = new StopOrderModel();
                        NextTime = DateTime.Now.AddMinutes(Interval);
                    }
                    CurrentLevel = MinLevel;
                }
                #endregion

                #region отработка активного стопа
                // An ACTIVE stop is kept in step with the position size, and a PERFORMED stop is
                // dropped.
                if (LogicStop.Status == Settings.cfg.ACTIVE || LogicStop.Status == Settings.cfg.PERFORMED)
                {
                    //активный
                    if (Settings.cfg.ACTIVE == LogicStop.Status)//обновляем цену - актуализируем
                    {
                        // A stop is resent only once TradeAccount is filled in and Count no longer
                        // equals twice the position. For example, Count 6 with CurrentPos now 2
                        // resends the stop with the same side and stop price and a size of 4.
                        if (LogicStop.TradeAccount != null && LogicStop.Count != Math.Abs(CurrentPos * 2))
                        {
                            // Any Operation other than Settings.cfg.BUY is treated as a sell.
                            char oper = LogicStop.Operation == Settings.cfg.BUY ? 'B' : 'S';
                            double price = LogicStop.StopPrice;

                            _main.Terminals.CancelStopOrder(LogicStop.Number, Seccode,
                                _main._dataProvider.GetClasscode(Seccode), Account, ClientCode);
                            // The limit price is taken for the side opposite the stop's direction,
                            // as in the initial placement: a buy stop uses GetMaxMinPrice with
                            // 'S'.
                            LogicStop=new StopOrderModel() { 
                                TID = _main.Terminals.SentStopOrder(Account, ClientCode, oper, price,
                                                                    _main._dataProvider.GetMaxMinPrice(Seccode, oper == 'B' ? 'S': 'B'),
                                                                    (int) Math.Abs(CurrentPos*2),
                                                                    Seccode,
                                                                    _main._dataProvider.GetClasscode(Seccode)),
                                Status = Settings.cfg.ACTIVE,
                                Count = (int)Math.Abs(CurrentPos * 2)
                            };
                        }
                        // This returns whether or not the stop was resized, so the time-based
                        // section never runs while a stop is active. That early return is what
                        // stops a stop sent below from being sent again on the next tick.
                        return;
                    }
                    else if (Settings.cfg.PERFORMED == LogicStop.Status) //ждем пока перегрузится сделка
                    {
                        // After a fill the stop is cleared and NextTime is pushed out by Interval,
                        // so the time-based check below waits before placing anything new.
                        NextTime = DateTime.Now.AddMinutes(Interval);
                        LogicStop = new StopOrderModel();
                    }
                }
                #endregion

                #region проставляет ордера по времени
                // Time-based placement runs once NextTime has passed and compares the refreshed
                // CurrentPrice with CurrentLevel. A price exactly equal to the level places
                // nothing.
                if (NextTime <= DateTime.Now)
                {
                    if (CurrentPos < 0)
                    {
                        // For a short, a price below the level gets a buy stop at the level. A
                        // price already above it sends a buy order at once and delays NextTime.
                        // Example with level 110: a price of 105 places a stop, and a price of 112
                        // sends the order.
                        if (CurrentPrice< CurrentLevel)
                        {
                            var s =_main.Terminals.SentStopOrder(Account, ClientCode, 'B', CurrentLevel,
                                _main._dataProvider.GetMaxMinPrice(Seccode, 'S'),
                                (int)Math.Abs(CurrentPos * 2),
                                Seccode,
                                _main._dataProvider.GetClasscode(Seccode));
                            // NextTime is not changed here. Instead, the ACTIVE status makes the
                            // next tick return early from the active-stop section.
                            LogicStop = new StopOrderModel() { TID = s, Status = Settings.cfg.ACTIVE };
                        }

                        if (CurrentPrice > CurrentLevel)
                        {
                            // This sends a plain order, not a stop, and stores nothing in
                            // LogicStop, so only the NextTime delay keeps it from repeating on
                            // every tick.
                            _main.Terminals.SendOrder(Account, ClientCode, 'B', 
                                _main._dataProvider.GetMaxMinPrice(Seccode, 'S'),
                                (int)Math.Abs(CurrentPos * 2), Seccode,
                                _main._dataProvider.GetClasscode(Seccode));
                            NextTime = DateTime.Now.AddMinutes(Interval);
                        }
                    }
                    if (CurrentPos > 0)
                    {
                        // The long case mirrors the short one. With level 100, a price of 98 sends
                        // a sell order at once and delays NextTime, and a price of 103 places a
                        // sell stop at 100.
                        if (CurrentPrice < CurrentLevel)
                        {
                            _main.Terminals.SendOrder(Account, ClientCode, 'S', 
                                _main._dataProvider.GetMaxMinPrice(Seccode, 'B'),
                                (int)Math.Abs(CurrentPos * 2), Seccode,
                                _main._dataProvider.GetClasscode(Seccode));
                            NextTime = DateTime.Now.AddMinutes(Interval);
                        }

                        if (CurrentPrice > CurrentLevel)
                        {
                            var s =_main.Terminals.SentStopOrder(Account, ClientCode, 'S', CurrentLevel,
                            _main._dataProvider.GetMaxMinPrice(Seccode, 'B'),
                            (int)Math.Abs(CurrentPos * 2),
                            Seccode,
                            _main._dataProvider.GetClasscode(Seccode));
                            LogicStop = new StopOrderModel() { TID = s, Status = Settings.cfg.ACTIVE };
                        }
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// Called on each tick for rows that are not running. Its body is empty, so a stopped row
        /// sends and cancels nothing.
        /// </summary>
        internal void Stop(MainWindow _main)
        {
        }
    }
}
