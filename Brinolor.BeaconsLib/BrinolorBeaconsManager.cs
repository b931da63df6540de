/*
 * Drives the native BLE manager, turning its scan results into beacon objects and routing its
 * callbacks to each beacon's connection stack. A private callback object creates a beacon through
 * the factory the first time an address is scanned and adds it to VM.Beacons; later adverts only
 * refresh that beacon. Connection and GATT callbacks are passed by address to the stack or to its
 * current action. A background loop started by the constructor polls the beacons every 250 ms,
 * starts queued actions and disconnects idle beacons, and runs until Dispose. Errors raised by
 * stacks are republished through evBeaconError and evBeaconPartialError with the beacon as sender.
 */
using Serilog;
using Brinolor.BeaconsLib.Beacons;
using Brinolor.BeaconsLib.Common;
using Brinolor.BeaconsLib.Models;
using Brinolor.BeaconsLib.NativeInterfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Brinolor.BeaconsLib
{
    public class BrinolorBeaconsManager : IDisposable
    {
        public const Int32 NoError = 0;
        public event EventHandler<ActionErrorEventArgs> evBeaconError;
        public event EventHandler<ActionErrorEventArgs> evBeaconPartialError;
        public event EventHandler<Exception> evManagerError;

        /// <summary>
        /// Guards VM.Beacons, which is shared by the background loop, GetBeacon, ClearBeacons and
        /// beacon creation.
        /// </summary>
        Object BeaconsLock = new Object();
        public BrinolorBeaconsManagerVM VM { get; private set; }
        public IBLEManager BleManager { get; private set; }

        BLEManagerCallback Callback;

        Timer ScanningTimer;
        /// <summary>
        /// Cancelled by Dispose to end the background loop.
        /// </summary>
        CancellationTokenSource StackControllerCancel = new CancellationTokenSource();
        IBrinolorBeaconFactory BeaconFactory { get; set; }
        public BrinolorBeaconsManager(IBLEManager t_BleManager)
        {
            BleManager = t_BleManager;
            VM = new BrinolorBeaconsManagerVM();
            Callback = new BLEManagerCallback(this);
            BleManager.AddCallback(Callback);
            // The callback is registered before the loop starts, so scan results can add beacons
            // for the loop to drive.
            RunStackController(StackControllerCancel.Token);
        }

        /// <summary>
        /// One background loop drives all beacons every 250 ms, until the manager is disposed.
        /// </summary>
        void RunStackController(CancellationToken token)
        {
            Task.Run(async () =>
            {
                while (!token.IsCancellationRequested)
                {
                    // Counts beacons that are busy this tick. Once it reaches one, the loop stops
                    // before any later beacon's InvokeNext, so at most one stack runs actions at a
                    // time. Example: if the first beacon is executing, the second gets only the
                    // idle check below and then the loop breaks.
                    var n_CurrentProcess = 0;
                    try
                    {
                        lock (BeaconsLock)
                        {
                            foreach (var n_Item in VM.Beacons)
                            {
                                // Only BrinolorBeacon_v0 carries the ConnectionStack used here.
                                var n_Beacon = n_Item as BrinolorBeacon_v0;
                                var n_State = BleManager.GetDeviceConnectionState(n_Beacon.MacAddress);
                                // A beacon with no work left but still connected or connecting is
                                // disconnected, unless a disconnect is already underway or its last
                                // job was a Connect, which keeps the link.
                                if (n_Beacon.ConnectionStack.IsEmpty && !(n_Beacon.ConnectionStack.LastOrDefault() is Actions.Connect))
                                {
                                    if (n_State == BLEConnectionStack.STATE_CONNECTED || n_State == BLEConnectionStack.STATE_CONNECTING)
                                    {
                                        if (n_Beacon.ConnectionState != en_ConnectionState.TryDisconnect)
                                            n_Beacon.ConnectionStack.Disconnect();
                                        n_CurrentProcess++;
                                    }
                                }

                                // Stopping here also leaves later beacons untouched until the busy
                                // one finishes.
                                if (n_CurrentProcess >= 1)
                                    break;

                                var n_Stack = n_Beacon.ConnectionStack;
                                // InvokeNext may start nothing, for example when no action is
                                // queued; the stack then stays waiting and does not count as busy.
                                if (n_Stack.IsWaiting)
                                    n_Stack.InvokeNext();
                                if (!n_Stack.IsWaiting)
                                    n_CurrentProcess++;

                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // An exception ends only this tick; the loop carries on after the delay.
                        evManagerError?.Invoke(this, e);
                    }
                    await Task.Delay(250);
                }
            }, token);
        }

        #region Управление маяками
        public void ClearBeacons()
        {
            // Clearing Scanned as well lets the same addresses be created again on their next
            // advert.
            lock (BeaconsLock) VM.Beacons.Clear();
            lock (Callback.ScannedLock) Callback.Scanned.Clear();
        }

        public static BrinolorBeaconsManager Init(IBLEManager t_BleManager, IBrinolorBeaconFactory t_BeaconFactory)
        {
            // The factory is set through the object initializer after the constructor has run;
            // CreateBeacon depends on it.
            return new BrinolorBeaconsManager(t_BleManager) { BeaconFactory = t_BeaconFactory };
        }

        public void Dispose()
        {
            // The loop stops at its next check of the token, after any current tick and delay.
            BleManager.RemoveCallback(Callback);
            StackControllerCancel.Cancel();
            ScanningTimer?.Stop();
        }
        #endregion Управление маяками

        #region Управление сканированием
        /// <summary> Начать сканирование </summary>
        /// <param name="t_Period"> Сколько должно длится сканирование </param>
        /// <returns> Код ошибки ( 0 == NoError ) </returns>
        public Int32 StartScanning(TimeSpan t_Period)
        {
            // Already scanning: returns success without restarting the scan or changing its
            // period.
            if (VM.IsScanning)
                return NoError;

            Int32 n_Error = BleManager.StartScanning();
            if (n_Error != NoError)
                return n_Error;

            // TimeSpan.MaxValue means scan until StopScanning is called; any other period arms a
            // timer that calls StopScanning.
            if (t_Period != TimeSpan.MaxValue)
            {
                ScanningTimer = new Timer(t_Period, () =>
                {
                    StopScanning();
                });
                ScanningTimer.Start();
            }
            VM.IsScanning = true;
            return NoError;
        }

        /// <summary> Остановить сканирование </summary>
        /// <returns> Остановилось ли сканирование </returns>
        public Boolean StopScanning()
        {
            // If the native stop fails, the timer and IsScanning are left as they were.
            if (BleManager.StopScanning() != NoError)
                return false;

            if (ScanningTimer != null)
            {
                ScanningTimer.Stop();
                ScanningTimer = null;
            }
            VM.IsScanning = false;

            return true;
        }
        #endregion Управление сканированием

        /// <summary> Ошибка произошла при работе с mac адресом </summary>
        public void BeaconError(BrinolorBeaconBase t_Beacon, ActionErrorEventArgs t_Args)
        {
            // The beacon, not the manager, is the event sender.
            evBeaconError?.Invoke(t_Beacon, t_Args);
        }
        public void BeaconPartialError(BrinolorBeaconBase t_Beacon, ActionErrorEventArgs t_Args)
        {
            evBeaconPartialError?.Invoke(t_Beacon, t_Args);
        }

        #region Обработка обратных вызовов
        private Task<BrinolorBeaconBase> CreateBeacon(String t_lp_Address)
        {
             return BeaconFactory.CreateBeacon(t_lp_Address, this);
        }

        public BrinolorBeaconBase GetBeacon(String t_lp_Address)
        {
            // MAC addresses are matched case-insensitively; returns null for an unknown address.
            lock (BeaconsLock)
                return VM.Beacons.FirstOrDefault(beacon => String.Equals(beacon.MacAddress, t_lp_Address, StringComparison.OrdinalIgnoreCase));
        }


        private class BLEManagerCallback : IBLEManagerCallbacks
        {
            BrinolorBeaconsManager mManager;
            BrinolorBeaconsManagerVM VM;
            /// <summary>
            /// Addresses whose beacon is being created or has been created. It keeps two adverts
            /// for the same address from both calling the factory while the first call is pending.
            /// </summary>
            public List<String> Scanned = new List<String>();
            public Object ScannedLock = new object();
            public BLEManagerCallback(BrinolorBeaconsManager t_Manager)
            {
                mManager = t_Manager;
                VM = t_Manager.VM;
            }

            public void OnServicesDiscovered(string t_lp_Address, int t_n_Status)
            {
                var n_Action = GetAction(t_lp_Address, "OnServicesDiscovered");
                if (n_Action != null)
                    n_Action.OnServicesDiscovered(t_n_Status);
            }

            public void OnMtuChanged(string t_lp_Address, int t_n_MTU, int t_n_Status)
            {
            }

            /// <summary>
            /// Example: two adverts for a new address arrive before the factory finishes. The first
            /// adds the address to Scanned and starts creation; the second finds it there and
            /// returns.
            /// </summary>
            public void OnDeviceScanned(string t_lp_Address, int t_n_RSSI, Byte[] t_ScanRecord)
            {
                try
                {
                    var n_Beacon = mManager.GetBeacon(t_lp_Address);
                    if (n_Beacon == null)
                    {
                        lock (ScannedLock)
                        {
                            if (Scanned.Contains(t_lp_Address))
                                return;
                            Scanned.Add(t_lp_Address);
                        }

                        // Runs when the factory task ends. task.Result rethrows a factory failure,
                        // and the catch then removes the address so creation is tried again on the
                        // next advert.
                        mManager.CreateBeacon(t_lp_Address).ContinueWith(task =>
                        {
                            try
                            {
                                n_Beacon = task.Result;
                                // A beacon the factory does not know yet (the catalogue may still be
                                // loading) is tried again on its next advert.
                                if (n_Beacon == null)
                                {
                                    lock (ScannedLock) Scanned.Remove(t_lp_Address);
                                    return;
                                }

                                n_Beacon.RSSI = t_n_RSSI;
                                n_Beacon.DiscoveryTime = DateTime.UtcNow;

                                n_Beacon.UpdateAdv(t_ScanRecord);

                                // The beacon becomes visible to the loop and to GetBeacon only
                                // here, after its advert data has been applied.
                                lock (mManager.BeaconsLock)
                                {
                                    VM.Beacons.Add(n_Beacon);
                                }
                            }
                            catch (Exception e)
                            {
                                lock (ScannedLock) Scanned.Remove(t_lp_Address);
                                Serilog.Log.Fatal(e, "OnDeviceScanned t.ContinueWith");
                            }
                        });
                    }
                    else
                    {
                        // Known beacon: only its signal strength, discovery time and advert data
                        // are refreshed.
                        n_Beacon.RSSI = t_n_RSSI;
                        n_Beacon.DiscoveryTime = DateTime.UtcNow;
                        n_Beacon.UpdateAdv(t_ScanRecord);
                    }
                }
                catch (Exception e)
                {
                    Serilog.Log.Fatal(e, "OnDeviceScanned");
                }
            }

            public void OnDescriptorWrite(string t_lp_Address, string t_lp_CharacteristicUUID, string t_lp_DescriptorUUID, int t_n_Status)
            {
                var n_Action = GetAction(t_lp_Address, "OnDescriptorWrite");
                if (n_Action != null)
                    n_Action.OnDescriptorWrite(t_lp_CharacteristicUUID, t_lp_DescriptorUUID, t_n_Status);
            }

            public void OnDescriptorRead(string t_lp_Address, string t_lp_CharacteristicUUID, string t_lp_DescriptorUUID, int t_n_Status)
            {
            }

            public void OnConnectionStateChange(string t_lp_Address, int t_n_Status, int t_n_NewStatus)
            {
                // Routed to the stack, which interprets both the status and the new state.
                var n_Stack = GetStack(t_lp_Address);
                if (n_Stack != null)
                    n_Stack.OnConnectionStateChange(t_n_Status, t_n_NewStatus);

            }

            public void OnCharacteristicWrite(string t_lp_Address, string t_lp_CharacteristicUUID, int t_n_Status)
            {
                var n_Action = GetAction(t_lp_Address, "OnCharacteristicWrite");
                if (n_Action != null)
                    n_Action.OnCharacteristicWrite(t_lp_CharacteristicUUID, t_n_Status);
            }

            public void OnCharacteristicChanged(string t_lp_Address, string t_lp_CharacteristicUUID)
            {
                var n_Action = GetAction(t_lp_Address, "OnCharacteristicChanged");
                if (n_Action != null)
                    n_Action.OnCharacteristicChanged(t_lp_CharacteristicUUID);
            }

            public void OnCharacteristicRead(string t_lp_Address, string t_lp_CharacteristicUUID, int t_n_Status)
            {
                var n_Action = GetAction(t_lp_Address, "OnCharacteristicRead");
                if (n_Action != null)
                    n_Action.OnCharacteristicRead(t_lp_CharacteristicUUID, t_n_Status);
            }


            /// <summary>
            /// Throws when the beacon has no stack, so callbacks for it fail instead of being
            /// silently dropped.
            /// </summary>
            private BLEConnectionStack GetStack(String t_lp_Address)
            {
                var n_Beacon = mManager.GetBeacon(t_lp_Address) as BrinolorBeacon_v0;
                var n_Stack = n_Beacon.ConnectionStack;
                if (n_Stack == null)
                    throw new Exception("Stack for device : " + t_lp_Address + " not found");
                return n_Stack;
            }

            private ActionBase GetAction(String t_lp_Address, String t_lp_CallbackMethodName)
            {
                var n_Stack = GetStack(t_lp_Address);
                // With no current action, the callback is logged by name in UnhandledCallbacks and
                // the caller ignores it.
                if (n_Stack.CurrentAction == null)
                {
                    n_Stack.UnhandledCallbacks.Add(new UnhandledCallbackVM(null, t_lp_CallbackMethodName));
                    return null;
                }
                return n_Stack.CurrentAction;
            }
        }
        #endregion Обработка обратных вызовов
    }

}
