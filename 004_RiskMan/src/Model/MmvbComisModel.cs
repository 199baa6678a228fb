using System;
using System.Linq;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace RiskMan.DataClass.Models.RM
{
    /// <summary>
    /// класс модель для рассчета комиссии по сделкам ММВБ
    /// </summary>
    
    [Serializable]
    public class MmvbComisClass : System.ComponentModel.INotifyPropertyChanged, ISerializable
    {
    #region Private Members
        /// <summary>
        /// All three values are persisted, so a loaded row matches the saved one.
        /// </summary>
        private double _comission;
        private double _fromMonetaryTurn;
        private double _toMonetaryTurn;
        #endregion Private Members

        #region Public Properties & Fields
        public double Comission { get { return _comission; } set { if (_comission != value) { _comission = value; RaisePropertyChanged("Comission"); } } }
        /// <summary>
        /// The setters accept any pair; nothing here keeps FromMonetaryTurn from being above
        /// ToMonetaryTurn.
        /// </summary>
        public double FromMonetaryTurn { get { return _fromMonetaryTurn; } set { if (_fromMonetaryTurn != value) { _fromMonetaryTurn = value; RaisePropertyChanged("FromMonetaryTurn"); } } }
        public double ToMonetaryTurn { get { return _toMonetaryTurn; } set { if (_toMonetaryTurn != value) { _toMonetaryTurn = value; RaisePropertyChanged("ToMonetaryTurn"); } } }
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
        /// New rows start with all three values at zero.
        /// </summary>
        public MmvbComisClass() { }

        // This ctor will be called automatically during the deserialization process.
        public MmvbComisClass(SerializationInfo info, StreamingContext context)
        {
            // Extract the values from the incoming SerializationInfo object.
            this.Comission = info.GetDouble("Comission");
            // Keys must match those in GetObjectData; a missing key makes GetDouble throw a
            // SerializationException.
            this.FromMonetaryTurn = info.GetDouble("FromMonetaryTurn");
            this.ToMonetaryTurn = info.GetDouble("ToMonetaryTurn");
        }

        // This method will be called automatically when we serialize
        // the object.
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Add the name/value pair to the incoming SerializationInfo object.
            info.AddValue("Comission", this.Comission);
            // Values are stored as doubles and read back with GetDouble, so no conversion happens
            // on either side.
            info.AddValue("FromMonetaryTurn", this.FromMonetaryTurn);
            info.AddValue("ToMonetaryTurn", this.ToMonetaryTurn);
        }

    }
}
