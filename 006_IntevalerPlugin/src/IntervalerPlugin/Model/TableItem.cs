/*
 * Holds one row of the interval robot's table: account, client code, security code, run flag,
 * start and end time, interval, volume and mode string. Each setter compares the new value with
 * the stored one and raises PropertyChanged with that property's name only when the value really
 * changes. Bound grids therefore refresh on real edits, and assigning the same value again raises
 * nothing.
 */
using System;
using System.ComponentModel;

namespace IntervalerPlugin.Model
{
    public class TableItem : INotifyPropertyChanged
    {
        private string _Account;
        public string Account
        {
            get
            {
                return _Account;
            }

            set
            {
                if (this._Account != value)
                {
                    this._Account = value;
                    RaisePropertyChanged("Account");
                }
            }
        }

        private string _ClientCode;
        public string ClientCode
        {
            get
            {
                return _ClientCode;
            }

            set
            {
                if (this._ClientCode != value)
                {
                    this._ClientCode = value;
                    RaisePropertyChanged("ClientCode");
                }
            }
        }

        private string _Seccode;
        public string Seccode
        {
            get
            {
                return _Seccode;
            }

            set
            {
                if (this._Seccode != value)
                {
                    this._Seccode = value;
                    RaisePropertyChanged("Seccode");
                }
            }
        }

        /// <summary>
        /// Run flag toggled by the grid's run button. The table loader resets it to false on every
        /// loaded row, and the half-second tick calls Start or Stop on the matching logic depending
        /// on it.
        /// </summary>
        private bool _IsRun;
        public bool IsRun
        {
            get
            {
                return _IsRun;
            }

            set
            {
                if (this._IsRun != value)
                {
                    this._IsRun = value;
                    RaisePropertyChanged("IsRun");
                }
            }
        }

        /// <summary>
        /// The settings dialog supplies only hour and minute; the date part comes from the time
        /// parse at accept. This value also seeds the logic item's LastTime and NextTime.
        /// </summary>
        private DateTime _StartTime;
        public DateTime StartTime
        {
            get
            {
                return _StartTime;
            }

            set
            {
                if (this._StartTime != value)
                {
                    this._StartTime = value;
                    RaisePropertyChanged("StartTime");
                }
            }
        }

        private DateTime _EndTime;
        public DateTime EndTime
        {
            get
            {
                return _EndTime;
            }

            set
            {
                if (this._EndTime != value)
                {
                    this._EndTime = value;
                    RaisePropertyChanged("EndTime");
                }
            }
        }

        /// <summary>
        /// The settings dialog parses this as a whole number before storing it.
        /// </summary>
        private int _Interval;
        public int Interval
        {
            get
            {
                return _Interval;
            }

            set
            {
                if (this._Interval != value)
                {
                    this._Interval = value;
                    RaisePropertyChanged("Interval");
                }
            }
        }

        /// <summary>
        /// Stored as a double, although the settings dialog accepts only whole numbers for it.
        /// </summary>
        private double _Volume;
        public double Volume
        {
            get
            {
                return _Volume;
            }

            set
            {
                if (this._Volume != value)
                {
                    this._Volume = value;
                    RaisePropertyChanged("Volume");
                }
            }

        }

        /// <summary>
        /// Holds one of the Config mode strings, such as "B+S+B+S". The view drops the '+' signs to
        /// build the operation sequence.
        /// </summary>
        private string _Mode;
        public string Mode
        {
            get
            {
                return _Mode;
            }

            set
            {
                if (this._Mode != value)
                {
                    this._Mode = value;
                    RaisePropertyChanged("Mode");
                }
            }

        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            // Copying the delegate first means that if a handler is removed between the null check
            // and the call, the invocation still cannot hit null.
            PropertyChangedEventHandler temp = PropertyChanged;
            if (temp != null)
            {
                temp(this, new PropertyChangedEventArgs(propertyName));
            }
        }

    }
}
