/*
 * Describes one configured terminal entry with change notification and custom serialization, and
 * QuikItems gathers such entries in an observable collection. Saving writes six named values.
 * Loading reads Name, Path, Comments and TradeList directly, and picks up TypeAccount and
 * MarketPlace only when those entries are present.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace RiskMan.DataClass.Models
{
    /// <summary>
    /// QUIK
    /// </summary>
    [Serializable]
    public class QuikItem : INotifyPropertyChanged, ISerializable
    {
        #region Private Members
        private String _Name;
        private String _Path;
        /// <summary>
        /// IsConn is never serialized, so every loaded item starts with it false.
        /// </summary>
        private Boolean _isConn;
        private ObservableCollection<Trade> _TradeList;
        private String _TypeAccount;
        private String _MarketPlace;
        private String _Comments;
        #endregion Private Members

        #region Public Properties & Fields
        public String Name { get { return _Name; } set { if (_Name != value) { _Name = value; RaisePropertyChanged("Name"); } } }
        public String Path { get { return _Path; } set { if (_Path != value) { _Path = value; RaisePropertyChanged("Path"); } } }
        public Boolean IsConn { get { return _isConn; } set { if (_isConn != value) { _isConn = value; RaisePropertyChanged("IsConn"); } } }
        /// <summary>
        /// Replacing the whole collection raises PropertyChanged here; adding to or removing from
        /// the existing collection raises nothing through this property.
        /// </summary>
        public ObservableCollection<Trade> TradeList { get { return _TradeList; } set { if (_TradeList != value) { _TradeList = value; RaisePropertyChanged("TradeList"); } } }
        public String TypeAccount { get { return _TypeAccount; } set { if (_TypeAccount != value) { _TypeAccount = value; RaisePropertyChanged("TypeAccount"); } } }
        public String Comments { get { return _Comments; } set { if (_Comments != value) { _Comments = value; RaisePropertyChanged("Comments"); } } }
        public String MarketPlace { get { return _MarketPlace; } set { if (_MarketPlace != value) { _MarketPlace = value; RaisePropertyChanged("MarketPlace"); } } }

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

        public QuikItem() { }

        protected QuikItem(SerializationInfo info, StreamingContext context)
        {
            Name = (string)info.GetValue("Name", typeof(string));
            Path = (string)info.GetValue("Path", typeof(string));
            Comments = (string)info.GetValue("Comments", typeof(string));
            // GetValue throws if a required key is missing; a saved null comes back as null,
            // leaving TradeList without a collection.
            TradeList = (ObservableCollection<Trade>)info.GetValue("TradeList", typeof(ObservableCollection<Trade>));
            // тип счета и площадка есть только в файлах, сохраненных после их добавления
            foreach (SerializationEntry entry in info)
            {
                // Scanning the entries instead of calling GetValue avoids an exception when a key
                // is absent; in that case the property stays null.
                if (entry.Name == "TypeAccount") TypeAccount = (string)entry.Value;
                if (entry.Name == "MarketPlace") MarketPlace = (string)entry.Value;
            }
        }

        /// <summary>
        /// Writes the backing fields directly, so null values are stored as null and read back as
        /// such.
        /// </summary>
        public void GetObjectData(
          SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Name", _Name);
            info.AddValue("Path", _Path);
            info.AddValue("Comments", _Comments);
            info.AddValue("TradeList", _TradeList);
            info.AddValue("TypeAccount", _TypeAccount);
            info.AddValue("MarketPlace", _MarketPlace);
        }
    }

   /// <summary>
   /// Quik
   /// </summary>
    public class QuikItems : ObservableCollection<QuikItem>
    {
        /// <summary>
        /// Adds nothing to ObservableCollection&lt;QuikItem&gt;; it gives the list its own type
        /// name.
        /// </summary>
        public QuikItems()
        {
        }
    }
}
