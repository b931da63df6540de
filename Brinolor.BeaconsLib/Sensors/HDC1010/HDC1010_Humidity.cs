/*
 * Decodes humidity from a beacon's byte payloads, one byte per reading scaled to 0–100 %.
 * ProcessAdvData turns a single advertised byte into CurrentRead, while ProcessData rebuilds the
 * Readings history from a counted block and stamps each reading backwards from now. ProcessSetting
 * creates BeaconSetting, whose Interval sets the spacing of those stamps, so it has to run before
 * ProcessData. The nested CBeaconSetting converts calibration and limit values to and from the
 * two-byte forms sent to and from the beacon.
 */
using Newtonsoft.Json;
using Brinolor.BeaconsLib.Beacons;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brinolor.BeaconsLib.Sensors.HDC1010
{
    public class HDC1010_Humidity : SensorBaseVM
    {
        private const Int32 BytesPerRead = 1;

        public HDC1010_Humidity(byte t_ID, HDC1010_Humidity_CDBSetting t_Setting)
            : base(t_ID, en_SensorsTypes.Humidity)
        {
            mSetting = t_Setting;
            mReadings = new ObservableCollectionEx<HDC1010_Humidity.CItem>();
            Readings = new SynchronizedReadOnlyObservableCollection<HDC1010_Humidity.CItem>(mReadings);
         }

        public HDC1010_Humidity_CDBSetting Setting
        {
            get { return mSetting; }
            set { Set(() => Setting, ref mSetting, value); }
        }
        private HDC1010_Humidity_CDBSetting mSetting;

        public CBeaconSetting BeaconSetting
        {
            get { return mBeaconSetting; }
            set { Set(() => BeaconSetting, ref mBeaconSetting, value); }
        }
        private CBeaconSetting mBeaconSetting;

        public override string ValueUnit
        {
            get { return "%"; }
        }
        private ObservableCollectionEx<HDC1010_Humidity.CItem> mReadings;

        public class CItem : SensorDataBaseVM, ISensorItem_DateValue
        {

            public CItem(DateTime t_Date, float t_f_Value)
                : base(t_Date)
            {
                mValue = t_f_Value;
            }

            public float Value
            {
                get { return mValue; }
                set { Set(() => Value, ref mValue, value); }
            }
            private float mValue;

            public override string ToString()
            {
                return Date.ToString() + " : " + mValue;
            }

        }

        public override int ProcessAdvData(BrinolorBeaconBase t_Beacon, int t_n_Offset, byte[] t_AdvData)
        {
            // One byte is consumed, so the returned offset points just past it and parsing
            // continues from there.
            CurrentRead = new CItem(DateTime.UtcNow, GetValue(t_AdvData[t_n_Offset]));
            return t_n_Offset + 1;
        }

        public override int ProcessData(BrinolorBeaconBase t_Beacon, int t_n_Offset, byte[] t_Data)
        {
            // The list is cleared before the size check, so rejected data leaves it empty; the
            // finally block turns notifications back on either way.
            mReadings.SupressNotification = true;
            mReadings.Clear();
            try
            {
                // t_n_Offset is passed by ref, so after this call it marks the first reading byte.
                var l_n_Bytes = t_Beacon.GetBytesLen(BytesPerRead, t_Data, ref t_n_Offset);

                if ((t_Data.Length - t_n_Offset) < l_n_Bytes)
                    throw new Exception("Incorrect size of data.");

                // BeaconSetting is only created by ProcessSetting; if that has not run yet, this
                // line throws a NullReferenceException.
                var l_Interval = BeaconSetting.Interval;

                var l_Readings = new List<CItem>(l_n_Bytes);

                var l_Now = DateTime.UtcNow;

                while (l_n_Bytes > 0)
                {
                    float l_f_Value = GetValue(t_Data[t_n_Offset]);
                    // The last byte gets now and each earlier one is one interval older: 3 bytes
                    // at a 60 s interval give now−120 s, now−60 s and now.
                    var l_Date = l_Now - TimeSpan.FromMilliseconds((l_n_Bytes - 1) * l_Interval.TotalMilliseconds);
                    // A zero right after a value above 90 is replaced by that previous value, so
                    // 95.3 then 0 is stored as 95.3, 95.3; a zero after a lower value is kept.
                    if (l_Readings.Count > 0 && l_Readings.Last().Value > 90 && l_f_Value == 0)
                    {
                        l_f_Value = l_Readings.Last().Value;
                    }

                    l_Readings.Add(new CItem(l_Date, l_f_Value));
                    t_n_Offset++;
                    l_n_Bytes--;
                }

                mReadings.AddRange(l_Readings);
            }
            finally
            {
                mReadings.SupressNotification = false;
            }
            return t_n_Offset;
        }

        public override int ProcessSetting(BrinolorBeaconBase t_Beacon, int t_n_Offset, byte[] t_Data)
        {
            // C# evaluates arguments left to right, so the first byte is read at the start offset
            // before ++ moves to the second.
            BeaconSetting = new CBeaconSetting(t_Beacon, ID) { Calibration = CBeaconSetting.fromCalibration(t_Data[t_n_Offset], t_Data[++t_n_Offset]) };
            t_n_Offset += 2;

            BeaconSetting.SupressNotification = false;

            // Together with the += 2 above, the method returns four bytes past where it started,
            // though only the first two are decoded here.
            return ++t_n_Offset;
        }

        public override IEnumerable<T> GetReadingsAs<T>()
        {
            return mReadings as IEnumerable<T>;
        }

        private static float GetValue(byte t_Byte1)
        {
            // Maps 0–255 linearly onto 0–100 %: 128 gives about 50.2 and 255 gives 100.
            return (t_Byte1 / 255f) * 100;
        }
        private static byte SetValue(float t_f_Value)
        {
            // Inverse of GetValue; the cast truncates, so 50 % gives 127.5, stored as 127, which
            // reads back as about 49.8.
            return (byte)((t_f_Value / 100f) * 255f);
        }

        public class CBeaconSetting : BeaconModuleSettingBase
        {
            
            public enum en_Modes
            {
                NotSet
            }


            public CBeaconSetting(BrinolorBeaconBase t_Beacon, Byte t_ID)
                : base(t_Beacon, t_ID)
            {
            }

            [BeaconSettingProperty(1)]
            public Int16 Calibration
            {
                get { return mCalibration; }
                set { Set(() => Calibration, ref mCalibration, value, toCalibration(value)); }
            }
            private Int16 mCalibration;

            /// <summary>
            /// Has no field of its own: both accessors go to the beacon-wide PeriodicTask, so
            /// setting it here changes the spacing ProcessData uses for time stamps.
            /// </summary>
            [BeaconSettingProperty(2)]
            public TimeSpan Interval
            {
                get { return (mBeacon.BeaconSetting as BrinolorBeacon_v0.CBeaconSetting).PeriodicTask; }
                set {
                    (mBeacon.BeaconSetting as BrinolorBeacon_v0.CBeaconSetting).PeriodicTask = value; }
            }


            [BeaconSettingProperty(3)]
            public float LimitMin
            {
                get { return mLimitMin; }
                set { Set(() => LimitMin, ref mLimitMin, value, toLimit(value)); }
            }
            private float mLimitMin;

            [BeaconSettingProperty(4)]
            public float LimitMax
            {
                get { return mLimitMax; }
                set { Set(() => LimitMax, ref mLimitMax, value, toLimit(value)); }
            }
            private float mLimitMax;

            [BeaconSettingProperty(5)]
            public en_Modes Mode
            {
                get { return en_Modes.NotSet; }
                set { }
            }

            private Byte[] toLimit(float t_f_Value)
            {
                // Limits are sent as a zero byte followed by the percentage scaled by SetValue;
                // e.g. 80 % gives {0, 204}.
                return new Byte[] { 0, HDC1010_Humidity.SetValue(t_f_Value) };
            }

            public static Byte[] toCalibration(Int16 t_n_Value)
            {
                // Calibration is a sign byte (0 positive, 1 negative) plus a magnitude byte, so
                // only −255 to 255 fits; −10 becomes {1, 10} and 200 becomes {0, 200}.
                if (t_n_Value < -255 || t_n_Value > 255)
                    throw new Exception("Incorrect Calibration value : " + t_n_Value);
                if (t_n_Value >= 0)
                    return new Byte[] { 0, (Byte)t_n_Value };
                return new Byte[] { 1, (Byte)(t_n_Value * -1) };
            }
            public static Int16 fromCalibration(Byte t_Byte1, Byte t_Byte2)
            {
                if (t_Byte1 > 1)
                    throw new Exception("Incorrect Calibration byte1 value : " + t_Byte1);
                // Reverses toCalibration: {1, 10} gives −10 and {0, 10} gives 10; a sign byte
                // above 1 throws.
                return (Int16)(t_Byte2 * (t_Byte1 == 0 ? 1 : -1));
            }
        }
    }

    public class HDC1010_Humidity_CDBSetting
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }
    }
}
