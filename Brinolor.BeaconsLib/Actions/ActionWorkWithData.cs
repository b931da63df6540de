/*
 * Downloads a block of bytes from a BrinolorBeacon_v0 over a GATT notification channel and hands
 * the assembled buffer to a subclass to parse. Execute enables notifications on the data channel.
 * The completed descriptor write then sends TriggerID to the control characteristic and switches
 * to RecivingData. OnCharacteristicChanged reads the first packet as a header that sets the total
 * length, copies later packets into mBuffer, and calls OnAllDataReaded and Success once the count
 * matches exactly. CleanupConnection disables notifications, and the descriptor write that follows
 * in CleaningDataReciver state ends the action.
 */
using System;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Brinolor.BeaconsLib.Beacons;
using Brinolor.BeaconsLib.NativeInterfaces;
using Brinolor.BeaconsLib.Sensors;

namespace Brinolor.BeaconsLib.Actions
{
    public abstract class DownloadDataBase : ActionBase
    {
        /// <summary>
        /// States of the download; OnCharacteristicChanged consumes data-channel packets only while
        /// the state is RecivingData, so any other state makes them fall through to the base
        /// handler.
        /// </summary>
        public enum en_DeviceActions
        {
            Idle,
            RecivingData,
            SettingCharacteristicNotification,
            CleaningDataReciver,
            TransmissionError
        }

        public DownloadDataBase(BLEConnectionStack t_Stack, IBLEManager t_Manager) : base(t_Stack, t_Manager)
        {
            // The data channel, control characteristic, trigger IDs and bytes per sensor all come
            // from BrinolorBeacon_v0, so any other beacon type is rejected here.
            if (!(mBeacon is BrinolorBeacon_v0))
                throw new NotSupportedException("mBeacon must be BrinolorBeacon_v0");
        }

        public override string ToString()
        {
            // Percent is a 0..1 fraction, so 0.25 with 250 of 1000 bytes at 1.5 kB/s prints "25% (
            // 250 / 1000 ) 1.5 kB/s".
            return "Download : " + (DeviceAction != en_DeviceActions.RecivingData
                            ? DeviceAction.ToString()
                            : mPercent * 100 + "% ( " + mBytesReceived + " / " + mBytesToReceive + " ) " +
                              mReceivingSpeed.ToString("#.##") + " kB/s");
        }

        public override void Execute()
        {
            // Resetting the packet counter makes the next notification be parsed as the header,
            // and the null config tells Timeout that no header has arrived yet.
            mPackageId = 0;
            DataTransmissionConfig = null;
            
            if (mManager.GetDeviceConnectionState(mBeacon.MacAddress) == BluetoothProfileState.Connected)
            {
                StartTimeout();
                
                // The outcome of enabling notifications arrives later through OnDescriptorWrite
                // for the data channel.
                var lnError = mManager.SetCharacteristicNotification(mBeacon.MacAddress,
                                                                        ((BrinolorBeacon_v0) mBeacon).UUID_DataReceiver_Channel,
                                                                        true);
             
                if (lnError != BrinolorBeaconsManager.NoError)
                {
                    Error(new ActionNativeMethodCallErrorArgs("SetCharacteristicNotification", lnError));
                    return;
                }

                DeviceAction = en_DeviceActions.SettingCharacteristicNotification;
            }
            else
            {
                NeedConnect();
            }
        }

        public override void Retry()
        {
            // Clears progress and the buffer so the next run parses a fresh header, while
            // BytesToReceive, Percent and DataTransmissionConfig keep their previous values.
            mPackageId = 0;
            mBytesReceived = 0;
            mPercentInterval = 0;
            mBuffer = null;
            mBytesPercentReceived = 0;

            Task.Run(() =>
                     {
                         RaisePropertyChanged("BytesToReceive");
                         RaisePropertyChanged("PercentInterval");
                         RaisePropertyChanged("BytesReceived");
                         RaisePropertyChanged("BytesPercentReceived");
                         RaisePropertyChanged("Buffer");
                     });

            base.Retry();
        }

        public override void Timeout()
        {
            // After a header has arrived, a timeout with bytes missing reports the shortfall, for
            // example 1000 expected and 940 received gives 60; if every byte arrived, the timeout
            // is ignored.
            if (DataTransmissionConfig != null)
            {
                if (BytesToReceive != BytesReceived)
                {
                    Error(new NotEnoughtBytesErrorArgs(BytesToReceive - BytesReceived));
                    return;
                }
            }
            else
            {
                base.Timeout();
            }
        }

