/*
 * Decodes a magnetic-field reading sent as one unscaled byte per value. ProcessAdvData sets
 * CurrentRead from one byte, and ProcessData rebuilds the Readings history from a length-prefixed
 * block, dating entries back from now by BeaconSetting.Interval. ProcessSetting creates
 * BeaconSetting and so has to run before ProcessData. The beacon setting exposes the interval
 * through the beacon-wide PeriodicTask, plus two limits that are encoded back into bytes through
 * SetValue.
 */
namespace Brinolor.BeaconsLib.Sensors.SL353
{
    using System;
    using System.Collections.Generic;
    using Brinolor.BeaconsLib.Beacons;

    public class SL353_MagneticField : SensorBaseVM
    {
        private CSetting mSetting;
        /// <summary>
        /// Null until ProcessSetting runs.
        /// </summary>
        private CBeaconSetting mBeaconSetting;

        private ObservableCollectionEx<CItem> mReadings;
        private const int BytesPerRead = 1;

        public SL353_MagneticField(byte t_ID, CSetting t_Setting)
            : base(t_ID, en_SensorsTypes.MagneticField)
        {
            this.mSetting = t_Setting;
            this.mReadings = new ObservableCollectionEx<CItem>();
            this.Readings = new SynchronizedReadOnlyObservableCollection<CItem>(this.mReadings);
        }

        public override int ProcessAdvData(BrinolorBeaconBase t_Beacon, int t_n_Offset, byte[] t_AdvData)
        {
            // Reads one byte with no length prefix and stamps it with the current UTC time.
            this.CurrentRead = new CItem(DateTime.UtcNow, GetValue(t_AdvData[t_n_Offset]));
            return (t_n_Offset += 1);
        }

        public override int ProcessData(BrinolorBeaconBase t_Beacon, int t_n_Offset, byte[] t_Data)
        {
            // The history is emptied before the try, so a failed size check leaves it empty;
            // finally always lifts the suppression.
            mReadings.SupressNotification = true;
            mReadings.Clear();
            try
            {
                // With one byte per reading, the length returned is the number of loop passes; the
                // size check measures from the offset GetBytesLen leaves.
                int n_BytesLen = t_Beacon.GetBytesLen(BytesPerRead, t_Data, ref t_n_Offset);
                if (t_Data.Length - t_n_Offset < n_BytesLen)
                    throw new Exception("Incorrect size of data.");

                // Needs the BeaconSetting that ProcessSetting creates, and needs the beacon's own
                // setting to be a BrinolorBeacon_v0.CBeaconSetting.
                TimeSpan _interval = BeaconSetting.Interval;
                List<CItem> _tmpList = new List<CItem>(n_BytesLen);

                DateTime _date = DateTime.UtcNow;
                for (; n_BytesLen > 0; --n_BytesLen)
                {
                    float _f_Value = GetValue(t_Data[t_n_Offset]);
                    // The first byte is the oldest: 3 bytes at a 5 s interval are dated now-10 s,
                    // now-5 s and now.
                    DateTime _curDate = _date - TimeSpan.FromMilliseconds((n_BytesLen - 1) * _interval.TotalMilliseconds);
                    _tmpList.Add(new CItem(_curDate, _f_Value));
                    ++t_n_Offset;
                }
                mReadings.AddRange(_tmpList);
            }
            finally
            {
                mReadings.SupressNotification = false;
            }
            return t_n_Offset;
        }

        public override IEnumerable<T> GetReadingsAs<T>()
        {
            return mReadings as IEnumerable<T>;
        }

        private static float GetValue(byte t_Byte1)
        {
            // The byte is the value itself, from 0 to 255.
            return t_Byte1;
        }

        private static byte SetValue(float t_f_Value)
        {
            // The cast drops any fraction, so 12.7 becomes 12.
            return (byte)t_f_Value;
        }

        public override int ProcessSetting(BrinolorBeaconBase t_Beacon, int t_n_Offset, byte[] t_Data)
        {
            // Creates the setting object without reading t_Data; the two increments and the += 1
            // move the offset three bytes past its start.
            BeaconSetting = new CBeaconSetting(t_Beacon, this.ID);
            ++t_n_Offset;
            ++t_n_Offset;

            // Set to false once the new object has been assigned.
            BeaconSetting.SupressNotification = false;

            return t_n_Offset += 1;
        }

