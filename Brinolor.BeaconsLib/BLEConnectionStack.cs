/*
 * Runs a queue of BLE actions for one beacon and manages that beacon's connection for them.
 * Actions are appended with Push and stay in the list after they finish. CurrentActionIndex marks
 * the next action, InvokeNext starts it, and Pop advances the index and raises evStackEmpty once
 * the end is passed; Pop is reached through ActionSuccess or the error paths. Connect and
 * Disconnect issue native requests guarded by one shared timeout timer. OnConnectionStateChange,
 * the timeouts and native failures all lead to ConnectionError or DisconnectionError, which retry
 * a limited number of times before dropping queued actions and reporting evError to listeners and
 * to the manager.
 */
using Serilog;
using Brinolor.BeaconsLib.Actions;
using Brinolor.BeaconsLib.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;

namespace Brinolor.BeaconsLib
{
    public class BLEConnectionStack : BaseViewModel, IEnumerable<ActionBase>, INotifyCollectionChanged
    {
        /// <summary>
        /// Native connection-state codes, compared with the values returned by
        /// BleManager.GetDeviceConnectionState and passed to OnConnectionStateChange.
        /// </summary>
        public const Int32 STATE_DISCONNECTED = 0;
        public const Int32 STATE_CONNECTING = 1;
        public const Int32 STATE_CONNECTED = 2;
        public const Int32 STATE_DISCONNECTING = 3;

        #region Event
        /// <summary>
        /// Raised once retries are exhausted; evPartialError is raised for each failure that is
        /// being retried, and evStackEmpty when Pop moves past the last queued action.
        /// </summary>
        public event EventHandler<ActionErrorEventArgs> evError;
        public event EventHandler<ActionErrorEventArgs> evPartialError;
        public event EventHandler evStackEmpty;
        #endregion

        #region Properties
        public Boolean HasDownloadedDataSensors { get { return mHasDownloadedDataSensors; } set { Set(() => HasDownloadedDataSensors, ref mHasDownloadedDataSensors, value); } }
        public ActionBase CurrentAction { get { return mCurrentAction; } set { Set(() => CurrentAction, ref mCurrentAction, value); } }
        public BrinolorBeaconBase Beacon { get; private set; }
        protected BrinolorBeaconsManager mManager { get; private set; }
        /// <summary>
        /// Shared by Connect and Disconnect: non-null means a native connect or disconnect request
        /// is outstanding, so both methods refuse to start another until a state callback, timeout
        /// or error clears it.
        /// </summary>
        private Timer ConnectTimeout;
        private TimeSpan ConnectTimeoutPeriod = TimeSpan.FromSeconds(3);
        private TimeSpan DisconnectTimeoutPeriod = TimeSpan.FromSeconds(2);
        /// <summary>
        /// Wait before each connection, disconnection or action retry.
        /// </summary>
        private TimeSpan RetryDelayTime = TimeSpan.FromMilliseconds(5000);
        /// <summary>
        /// Connection and disconnection retries allowed per action. With 3, retries happen at
        /// counts 0, 1 and 2, so at most three after the first try. The count is reset by
        /// InvokeNext and on a successful connect.
        /// </summary>
        public readonly Int32 ConnectRetreisMaxCount = 3;
        public Int32 ConnectRetreisCount;
        public Boolean IsWaiting { get { return mIsWaiting; } set { Set(() => IsWaiting, ref mIsWaiting, value); } }
        private Boolean mHasDownloadedDataSensors;
        private ActionBase mCurrentAction;
        /// <summary>
        /// Position of the action being executed or next to execute; earlier entries stay in
        /// mActions, so it can equal mActions.Count when nothing is pending.
        /// </summary>
        Int32 CurrentActionIndex;
        private Boolean mIsWaiting;

