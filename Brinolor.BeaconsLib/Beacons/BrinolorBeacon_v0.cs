/*
 * Models one generation of beacon: it turns user requests into sequences of BLE actions on its
 * connection stack, decodes advertising packets and downloaded buffers into its sensors, and keeps
 * the beacon-wide settings in a nested module-1 settings class. Incoming bytes go through
 * UpdateAdv, ProcessSetting or UpdateSensorsData, which read fixed fields and then pass a running
 * offset to each enabled sensor in list order, so every parser must return the offset just past
 * what it consumed. The sensor mask in those settings decides which sensors join that chain, and
 * the settings also feed the battery-life estimate.
 */
using System;
using Brinolor.BeaconsLib.Actions;
using Brinolor.BeaconsLib.Models;
using Brinolor.BeaconsLib.Sensors;

namespace Brinolor.BeaconsLib.Beacons
{
    public class BrinolorBeacon_v0 : BrinolorBeaconBase
    {
        #region constructors

        public BrinolorBeacon_v0(string t_lp_Address, SensorBaseVM[] t_Sensors, BrinolorBeaconsManager t_Manager)
          : base(t_lp_Address, t_Sensors, t_Manager)
        {
            // Each length record read by GetBytesLen is BytesPerMp = 3 bytes, and its package
            // count is scaled by BytesPerPackage = 20; BatteryCapacity is the numerator of the
            // GetBatteryRemine estimate.
            BytesPerMp = 3;
            BytesPerPackage = 20;
            BatteryCapacity = 950;
            // Both take this beacon as owner; the settings object is module 1, whose fields
            // UpdateAdv, IsSensorOn and GetBatteryRemine read.
            ConnectionStack = new BLEConnectionStack(this, t_Manager);
            BeaconSetting = new CBeaconSetting(this);
        }

        #endregion constructors
        #region methods

        /// <summary>
        /// Unlike the download methods, which add to whatever is already on the stack, Connect and
        /// Disconnect first clear it (ClearNexts here, Clear in Disconnect) and then push a single
        /// action.
        /// </summary>
        public override void Connect()
        {
            ConnectionStack.ClearNexts();
            ConnectionStack.Push(new Connect(ConnectionStack, mManager.BleManager));
        }
        public override void Disconnect()
        {
            ConnectionStack.Clear();
            ConnectionStack.Push(new Disconnect(ConnectionStack, mManager.BleManager));
        }

        /// <summary>
        /// Pushes a full session: a marker naming the operation, Connect, DiscoverServices, the
        /// settings read, the sensor read, then Disconnect. Sensor decoding depends on the sensor
        /// mask and, for the photodiode, on its BeaconSetting, and both come from parsing the
        /// settings block.
        /// </summary>
        public override void DownloadData()
        {
            ConnectionStack.Push(new DebugMarker(ConnectionStack, mManager.BleManager, "DownloadData"));
            ConnectionStack.Push(new Connect(ConnectionStack, mManager.BleManager));
            ConnectionStack.Push(new DiscoverServices(ConnectionStack, mManager.BleManager));
            ConnectionStack.Push(new DownloadData_Settings(ConnectionStack, mManager.BleManager));
            ConnectionStack.Push(new DownloadData_Sensors(ConnectionStack, mManager.BleManager));
            ConnectionStack.Push(new Disconnect(ConnectionStack, mManager.BleManager));
        }

        /// <summary>
        /// Same session frame as DownloadData, but it reads only the settings block.
        /// </summary>
        public override void DownloadSetting()
        {
            ConnectionStack.Push(new DebugMarker(ConnectionStack, mManager.BleManager, "DownloadSetting"));
            ConnectionStack.Push(new Connect(ConnectionStack, mManager.BleManager));
            ConnectionStack.Push(new DiscoverServices(ConnectionStack, mManager.BleManager));
            ConnectionStack.Push(new DownloadData_Settings(ConnectionStack, mManager.BleManager));
            ConnectionStack.Push(new Disconnect(ConnectionStack, mManager.BleManager));
        }

