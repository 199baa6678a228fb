/*
 * Holds an in-memory snapshot of market and account tables and answers lookup queries over it. The
 * tables cover current parameters, deals, orders, stop orders, limits, positions and portfolio.
 * The constructor creates and connects a DdeProvider. Nothing in this class adds rows; the lists
 * are public fields. Most getters scan one list linearly, match on seccode, account or client
 * code, and return the first hit. When nothing matches they return a fallback such as 0, 1 or an
 * empty string, so a caller cannot tell "not found" from a real zero. Clear empties nine of the
 * tables, and the other collections keep their contents.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;
using RiskMan.Config;
using RiskMan.DataClass.Models;
using RiskMan.DataClass.Models.Quik;
using RiskMan.DataClass.Models.RM;
using RiskMan.Models;
using RiskMan.Providers;
using TheDoubleStop.Models;

namespace RiskMan.DataClass {
  public class Data {
    /// <summary>
    /// Created and connected in the constructor; no other member of this class uses it.
    /// </summary>
    private DdeProvider _ddeServer;
    /// <summary>
    /// Never assigned in this class, so it stays null unless set from outside.
    /// </summary>
    public Dispatcher Dispatcher;

    /// <summary>
    /// Per-instrument parameters looked up by Seccode. Every getter returns the first row whose
    /// Seccode matches, so later rows with a duplicate seccode are never seen.
    /// </summary>
    public ObservableCollection<CurrentParamModel> CurrentList = new ObservableCollection<CurrentParamModel>();
    /// <summary>
    /// Searched from the end by GetEnterPrice and GetLastPrice(seccode, pos), so the match with the
    /// highest index wins.
    /// </summary>
    public List<DealModel> DealList = new List<DealModel>();
    public List<EmitentLimitModel> EmitentLimiteList = new List<EmitentLimitModel>();
    public List<StopOrderModel> StopOrderList = new List<StopOrderModel>();
    public ObservableCollection<OrderModel> OrderList = new ObservableCollection<OrderModel>();
    public ObservableCollection<LimitByAccountModel> LimitebyAccount = new ObservableCollection<LimitByAccountModel>();
    public List<PositionToClientAccountModel> FortsPositionsList = new List<PositionToClientAccountModel>();
    public List<PortfelModel> Portfel = new List<PortfelModel>();
    public List<LimitByCashModel> LimiteByMoneySredstva = new List<LimitByCashModel>();
    public ObservableCollection<MmvbComisClass> MmvbComisList = new ObservableCollection<MmvbComisClass>();
    public QuikItems T2QItems = new QuikItems();
    public ObservableCollection<StopListModel> StopList = new ObservableCollection<StopListModel>();
    public ObservableCollection<LimitStockModel> LimitStockList = new ObservableCollection<LimitStockModel>();
    public ObservableCollection<LimitMoneyAndDealsModel> LimitMoneyAndDealsList = new ObservableCollection<LimitMoneyAndDealsModel>();
    public ObservableCollection<SettingsInvestor> RMInvestorItems = new ObservableCollection<SettingsInvestor>();
    public List<StopOrderModel> StopOrderBlockingItems = new List<StopOrderModel>();


    public List<OrderModel> TakeOrderList = new List<OrderModel>();
    public List<DealModel> DealSOrderList = new List<DealModel>();
    public List<StopOrderModel> StopLossOrderList = new List<StopOrderModel>();
    public ObservableCollection<RmItem> RMItems = new ObservableCollection<RmItem>();
    public AccountLimiteItems ACLimiteItems = new AccountLimiteItems();

    public List<string> ListPath = new List<string>();

    /// <summary>
    /// Constructing a Data object opens the DDE connection at once, and each instance gets its own
    /// connected provider.
    /// </summary>
    public Data() {
      _ddeServer = new DdeProvider();
      _ddeServer.Connect();
    }

    /// <summary>
    /// Returns the price of the highest-index matching deal on the side that opened the position:
    /// Buy for a long (currpos &gt; 0), Sell for a short. E.g. currpos = 5 with Buy deals at 100
    /// (index 2) and 102 (index 7) returns 102. A flat position, or no matching deal, yields 0.
    /// </summary>
    public double GetEnterPrice(string seccode, string clientcode, string account, double currpos) {
      double res = 0;
      if (currpos > 0) {
        for (int i = DealList.Count - 1; i >= 0; i--) {
          if (DealList[i].Account == account && DealList[i].ClientCode == clientcode && DealList[i].Seccode == seccode &&
              DealList[i].Operation == cfg.Buy) {
            return DealList[i].Price;
          }
        }
      }
      if (currpos < 0) {
        for (int i = DealList.Count - 1; i >= 0; i--) {
          if (DealList[i].Account == account && DealList[i].ClientCode == clientcode && DealList[i].Seccode == seccode &&
              DealList[i].Operation == cfg.Sell) {
            return DealList[i].Price;
          }
        }
      }
      return res;
    }

    /// <summary>
    /// Finds the stop price on the side that closes the position: the last Sell stop for a long,
    /// the last Buy stop for a short, matched on TradeAccount, client and seccode. Status is not
    /// filtered here, unlike in GetStopOrderList. 0 means a flat position or no match.
    /// </summary>
    public double GetSLActive(string seccode, string clientcode, string account, double currpos) {
      double res = 0;
      if (currpos > 0) {
        for (int i = StopOrderList.Count - 1; i >= 0; i--) {
          if (StopOrderList[i].TradeAccount == account && StopOrderList[i].ClientCode == clientcode && StopOrderList[i].Seccode == seccode &&
              StopOrderList[i].Operation == cfg.Sell) {
            return StopOrderList[i].StopPrice;
          }
        }
      }
      if (currpos < 0) {
        for (int i = StopOrderList.Count - 1; i >= 0; i--) {
          if (StopOrderList[i].TradeAccount == account && StopOrderList[i].ClientCode == clientcode && StopOrderList[i].Seccode == seccode &&
              StopOrderList[i].Operation == cfg.Buy) {
            return StopOrderList[i].StopPrice;
          }
        }
      }
      return res;
    }

    /// <summary>
    /// Returns the live row from CurrentList, so edits to it reach the shared list. When nothing
    /// matches, a fresh empty model is returned and it is not added to the list.
    /// </summary>
    public CurrentParamModel GetCurParamModel(string inst) {
      CurrentParamModel _curParamModel = new CurrentParamModel();
      for (int i = 0; i < CurrentList.Count; i++) {
        if (CurrentList[i].Seccode == inst) {
          return CurrentList[i];
        }
      }
      return _curParamModel;
    }


    /// <summary>
    /// Returns false when the client code appears in Portfel and true otherwise, so an empty
    /// Portfel makes every client report true.
    /// </summary>
    public bool GetTypeAccount(string clientCode) {
      for (int i = 0; i < Portfel.Count; i++) {
        if (Portfel[i].CodeClient == clientCode) {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// Skips portfolio rows whose Firm equals the literal below. It then returns EnterSredstva of
    /// the first remaining row that matches either the account (SrochAccount) or the client code. A
    /// result of 0 means no match, and GetBalance treats that as the cue to fall back to account
    /// limits.
    /// </summary>
    public double GetTypeAccountMoney(string account, string clientcode) {
      for (int i = 0; i < Portfel.Count; i++) {
        if (Portfel[i].Firm != "NB0253900000") {
          if (Portfel[i].SrochAccount == account) {
            return Portfel[i].EnterSredstva;
          }
          if (Portfel[i].CodeClient == clientcode) {
            return Portfel[i].EnterSredstva;
          }
        }
      }
      return 0;
    }
    /// <summary>
    /// Only rows in currency "SUR" count. Among those, the first row for the client whose Group is
    /// "GLSP" or "EQTV" wins by list order, not by group. E.g. an EQTV row at index 0 and a GLSP
    /// row at index 3 return the EQTV Dostupno.
    /// </summary>
    public double GetMoney(string clientcode) {
      for (int i = 0; i < LimiteByMoneySredstva.Count; i++) {
        if (LimiteByMoneySredstva[i].Valute == "SUR") {
          if (LimiteByMoneySredstva[i].CodeClient == clientcode && LimiteByMoneySredstva[i].Group == "GLSP") {
            return LimiteByMoneySredstva[i].Dostupno;
          }
          if (LimiteByMoneySredstva[i].CodeClient == clientcode && LimiteByMoneySredstva[i].Group == "EQTV") {
            return LimiteByMoneySredstva[i].Dostupno;
          }
        }
      }

      return 0;
    }
    /// <summary>
    /// Searches the trade list of every T2QItems entry for the client code and returns that trade's
    /// Account, or an empty string when none matches.
    /// </summary>
    public string GetAccount(string clientcode) {
      for (int j = 0; j < T2QItems.Count; j++) {
        for (int i = 0; i < T2QItems[j].TradeList.Count; i++) {
          if (clientcode == T2QItems[j].TradeList[i].ClientCode) {
            return T2QItems[j].TradeList[i].Account;
          }
        }
      }
      return "";
    }
    /// <summary>
    /// Replaces the argument with the StopOrderList row that has the same TID. The loop has no
    /// break, so with duplicate TIDs the last one wins. Without a match the argument itself comes
    /// back.
    /// </summary>
    public StopOrderModel GetData(StopOrderModel stopOrderModel) {
      for (int i = 0; i < StopOrderList.Count; i++) {
        if (StopOrderList[i].TID == stopOrderModel.TID) {
          stopOrderModel = StopOrderList[i];
        }
      }
      return stopOrderModel;
    }

    /// <summary>
    /// Returns half the close price, rounded down to a whole multiple of 1/lots. E.g. ClosePrice
    /// 100.5 and Quantity 10: 100.5*10/2 = 502.5, floor gives 502, and 502/10 = 50.2. GetLots
    /// rescans CurrentList on each of its two calls.
    /// </summary>
    public double GetPriceClose(string seccode) {
      for (int i = 0; i < CurrentList.Count; i++) {
        if (CurrentList[i].Seccode == seccode) {
          return Math.Floor(CurrentList[i].ClosePrice * this.GetLots(seccode) / 2) / this.GetLots(seccode);
        }
      }
      return 0;
    }
    /// <summary>
    /// Returns OnBuy of the first Portfel row for the client code, or 0.
    /// </summary>
    public double GetDostupnoBalance(string _clientCode) {
      double res = 0;
      for (int i = 0; i < Portfel.Count; i++) {
        if (Portfel[i].CodeClient == _clientCode) {
          return Portfel[i].OnBuy;
        }
      }
      return res;
    }
    /// <summary>
    /// Same lookup as the string overload, keyed by item.ClientCode.
    /// </summary>
    public double GetDostupnoBalance(AccountLimiteItem item) {
      double res = 0;
      for (int i = 0; i < Portfel.Count; i++) {
        if (Portfel[i].CodeClient == item.ClientCode) {
          return Portfel[i].OnBuy;
        }
      }
      return res;
    }

    /// <summary>
    /// Returns the portfolio's Laverage plus one, e.g. 2 gives 3. An unknown client gets 1, the
    /// same as a zero Laverage.
    /// </summary>
    internal double GetLaverage(string clientcode) {
      for (int i = 0; i < Portfel.Count; i++) {
        if (Portfel[i].CodeClient == clientcode) {
          return Portfel[i].Laverage + 1;
        }
      }
      return 1;
    }
    /// <summary>
    /// Clearing the ObservableCollections among these raises a reset notification. MmvbComisList,
    /// StopList, RMItems, ListPath, the take and stop-loss lists and the other remaining
    /// collections keep their contents.
    /// </summary>
    internal void Clear() {
      CurrentList.Clear();
      DealList.Clear();
      EmitentLimiteList.Clear();
      FortsPositionsList.Clear();
      StopOrderList.Clear();
      OrderList.Clear();
      LimitebyAccount.Clear();
      Portfel.Clear();
      LimiteByMoneySredstva.Clear();
    }

    internal double GetStepPrice(string seccode) {
      for (int i = 0; i < CurrentList.Count; i++) {
        if (CurrentList[i].Seccode == seccode) {
          return CurrentList[i].StepPrice;
        }
      }
      return 0;
    }

    /// <summary>
    /// Same lookup as GetStepPrice but reads the separate StepPricet value.
    /// </summary>
    internal double GetStepPricet(string seccode) {
      for (int i = 0; i < CurrentList.Count; i++) {
        if (CurrentList[i].Seccode == seccode) {
          return CurrentList[i].StepPricet;
        }
      }
      return 0;
    }

    /// <summary>
    /// Collects orders of this account and client whose Status is cfg.Active. The returned list is
    /// new on each call, but the order objects in it are shared with OrderList.
    /// </summary>
    internal List<OrderModel> GetOrderList(string account, string clientcode) {
      List<OrderModel> _orderList = new List<OrderModel>();
      for (int i = 0; i < OrderList.Count; i++) {
        if (OrderList[i].Account == account && OrderList[i].ClientCode == clientcode && OrderList[i].Status == cfg.Active) {
          _orderList.Add(OrderList[i]);
        }
      }
      return _orderList;
    }

    /// <summary>
    /// Same filter as GetOrderList without the status check, so orders of every status are
    /// included.
    /// </summary>
    internal List<OrderModel> GetOrderListAll(string account, string clientcode) {
      List<OrderModel> _orderList = new List<OrderModel>();
      for (int i = 0; i < OrderList.Count; i++) {
        if (OrderList[i].Account == account && OrderList[i].ClientCode == clientcode) {
          _orderList.Add(OrderList[i]);
        }
      }
      return _orderList;
    }

    /// <summary>
    /// Matches stop orders on TradeAccount rather than Account and keeps only those with status
    /// cfg.Active.
    /// </summary>
    internal List<StopOrderModel> GetStopOrderList(string account, string clientcode) {
      List<StopOrderModel> _orderList = new List<StopOrderModel>();
      for (int i = 0; i < StopOrderList.Count; i++) {
        if (StopOrderList[i].TradeAccount == account && StopOrderList[i].ClientCode == clientcode && StopOrderList[i].Status == cfg.Active) {
          _orderList.Add(StopOrderList[i]);
        }
      }
      return _orderList;
    }

    public int GetAccuraccy(string seccode) {
      for (int i = 0; i < CurrentList.Count; i++) {
        if (CurrentList[i].Seccode == seccode) {
          return CurrentList[i].Accurasy;
        }
      }
      return 0;
    }
    public string GetClasscode(string seccode) {
      for (int i = 0; i < CurrentList.Count; i++) {
        if (CurrentList[i].Seccode == seccode) {
          return CurrentList[i].ClassCode;
        }
      }
      return "";
    }

    /// <summary>
    /// op 'S' returns MaxPrice and op 'B' returns MinPrice of the first matching instrument. Any
    /// other op does not return on the match, so the scan continues and ends in 0.
    /// </summary>
    public double GetMaxMinPrice(string seccode, char op) {
      for (int i = 0; i < CurrentList.Count; i++) {
        if (CurrentList[i].Seccode == seccode) {
          if (op == 'S') {
            return CurrentList[i].MaxPrice;
          }
          if (op == 'B') {
            return CurrentList[i].MinPrice;
          }
        }
      }
      return 0;
    }
    /// <summary>
    /// Flattens the trade lists of all T2QItems entries into one new list, in entry order.
    /// </summary>
    public List<Trade> GetTradeList() {
      List<Trade> tradeList = new List<Trade>();
      for (int i = 0; i < T2QItems.Count; i++) {
        tradeList.AddRange(T2QItems[i].TradeList);
      }
      return tradeList;
    }
    /// <summary>
    /// Builds account/client pairs in two steps. First, one Trade per LimitebyAccount row whose
    /// type is not one of the three named below, using the account as both Account and ClientCode.
    /// Second, one per EmitentLimiteList pair not already present. Only the second step checks for
    /// duplicates, so two limit rows for the same account give two entries.
    /// </summary>
    public List<Trade> GetTradeAllList() {
      List<Trade> tradeList = new List<Trade>();
      for (int i = 0; i < LimitebyAccount.Count; i++) {
        if (LimitebyAccount[i].TypeLimit != cfg.ZalogMoney && LimitebyAccount[i].TypeLimit != cfg.KliringMoney && LimitebyAccount[i].TypeLimit != cfg.KliringZalogMoney) {
          tradeList.Add(new Trade() {
            Account = LimitebyAccount[i].Account,
            ClientCode = LimitebyAccount[i].Account
          });
        }
      }

      // Each emitent-limit pair is compared with every entry gathered so far, including ones added
      // earlier in this loop.
      for (int i = 0; i < EmitentLimiteList.Count; i++) {
        bool check = false;
        for (int j = 0; j < tradeList.Count; j++) {
          if (tradeList[j].Account == EmitentLimiteList[i].Account && tradeList[j].ClientCode == EmitentLimiteList[i].ClientCode) {
            check = true;
          }
        }
        if (!check) {
          tradeList.Add(new Trade() {
            Account = EmitentLimiteList[i].Account,
            ClientCode = EmitentLimiteList[i].ClientCode
          });
        }
      }
      return tradeList;
    }

    /// <summary>
    /// cfg.Unknown is always the first entry, followed by every seccode in CurrentList order, with
    /// duplicates kept.
    /// </summary>
    public List<string> GetSeccodeList() {
      List<string> seccodeList = new List<string>() { cfg.Unknown };
      for (int i = 0; i < CurrentList.Count; i++) {
        seccodeList.Add(CurrentList[i].Seccode);
      }
      return seccodeList;
    }

    /// <summary>
    /// Returns the distinct UIDs of StopOrderList in first-seen order. Each row is compared with
    /// all UIDs collected so far, so the cost grows with the square of the list size.
    /// </summary>
    public List<string> GetUid() {
      List<string> _uidList = new List<string>();
      for (int i = 0; i < StopOrderList.Count; i++) {
        bool check = false;
        int j = 0;
        while (j < _uidList.Count) {
          if (_uidList[j] == StopOrderList[i].UID) {
            check = true;
          }
          j++;
        }

        if (!check) {
          _uidList.Add(StopOrderList[i].UID);
        }
      }
      return _uidList;
    }

    /// <summary>
    /// Same result as GetLastPrice(seccode) but without the exception guard.
    /// </summary>
    public double GetPrice(string sseccode) {
      for (int i = 0; i < CurrentList.Count; i++) {
        if (CurrentList[i].Seccode == sseccode) {
          return CurrentList[i].LastPrice;
        }
      }
      return 0;
    }

    /// <summary>
    /// Starts from GetTypeAccountMoney. Only when that yields 0 does it return the first nonzero
    /// sum of PlanEmptyPosition, CurrentEmptyOpen and CurrentEmptyOrder among the account's limit
    /// rows. E.g. rows summing to 0 and then 150000 give 150000; if every sum is 0 the result is 0.
    /// </summary>
    public double GetBalance(string account, string clienCode) {
      double _onBuy = GetTypeAccountMoney(account, clienCode);
      if (_onBuy == 0) {
        List<LimitByAccountModel> accountBalance = LimitebyAccount.Where(a => a.Account == account).ToList();
        for (int j = 0; j < accountBalance.Count; j++) {
          if ((accountBalance[j].PlanEmptyPosition + accountBalance[j].CurrentEmptyOpen +
              accountBalance[j].CurrentEmptyOrder) != 0) {
            return (accountBalance[j].PlanEmptyPosition + accountBalance[j].CurrentEmptyOpen +
                    accountBalance[j].CurrentEmptyOrder);
          }
        }
      }
      return _onBuy;
    }

    /// <summary>
    /// For class codes other than "SPBFUT" and "SPBOPT" the value is Quantity times LastPrice, e.g.
    /// 10 * 250 = 2500. For those two class codes it is GoSell, and an unknown seccode gives 0.
    /// </summary>
    public double GetGO(string seccode) {
      for (int i = 0; i < CurrentList.Count; i++) {
        if (CurrentList[i].Seccode == seccode) {
          if (CurrentList[i].ClassCode != "SPBFUT" && CurrentList[i].ClassCode != "SPBOPT") {
            return CurrentList[i].Quantity * CurrentList[i].LastPrice;
          }
          return CurrentList[i].GoSell;
        }
      }
      return 0;
    }

    /// <summary>
    /// Any exception raised while scanning CurrentList is swallowed, and 0 is returned, the same
    /// value as for an unknown seccode.
    /// </summary>
    public double GetLastPrice(string seccode) {
      try {
        for (int i = 0; i < CurrentList.Count; i++) {
          if (CurrentList[i].Seccode == seccode) {
            return CurrentList[i].LastPrice;
          }
        }
      }
      catch (Exception e) {
      }
      return 0;
    }

    /// <summary>
    /// Returns the price of the highest-index deal in the seccode on the side given by pos: pos
    /// &gt; 0 means Buy, while 0 or negative means Sell. Account and client are not checked, and
    /// exceptions are swallowed and give 0.
    /// </summary>
    public double GetLastPrice(string seccode, int pos) {
      try {
        for (int i = DealList.Count - 1; i >= 0; i--) {
          if (DealList[i].Seccode == seccode) {
            if (DealList[i].Operation == (pos > 0 ? cfg.Buy : cfg.Sell)) {
              return DealList[i].Price;
            }
          }
        }
      }
      catch (Exception e)
      { }
      return 0;
    }
    /// <summary>
    /// FORTS positions are checked first and match on account and seccode only. Emitent limits come
    /// second and also require the client code. The first hit wins, otherwise 0.
    /// </summary>
    public int GetCurPosition(string seccode, string account, string clientcode) {
      for (int i = 0; i < FortsPositionsList.Count; i++) {
        if (FortsPositionsList[i].Account == account && FortsPositionsList[i].Seccode == seccode) {
          return FortsPositionsList[i].CurrentEmptyPos;
        }
      }
      for (int i = 0; i < EmitentLimiteList.Count; i++) {
        if (EmitentLimiteList[i].Account == account && EmitentLimiteList[i].ClientCode == clientcode && EmitentLimiteList[i].Seccode == seccode) {
          return EmitentLimiteList[i].Balance;
        }
      }

      return 0;
    }

    /// <summary>
    /// An unknown seccode returns 1 rather than 0, so GetCount's division by the lot size never
    /// divides by zero for a missing instrument.
    /// </summary>
    public int GetLots(string seccode) {
      for (int i = 0; i < CurrentList.Count; i++) {
        if (CurrentList[i].Seccode == seccode) {
          return CurrentList[i].Quantity;
        }
      }
      return 1;
    }
    /// <summary>
    /// Reports FORTS when any limit row of the item's account has a Company starting with "SPBFUT",
    /// else NONE.
    /// </summary>
    public MarketPlace GetFirm(AccountLimiteItem item) {
      for (int i = 0; i < LimitebyAccount.Count; i++) {
        if (LimitebyAccount[i].Account == item.Account) {
          if (LimitebyAccount[i].Company != null && LimitebyAccount[i].Company.StartsWith("SPBFUT")) {
            return MarketPlace.FORTS;
          }
        }
      }
      return MarketPlace.NONE;
    }
    /// <summary>
    /// Same SPBFUT test as GetFirm, but returns the enum name as a string and defaults to MMVB
    /// rather than NONE.
    /// </summary>
    public string GetMarketPlace(string account, string clientcode) {
      for (int i = 0; i < LimitebyAccount.Count; i++) {
        if (LimitebyAccount[i].Account == account && LimitebyAccount[i].Company != null && LimitebyAccount[i].Company.StartsWith("SPBFUT")) {
          return MarketPlace.FORTS.ToString();
        }
      }
      return MarketPlace.MMVB.ToString();
    }
    /// <summary>
    /// Picks the source by whether ClientCode equals Account. When they differ it reads
    /// EmitentLimiteList by client code; when equal it reads FortsPositionsList by account. The two
    /// conditions exclude each other, so only one branch adds rows.
    /// </summary>
    public List<PositionModel> GetCount(RmItem rm) {
      List<PositionModel> res = new List<PositionModel>();
      if (rm.ClientCode != rm.Account) {
        for (int i = 0; i < EmitentLimiteList.Count; i++) {
          if (rm.ClientCode == EmitentLimiteList[i].ClientCode) {
            // When SizeMmvb equals cfg.SizeMmvbStock, CurrentOst is divided by the lot size, e.g.
            // 250 with Quantity 10 gives 25; otherwise CurrentOst is used as is. Message is set to
            // false only in this branch.
            res.Add(new PositionModel() {
              Account = EmitentLimiteList[i].Account,
              ClientCode = EmitentLimiteList[i].ClientCode,
              Seccode = EmitentLimiteList[i].Seccode,
              Count = rm.SizeMmvb == cfg.SizeMmvbStock ? EmitentLimiteList[i].CurrentOst / GetLots(EmitentLimiteList[i].Seccode) : EmitentLimiteList[i].CurrentOst,
              Message = false
            });

          }
        }
      }

      if (rm.ClientCode == rm.Account) {
        for (int i = 0; i < FortsPositionsList.Count; i++) {
          if (FortsPositionsList[i].Account == rm.Account) {
            // FORTS rows reuse the account as ClientCode, and Count is CurrentEmptyPos.
            res.Add(new PositionModel() {
              Account = FortsPositionsList[i].Account,
              ClientCode = FortsPositionsList[i].Account,
              Seccode = FortsPositionsList[i].Seccode,
              Count = FortsPositionsList[i].CurrentEmptyPos
            });
          }
        }
      }
      return res;
    }

  }
}