        /// <summary>
        /// Private list that owns the actions; Actions exposes it read-only, and its change events
        /// are forwarded through Actions_CollectionChanged.
        /// </summary>
        private ObservableCollectionEx<ActionBase> mActions { get; set; }
        public SynchronizedReadOnlyObservableCollection<ActionBase> Actions { get; private set; }
        /// <summary>
        /// Callbacks that arrived while no action was current, recorded by the manager's callback
        /// router.
        /// </summary>
        public ObservableCollectionEx<UnhandledCallbackVM> UnhandledCallbacks { get; private set; }


        #region Timer
        /// <summary>
        /// Non-null while a connect retry is scheduled; Connect returns early and ConnectionError
        /// ignores further errors during that window.
        /// </summary>
        public Timer ConnectRetryTimer { get; private set; }

        #endregion Timer
        #endregion Properties
        public BLEConnectionStack(BrinolorBeaconBase t_Beacon, BrinolorBeaconsManager t_Manager)
        {
            Beacon = t_Beacon;
            mManager = t_Manager;
            // A new stack is idle and has nothing pending, so InvokeNext may start the first
            // pushed action.
            mIsWaiting = true;
            mIsEmpty = true;

            mActions = new ObservableCollectionEx<ActionBase>();
            Actions = new SynchronizedReadOnlyObservableCollection<ActionBase>(mActions);
            UnhandledCallbacks = new ObservableCollectionEx<UnhandledCallbackVM>();
            // Subscribed last so every later change to the list updates IsEmpty and reaches the
            // beacon's ConnectionStack listeners.
            mActions.CollectionChanged += Actions_CollectionChanged;
        }

        #region Stack Operations

        /// <summary>
        /// Drops every action queued after the current one. Example: index 1 with four actions
        /// removes two entries starting at index 2. When the index already equals the count, the
        /// computed count is negative and nothing is removed.
        /// </summary>
        public void ClearNexts()
        {
            RemoveRange(CurrentActionIndex + 1, mActions.Count - CurrentActionIndex - 1);
        }

        /// <summary>
        /// Empties the whole list and returns to idle, unlike ClearNexts, which keeps the current
        /// and finished entries; it does not stop a running action or a pending timer.
        /// </summary>
        public void Clear()
        {
            mActions.Clear();
            CurrentActionIndex = 0;
            CurrentAction = null;
            IsWaiting = true;
        }

        public Boolean InvokeNext()
        {
            // Starts only when idle, with no action in flight and an entry at CurrentActionIndex;
            // otherwise it returns false, and the manager loop simply tries again on its next
            // tick.
            if (!IsWaiting || CurrentAction != null || mActions.Count <= CurrentActionIndex)
                return false;
            // Each action starts with a fresh connection retry budget.
            ConnectRetreisCount = 0;

            CurrentAction = mActions[CurrentActionIndex];

            // IsWaiting is cleared before StartExecute, so the stack already reads as busy while
            // the action starts.
            IsWaiting = false;
            CurrentAction.IsExecuting = true;
            CurrentAction.StartExecute();
            return true;
        }

        public void Push(ActionBase t_Action)
        {
            mActions.Add(t_Action);
        }

        /// <summary> Завершить текущее действие, и перейти к следующему </summary>
        /// <returns> Есть ли еще дейсвтия </returns>
        public Boolean Pop()
        {
            // The index is clamped to the count, so repeated calls past the end do no harm.
            // Example: three actions at index 2 move to 3, raise evStackEmpty and return true. A
            // second call stays at 3, raises nothing and returns false.
            Int32 n_CA = CurrentActionIndex;
            CurrentActionIndex = Math.Min(mActions.Count, CurrentActionIndex + 1);
            if (CurrentAction != null)
            {
                CurrentAction.IsExecuting = false;
                CurrentAction = null;
            }

            IsWaiting = true;
            if (n_CA != CurrentActionIndex && mActions.Count <= CurrentActionIndex)
            {
                evStackEmpty?.Invoke(this, EventArgs.Empty);
            }

            // Recomputed here because moving the index does not change the collection, so
            // Actions_CollectionChanged would not update it.
            IsEmpty = Actions.Count <= CurrentActionIndex;
            Beacon.RaisePropertyChanged("ConnectionStack");

            return n_CA != CurrentActionIndex;
        }

