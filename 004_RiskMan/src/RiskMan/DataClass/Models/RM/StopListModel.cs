/*
 * Holds the settings of one stop-list row and saves them as a fixed set of named values. Every
 * property setter stores a new value only when it differs from the current one and then raises
 * PropertyChanged with the property's name, so any listener, such as a data-binding view, is told
 * only of real changes. Persistence goes through ISerializable: GetObjectData writes each property
 * under its own name, and the constructor taking SerializationInfo reads the same names back
 * through the setters. The two type lists start filled from Config.cfg values, while the account,
 * client code and security lists start null until assigned.
 */
using System.Collections.Generic;

using System.ComponentModel;
using System;
using System.Windows;
using System.Runtime.Serialization;
using System.Text;

namespace RiskMan.DataClass.Models.RM
{
    /// <summary>
	/// Класс реализующий поля и методы для модели списка стоп заявок
	/// </summary>
	[Serializable()]
    public class StopListModel : INotifyPropertyChanged, ISerializable
            {
             
                /// <summary>
                /// Backing fields for the properties below; every assignment to them in this class
                /// goes through the matching setter, including during deserialization.
                /// </summary>
                bool _check;
                string _account;
                /// <summary>
                /// _accountList, _clientCodeList and _seccodeList have no initializer, so a model
                /// made by the parameterless constructor returns null from AccountList,
                /// ClientCodeList and SeccodeList until they are assigned.
                /// </summary>
                List<string> _accountList;
                bool _isStart;
                string _clientCode ;
                List<string> _clientCodeList;
                string _seccode;
                List<string> _seccodeList;
                int _currentPos;
                double _currentPrice;
                string _typeStop;
                string _typeRasch;
                double _stopOtst;
                double _stopSprd;
                double _takeOtst;
                double _takeSprd;
                double _takePrAc;
                double _lossless;
                double _priceDeal;
                string _classCode;

               
                /// <summary>
                /// Pattern for every property here: the setter compares with the stored value and,
                /// only when they differ, stores it and raises PropertyChanged with a string
                /// literal; that literal must match the property name exactly or listeners watching
                /// the property never see the change.
                /// </summary>
                public bool Check
                {
                    get { return _check; }
                    set
                    {
                        if (_check != value)
                        {
                            _check = value;
                            RaisePropertyChanged("Check");
                        }
                    }
                }
               
                /// <summary>
                /// String comparison with != is by value, so assigning an equal but distinct
                /// string, e.g. "ABC" over "ABC", raises no event, while assigning null over a
                /// value does raise one.
                /// </summary>
                public string Account
                {
                    get { return _account; }
                    set
                    {
                        if (_account != value)
                        {
                            _account = value;
                            RaisePropertyChanged("Account");
                        }
                    }
                }

               
                /// <summary>
                /// List comparison with != is by reference: adding or removing items in the current
                /// list raises nothing, while assigning a new list with identical items still
                /// raises AccountList. The same holds for ClientCodeList, SeccodeList and the two
                /// type lists.
                /// </summary>
                public List<string> AccountList
                {
                    get { return _accountList; }
                    set
                    {
                        if (_accountList != value)
                        {
                            _accountList = value;
                            RaisePropertyChanged("AccountList");
                        }
                    }
                }

               
                public string ClientCode
                {
                    get { return _clientCode; }
                    set
                    {
                        if (_clientCode != value)
                        {
                            _clientCode = value;
                            RaisePropertyChanged("ClientCode");
                        }
                    }
                }

               
                public List<string> ClientCodeList
                {
                    get { return _clientCodeList; }
                    set
                    {
                        if (_clientCodeList != value)
                        {
                            _clientCodeList = value;
                            RaisePropertyChanged("ClientCodeList");
                        }
                    }
                }

               
                public string Seccode
                {
                    get { return _seccode; }
                    set
                    {
                        if (_seccode != value)
                        {
                            _seccode = value;
                            RaisePropertyChanged("Seccode");
                        }
                    }
                }
                public string ClassCode
                {
                    get { return _classCode; }
                    set
                    {
                        if (_classCode != value)
                        {
                            _classCode = value;
                            RaisePropertyChanged("ClassCode");
                        }
                    }
                }
               
