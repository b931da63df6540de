using Brinolor.BeaconsLib.Actions;
using Brinolor.BeaconsLib.Models;
using Brinolor.BeaconsLib.NativeInterfaces;
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Diagnostics;

namespace Brinolor.BeaconsLib
{
    /// <summary>
    /// прототип класса обрабатывающего всё общение с маячком
    /// </summary>
    public abstract class ActionBase : BaseViewModel
    {
        /// <summary>
        /// Base for one queued step of beacon communication: it owns a timeout timer, an execute
        /// stopwatch and an error history, and reports its outcome to the stack through onSuccess
        /// and onError.
        /// </summary>
        public ActionBase(BLEConnectionStack t_Stack, IBLEManager t_Manager)
        {
            // The writable list stays private and Errors wraps it read-only, so the history grows
            // only through AddError.
            mErrors = new ObservableCollection<Actions.ActionErrorArgsBase>();
            Errors = new ReadOnlyObservableCollection<Actions.ActionErrorArgsBase>(mErrors);
            MaxRetreisCount = 3;
            mStack = t_Stack;
            mManager = t_Manager;
            mBeacon = t_Stack.Beacon;
            // Default handlers hand the result back to the stack; replacing them takes this action
            // out of the stack's success and error flow.
            onSuccess = DefaultOnSuccessAction;
            onError = DefaultOnErrorAction;
            // Timeout must be set before this call because the timer is built with it; a later
            // change to TimeoutPeriod takes effect only on the next RecreateTimeoutTimer.
            RecreateTimeoutTimer();
        }

        //Внешние обработчики
        //Вызываются при успешном выполнении действия
        public Action<ActionBase> onSuccess;
        //Вызывается при не успешном выполнении действия
        public Action<ActionBase, ActionErrorArgsBase> onError;

        /// <summary>
        /// действия при прерывании какого-либо действия
        /// </summary>
        public virtual void Abort()
        {
            // Abort only pops the stack; it does not stop the timeout timer, so a pending timeout
            // can still raise Error.
            mStack.Pop();
        }
        /// <summary>
        /// действия при вызове метода retry(перезапустить дейсствие)
        /// </summary>
        public virtual void Retry()
        {
            // A fresh timer is built before running again so the old timer cannot fire against the
            // new attempt.
            RecreateTimeoutTimer();
            Execute();
        }

        /// <summary>
        /// Перезапускает таймер(после Остановки)
        /// </summary>
        public virtual void RecreateTimeoutTimer()
        {
            if (TimeoutTimer != null)
            {
                TimeoutTimer.Stop();
            }
            // The old timer is stopped and replaced, never reused, so each attempt gets its own
            // timer.
            TimeoutTimer = new Timer(TimeoutPeriod, Timeout);
        }
        /// <summary>
        /// действия при успешном испонении действия
        /// </summary>
        public virtual void Success()
        {
            StopTimeout();
            // The stopwatch stops on success only; after an error it keeps running across retries,
            // so ExecuteTime covers every attempt.
            ExecuteTimer.Stop();
            // ExecuteTime is computed, so its change is raised by hand.
            RaisePropertyChanged("ExecuteTime");
            onSuccess(this);
        }
        /// <summary>
        /// действия при ошибке выполнения действия
        /// </summary>
        public virtual void Error(ActionErrorArgsBase t_Args)
        {
            try
            {
                // The error is recorded before the handler runs, so the stack sees it in Errors
                // when deciding to retry.
                AddError(t_Args);
                StopTimeout();
                // Exceptions from the handler are swallowed so a failure inside error handling
                // cannot escape the timer callback or the caller.
                onError(this, t_Args);
            }
            catch { }
        }
        /// <summary>
        /// Действия при запуске процесса прерывания
        /// </summary>
        public virtual void StartAbord()
        {
            // The flag is set before Abort so overrides of Abort can tell an abort apart from
            // other pops.
            IsAborting = true;
            Abort();
        }
        /// <summary>
        /// Действия при запуске процесса выполнения
        /// </summary>
        public virtual void StartExecute()
        {
            // The stopwatch is started here and not in Retry, so retries add to the same running
            // total.
            ExecuteTimer.Start();
            Execute();
        }
        /// <summary>
        /// действия при остановке таймера
        /// </summary>
        public virtual void StopTimeout()
        {
            TimeoutTimer.Stop();
        }
        /// <summary>
        /// действия при запуске таймера
        /// </summary>
        public virtual void StartTimeout()
        {
            TimeoutTimer.Start();
        }
        /// <summary>
        /// действия при истечении(неуспешном выполнении) таймера
        /// </summary>
        public virtual void Timeout()
        {
            Error(new ActionTimeoutErrorArgs());
        }
        /// <summary>
        /// действия при отсутствии подключения к маячку
        /// </summary>
        public virtual void NeedConnect()
        {
            mStack.Connect();
        }
        /// <summary>
        /// действия при успешном подключении к маячку
        /// </summary>
        public virtual void SuccessConnect()
        {
            // After a reconnect the action starts over with a new timeout.
            RecreateTimeoutTimer();
            Execute();
        }
        /// <summary>
        /// действия после успешного отключения от маячка
        /// </summary>
        public virtual void SuccessDisconnect()
        {
            // A completed disconnect is reported to the stack as a connection error with code 0.
            mStack.ConnectionError(new ConnectStateErrorArgs(BluetoothProfileState.Disconnected));
        }