        #endregion Stack Operations

        #region Connections
        /// <summary> Разорвать соединение с устройством (без проверки на разрыв) </summary>
        public void Disconnect()
        {
            // A connect or disconnect is already pending; that earlier request's callback, timeout
            // or error settles the state.
            if (ConnectTimeout != null)
                return;

            // Already disconnected: report success to the action directly instead of issuing a
            // native request.
            if (mManager.BleManager.GetDeviceConnectionState(Beacon.MacAddress) == STATE_DISCONNECTED)
            {
                Beacon.ConnectionState = en_ConnectionState.Disconnected;
                if (CurrentAction != null)
                    CurrentAction.SuccessDisconnect();

                return;
            }

            // Kept so an immediate native failure can restore the previous state before the error
            // is handled.
            var prev = Beacon.ConnectionState;
            Beacon.ConnectionState = en_ConnectionState.TryDisconnect;
            // Armed before the native call; if no state callback stops it within 2 seconds,
            // DisconnectionTimeout reports a timeout.
            ConnectTimeout = new Timer(DisconnectTimeoutPeriod, DisconnectionTimeout);
            ConnectTimeout.Start();
            Int32 n_Error = mManager.BleManager.Disconnect(Beacon.MacAddress);
            if (n_Error != BrinolorBeaconsManager.NoError)
            {
                ConnectTimeout.Stop();
                ConnectTimeout = null;
                Beacon.ConnectionState = prev;
                DisconnectionError(new ActionNativeMethodCallErrorArgs("Disconnect", n_Error));
            }
        }

        /// <summary> Попытаться установить соединение с устройством (без проверки на соединение) </summary>
        public void Connect()
        {
            // Returns while a retry is scheduled; the retry timer clears itself and then calls
            // Connect again.
            if (ConnectRetryTimer != null)
                return;

            // Connections are made only on behalf of an executing action.
            if (CurrentAction == null)
                return;
            // A new attempt clears the error left by the previous failure.
            CriticalError = null;

            Beacon.RaisePropertyChanged("ConnectionStack");

            if (ConnectTimeout != null)
                return;

            // Already connected: the action proceeds at once without a native request.
            if (mManager.BleManager.GetDeviceConnectionState(Beacon.MacAddress) == STATE_CONNECTED)
            {
                Beacon.ConnectionState = en_ConnectionState.Connected;
                if (CurrentAction != null)
                    CurrentAction.SuccessConnect();

                return;
            }

            var prev = Beacon.ConnectionState;
            Beacon.ConnectionState = en_ConnectionState.TryConnect;
            // After 3 seconds without a state callback this becomes a timeout error, which
            // ConnectionError treats as retryable.
            ConnectTimeout = new Timer(ConnectTimeoutPeriod, ConnectionTimeout);
            ConnectTimeout.Start();

            Int32 n_Error = mManager.BleManager.Connect(Beacon.MacAddress);
            if (n_Error != BrinolorBeaconsManager.NoError)
            {
                ConnectTimeout.Stop();
                ConnectTimeout = null;
                Beacon.ConnectionState = prev;
                ConnectionError(new ActionNativeMethodCallErrorArgs("Connect", n_Error));
            }
        }

        private void ConnectionTimeout()
        {
            ConnectionError(new ActionTimeoutErrorArgs());
        }
        private void DisconnectionTimeout()
        {
            DisconnectionError(new ActionTimeoutErrorArgs());
        }