                public List<string> SeccodeList
                {
                    get { return _seccodeList; }
                    set
                    {
                        if (_seccodeList != value)
                        {
                            _seccodeList = value;
                            RaisePropertyChanged("SeccodeList");
                        }
                    }
                }

                
                /// <summary>
                /// Example: with CurrentPos at 5, setting 5 again does nothing; setting 6 stores 6
                /// and raises one PropertyChanged for "CurrentPos".
                /// </summary>
                public int CurrentPos
                {
                    get { return _currentPos; }
                    set
                    {
                        if (_currentPos != value)
                        {
                            _currentPos = value;
                            RaisePropertyChanged("CurrentPos");
                        }
                    }
                }

               
                /// <summary>
                /// Double properties use exact comparison: 1.0 over 1.0 raises nothing, but NaN
                /// never equals itself, so assigning NaN raises PropertyChanged every time, even
                /// when NaN is already stored.
                /// </summary>
                public double CurrentPrice
                {
                    get { return _currentPrice; }
                    set
                    {
                        if (_currentPrice != value)
                        {
                            _currentPrice = value;
                            RaisePropertyChanged("CurrentPrice");
                        }
                    }
                }

                
                public bool IsStart
                {
                    get { return _isStart; }
                    set
                    {
                        if (_isStart != value)
                        {
                            _isStart = value;
                            RaisePropertyChanged("IsStart");
                        }
                    }
                }

               
                /// <summary>
                /// TypeStop holds the chosen entry as a plain string; nothing here checks that it
                /// is one of the TypeStopList items, so any string is accepted.
                /// </summary>
                public string TypeStop
                {
                    get { return _typeStop; }
                    set
                    {
                        if (_typeStop != value)
                        {
                            _typeStop = value;
                            RaisePropertyChanged("TypeStop");
                        }
                    }
                }
               
                /// <summary>
                /// Same as TypeStop: any string is accepted, with no check against TypeRaschList.
                /// </summary>
                public string TypeRasch 
                {
                    get { return _typeRasch; }
                    set
                    {
                        if (_typeRasch != value)
                        {
                            _typeRasch = value;
                            RaisePropertyChanged("TypeRasch");
                        }
                    }
                }

              
                public double StopOtst
                {
                    get { return _stopOtst; }
                    set
                    {
                        if (_stopOtst != value)
                        {
                            _stopOtst = value;
                            RaisePropertyChanged("StopOtst");
                        }
                    }
                }
               
                public double StopSprd 
                {
                    get { return _stopSprd; }
                    set
                    {
                        if (_stopSprd != value)
                        {
                            _stopSprd = value;
                            RaisePropertyChanged("StopSprd");
                        }
                    }
                }

                
                public double TakeOtst
                {
                    get { return _takeOtst; }
                    set
                    {
                        if (_takeOtst != value)
                        {
                            _takeOtst = value;
                            RaisePropertyChanged("TakeOtst");
                        }
                    }
                }
               
                public double TakeSprd 
                {
                    get { return _takeSprd; }
                    set
                    {
                        if (_takeSprd != value)
                        {
                            _takeSprd = value;
                            RaisePropertyChanged("TakeSprd");
                        }
                    }
                }
              
                public double TakePrAc 
                {
                    get { return _takePrAc; }
                    set
                    {
                        if (_takePrAc != value)
                        {
                            _takePrAc = value;
                            RaisePropertyChanged("TakePrAc");
                        }
                    }
                }

                
                /// <summary>
                /// Unlike the other properties, TypeStopList and TypeRaschList are backed by public
                /// fields, so code assigning _TypeStopList or _TypeRaschList directly bypasses the
                /// change check and raises no event.
                /// </summary>
                public List<string> TypeStopList
                {
                    get { return _TypeStopList; }
                    set
                    {
                        if (_TypeStopList != value)
                        {
                            _TypeStopList = value;
                            RaisePropertyChanged("TypeStopList");
                        }
                    }
                }

                /// <summary>
                /// Filled by a field initializer, which runs in both constructors before their
                /// bodies, so each instance gets its own list holding the six Config.cfg values in
                /// this order; the deserializing constructor then replaces it with the saved list.
                /// </summary>
                public List<string> _TypeStopList = new List<string>()
                {
                    Config.cfg.Unknown,
                    Config.cfg.StopLimit,
                    Config.cfg.TakeProfit,
                    Config.cfg.StopTakeOrder,
                    Config.cfg.LinkedOrder,
                    Config.cfg.TakeProfitLimitOrder,
                  
                };

                
                /// <summary>
                /// Same scheme as _TypeStopList with three Config.cfg values; they are read when
                /// each instance is created, so reassigning those Config.cfg strings later does not
                /// reach models that already exist.
                /// </summary>
                public List<string> _TypeRaschList = new List<string>()
                {
                    Config.cfg.Unknown,
                    Config.cfg.ValutPrice,
                    Config.cfg.Persent
                  
                };
                
                public List<string> TypeRaschList
                {
                    get { return _TypeRaschList; }
                    set
                    {
                        if (_TypeRaschList != value)
                        {
                            _TypeRaschList = value;
                            RaisePropertyChanged("TypeRaschList");
                        }
                    }
                }

                
                public double Lossless 
                {
                    get { return _lossless; }
                    set
                    {
                        if (_lossless != value)
                        {
                            _lossless = value;
                            RaisePropertyChanged("Lossless");
                        }
                    }
                }
                public double PriceDeal 
                {
                    get { return _priceDeal; }
                    set
                    {
                        if (_priceDeal != value)
                        {
                            _priceDeal = value;
                            RaisePropertyChanged("PriceDeal");
                        }
                    }
                }
              

                
                // Реализация интерфейса INotifyPropertyChanged
                public event PropertyChangedEventHandler PropertyChanged;

              