        /// <summary>
        /// Reads four device information properties inside one connection, each as its own action.
        /// </summary>
        public override void DownloadDeviceSystemInfo()
        {
            ConnectionStack.Push(new DebugMarker(ConnectionStack, mManager.BleManager, "DownloadDeviceSystemInfo"));
            ConnectionStack.Push(new Connect(ConnectionStack, mManager.BleManager));
            ConnectionStack.Push(new DiscoverServices(ConnectionStack, mManager.BleManager));
            ConnectionStack.Push(new ReadSystemProperty(ConnectionStack, mManager.BleManager, en_SystemsProperties.FirmwareRevision));
            ConnectionStack.Push(new ReadSystemProperty(ConnectionStack, mManager.BleManager, en_SystemsProperties.HardwareRevision));
            ConnectionStack.Push(new ReadSystemProperty(ConnectionStack, mManager.BleManager, en_SystemsProperties.ModelNumber));
            ConnectionStack.Push(new ReadSystemProperty(ConnectionStack, mManager.BleManager, en_SystemsProperties.SerialNumber));
            ConnectionStack.Push(new Disconnect(ConnectionStack, mManager.BleManager));
        }

        public override void ApplyPendingSettings()
        {
            ConnectionStack.Push(new DebugMarker(ConnectionStack, mManager.BleManager, "ApplyPendingSettings"));
            ConnectionStack.Push(new Connect(ConnectionStack, mManager.BleManager));
            ConnectionStack.Push(new DiscoverServices(ConnectionStack, mManager.BleManager));
            // One WriteSettingProperty is pushed per pending change, carrying its module ID,
            // property ID and encoded bytes.
            foreach (var pChange in PendingSettings)
            {
                var act = new Actions.WriteSettingProperty(ConnectionStack, mManager.BleManager, pChange.ModuleID, pChange.PropertyID, pChange.Value);
                // pChange is the per-iteration foreach variable, so each handler removes the
                // change it was built for. This code removes a change only on success, and then
                // the default success handling runs.
                act.onSuccess = x => 
                { 
                    RemovePendingSetting(pChange);
                    x.DefaultOnSuccessAction(x);
                };
                ConnectionStack.Push(act);
            }
            ConnectionStack.Push(new Disconnect(ConnectionStack, mManager.BleManager));
        }

        /// <summary>
        /// Sensor payloads sit back to back in Sensors list order; each enabled sensor parses its
        /// part and returns the offset where the next begins, while disabled sensors consume
        /// nothing.
        /// </summary>
        public override void UpdateSensorsData(byte[] t_Buffer, int offset)
        {
            var SensorsON = ((CBeaconSetting)BeaconSetting).SensorsON;
            for (int i = 0; i < Sensors.Count; i++)
            {
                var t_Sensor = Sensors[i];
                if (IsSensorOn(t_Sensor.ID))
                {
                    offset = t_Sensor.ProcessData(this, offset, t_Buffer);
                }
            }

            // Set only after every sensor has parsed; an exception from a sensor skips both this
            // flag and the Readings notification.
            this.ConnectionStack.HasDownloadedDataSensors = true;

            OnAllDataReaded();
        }

        public override void OnAllDataReaded()
        {
            RaisePropertyChanged("Readings");
        }