        private void DisconnectionError(ActionErrorArgsBase t_Args)
        {
            // The pending request has ended, by failure or timeout, so the shared timer is
            // released for the next Connect or Disconnect.
            if (ConnectTimeout != null)
            {
                ConnectTimeout.Stop();
                ConnectTimeout = null;
            }

            // The error does not matter if the device did disconnect after all; that counts as
            // success.
            if (mManager.BleManager.GetDeviceConnectionState(Beacon.MacAddress) == STATE_DISCONNECTED)
            {
                Beacon.ConnectionState = en_ConnectionState.Disconnected;
                if (CurrentAction != null)
                    CurrentAction.SuccessDisconnect();

                return;
            }


            // Timeouts and GATT statuses 133 and 257 are retried; any other error fails at once.
            Boolean IsRetry = t_Args is ActionTimeoutErrorArgs;
            if (!IsRetry && t_Args is ActionGattErrorArgs)
            {
                var n_GattArgs = t_Args as ActionGattErrorArgs;
                IsRetry = n_GattArgs.GattStatus == 133 || n_GattArgs.GattStatus == 257;
            }
            // A retry calls Disconnect again from a task continuation after RetryDelayTime.
            if (IsRetry && ConnectRetreisCount < ConnectRetreisMaxCount)
            {
                ConnectRetreisCount++;
                PartialError(null, t_Args);
                Task.Delay(RetryDelayTime).ContinueWith(task => Disconnect());
            }
            else
            {
                // Out of retries: the device is treated as disconnected, queued actions are
                // dropped, and Pop finishes the current one. The error then goes to this stack's
                // and the manager's listeners with no action attached.
                Beacon.ConnectionState = en_ConnectionState.Disconnected;
                ClearNexts();
                Pop();
                var n_Args = new ActionErrorEventArgs(null, t_Args);
                evError?.Invoke(this, n_Args);
                mManager.BeaconError(Beacon, n_Args);
            }
        }

        /// <summary> Устройство Отсоединено (по любой причине) </summary>
        /// <param name="t_Args"> Причина ошибки подключения </param>
        public void ConnectionError(ActionErrorArgsBase t_Args)
        {
            // While a retry timer is scheduled and not canceled, further errors are ignored, so
            // one failure schedules only one retry.
            if (ConnectRetryTimer != null && !ConnectRetryTimer.Canceled)
                return;

            if (ConnectTimeout != null)
            {
                ConnectTimeout.Stop();
                ConnectTimeout = null;
            }

            // The error does not matter if the device did connect after all; the action continues
            // as on success.
            if (mManager.BleManager.GetDeviceConnectionState(Beacon.MacAddress) == STATE_CONNECTED)
            {
                Beacon.ConnectionState = en_ConnectionState.Connected;
                if (CurrentAction != null)
                    CurrentAction.SuccessConnect();

                return;
            }


            // The failure is recorded on the action even when it will be retried.
            if (CurrentAction != null)
                CurrentAction.AddError(t_Args);

            // Unlike the disconnect path, an unexpected state change (ConnectStateErrorArgs) is
            // retryable here as well.
            Boolean IsRetry = t_Args is ActionTimeoutErrorArgs || t_Args is ConnectStateErrorArgs;
            if (!IsRetry && t_Args is ActionGattErrorArgs)
            {
                var n_GattArgs = t_Args as ActionGattErrorArgs;
                IsRetry = n_GattArgs.GattStatus == 133 || n_GattArgs.GattStatus == 257;
            }
            if (IsRetry && ConnectRetreisCount < ConnectRetreisMaxCount)
            {
                ConnectRetreisCount++;
                PartialError(null, t_Args);
                // The timer clears itself before calling Connect, because Connect returns early
                // while ConnectRetryTimer is set.
                ConnectRetryTimer = new Timer(RetryDelayTime, () =>
                {
                    ConnectRetryTimer = null;
                    Connect();
                });
                ConnectRetryTimer.Start();
            }
            else
            {
                // CriticalError stays set until the next Connect attempt clears it.
                CriticalError = t_Args;
                ClearNexts();
                var n_HasPopped = Pop();
                Beacon.ConnectionState = en_ConnectionState.Disconnected;

                // Pop returns false when the index was already past the end, and then no error
                // event is raised a second time.
                if (n_HasPopped)
                {
                    var n_Args = new ActionErrorEventArgs(null, t_Args);
                    evError?.Invoke(this, n_Args);
                    mManager.BeaconError(Beacon, n_Args);
                }
            }
        }