        public override void OnCharacteristicWrite(string t_lp_CharacteristicUUID, int t_n_Status)
        {
            // Only writes to the control characteristic are handled; writes to any other
            // characteristic are ignored here rather than passed to the base class.
            if (string.Equals(t_lp_CharacteristicUUID, ((BrinolorBeacon_v0) mBeacon).UUID_DataReceiver_Control, StringComparison.CurrentCultureIgnoreCase))
            {
                if (t_n_Status == BrinolorBeaconsManager.NoError)
                {
                    RecreateTimeoutTimer();
                    StartTimeout();

                    if (RecivingTimer == null)
                        RecivingTimer = Stopwatch.StartNew();
                    else
                        RecivingTimer.Restart();

                    DeviceAction = en_DeviceActions.RecivingData;
                }
                else
                {
                    Error(new ActionGattErrorArgs(t_n_Status));
                }
            }
        }

        public override void OnDescriptorWrite(string t_lp_CharacteristicUUID, string t_lp_DescriptorUUID, int t_n_Status)
        {
            if (string.Equals(t_lp_CharacteristicUUID, ((BrinolorBeacon_v0) mBeacon).UUID_DataReceiver_Channel,
                StringComparison.CurrentCultureIgnoreCase))
            {
                // A descriptor write on the data channel answers either the enable from Execute or
                // the disable from CleanupConnection; the state tells them apart.
                StopTimeout();
                if (t_n_Status == BrinolorBeaconsManager.NoError)
                {
                    if (DeviceAction == en_DeviceActions.CleaningDataReciver)
                    {
                        DeviceAction = en_DeviceActions.Idle;
                        Success();
                        return;
                    }

                    RecreateTimeoutTimer();
                    StartTimeout();

                    // The single TriggerID byte written to the control characteristic selects
                    // which data the beacon sends.
                    var ln = mManager.WriteCharacteristic(mBeacon.MacAddress,
                        ((BrinolorBeacon_v0) mBeacon).UUID_DataReceiver_Control, new[] { TriggerID });

                    if (ln != BrinolorBeaconsManager.NoError)
                    {
                        DeviceAction = en_DeviceActions.Idle;

                        Error(new ActionNativeMethodCallErrorArgs("WriteCharacteristic", ln));
                        return;
                    }

                    // Receive speed is measured from the moment the trigger was written.
                    RecivingTimer = Stopwatch.StartNew();
                    DeviceAction = en_DeviceActions.RecivingData;
                }
                else
                {
                    Error(new ActionGattErrorArgs(t_n_Status));
                }
            }
            else
            {
                base.OnDescriptorWrite(t_lp_CharacteristicUUID, t_lp_DescriptorUUID, t_n_Status);
            }
        }

