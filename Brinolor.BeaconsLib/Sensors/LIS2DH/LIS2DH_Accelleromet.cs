using System;
using System.Collections.Generic;
using System.Linq;

namespace Brinolor.BeaconsLib.Sensors.LIS2DH
{
    /// <summary>
    /// LIS2DH Accelleromet.
    /// </summary>
    public class LIS2DH_Accelleromet : SensorBaseVM
    {
        private CSetting mSetting = null;
        private CBeaconSetting mBeaconSetting = null;
        private ObservableCollectionEx<CItem> mReadings = null;
        private const Int32 BytesPerRead = 1;

        /// <summary>
        /// Initialize this instance.
        /// </summary>
        /// <param name="t_Setting">T setting.</param>
        public LIS2DH_Accelleromet(byte t_ID, CSetting t_Setting)
            : base(t_ID, en_SensorsTypes.Acceleromet)
        {
            mSetting = t_Setting;
            mReadings = new ObservableCollectionEx<CItem>();
            Readings = new SynchronizedReadOnlyObservableCollection<CItem>(mReadings);
        }

        /// <summary>
        /// Process sensor data in advertising record.
        /// </summary>
        /// <returns>Returns offset of next data in advertising record.</returns>
        public override int ProcessAdvData(BrinolorBeaconBase t_Beacon, Int32 t_n_Offset, Byte[] t_AdvData)
        {
            CurrentRead = new CItem(DateTime.UtcNow, GetValue(t_AdvData[t_n_Offset]));

            return t_n_Offset + 1;
        }

        /// <summary>
        /// Process sensor data in data record.
        /// </summary>
        /// <returns>Returns offset of next data in data record.</returns>
        public override int ProcessData(BrinolorBeaconBase t_Beacon, Int32 t_n_Offset, Byte[] t_Data)
        {
            // Notifications stay off during the refill; the finally block turns them back on even
            // if the size check throws.
            mReadings.SupressNotification = true;
            mReadings.Clear();

            try
            {
                // GetBytesLen reads the reading count and moves t_n_Offset past it, so the size
                // check and loop start at the first reading byte.
                Int32 n_Length = t_Beacon.GetBytesLen(BytesPerRead, t_Data, ref t_n_Offset);

                // Check size
                if (t_Data.Length - t_n_Offset < n_Length)
                {
                    throw new Exception("Incorrect size of data.");
                }

                // Interval comes from BeaconSetting, so ProcessSetting must have run first or this
                // line throws on null.
                TimeSpan interval = BeaconSetting.Interval;
                List<CItem> values = new List<CItem>(n_Length);
                DateTime now = DateTime.UtcNow;

                while (n_Length > 0)
                {
                    Single readingValue = GetValue(t_Data[t_n_Offset]);
                    // Readings are spaced back from the moment of decoding, so the last byte is
                    // now; with 5 readings and a 2 s interval the first is at now-8 s.
                    DateTime readingTime = now - TimeSpan.FromMilliseconds((n_Length - 1) * interval.TotalMilliseconds);

                    // Values are sorted from oldest
                    values.Add(new CItem(readingTime, readingValue));

                    t_n_Offset++;
                    n_Length--;
                }

                mReadings.AddRange(values);
            }
            finally
            {
                mReadings.SupressNotification = false;
            }

            return t_n_Offset;
        }

        /// <summary>
        /// Readings as specific value.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public override IEnumerable<T> GetReadingsAs<T>()
        {
            return mReadings as IEnumerable<T>;
        }

        /// <summary>
        /// Get value from byte.
        /// </summary>
        private static Single GetValue(Byte t_Byte1)
        {
            // One step is 0.1 m/s², so bytes 0..255 cover 0..25.5 m/s²; byte 98 gives 9.8 m/s².
            return t_Byte1 / 10f;
        }

        /// <summary>
        /// Set value to byte.
        /// </summary>
        private static Byte SetValue(Single t_f_Value)
        {
            // The cast truncates and does not clamp, so values above 25.5 or below 0 m/s² do not
            // map back to a valid byte.
            return (Byte)(t_f_Value * 10f);
        }