        /// <summary> Ошибка произошла во время выполнения действия </summary>
        /// <param name="t_Action"> Действие </param>
        /// <param name="t_Args"> Ошибка </param>
        public void ActionError(ActionBase t_Action, ActionErrorArgsBase t_Args)
        {
            // Same retry rule as the connection paths, except that an action that is already
            // aborting is never retried.
            Boolean IsRetry = t_Args is ActionTimeoutErrorArgs;
            if (!IsRetry && t_Args is ActionGattErrorArgs)
            {
                var n_GattArgs = t_Args as ActionGattErrorArgs;
                IsRetry = n_GattArgs.GattStatus == 133 || n_GattArgs.GattStatus == 257;
            }
            IsRetry = IsRetry && !t_Action.IsAborting;

            // Action retries use the action's own counter and stop one short of MaxRetreisCount:
            // with a maximum of 3, retries happen at counts 0 and 1, so at most two.
            if (IsRetry && t_Action.RetreisCount < t_Action.MaxRetreisCount - 1)
            {
                t_Action.RetreisCount++;
                PartialError(t_Action, t_Args);
                Task.Delay(RetryDelayTime).ContinueWith(task => t_Action.Retry());
            }
            else
            {
                // A first final failure starts the action's abort and leaves it current, while a
                // failure during abort pops it. In both cases queued actions are dropped,
                // listeners are told, and the link is disconnected.
                ClearNexts();
                if (!t_Action.IsAborting)
                    t_Action.StartAbord();
                else
                    Pop();
                var n_Args = new ActionErrorEventArgs(t_Action, t_Args);
                evError?.Invoke(this, n_Args);
                CriticalError = t_Args;
                mManager.BeaconError(Beacon, n_Args);
                Disconnect();
                Beacon.RaisePropertyChanged("ConnectionStack");
            }
        }

        /// <summary> Действие успешно выполнено </summary>
        /// <param name="t_Action"> Выполненное действие </param>
        public void ActionSuccess(ActionBase t_Action)
        {
            // Success only advances the queue; the manager loop starts the next action on a later
            // tick.
            Pop();
        }

        private void PartialError(ActionBase t_Action, ActionErrorArgsBase t_Args)
        {
            var n_Args = new ActionErrorEventArgs(t_Action, t_Args);
            evPartialError?.Invoke(this, n_Args);
            mManager.BeaconPartialError(Beacon, n_Args);
        }