        public override void OnCharacteristicChanged(string t_lp_CharacteristicUUID)
        {
            if (string.Equals(t_lp_CharacteristicUUID, ((BrinolorBeacon_v0) mBeacon).UUID_DataReceiver_Channel, StringComparison.CurrentCultureIgnoreCase) &&
                DeviceAction == en_DeviceActions.RecivingData)
            {
                RecreateTimeoutTimer();
                var laData = mManager.GetCharacteristicValue(mBeacon.MacAddress, ((BrinolorBeacon_v0) mBeacon).UUID_DataReceiver_Channel);

                // Header layout: byte 0 is the sensor count N, then N*BytesPerMp configuration
                // bytes, then payload; with N=2 and BytesPerMp=3 the payload starts at 7, so a
                // 20-byte packet contributes 13 bytes.
                if (mPackageId == 0)
                {
                    //! sensors number
                    var lbSensorsCount = (int)laData[0];
                    //! begin of sensors data
                    var lnPos = 1 + lbSensorsCount*((BrinolorBeacon_v0) mBeacon).BytesPerMp;
                    DataTransmissionConfig = laData;
                    try
                    {
                        // Parsing starts just after the count byte; GetBytesLen may move the
                        // position by ref, but its final value is not used here.
                        var lnTestPos = 1;
                        // The total is the length GetBytesLen returns plus the configuration size,
                        // for example 100 + 2*3 = 106.
                        mBytesToReceive = mBeacon.GetBytesLen(lbSensorsCount, laData, ref lnTestPos) +
                                          lbSensorsCount*((BrinolorBeacon_v0) mBeacon).BytesPerMp;
                        mBytesReceived = 0;
                        // A tenth of the total, so progress is published roughly every 10 percent;
                        // 1000 bytes gives an interval of 100.
                        mPercentInterval = mBytesToReceive/10f;
                        mBuffer = new byte[mBytesToReceive];

                        // A header whose payload does not fit the buffer, or whose configuration
                        // runs past the packet end, makes Array.Copy throw and is reported as
                        // IncorrectConfigBytesErrorArgs.
                        Array.Copy(laData, lnPos, mBuffer, mBytesReceived, laData.Length - lnPos);
                        mBytesReceived += laData.Length - lnPos;
                        mBytesPercentReceived += laData.Length - lnPos;
                            }
                    catch (Exception exc)
                    {
                        DownloadDataError(new IncorrectConfigBytesErrorArgs(exc));
                        return;
                    }

                    Task.Run(() =>
                                {
                                    RaisePropertyChanged("BytesToReceive");
                                    RaisePropertyChanged("PercentInterval");
                                    RaisePropertyChanged("BytesReceived");
                                    RaisePropertyChanged("Buffer");
                                });
                }
                else
                {
                    // With 990 of 1000 bytes received, a 20-byte packet reaches 1010. The packet
                    // is kept in TooManyBytes and still counted, so BytesReceived ends up larger
                    // than BytesToReceive.
                    if (mBytesReceived + laData.Length > mBytesToReceive)
                    {
                        TooManyBytes = laData;
                        mBytesReceived += laData.Length;
                        RaisePropertyChanged("Buffer");
                        DownloadDataError(new TooManyBytesErrorArgs());
                        return;
                    }

                    Array.Copy(laData, 0, mBuffer, mBytesReceived, laData.Length);

                    mBytesReceived += laData.Length;
                    mBytesPercentReceived += laData.Length;
                }

                // Only the first packet after a reset is treated as a header.
                mPackageId++;

                //! end of transmission
                if (mBytesReceived == mBytesToReceive)
                {
                    mPercent = 1;
                    AllDownloaded = true;

                    // Success is reported only if the subclass parses the buffer without throwing;
                    // a parse exception becomes DownloadData_Sensors_ProcessingErrorArgs.
                    try
                    {
                        OnAllDataReaded();
                        Success();
                    }
                    catch (Exception exc)
                    {
                        Error(new DownloadData_Sensors_ProcessingErrorArgs(exc));
                    }

                    // Property notifications are raised from thread-pool tasks, so handlers may
                    // run off the calling thread.
                    Task.Run(() =>
                                {
                                    RaisePropertyChanged("BytesReceived");
                                    RaisePropertyChanged("Buffer");
                                    RaisePropertyChanged("Percent");
                                });
                    return;
                }

                if (mBytesPercentReceived >= mPercentInterval)
                {
                    // kB/s is bytes/1024 over elapsed seconds, so 51200 bytes after 2000 ms gives
                    // 25; with zero elapsed milliseconds the float division yields infinity
                    // instead of throwing.
                    mReceivingSpeed = mBytesReceived/1024f/(RecivingTimer.ElapsedMilliseconds/1000f);
                    mPercent = mBytesReceived/(float) mBytesToReceive;
                    mBytesPercentReceived = 0;

                    Task.Run(() =>
                                {
                                    RaisePropertyChanged("BytesReceived");
                                    RaisePropertyChanged("Percent");
                                    RaisePropertyChanged("ReceivingSpeed");
                                });
                }
                // The timeout is re-armed after every packet that does not finish the transfer.
                RecreateTimeoutTimer();
                StartTimeout();
            }
            else
            {
                base.OnCharacteristicChanged(t_lp_CharacteristicUUID);
            }
        }

        private void DownloadDataError(ActionErrorArgsBase t_Error)
        {
            // Leaving RecivingData means later packets on the data channel are no longer consumed
            // as download data.
            DeviceAction = en_DeviceActions.TransmissionError;
            Error(t_Error);
        }