        /// <summary>
        /// действия при вызове коллбэка OnServicesDiscovered
        /// </summary>
        public virtual void OnServicesDiscovered(int t_n_Status)
        {
            // Callbacks an action does not override are recorded on the stack rather than ignored,
            // so they stay visible.
            mStack.UnhandledCallbacks.Add(new UnhandledCallbackVM(this, "OnServicesDiscovered"));
        }
        /// <summary>
        /// действия при вызове коллбэка OnDescriptorWrite
        /// </summary>
        public virtual void OnDescriptorWrite(string t_lp_CharacteristicUUID, string t_lp_DescriptorUUID, int t_n_Status)
        {
            mStack.UnhandledCallbacks.Add(new UnhandledCallbackVM(this, "OnDescriptorWrite"));
        }
        /// <summary>
        /// действия при вызове коллбэка OnCharacteristicWrite
        /// </summary>
        public virtual void OnCharacteristicWrite(string t_lp_CharacteristicUUID, int t_n_Status)
        {
            mStack.UnhandledCallbacks.Add(new UnhandledCallbackVM(this, "OnCharacteristicWrite"));
        }
        /// <summary>
        /// действия при вызове коллбэка OnCharacteristicRead
        /// </summary>
        public virtual void OnCharacteristicRead(string t_lp_CharacteristicUUID, int t_n_Status)
        {
            mStack.UnhandledCallbacks.Add(new UnhandledCallbackVM(this, "OnCharacteristicRead"));
        }
        /// <summary>
        /// действия при вызове коллбэка OnCharacteristicChanged
        /// </summary>
        public virtual void OnCharacteristicChanged(string t_lp_CharacteristicUUID)
        {
            mStack.UnhandledCallbacks.Add(new UnhandledCallbackVM(this, "OnCharacteristicChanged"));
        }

        /// <summary>
        /// кол-во попыток на выполнение действия
        /// </summary>
        public int MaxRetreisCount
        {
            get;
            set;
        }

        /// <summary>
        /// таймер выполнения действия
        /// </summary>
        protected Timer TimeoutTimer
        {
            get;
            private set;
        }
        /// <summary>
        /// маячок с которым работает текущее действие
        /// </summary>
        public BrinolorBeaconBase mBeacon
        {
            get;
            private set;
        }
        /// <summary>
        /// блютуз менеджер, через которых передаются команды
        /// </summary>
        public IBLEManager mManager
        {
            get;
            private set;
        }
        /// <summary>
        /// стэк, куда добавляются новые действия
        /// </summary>
        public BLEConnectionStack mStack
        {
            get;
            private set;
        }

        private bool mIsAborting;
        /// <summary>
        /// процесс прерывания текущего действия
        /// </summary>
        public bool IsAborting
        {
            get { return mIsAborting; }
            private set { Set(() => IsAborting, ref mIsAborting, value); }
        }

        private int mRetreisCount;
        /// <summary>
        /// текущее кол-во выполнений действия
        /// </summary>
        public int RetreisCount
        {
            get { return mRetreisCount; }
            set { Set(() => RetreisCount, ref mRetreisCount, value); }
        }
        private ObservableCollection<ActionErrorArgsBase> mErrors { get; set; }
        /// <summary>
        /// историс у ошибок
        /// </summary>
        public ReadOnlyObservableCollection<ActionErrorArgsBase> Errors
        {
            get;
            private set;
        }

        /// <summary>
        /// таймер выполнения действия
        /// </summary>
        private Stopwatch ExecuteTimer = new Stopwatch();

        public TimeSpan ExecuteTime
        {
            get
            {
                return ExecuteTimer.Elapsed;
            }
        }

        /// <summary>
        /// Period holds the time since the previous error, not since start. Example: errors at 5 s
        /// and 12 s of ExecuteTime get Periods 5 s and 7 s, so the Periods always sum to the
        /// elapsed time at the last error.
        /// </summary>
        public void AddError(ActionErrorArgsBase t_Args)
        {
            if (mErrors.Count == 0)
            {
                t_Args.Period = ExecuteTimer.Elapsed;
            }
            else
            {
                TimeSpan p_Previous = TimeSpan.Zero;
                foreach (ActionErrorArgsBase p_Error in mErrors)
                    p_Previous += p_Error.Period;
                t_Args.Period = ExecuteTimer.Elapsed - p_Previous;
            }

            mErrors.Add(t_Args);
        }

        /// <summary>
        /// действия после выполнения действия
        /// </summary>
        public abstract void Execute();

        /// <summary>
        /// Период Таймера (5 секунд) по умолчанию
        /// </summary>
        public TimeSpan TimeoutPeriod = TimeSpan.FromSeconds(5);

        //Обработчики событий по умолчанию    
        public readonly Action<ActionBase> DefaultOnSuccessAction = x => x.mStack.ActionSuccess(x);
        /// <summary>
        /// Default handler that passes the failure and its arguments to the stack.
        /// </summary>
        public readonly Action<ActionBase, ActionErrorArgsBase> DefaultOnErrorAction = (x, y) => { x.mStack.ActionError(x, y); };

        private bool mIsExecuting;
        public bool IsExecuting
        {
            get { return mIsExecuting; }
            set { Set(() => IsExecuting, ref mIsExecuting, value); }
        }
    }
}