        /// <summary> Уведомить об изменении состояния соединения с устройством </summary>
        /// <param name="t_n_Status"> Код ошибки </param>
        /// <param name="t_n_ConStatus"> Состояние устройства </param>
        public void OnConnectionStateChange(Int32 t_n_Status, Int32 t_n_ConStatus)
        {
            // Any state callback answers the outstanding request, so the timeout is cancelled
            // before the new state is examined.
            if (ConnectTimeout != null)
            {
                ConnectTimeout.Stop();
                ConnectTimeout = null;
            }

            if (t_n_Status == BrinolorBeaconsManager.NoError)
            {
                switch (t_n_ConStatus)
                {
                    case STATE_DISCONNECTED:
                        // A disconnection is expected when no action runs or a disconnect was
                        // requested. Otherwise it is an unexpected loss, handled as a retryable
                        // connection error.
                        if (CurrentAction == null || Beacon.ConnectionState == en_ConnectionState.TryDisconnect || Beacon.ConnectionState == en_ConnectionState.Disconnected || Beacon.ConnectionState == en_ConnectionState.Disconnecting)
                        {
                            Beacon.ConnectionState = en_ConnectionState.Disconnected;
                            if (CurrentAction != null)
                                CurrentAction.SuccessDisconnect();
                        }
                        else
                        {
                            Beacon.ConnectionState = en_ConnectionState.Disconnected;
                            ConnectionError(new ConnectStateErrorArgs(t_n_Status));
                        }
                        break;
                    case STATE_CONNECTING:
                        Beacon.ConnectionState = en_ConnectionState.Connecting;
                        break;
                    case STATE_CONNECTED:
                        // The link is up, so the retry budget is restored before the action
                        // continues.
                        ConnectRetreisCount = 0;
                        if (CurrentAction != null)
                            CurrentAction.SuccessConnect();

                        Beacon.ConnectionState = en_ConnectionState.Connected;
                        break;
                    case STATE_DISCONNECTING:
                        Beacon.ConnectionState = en_ConnectionState.Disconnecting;
                        break;
                    default:
                        // Unknown state codes are errors, sent to the disconnect or connect error
                        // path depending on whether a disconnect was in progress.
                        if (Beacon.ConnectionState == en_ConnectionState.TryDisconnect || Beacon.ConnectionState == en_ConnectionState.Disconnecting)
                            DisconnectionError(new ConnectStateErrorArgs(t_n_ConStatus));
                        else
                            ConnectionError(new ConnectStateErrorArgs(t_n_ConStatus));
                        break;
                }
            }
            else
            {
                // A non-zero status is a GATT error, routed the same way.
                if (Beacon.ConnectionState == en_ConnectionState.TryDisconnect || Beacon.ConnectionState == en_ConnectionState.Disconnecting)
                    DisconnectionError(new ActionGattErrorArgs(t_n_Status));
                else
                    ConnectionError(new ActionGattErrorArgs(t_n_Status));
            }
        }

        /// <summary>
        /// Removes up to t_n_Count entries at t_n_Index, stopping early if the list runs out;
        /// per-item notifications are suppressed during the loop.
        /// </summary>
        private void RemoveRange(Int32 t_n_Index, Int32 t_n_Count)
        {
            mActions.SupressNotification = true;
            for (Int32 i = 0; i < t_n_Count && mActions.Count > t_n_Index; i++)
            {
                mActions.RemoveAt(t_n_Index);
            }
            mActions.SupressNotification = false;
        }
        #endregion Connections

        /// <summary>
        /// Enumerates every action still in the list, including ones already finished.
        /// </summary>
        public IEnumerator<ActionBase> GetEnumerator()
        {
            return mActions.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return mActions.GetEnumerator();
        }

        /// <summary>
        /// Forwards list changes to this stack's own CollectionChanged listeners and refreshes
        /// IsEmpty against the current index.
        /// </summary>
        private void Actions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Beacon.RaisePropertyChanged("ConnectionStack");
            OnCollectionChanged(e);
            IsEmpty = Actions.Count <= CurrentActionIndex;
        }

        #region IsEmpty
        /// <summary>
        /// True when no action is left at or after CurrentActionIndex; it hides the base member of
        /// the same name.
        /// </summary>
        public new Boolean IsEmpty { get { return mIsEmpty; } set { Set(() => IsEmpty, ref mIsEmpty, value); } }
        Boolean mIsEmpty;
        #endregion

        #region CriticalError
        /// <summary>
        /// Last unrecovered error, set when retries run out and cleared at the start of Connect.
        /// </summary>
        public ActionErrorArgsBase CriticalError{ get { return mCriticalError; } set { Set(() => CriticalError, ref mCriticalError, value); } }
        private ActionErrorArgsBase mCriticalError;
        #endregion

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        void OnCollectionChanged(NotifyCollectionChangedEventArgs t_Args)
        {
            CollectionChanged?.Invoke(this, t_Args);
        }
    }
    /// <summary>
    /// Action is null when the error concerns the connection rather than a specific action.
    /// </summary>
    public class ActionErrorEventArgs : EventArgs
    {
        public ActionErrorEventArgs(ActionBase t_Action, ActionErrorArgsBase t_Args)
        {
            Action = t_Action;
            Args = t_Args;
        }
        public ActionBase Action { get; private set; }
        public ActionErrorArgsBase Args { get; private set; }
    }
}
