/*
 * A plain record of one cash limit row: firm, currency, group, client code and the balance
 * figures, each held in a private field behind a property. The class does not implement
 * INotifyPropertyChanged, so bound views do not see later changes. Data.GetMoney picks rows by
 * Valute, CodeClient and Group and returns Dostupno.
 */
namespace RiskMan.DataClass.Models {
  public class LimitByCashModel{
     
    private string _firm;
    private string _valute;
    private string _group;
    private string _codeClient;
    private double _enterOstatok;
    private double _enterLimite;
    private double _currentOstatok;
    private double _currentLimite;
    private double _blocked;
    private double _full;
    private double _dostupno;
    private double _balance;
     

     

    /// <summary>
    /// Each setter skips the write when the value is unchanged. Since no event is raised, this has
    /// no effect other than the assignment itself.
    /// </summary>
    public string Firm {
      get { return  _firm; }
      set {
        if ( _firm != value) {
           _firm = value;
         }
      }
    }

    public string Valute {
      get { return  _valute; }
      set {
        if ( _valute != value) {
           _valute = value;
         }
      }
    }

    /// <summary>
    /// GetMoney compares Group with the literals "GLSP" and "EQTV", so a null or differently
    /// spelled value excludes the row.
    /// </summary>
    public string Group {
      get { return  _group; }
      set {
        if ( _group != value) {
           _group = value;
         }
      }
    }

    public string CodeClient {
      get { return  _codeClient; }
      set {
        if ( _codeClient != value) {
           _codeClient = value;
         }
      }
    }

    public double EnterOstatok {
      get { return  _enterOstatok; }
      set {
        if ( _enterOstatok != value) {
           _enterOstatok = value;
         }
      }
    }

    public double EnterLimite {
      get { return  _enterLimite; }
      set {
        if ( _enterLimite != value) {
           _enterLimite = value;
         }
      }
    }

    public double CurrentOstatok {
      get { return  _currentOstatok; }
      set {
        if ( _currentOstatok != value) {
           _currentOstatok = value;
         }
      }
    }

    public double CurrentLimite {
      get { return  _currentLimite; }
      set {
        if ( _currentLimite != value) {
           _currentLimite = value;
         }
      }
    }

    public double Blocked {
      get { return  _blocked; }
      set {
        if ( _blocked != value) {
           _blocked = value;
         }
      }
    }

    public double Full {
      get { return  _full; }
      set {
        if ( _full != value) {
           _full = value;
         }
      }
    }

    /// <summary>
    /// Defaults to 0 until set, which GetMoney's caller cannot tell apart from the 0 returned when
    /// no row matches.
    /// </summary>
    public double Dostupno {
      get { return  _dostupno; }
      set {
        if ( _dostupno != value) {
           _dostupno = value;
         }
      }
    }

    public double Balance {
      get { return  _balance; }
      set {
        if ( _balance != value) {
           _balance = value;
         }
      }
    }

    
  }
}