        /// <summary>
        /// Process sensor setting.
        /// </summary>
        /// <returns>Returns offset of next setting.</returns>
        public override int ProcessSetting(BrinolorBeaconBase t_Beacon, Int32 t_n_Offset, Byte[] t_Data)
        {
            // A new setting object replaces the old one on each call; no bytes are read from
            // t_Data, only the offset moves.
            BeaconSetting = new CBeaconSetting(t_Beacon, ID);

            // Skip calibration because is not supported
            t_n_Offset++;
            t_n_Offset++;

            BeaconSetting.SupressNotification = false;

            // Limits (they are calculated from byte values by converter)
            t_n_Offset = t_n_Offset + 1;

            return t_n_Offset;
        }
        public CSetting Setting
        {
            get { return mSetting; }
            set { Set(() => Setting, ref mSetting, value); }
        }

        public CBeaconSetting BeaconSetting
        {
            get { return mBeaconSetting; }
            set { Set(() => BeaconSetting, ref mBeaconSetting, value); }
        }

        public override string ValueUnit
        {
            get
            {
                return "m/s²";
            }
        }

        /// <summary>
        /// Used for model management of views
        /// </summary>
        public class CSetting : BaseViewModel
        {
        }

        /// <summary>
        /// Beacon setting
        /// </summary>
        public class CBeaconSetting : BeaconModuleSettingBase
        {
            private Single mLimitMin = 0;
            private Single mLimitMax = 0;

            /// <summary>
            /// Initializes a new instance.
            /// </summary>
            public CBeaconSetting(BrinolorBeaconBase t_Beacon, byte t_ID) : base(t_Beacon, t_ID)
            {
                ;
            }

            /// <summary>
            /// Periodic task interval.
            /// </summary>
            [BeaconSettingPropertyAttribute(1)]
            public TimeSpan Interval
            {
                // Interval is stored on the shared beacon setting, so setting it changes the
                // periodic task for the whole beacon.
                get { return (mBeacon.BeaconSetting as global::Brinolor.BeaconsLib.Beacons.BrinolorBeacon_v0.CBeaconSetting).PeriodicTask; }
                set { (mBeacon.BeaconSetting as global::Brinolor.BeaconsLib.Beacons.BrinolorBeacon_v0.CBeaconSetting).PeriodicTask = value; }
            }


            [BeaconSettingPropertyAttribute(2)]
            public Single LimitMin
            {
                get { return mLimitMin; }
                set
                {
                    Set(() => LimitMin, ref mLimitMin, value, toLimit(value));
                }
            }

            [BeaconSettingPropertyAttribute(3)]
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
            [BeaconSettingPropertyAttribute(4)]
            public en_Modes Mode
            {
                get { return en_Modes.NotSet; }
                set { ; }
            }

            private byte[] toLimit(Single t_f_Value)
            {
                // The first byte is always 0; the second holds the limit in tenths of m/s².
                return new byte[2]
                {
                    0,
                    SetValue(t_f_Value)
                };
            }

            public static byte[] toCalibration(Int16 t_n_Value)
            {
                // Accepts -255..255; the sign goes into the first byte and the magnitude into the
                // second, so -7 becomes {1, 7}.
                if (t_n_Value < -255 || t_n_Value > 255)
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
                    return new byte[2]
                    {
                        1,
                        (byte)(t_n_Value*(-1))
                    };
                }
            }

            public static Int16 fromCalibration(Byte t_Byte1, Byte t_Byte2)
            {
                // Only a sign flag of 0 or 1 is accepted; 0 keeps the magnitude positive and 1
                // negates it.
                if (t_Byte1 > 1)
                {
                    throw new Exception("Incorrect Calibration byte1 value : " + t_Byte1);
                }

                return ((Int16)(t_Byte2 * (t_Byte1 == 0 ? 1 : -1)));
            }

            public enum en_Modes
            {
                NotSet = 0,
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
    }
}