        /// <summary>
        /// Disabling notifications ends with OnDescriptorWrite in CleaningDataReciver state, which
        /// sets Idle and reports Success; stopping the stopwatch freezes the elapsed time.
        /// </summary>
        public void CleanupConnection()
        {
            DeviceAction = en_DeviceActions.CleaningDataReciver;
            if (RecivingTimer != null)
                RecivingTimer.Stop();

            RecreateTimeoutTimer();
            StartTimeout();
            var lnError = mManager.SetCharacteristicNotification(mBeacon.MacAddress, ((BrinolorBeacon_v0) mBeacon).UUID_DataReceiver_Channel, false);

            if (lnError != BrinolorBeaconsManager.NoError)
            {
                Error(new ActionNativeMethodCallErrorArgs("SetCharacteristicNotification", lnError));
            }
        }

        /// <summary>
        /// Number of data-channel packets handled since the last reset; zero means the next packet
        /// is a header.
        /// </summary>
        private int mPackageId;
        private int mBytesReceived;
        private float mPercent;
        byte[] mTooManyBytes;
        /// <summary>
        /// Bytes received since progress was last published; compared with mPercentInterval and
        /// zeroed on each update.
        /// </summary>
        private int mBytesPercentReceived;
        private float mReceivingSpeed;
        private int mBytesToReceive;
        private float mPercentInterval;
        /// <summary>
        /// Protected so subclasses can parse the completed download in OnAllDataReaded.
        /// </summary>
        protected byte[] mBuffer;
        byte[] mDataTransmissionConfig;
        en_DeviceActions mDeviceAction;

        public Stopwatch RecivingTimer { get; private set; }

        public int BytesReceived
        {
            get { return mBytesReceived; }
        }

        public float Percent
        {
            get { return mPercent; }
        }

        public byte[] TooManyBytes
        {
            get { return mTooManyBytes; }
            set { Set(() => TooManyBytes, ref mTooManyBytes, value); }
        }

        public float ReceivingSpeed
        {
            get { return mReceivingSpeed; }
        }

        public int BytesToReceive
        {
            get { return mBytesToReceive; }
        }

        public float PercentInterval
        {
            get { return mPercentInterval; }
        }

        public byte[] Buffer
        {
            get { return mBuffer; }
        }

        public byte[] DataTransmissionConfig
        {
            get { return mDataTransmissionConfig; }
            set { Set(() => DataTransmissionConfig, ref mDataTransmissionConfig, value); }
        }

        public en_DeviceActions DeviceAction
        {
            get { return mDeviceAction; }
            set { Set(() => DeviceAction, ref mDeviceAction, value); }
        }

        /// <summary>
        /// Set when the byte count matches the total; Retry does not clear it.
        /// </summary>
        public bool AllDownloaded { get; private set; }
        /// <summary>
        /// Trigger byte sent to the control characteristic to start the transfer; each subclass
        /// picks a different ID from the beacon.
        /// </summary>
        public abstract byte TriggerID { get; }

        // method with action after all data downloaded
        protected abstract void OnAllDataReaded();
    }

    public class DownloadData_Sensors : DownloadDataBase
    {
        public DownloadData_Sensors(BLEConnectionStack t_Stack, IBLEManager t_Manager) : base(t_Stack, t_Manager)
        {
        }

        /// <summary>
        /// The sensor data is parsed from the start of the buffer.
        /// </summary>
        protected override void OnAllDataReaded()
        {
            mBeacon.UpdateSensorsData(mBuffer, 0);
        }

        public override byte TriggerID
        {
            get { return ((BrinolorBeacon_v0) mBeacon).DownloadData_SensorsTriggerID; }
        }
    }

    public class DownloadData_Settings : DownloadDataBase
    {
        public DownloadData_Settings(BLEConnectionStack t_Stack, IBLEManager t_Manager) : base(t_Stack, t_Manager)
        {
        }

        protected override void OnAllDataReaded()
        {
            // Beacon settings are read starting at offset BytesPerMp. The returned position is
            // passed to each sensor in the order of mBeacon.Sensors, so each sensor reads where
            // the previous one stopped.
            var lnPos = mBeacon.ProcessSetting(mBuffer, ((BrinolorBeacon_v0)mBeacon).BytesPerMp);

            foreach (var lsensor in mBeacon.Sensors)
            {
                lnPos = lsensor.ProcessSetting(mBeacon, lnPos, mBuffer);
            }
        }

        public override byte TriggerID
        {
            get { return ((BrinolorBeacon_v0) mBeacon).DownloadData_SettingsTriggerID; }
        }
    }
}