        /// <summary>
        /// Returns zero until the settings block has been parsed. Otherwise the result in days is
        /// capacity / (idle term + advertising term) / 24, scaled by BatteryLvl as a percentage.
        /// </summary>
        protected override TimeSpan GetBatteryRemine()
        {
            var t_Setup = BeaconSetting as CBeaconSetting;
            if (!t_Setup.Processed) return TimeSpan.Zero;
            byte AdvChannel = t_Setup.AdvChannel;
            // Maps the stored channel setting (0–6 after fromChannel) to a multiplier of the
            // advertising term: 0, 1 and 3 give 1; 2, 4 and 5 give 5; anything else gives 6.
            switch (AdvChannel)
            {
                case 0:
                case 1:
                case 3:
                    AdvChannel = 1;
                    break;
                case 2:
                    AdvChannel = 5;
                    break;
                case 4:
                    AdvChannel = 5;
                    break;
                case 5:
                    AdvChannel = 5;
                    break;
                default:
                    AdvChannel = 6;
                    break;
            }

            var AdvInterval = t_Setup.AdvInterval;
            var PeriodicTask = t_Setup.PeriodicTask;
            var t_n_TXPower = t_Setup.TXPower;

            // Example: PeriodicTask 60 s, AdvInterval 1000 ms, channel 0 (factor 1), TXPower 5
            // (2.5): Idle = 21.25 / 60 ≈ 0.3542, Advertising = 2.5 / 1000 = 0.0025, sum ≈ 0.3567;
            // 950 / 0.3567 / 24 ≈ 111 days at BatteryLvl 100, about 55.5 at 50. A zero
            // PeriodicTask or AdvInterval makes a term infinite and the result zero.
            var Idle = 21.25 / PeriodicTask.TotalSeconds;
            var TXPower = GetTXPowerCurrent(t_n_TXPower);
            var Advertising = (TXPower * AdvChannel) / (AdvInterval.TotalMilliseconds);
            var i_Sum = Idle + Advertising;

            return TimeSpan.FromDays(BatteryCapacity / i_Sum / 24 * BatteryLvl/100);
        }

        /// <summary>
        /// Returns the offset where CBeaconSetting.Process, and the base parser it calls, stop.
        /// </summary>
        public override int ProcessSetting(byte[] t_Buffer, int t_n_Offset)
        {
            return BeaconSetting.Process(t_Buffer, t_n_Offset);
        }

        public override void UpdateAdv(byte[] t_ScanRecord)
        {
            ScanRecord = t_ScanRecord;
            // UpdateBeaconAdv parses the shared advert fields from byte 7 and returns the offset
            // of the sensor-mask byte that follows them.
            var t_n_Offset = UpdateBeaconAdv(t_ScanRecord, 7);
            // A mask change the user made and has not applied yet is not overwritten by the advert.
            if (!System.Linq.Enumerable.Any(PendingSettings, q => q.ModuleID == 1 && q.PropertyID == 0))
                ((CBeaconSetting)BeaconSetting).SensorsON = t_ScanRecord[t_n_Offset];
            // The pending check above looks for module 1, property 0, which is SensorsON. The
            // pre-increment skips the mask byte, so sensor advert data starts right after it.
            UpdateSensorsAdv(t_ScanRecord, ++t_n_Offset);
        }

        /// <summary>
        /// Same chaining as UpdateSensorsData, but over advert bytes through each sensor's
        /// ProcessAdvData; the final offset is not returned.
        /// </summary>
        public override void UpdateSensorsAdv(byte[] t_ScanRecord, int t_n_Offset)
        {
            var SensorsON = ((CBeaconSetting)BeaconSetting).SensorsON;
            for (int i = 0; i < Sensors.Count; i++)
            {
                var t_Sensor = Sensors[i];
                if (IsSensorOn(t_Sensor.ID))
                {
                    t_n_Offset = t_Sensor.ProcessAdvData(this, t_n_Offset, t_ScanRecord);
                }
            }
        }
        
