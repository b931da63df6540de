/*
 * Error-description objects that an action can carry when it fails. Each subclass holds the
 * failing code, such as a GATT status, a native call result or a connection state, and overrides
 * ToString to give a short readable message. The base class supplies the type name as a fallback
 * text and a Period value.
 */
using System;

namespace Brinolor.BeaconsLib.Actions
{ 
    public abstract class ActionErrorArgsBase
    {
        /// <summary>
        /// Falls back to the runtime type name for any subclass that does not override it.
        /// </summary>
        public override string ToString()
        {
            return this.GetType().Name;
        }

        /// <summary>
        /// Only code in this assembly can set it, and none of these classes assigns it.
        /// </summary>
        public TimeSpan Period { get; internal set; }

        /// <summary>
        /// Protected, so only the subclasses can be created.
        /// </summary>
        protected ActionErrorArgsBase()
        {    }
    }

    public class ActionGattErrorArgs : ActionErrorArgsBase
    {
        #region fields

        public int GattStatus;

        #endregion fields
        #region constructors

        public ActionGattErrorArgs(int t_n_GattStatus)
        {
            GattStatus = t_n_GattStatus;
        }

        public override string ToString()
        {
            return "GATT error ( " + GattStatus + " )";
        }
        #endregion constructors
    }

    public class ActionNativeMethodCallErrorArgs : ActionErrorArgsBase
    {
        public ActionNativeMethodCallErrorArgs(string t_lp_MethodName, int t_n_MethodResult)
        {
            MethodResult = t_n_MethodResult;
            MethodName = t_lp_MethodName;
        }

        public override string ToString()
        {
            return "Native call of \"" + MethodName + "\" error " + MethodResult;
        }

        public int MethodResult { get; private set; }
        public string MethodName { get; private set; }
    }

    /// <summary>
    /// Carries no data; its type alone marks the timeout.
    /// </summary>
    public class ActionTimeoutErrorArgs : ActionErrorArgsBase
    {
        public override string ToString()
        {
            return "Timeout";
        }
    }
    
    public class ConnectStateErrorArgs : ActionErrorArgsBase
    {
        public ConnectStateErrorArgs(int t_n_ConnectionState)
        {
            ConnectionState = t_n_ConnectionState;
        }

        public override string ToString()
        {
            return "ConnectStateError : " + ConnectionState;
        }
        public int ConnectionState { get; private set; }
    }
}
