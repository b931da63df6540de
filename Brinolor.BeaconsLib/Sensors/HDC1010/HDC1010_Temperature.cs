/*
 * Decodes one-byte temperature samples from a beacon's advertising and data records into
 * timestamped readings, and holds the sensor's beacon-side setting. ProcessAdvData turns a single
 * byte into CurrentRead. ProcessData replaces the whole Readings history with a batch of bytes,
 * and spreads their times back from now by the beacon's periodic interval. ProcessSetting must run
 * before ProcessData, because it creates BeaconSetting, which ProcessData reads for that interval.
 * GetValue and SetValue map between a byte and degrees, and the nested setting class reuses
 * SetValue to encode its limits.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brinolor.BeaconsLib.Sensors.HDC1010
{
    /// <summary>
    /// HDC1010 Temperature.
    /// </summary>
    public class HDC1010_Temperature : SensorBaseVM
    {
        private HDC1010_Temperature_CDBSetting mSetting = null;
        private HDC1010_Temperature.CBeaconSetting mBeaconSetting = null;
        /// <summary>
        /// Private writable list behind Readings; only ProcessData fills it.
        /// </summary>
        private ObservableCollectionEx<CItem> mReadings = null;
        private const Int32 BytesPerRead = 1;

        /// <summary>
        /// Initialize this instance.
        /// </summary>
        /// <param name="t_Setting">T setting.</param>
        public HDC1010_Temperature(byte t_ID, HDC1010_Temperature_CDBSetting t_Setting)
            : base(t_ID, en_SensorsTypes.Temperature)
        {
            mSetting = t_Setting;
            mReadings = new ObservableCollectionEx<CItem>();
            // Consumers get Readings as a wrapper around mReadings rather than the list itself, so
            // only this class changes its contents.
            Readings = new SynchronizedReadOnlyObservableCollection<HDC1010_Temperature.CItem>(mReadings);
        }

        /// <summary>
        /// Process sensor data in advertising record.
        /// </summary>
        /// <returns>Returns offset of next data in advertising record.</returns>
        public override int ProcessAdvData(BrinolorBeaconBase t_Beacon, Int32 t_n_Offset, Byte[] t_AdvData)
        {
            // Only the byte at the offset is read, so the next sensor's data begins one byte
            // later.
            CurrentRead = new CItem(DateTime.UtcNow, GetValue(t_AdvData[t_n_Offset]));

            return t_n_Offset + 1;
        }

        /// <summary>
        /// Process sensor data in data record.
        /// </summary>
        /// <returns>Returns offset of next data in data record.</returns>
        public override int ProcessData(BrinolorBeaconBase t_Beacon, Int32 t_n_Offset, Byte[] t_Data)
        {
            // Old readings are cleared before parsing starts, so if parsing throws, the list is
            // left empty rather than holding the previous batch.
            mReadings.SupressNotification = true;
            mReadings.Clear();

            try
            {
                // GetBytesLen returns the sample count and moves t_n_Offset by ref, so the size
                // check below measures the bytes that follow it.
                Int32 n_Length = t_Beacon.GetBytesLen(BytesPerRead, t_Data, ref t_n_Offset);

                // Check size
                if (t_Data.Length - t_n_Offset < n_Length)
                {
                    throw new Exception("Incorrect size of data.");
                }

                // Throws a NullReferenceException if ProcessSetting has not yet assigned
                // BeaconSetting.
                TimeSpan interval = BeaconSetting.Interval;
                List<CItem> values = new List<CItem>(n_Length);
                DateTime now = DateTime.UtcNow;

                while (n_Length > 0)
                {
                    Single readingValue = GetValue(t_Data[t_n_Offset]);
                    // The last byte is stamped now and each earlier byte a further interval back;
                    // with 3 bytes and a 60 s interval the times are now-120 s, now-60 s and now.
                    DateTime readingTime = now - TimeSpan.FromMilliseconds((n_Length - 1) * interval.TotalMilliseconds);

                    // Values are sorted from oldest
                    values.Add(new CItem(readingTime, readingValue));

                    t_n_Offset++;
                    n_Length--;
                }

                // All items are added in one call while notification is suppressed.
                mReadings.AddRange(values);
            }
            finally
            {
                // This sits in finally so that an exception from the size check or the parsing
                // does not leave suppression switched on.
                mReadings.SupressNotification = false;
            }

            // Points just past the last sample byte.
            return t_n_Offset;
        }

        /// <summary>
        /// Readings as specific value.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public override IEnumerable<T> GetReadingsAs<T>()
        {
            // The as cast gives null when IEnumerable<CItem> cannot be viewed as IEnumerable<T>,
            // for example when T is a type that CItem neither derives from nor implements.
            return mReadings as IEnumerable<T>;
        }

        /// <summary>
        /// Process sensor setting.
        /// </summary>
        /// <returns>Returns offset of next setting.</returns>
        public override int ProcessSetting(BrinolorBeaconBase t_Beacon, Int32 t_n_Offset, Byte[] t_Data)
        {
            // The ++ inside the initializer makes calibration come from bytes t_n_Offset and
            // t_n_Offset+1; the whole method returns t_n_Offset+4, so from offset 10 it reads
            // bytes 10 and 11 and returns 14.
            BeaconSetting = new CBeaconSetting(t_Beacon, ID)
            {
                // Calibration
                Calibration = CBeaconSetting.fromCalibration(t_Data[t_n_Offset], t_Data[++t_n_Offset])
            };
            t_n_Offset++;
            t_n_Offset++;

            BeaconSetting.SupressNotification = false;

            // Limits (they are calculated from byte values by converter)
            t_n_Offset = t_n_Offset + 1;

            return t_n_Offset;
        }

        /// <summary>
        /// Get value from byte.
        /// </summary>
        private static Single GetValue(Byte t_Byte1)
        {
            // Steps of 0.3125 °C starting at -19.6875: byte 0 gives -19.6875, byte 100 gives
            // 11.5625 and byte 255 gives 60.
            return t_Byte1 * 0.3125f - 19.6875f;
        }

        /// <summary>
        /// Set value to byte.
        /// </summary>
        private static Byte SetValue(Single t_f_Value)
        {
            // Inverse of GetValue; the cast drops the fraction, so 11.7 becomes 100.44, then 100,
            // which reads back as 11.5625.
            return (Byte)((t_f_Value + 19.6875f) / 0.3125f);
        }

        public HDC1010_Temperature_CDBSetting Setting
        {
            get { return mSetting; }
            set { Set(() => Setting, ref mSetting, value); }
        }

        public HDC1010_Temperature.CBeaconSetting BeaconSetting
        {
            get { return mBeaconSetting; }
            set { Set(() => BeaconSetting, ref mBeaconSetting, value); }
        }

        public override string ValueUnit
        {
            get
            {
                return "°C";
            }
        }

        /// <summary>
        /// POCO Class.
        /// Reading item contains Date and Value
        /// </summary>
        public class CItem : SensorDataBaseVM, ISensorItem_DateValue
        {
            private Single mValue;

            /// <summary>
            /// Initializes a new instance
            /// </summary>
            public CItem(DateTime t_Date, Single t_f_Value)
                : base(t_Date)
            {
                // Set by constructor because of iOS
                mValue = t_f_Value;
            }

            /// <summary>
            /// To string.
            /// </summary>
            public override string ToString()
            {
                return Date.ToString() + " : " + mValue;
            }

            /// <summary>
            /// Value.
            /// </summary>
            public Single Value
            {
                get { return mValue; }
                set { Set(() => Value, ref mValue, value); }
            }
        }

        /// <summary>
        /// Beacon setting
        /// </summary>
        public class CBeaconSetting : BeaconModuleSettingBase
        {
            /// <summary>
            /// Held in decoded form; toCalibration produces the two-byte form when the value is
            /// set.
            /// </summary>
            private short mCalibration = 0;
            private Single mLimitMin = 0;
            private Single mLimitMax = 0;

            /// <summary>
            /// Initializes a new instance.
            /// </summary>
            public CBeaconSetting(BrinolorBeaconBase t_Beacon, byte t_ID) : base(t_Beacon, t_ID)
            {
                ;
            }

            [BeaconSettingPropertyAttribute(1)]
            public Int16 Calibration
            {
                get { return mCalibration; }
                set
                {
                    // toCalibration runs as an argument before Set is called, so an out-of-range
                    // value throws before the field changes.
                    Set(() => Calibration, ref mCalibration, value, toCalibration(value));
                }
            }

            /// <summary>
            /// Periodic task interval.
            /// </summary>
            [BeaconSettingPropertyAttribute(2)]
            public TimeSpan Interval
            {
                // Reads PeriodicTask from the owning beacon's setting, so the interval is held by
                // the beacon and not by this sensor; setting it here changes it there.
                get { return (mBeacon.BeaconSetting as global::Brinolor.BeaconsLib.Beacons.BrinolorBeacon_v0.CBeaconSetting).PeriodicTask; }
                set { (mBeacon.BeaconSetting as global::Brinolor.BeaconsLib.Beacons.BrinolorBeacon_v0.CBeaconSetting).PeriodicTask = value; }
            }

            [BeaconSettingPropertyAttribute(3)]
            public Single LimitMin
            {
                get { return mLimitMin; }
                set
                {
                    // Encoded as {0, SetValue(value)}, so a limit of 11.5625 goes out as {0, 100}.
                    Set(() => LimitMin, ref mLimitMin, value, toLimit(value));
                }
            }

            [BeaconSettingPropertyAttribute(4)]
            public Single LimitMax
            {
                get { return mLimitMax; }
                set
                {
                    Set(() => LimitMax, ref mLimitMax, value, toLimit(value));
                }
            }

            /// <summary>
            /// All values are stored with 2 byte to prevent endianing differences.
            /// THIS IS NOT LIMI VALUE MIN MAX FLAG, BUT LIMIT MIN MAX BYTE!
            /// </summary>
            [BeaconSettingPropertyAttribute(5)]
            public en_Modes Mode
            {
                // Always reports NotSet, and the setter discards whatever it is given.
                get { return en_Modes.NotSet; }
                set { ; }
            }

            private byte[] toLimit(Single t_f_Value)
            {
                return new byte[2]
                {
                    0,
                    SetValue(t_f_Value)
                };
            }

            public static byte[] toCalibration(Int16 t_n_Value)
            {
                // Magnitude is limited to 16, which fits in the single magnitude byte below.
                if (t_n_Value < -16 || t_n_Value > 16)
                {
                    throw new Exception("Incorrect Calibration value : " + t_n_Value);
                }

                if (t_n_Value >= 0)
                {
                    return new byte[2]
                    {
                        0,
                        (byte)t_n_Value
                    };
                }
                else
                {
                    // Negative values send a sign byte of 1 followed by the absolute value, so -5
                    // becomes {1, 5}.
                    return new byte[2]
                    {
                        1,
                        (byte)(t_n_Value*(-1))
                    };
                }
            }

            public static Int16 fromCalibration(Byte t_Byte1, Byte t_Byte2)
            {
                // The first byte is a sign flag, and only 0 or 1 is accepted.
                if (t_Byte1 > 1)
                {
                    throw new Exception("Incorrect Calibration byte1 value : " + t_Byte1);
                }

                // (1, 5) decodes to -5 and (0, 5) to 5, which reverses toCalibration.
                return ((Int16)(t_Byte2 * (t_Byte1 == 0 ? 1 : -1)));
            }

            public enum en_Modes
            {
                NotSet = 0,
            }
        }
    }

    /// <summary>
    /// Database stored setting.
    /// </summary>
    public class HDC1010_Temperature_CDBSetting
    {
        /// <summary>
        /// Newtonsoft.Json serializes this property under the JSON key "id".
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }
    }
}