        /// <summary>
        /// Decodes length records of BytesPerMp = 3 bytes each: a big-endian 16-bit package count
        /// times BytesPerPackage, plus a remainder byte, summed over t_n_MpCount records. Example:
        /// bytes 00 02 05 give 2 × 20 + 5 = 45. Throws if the records would run past the buffer.
        /// </summary>
        public override int GetBytesLen(int t_n_MpCount, byte[] t_Bytes, ref int t_n_Offset)
        {
            if (t_n_Offset + BytesPerMp * t_n_MpCount > t_Bytes.Length)
            {
                throw new Exception("Offset is incorrect for Len ( Bytes count : " + t_Bytes.Length + " offset : " + t_n_Offset + " )");
            }

            int t_n_RetVal = 0;

            var t_n_RecordIndex = t_n_Offset;
            for (int t_n_MpIndex = 1; t_n_MpIndex <= t_n_MpCount; t_n_MpIndex++)
            {
                t_n_RetVal += (((t_Bytes[t_n_RecordIndex] << 8) + (t_Bytes[t_n_RecordIndex + 1] & 0xFF)) * BytesPerPackage) + t_Bytes[t_n_RecordIndex + 2];
                t_n_RecordIndex += BytesPerMp;
            }
            // The offset moves by one record (3 bytes), which leaves it at the first data byte
            // when a single record is read, as the photodiode does.
            t_n_Offset += BytesPerMp;
            return t_n_RetVal;
        }

        /// <summary>
        /// Per-level figure used as the advertising current in GetBatteryRemine; levels outside
        /// 0–10 fall back to 2.5, the same as level 5.
        /// </summary>
        public static float GetTXPowerCurrent(byte TXPower)
        {
            switch (TXPower)
            {
                case 0:
                    return 2.1f;
                case 1:
                    return 2.1f;
                case 2:
                    return 2.15f;
                case 3:
                    return 2.22f;
                case 4:
                    return 2.25f;
                case 5:
                    return 2.5f;
                case 6:
                    return 2.6f;
                case 7:
                    return 2.8f;
                case 8:
                    return 2.85f;
                case 9:
                    return 2.9f;
                case 10:
                    return 3.05f;
                default:
                    return 2.5f;
            }
        }

        /// <summary>
        /// Sensor ID 2 counts as on whatever the mask says. Other IDs test bit 10 − ID of the mask,
        /// since subtraction binds tighter than &lt;&lt;: ID 3 is bit 7 (0x80) and ID 10 is bit 0.
        /// IDs whose bit lies outside the byte read as off.
        /// </summary>
        public bool IsSensorOn(int t_n_Id)
        {
            if (t_n_Id == 2) return true;
            var SensorsON = ((CBeaconSetting)BeaconSetting).SensorsON;
            return (SensorsON & (1 << 10 - t_n_Id)) != 0;
        }

        /// <summary>
        /// IDs 2 and below are ignored, so ID 2 cannot be switched off. The new mask goes through
        /// the SensorsON setter, which returns early when the value is unchanged.
        /// </summary>
        public void SetSensorOn(int t_n_Id, bool t_bl_On)
        {
            if (t_n_Id <= 2) return;

            var SensorsON = ((CBeaconSetting)BeaconSetting).SensorsON;
            var ID = (byte)(10 - t_n_Id);

            if (t_bl_On)
            {
                ((CBeaconSetting)BeaconSetting).SensorsON = (byte)(SensorsON | (1 << ID));
            }
            else
            {
                ((CBeaconSetting)BeaconSetting).SensorsON = (byte)(SensorsON & ~(1 << ID));
            }
        }
        #endregion methods
        #region properties

        /// <summary>
        /// Action stack for this beacon; every operation method above pushes onto it.
        /// </summary>
        public BLEConnectionStack ConnectionStack { get; private set; }

        public int BytesPerMp { get; set; }
        public int BytesPerPackage { get; set; }

        public String UUID_DataReceiver_Channel { get; set; }
        public String UUID_DataReceiver_Control { get; set; }
        public String UUID_SettingWriter { get; set; }
        public byte DownloadData_SensorsTriggerID { get; set; }
        public byte DownloadData_SettingsTriggerID { get; set; }

        #endregion properties
        #region Sub

        /// <summary>
        /// Beacon-wide settings, registered with the base as module ID 1.
        /// </summary>
        public class CBeaconSetting : BeaconModuleSettingBase
        {
            #region fields

