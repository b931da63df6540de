/*
 * Decodes humidity sent as one byte per reading, scaled by 0.39 in GetHumidity. ProcessAdvData
 * fills CurrentRead from one byte, and ProcessData rebuilds the Readings history from a
 * length-prefixed block, back-dating entries by BeaconSetting.Interval. ProcessSetting must run
 * before ProcessData, because it creates the BeaconSetting that ProcessData reads. The interval
 * lives on the beacon's own setting, while Calibration is decoded here from a sign byte and a
 * magnitude byte.
 */
namespace Brinolor.BeaconsLib.Sensors.SHT20
{
    using System;
    using System.Collections.Generic;
    using Brinolor.BeaconsLib.Beacons;

    public class SHT20_Humidity_OneByte : SensorBaseVM
    {
        private CSetting mSetting;
        /// <summary>
        /// Null until ProcessSetting runs.
        /// </summary>
        private CBeaconSetting mBeaconSetting;

        private ObservableCollectionEx<CItem> mReadings;
        private const int BytesPerRead = 1;

        public SHT20_Humidity_OneByte(byte t_ID, CSetting t_Setting)
            : base(t_ID, en_SensorsTypes.Humidity)
        {
            this.mSetting = t_Setting;
            this.mReadings = new ObservableCollectionEx<CItem>();
            this.Readings = new SynchronizedReadOnlyObservableCollection<CItem>(this.mReadings);
        }

        public override int ProcessAdvData(BrinolorBeaconBase t_Beacon, int t_n_Offset, byte[] t_AdvData)
        {
            // Reads one byte with no length prefix and stamps it with the current UTC time.
            CurrentRead = new CItem(DateTime.UtcNow, GetHumidity(t_AdvData[t_n_Offset]));
            return t_n_Offset += 1;
        }

        public override int ProcessData(BrinolorBeaconBase t_Beacon, int t_n_Offset, byte[] t_Data)
        {
            // The history is emptied before the try, so a failed size check leaves it empty;
            // finally always lifts the suppression.
            mReadings.SupressNotification = true;
            mReadings.Clear();
            try
            {
                // With one byte per reading, the length returned is also the number of readings
                // the loop counts down.
                int n_BytesLen = t_Beacon.GetBytesLen(BytesPerRead, t_Data, ref t_n_Offset);
                if (t_Data.Length - t_n_Offset < n_BytesLen)
                    throw new Exception("Incorrect size of data.");

                // BeaconSetting is null until ProcessSetting runs, so this line needs that call to
                // have happened first.
                TimeSpan _interval = BeaconSetting.Interval;
                List<CItem> _tmpList = new List<CItem>(n_BytesLen);

                DateTime _date = DateTime.UtcNow;
                for (; n_BytesLen > 0; --n_BytesLen)
                {
                    float _f_Humidity = GetHumidity(t_Data[t_n_Offset]);
                    // The first byte is the oldest: 4 bytes at a 10 s interval are dated now-30 s,
                    // now-20 s, now-10 s and now.
                    DateTime _curDate = _date - TimeSpan.FromMilliseconds((n_BytesLen - 1) * _interval.TotalMilliseconds);
                    _tmpList.Add(new CItem(_curDate, _f_Humidity));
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

        private float GetHumidity(byte t_Byte1)
        {
            // Linear scale: 200 gives 78.0, and 255, the top value, gives 99.45.
            return t_Byte1 * 0.39f;
        }

        public override int ProcessSetting(BrinolorBeaconBase t_Beacon, int t_n_Offset, byte[] t_Data)
        {
            // Calibration comes from the byte at the offset and the next one, and the
            // pre-increment moves the offset by one; the two increments and the final += 1 then
            // return four past the starting offset, though only the first two bytes are decoded.
            BeaconSetting = new CBeaconSetting(t_Beacon, this.ID)
            {
                Calibration = CBeaconSetting.fromCalibration(t_Data[t_n_Offset], t_Data[++t_n_Offset])
            };
            ++t_n_Offset;
            ++t_n_Offset;

            // Set to false only after the object initializer has assigned Calibration.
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
                return "%";
            }
        }

        /// <summary>
        /// Module settings held for one beacon; Calibration is stored here, while Interval has no
        /// field of its own.
        /// </summary>
        public class CBeaconSetting : BeaconModuleSettingBase
        {
            private short mCalibration;

            public CBeaconSetting(BrinolorBeaconBase t_Beacon, byte t_ID)
                : base(t_Beacon, t_ID)
            {
            }

            [BeaconSettingProperty(1)]
            public short Calibration
            {
                get { return mCalibration; }
                // toCalibration runs before Set, so a value outside -255..255 throws and nothing
                // is stored; the encoded bytes are passed to Set along with the value.
                set { base.Set<short>(() => this.Calibration, ref this.mCalibration, value, toCalibration(value)); }
            }

            [BeaconSettingProperty(2)]
            public TimeSpan Interval
            {
                // Reads the beacon's PeriodicTask; the beacon's BeaconSetting must be a
                // BrinolorBeacon_v0.CBeaconSetting, because the as cast yields null otherwise.
                get { return (mBeacon.BeaconSetting as BrinolorBeacon_v0.CBeaconSetting).PeriodicTask; }
                set { (mBeacon.BeaconSetting as BrinolorBeacon_v0.CBeaconSetting).PeriodicTask = value; }
            }

            public static byte[] toCalibration(short t_n_Value)
            {
                if ((t_n_Value < -255) || (t_n_Value > 255)) throw new Exception("Incorrect Calibration value : " + t_n_Value);
                // A sign byte followed by the magnitude: 200 gives {0x00, 200}, and -37 gives
                // {0x01, 37}.
                return (t_n_Value >= 0) ? new byte[] { 0x00, (byte)t_n_Value } : new byte[] { 0x01, (byte)(t_n_Value * -1) };
            }

            public static short fromCalibration(byte t_Byte1, byte t_Byte2)
            {
                if (t_Byte1 > 0x01) throw new Exception("Incorrect Calibration byte1 value : " + t_Byte1);
                // Reverses toCalibration: {0x01, 37} gives -37, {0x01, 0} gives 0, and a first
                // byte above 0x01 throws.
                return (short)(t_Byte2 * ((t_Byte1 == 0x00) ? 1 : -1));
            }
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

        /// <summary>
        /// Has no members; it only fills the constructor's setting argument.
        /// </summary>
        public class CSetting : BaseViewModel
        {
        }
    }
}