                /// <summary>
                /// Shared by every setter; it checks for subscribers first, so during construction,
                /// or whenever no listener is attached, the call does nothing. It is protected, so
                /// derived classes can raise notifications for their own properties.
                /// </summary>
                protected void RaisePropertyChanged(string propertyName)
                {
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            
              
    
                /// <summary>
                /// Конструктор пустой
                /// </summary>
                public StopListModel()
				{
                
		        }

                /// <summary>
                /// Конструктор загружает из настроек
                /// </summary>
                public StopListModel(SerializationInfo info, StreamingContext context)
                {
                  
                    // Deserialization entry point required by ISerializable: each key must match a
                    // name written in GetObjectData, and a missing key makes the SerializationInfo
                    // getter throw SerializationException, so saved data lacking any of these keys
                    // fails to load. Values pass through the setters, but PropertyChanged has no
                    // subscribers yet, so no events fire.
                    Check = (bool)info.GetBoolean("Check");
                    Account = (string)info.GetString("Account");
                    // GetValue returns object, so the result is cast back to List<string>.
                    AccountList = (List<string>)info.GetValue("AccountList", typeof(List<string>));
                    ClientCode = (string)info.GetString("ClientCode");
                    ClientCodeList = (List<string>)info.GetValue("ClientCodeList", typeof(List<string>));
                    Seccode = (string)info.GetString("Seccode");
                    SeccodeList = (List<string>)info.GetValue("SeccodeList", typeof(List<string>));

              
                    TypeStop = (string)info.GetString("TypeStop");
                    // Overwrites the list built by the field initializer, so a restored model
                    // keeps the saved choices even if Config.cfg now supplies different values.
                    TypeStopList = (List<string>)info.GetValue("TypeStopList", typeof(List<string>));
                    TypeRasch = (string)info.GetString("TypeRasch");
                    TypeRaschList = (List<string>)info.GetValue("TypeRaschList", typeof(List<string>));

                    
                    IsStart = (bool)info.GetBoolean("IsStart");
                    StopOtst = (double)info.GetDouble("StopOtst");
                    StopSprd = (double)info.GetDouble("StopSprd");
                    TakeOtst = (double)info.GetDouble("TakeOtst");
                    TakeSprd = (double)info.GetDouble("TakeSprd");
                    TakePrAc = (double)info.GetDouble("TakePrAc");
                    CurrentPos = (int)info.GetInt32("CurrentPos");
                    CurrentPrice = (double)info.GetDouble("CurrentPrice");





                    Lossless = (double)info.GetDouble("Lossless");
                    PriceDeal = (double)info.GetDouble("PriceDeal");

                     // ClassCode is read last, matching where GetObjectData writes it; the order
                     // itself does not matter, since SerializationInfo looks values up by name.
                     ClassCode = (string)info.GetString("ClassCode"); 

                }

                /// <summary>
                /// Called by the serializer to save the model; it stores exactly the 22 values the
                /// deserializing constructor reads and nothing else, so PropertyChanged subscribers
                /// are not saved, and any new property must be added both here and in that
                /// constructor under the same key.
                /// </summary>
                public void GetObjectData(SerializationInfo info, StreamingContext context)
                {
                   
                    info.AddValue("Check", Check) ;
                    info.AddValue("Account", Account);
                    // Lists are added as objects and serialized together with their items, so the
                    // restored list holds the items present at the time of saving.
                    info.AddValue("AccountList", AccountList);
                    info.AddValue("ClientCode", ClientCode);
                    info.AddValue("ClientCodeList", ClientCodeList);
                    info.AddValue("Seccode", Seccode);
                    info.AddValue("SeccodeList", SeccodeList);




                    info.AddValue("TypeStop", TypeStop);
                    info.AddValue("TypeStopList", TypeStopList);
                    info.AddValue("TypeRasch", TypeRasch);
                    info.AddValue("TypeRaschList", TypeRaschList);

                    


                    info.AddValue("IsStart", IsStart);
                    info.AddValue("StopOtst", StopOtst);
                    info.AddValue("StopSprd", StopSprd);
                    info.AddValue("TakeOtst", TakeOtst);
                    info.AddValue("TakeSprd", TakeSprd);
                    info.AddValue("TakePrAc", TakePrAc);


                    info.AddValue("CurrentPos", CurrentPos);
                    info.AddValue("CurrentPrice", CurrentPrice);


                    info.AddValue("Lossless", Lossless);
					info.AddValue("PriceDeal", PriceDeal);
                    // These key names are the contract with saved data: renaming a key here
                    // without changing the constructor, or after models were saved, makes the
                    // constructor throw when loading them.
                    info.AddValue("ClassCode", ClassCode);
                }
                
	}
}
