/*
 * Keeps one instrument's limit settings with change notification. Custom serialization writes and
 * reads only Instrument, Limit and Regim, under those exact key names. Setters store a differing
 * value and then raise PropertyChanged with the property name. The deserialization constructor
 * goes through the same setters, but no handler can be attached yet, so nothing fires.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace RiskMan.DataClass.Models.RM
{
    /// <summary>
    /// Класс позволяющий сериализовать информацию о лимитах по инструментам
    /// </summary>
    [Serializable]
    public class LimitInstruments : INotifyPropertyChanged, ISerializable
    {
        #region Private Members

        private string _instrument;          // имя инструмент
        private int _limit;
        private string _regim;
        /// <summary>
        /// GetObjectData never writes Check, IsRun, Status, ID or TimeSend, so a deserialized
        /// object has them at false, null, 0 and DateTime.MinValue.
        /// </summary>
        private bool _check;
        private bool _isRun;
        private string _status;
        private int _id;
        private DateTime _timeSend;
        #endregion Private Members

        #region Public Properties & Fields
        public String Instrument { get { return _instrument; } set { if (_instrument != value) { _instrument = value; RaisePropertyChanged("Instrument"); } } }
        public int Limit { get { return _limit; } set { if (_limit != value) { _limit = value; RaisePropertyChanged("Limit"); } } }
        public String Regim { get { return _regim; } set { if (_regim != value) { _regim = value; RaisePropertyChanged("Regim"); } } }
        public Boolean Check { get { return _check; } set { if (_check != value) { _check = value; RaisePropertyChanged("Check"); } } }
        public Boolean IsRun { get { return _isRun; } set { if (_isRun != value) { _isRun = value; RaisePropertyChanged("IsRun"); } } }
        public String Status { get { return _status; } set { if (_status != value) { _status = value; RaisePropertyChanged("Status"); } } }
        public int ID { get { return _id; } set { if (_id != value) { _id = value; RaisePropertyChanged("ID"); } } }
        /// <summary>
        /// DateTime inequality compares ticks only, so a value that differs only in Kind counts as
        /// equal and is neither stored nor announced.
        /// </summary>
        public DateTime TimeSend { get { return _timeSend; } set { if (_timeSend != value) { _timeSend = value; RaisePropertyChanged("TimeSend"); } } }
        #endregion Public Properties & Fields

        #region PropertyChanged+

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion PropertyChanged+

        /// <summary>
        /// Leaves every field at its default; the caller fills the properties afterwards.
        /// </summary>
        public LimitInstruments() { }

        // This ctor will be called automatically during the deserialization process.
        public LimitInstruments(SerializationInfo info, StreamingContext context)
        {
            // Extract the values from the incoming SerializationInfo object.
            this.Instrument = info.GetString("Instrument");
            // GetInt32 and GetString throw when the key is absent, so this constructor cannot load
            // data that lacks any of the three names.
            this.Limit = info.GetInt32("Limit");
            this.Regim = info.GetString("Regim");
        }

        // This method will be called automatically when we serialize
        // the object.
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Add the name/value pair to the incoming SerializationInfo object.
            info.AddValue("Instrument", this.Instrument);
            // These key names must stay identical to the ones read in the deserialization
            // constructor, or previously saved data will fail to load.
            info.AddValue("Limit", this.Limit);
            info.AddValue("Regim", this.Regim);
        }
    }
}