        public CSetting Setting
        {
            get
            {
                return this.mSetting;
            }
            set
            {
                this.Set<CSetting>(() => this.Setting, ref this.mSetting, value);
            }
        }

        public CBeaconSetting BeaconSetting
        {
            get
            {
                return this.mBeaconSetting;
            }
            set
            {
                this.Set<CBeaconSetting>(() => this.BeaconSetting, ref this.mBeaconSetting, value);
            }
        }

        public override string ValueUnit
        {
            get
            {
                return "x";
            }
        }

        public class CBeaconSetting : BeaconModuleSettingBase
        {
            private float mLimitMin;
            private float mLimitMax;

            public CBeaconSetting(BrinolorBeaconBase t_Beacon, byte t_ID)
                : base(t_Beacon, t_ID)
            {
            }

            [BeaconSettingProperty(1)]
            public TimeSpan Interval
            {
                get { return (mBeacon.BeaconSetting as BrinolorBeacon_v0.CBeaconSetting).PeriodicTask; }
                set { (mBeacon.BeaconSetting as BrinolorBeacon_v0.CBeaconSetting).PeriodicTask = value; }
            }

            [BeaconSettingProperty(2)]
            public float LimitMin
            {
                get { return mLimitMin; }
                // toLimit runs before Set, and its two bytes are passed along with the value;
                // LimitMax below works the same way.
                set { base.Set<float>(() => this.LimitMin, ref this.mLimitMin, value, toLimit(value)); }
            }

            [BeaconSettingProperty(3)]
            public float LimitMax
            {
                get { return mLimitMax; }
                set { base.Set<float>(() => this.LimitMax, ref this.mLimitMax, value, toLimit(value)); }
            }

            [BeaconSettingProperty(4)]
            public en_Modes Mode
            {
                // Always returns NotSet; the setter discards whatever it is given.
                get { return en_Modes.NotSet; }
                set { }
            }

            private byte[] toLimit(float t_f_Value)
            {
                // A fixed zero first byte, then SetValue's byte: 42.9 gives {0x00, 42}.
                return new byte[] { 0x00, SetValue(t_f_Value) };
            }

            public static byte[] toCalibration(short t_n_Value)
            {
                if ((t_n_Value < -255) || (t_n_Value > 255)) throw new Exception("Incorrect Calibration value : " + t_n_Value);
                // A sign byte followed by the magnitude: 15 gives {0x00, 15} and -15 gives {0x01,
                // 15}; values outside -255..255 throw.
                return (t_n_Value >= 0) ? new byte[] { 0x00, (byte)t_n_Value } : new byte[] { 0x01, (byte)(t_n_Value * -1) };
            }

            public static short fromCalibration(byte t_Byte1, byte t_Byte2)
            {
                if (t_Byte1 > 0x01) throw new Exception("Incorrect Calibration byte1 value : " + t_Byte1);
                // Reverses toCalibration; a first byte other than 0x00 or 0x01 throws.
                return (short)(t_Byte2 * ((t_Byte1 == 0x00) ? 1 : -1));
            }

            /// <summary>
            /// NotSet is the only mode.
            /// </summary>
            public enum en_Modes { NotSet = 0 }
        }

        public class CItem : Brinolor.BeaconsLib.Sensors.SensorDataBaseVM, Brinolor.BeaconsLib.Sensors.ISensorItem_DateValue
        {
            private float mValue;

            public CItem(DateTime t_Date, float t_f_Value)
                : base(t_Date)
            {
                this.mValue = t_f_Value;
            }

            public float Value
            {
                get
                {
                    return this.mValue;
                }
                set
                {
                    this.Set<float>(() => this.Value, ref this.mValue, value);
                }
            }

            public override string ToString()
            {
                return (this.Date.ToString() + " : " + mValue);
            }
        }

        public class CSetting : BaseViewModel
        {
        }
    }
}