            private byte mSensorsON;
            private byte mTXPower;
            private TimeSpan mAdvInterval;
            private byte mAdvChannel;
            private TimeSpan mPeriodicTask;
            private short mDataCount;

            #endregion fields
            #region constructors
            
            public CBeaconSetting(BrinolorBeacon_v0 t_Beacon) : base(t_Beacon, 1)
            {
            }

            #endregion constructors
            #region methods

            /// <summary>
            /// Decodes a 7-byte block: sensor mask, TX power level, advertising interval in 25 ms
            /// steps, channel stored as 1–7, periodic task seconds as two big-endian bytes, and
            /// data count in hundreds. Fields are assigned directly, so no setter, encoding or
            /// property-change call runs while parsing. The base parser continues from the byte
            /// after the block.
            /// </summary>
            public override int Process(byte[] t_Buffer, int t_n_Offset)
            {
                mSensorsON = t_Buffer[t_n_Offset];
                mTXPower = fromTxPower(t_Buffer[++t_n_Offset]);
                mAdvInterval = fromAdvInterval(t_Buffer[++t_n_Offset]);
                mAdvChannel = fromChannel(t_Buffer[++t_n_Offset]);
                mPeriodicTask = fromPeriodicTask(new byte[] { t_Buffer[++t_n_Offset], t_Buffer[++t_n_Offset] });
                mDataCount = fromDataCount(t_Buffer[++t_n_Offset]);
                
                SupressNotification = false;
                return base.Process(t_Buffer, ++t_n_Offset);
            }

            #endregion methods

            #region properties

            /// <summary>
            /// Property 0 of module 1, the pair UpdateAdv checks in PendingSettings. Unlike the
            /// other setters it returns early when the value is unchanged; its encoding is the mask
            /// followed by 0.
            /// </summary>
            [BeaconSettingPropertyAttribute(0)]
            public byte SensorsON
            {
                get { return mSensorsON; }
                set
                {
                    if (mSensorsON == value) return;
                    Set(ref mSensorsON, value, new byte[] { value, 0 });
                    mBeacon.RaisePropertyChanged("BeaconSetting");
                }
            }

            /// <summary>
            /// This and the other setters below call Set and raise BeaconSetting on the beacon even
            /// when the value is the same.
            /// </summary>
            [BeaconSettingPropertyAttribute(1)]
            public byte TXPower
            {
                get { return mTXPower; }
                set
                {
                    Set(ref mTXPower, value, toTxPower(value));
                    mBeacon.RaisePropertyChanged("BeaconSetting");
                }
            }

            [BeaconSettingPropertyAttribute(2)]
            public TimeSpan AdvInterval
            {
                get { return mAdvInterval; }
                set
                {
                    Set(ref mAdvInterval, value, toAdvInterval(value));
                    mBeacon.RaisePropertyChanged("BeaconSetting");
                }
            }

            [BeaconSettingPropertyAttribute(3)]
            public byte AdvChannel
            {
                get { return mAdvChannel; }
                set
                {
                    Set(ref mAdvChannel, value, toChannel(value));
                    mBeacon.RaisePropertyChanged("BeaconSetting");
                }
            }

            [BeaconSettingPropertyAttribute(4)]
            public TimeSpan PeriodicTask
            {
                get { return mPeriodicTask; }
                set
                {
                    Set(ref mPeriodicTask, value, toPeriodicTask(value));
                    mBeacon.RaisePropertyChanged("BeaconSetting");
                }
            }

            [BeaconSettingPropertyAttribute(5)]
            public short DataCount
            {
                get { return mDataCount; }
                set
                {
                    Set(ref mDataCount, value, toDataCount(value));
                    mBeacon.RaisePropertyChanged("BeaconSetting");
                }
            }

            #endregion properties
            #region static methods

