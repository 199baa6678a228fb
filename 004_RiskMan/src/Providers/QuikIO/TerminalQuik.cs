/*
 * Declares two sets of delegate signatures and two abstract base classes that expose them as
 * events, each event paired with a virtual method that raises it. Subclasses call these methods to
 * report a status change with a connect flag, or a transaction result with or without an account
 * string. The two delegate sets have identical parameter lists but are distinct types, so a
 * handler must be created for the type of the event it joins.
 */
using RiskMan.Config;

namespace RiskMan.Providers.QuikIO
{
    public delegate void StatusEventHandler(string msgError, string name, bool isConnect, object sender);
    public delegate void TransEventHandler(object error, int tid, double orderId, string msgError);
    public delegate void TransEventHandlerAcc(object error, int tid, double orderId, string msgError, string acc);

    public delegate void QuiksStatusEventHandler(string msgError, string name, bool isConnect, object sender);
    public delegate void QuiksTransEventHandler(object error, int tid, double orderId, string msgError);
    public delegate void QuiksTransEventHandlerAcc(object error, int tid, double orderId, string msgError, string acc);


    /// <summary>
    /// Base with three events: status change, transaction result, and transaction result carrying
    /// an account. Each raise method is virtual, so a subclass can override it to add work before
    /// raising or to replace raising.
    /// </summary>
    public abstract class AbstractEventHandlers
    {
        public event StatusEventHandler OnStatusChanged;

        public virtual void OnChangedStatus(string msgError, string name, bool isConnect, object sender)
        {
            // The null check skips raising when nothing is subscribed, because invoking a null
            // event field throws NullReferenceException.
            if (OnStatusChanged != null)
                OnStatusChanged(msgError, name, isConnect,sender);
        }

        public event TransEventHandler OnStatusTrans;

        public virtual void OnTransStatus(object error, int tid, double orderId, string msgError)
        {
            if (OnStatusTrans != null)
                OnStatusTrans(error, tid, orderId, msgError);
        }

        public event TransEventHandlerAcc OnStatusTransAcc;

        public virtual void OnTransStatusAcc(object error, int tid, double orderId, string msgError, string acc)
        {
            if (OnStatusTransAcc != null)
                OnStatusTransAcc(error, tid, orderId, msgError, acc);
        }


    }

    /// <summary>
    /// Same raise-if-subscribed pattern as AbstractEventHandlers but typed with the Quiks
    /// delegates, so a handler built for one class's events cannot be attached to the other's
    /// without conversion.
    /// </summary>
    public abstract class TerminalsEventHandlers
    {
        public event QuiksStatusEventHandler OnTerminalsConnectionChanged;

        public virtual void OnTerminalsConnChanged(string msgError, string name, bool isConnect, object sender)
        {
            if (OnTerminalsConnectionChanged != null)
                OnTerminalsConnectionChanged(msgError, name, isConnect, sender);
        }

        public event QuiksTransEventHandler OnTerminalsTransaction;

        public virtual void OnTerminalsTrastation(object error, int tid, double orderId, string msgError)
        {
            if (OnTerminalsTransaction != null)
                OnTerminalsTransaction(error, tid, orderId, msgError);
        }

        public event QuiksTransEventHandlerAcc OnTerminalsTransactionAcc;

        public virtual void OnTerminalsTranstationAcc(object error, int tid, double orderId, string msgError, string acc)
        {
            if (OnTerminalsTransactionAcc != null)
                OnTerminalsTransactionAcc(error, tid, orderId, msgError, acc);
        }

    }
}