            /// <summary>
            /// Encodings are two bytes, value first and 0 second; TX power must be 0–10.
            /// </summary>
            public static byte[] toTxPower(byte t_n_Value)
            {
                if (t_n_Value < 0 || t_n_Value > 10)
                {
                    throw new Exception("Incorrect txPower value : " + t_n_Value);
                }

                var t_b_Value = new byte[2];
                t_b_Value[0] = t_n_Value;
                t_b_Value[1] = 0;
                return t_b_Value;
            }
            public static byte fromTxPower(byte t_Byte)
            {
                if (t_Byte < 0 || t_Byte > 10)
                {
                    throw new Exception("Incorrect txPower value : " + t_Byte);
                }

                return t_Byte;
            }

            /// <summary>
            /// Stored in 25 ms units with truncation: 110 ms encodes as 4 and reads back as 100 ms.
            /// The largest storable interval is 255 × 25 = 6375 ms.
            /// </summary>
            public static byte[] toAdvInterval(TimeSpan t_n_Value)
            {
                var t_n_Ms = (int)(t_n_Value.TotalMilliseconds / 25);
                if (t_n_Ms < 0 || t_n_Ms > 255)
                {
                    throw new Exception("Incorrect AdvInterval value : " + t_n_Value);
                }

                var t_b_Value = new byte[2];
                t_b_Value[0] = (byte)(t_n_Ms);
                t_b_Value[1] = 0;
                return t_b_Value;
            }
            public static TimeSpan fromAdvInterval(byte t_Byte)
            {
                return TimeSpan.FromMilliseconds(t_Byte * 25);
            }

            /// <summary>
            /// Whole seconds, 0–65535, high byte first. On a little-endian host BitConverter puts
            /// the low byte first, so the swap yields big-endian: 300 s (0x012C) becomes 01 2C,
            /// which fromPeriodicTask reads back as 256 + 44 = 300.
            /// </summary>
            public static byte[] toPeriodicTask(TimeSpan t_n_Value)
            {
                var t_n_Seconds = (int)(t_n_Value.TotalSeconds);
                if (t_n_Seconds < 0 || t_n_Seconds > 65535)
                {
                    throw new Exception("Incorrect PeriodicTask value : " + t_n_Value);
                }

                var t_b_p = BitConverter.GetBytes((ushort)t_n_Seconds);

                var t_b_Value = new byte[2];
                t_b_Value[0] = t_b_p[1];
                t_b_Value[1] = t_b_p[0];
                return t_b_Value;
            }

            public static TimeSpan fromPeriodicTask(byte[] t_Bytes)
            {
                return TimeSpan.FromSeconds((t_Bytes[0] << 8) + (t_Bytes[1] & 0xFF));
            }

            /// <summary>
            /// Channel 0–6 is stored as 1–7; fromChannel undoes the shift and rejects 0 and
            /// anything above 7.
            /// </summary>
            public static byte[] toChannel(int t_n_Value)
            {
                if (t_n_Value < 0 || t_n_Value > 6)
                {
                    throw new Exception("Incorrect Channel value : " + t_n_Value);
                }

                var t_b_Value = new byte[2];
                t_b_Value[0] = (byte)(t_n_Value + 1);
                t_b_Value[1] = 0;
                return t_b_Value;
            }
            public static byte fromChannel(byte t_Byte)
            {
                if (t_Byte < 1 || t_Byte > 7)
                {
                    throw new Exception("Incorrect Channel value : " + t_Byte);
                }

                return (byte)(t_Byte - 1);
            }

            /// <summary>
            /// Data count is stored in hundreds with truncation: 250 encodes as 2 and reads back as
            /// 200.
            /// </summary>
            public static byte[] toDataCount(short t_n_Value)
            {
                return new byte[] { (byte)(t_n_Value / 100), 0 };
            }
            public static short fromDataCount(byte t_Byte)
            {
                return (short)(t_Byte * 100);
            }

            #endregion static methods
        }

        #endregion Sub
    }
}
