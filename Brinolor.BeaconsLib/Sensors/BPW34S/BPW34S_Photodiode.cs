/*
 * Lux sensor whose raw readings are single bytes mapped to lux by an exponential curve. Advert
 * bytes update CurrentRead one byte at a time. A downloaded block is sized by the beacon's length
 * record and turned into a timestamped series. ProcessSetting must first create the per-sensor
 * settings object whose Interval that series needs. Those nested settings share their interval
 * with the beacon's PeriodicTask and encode lux limits through the inverse curve.
 */
using Brinolor.BeaconsLib.Beacons;
using Brinolor.BeaconsLib.Models;
using Brinolor.BeaconsLib.Sensors;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Brinolor.BeaconsLib.Sensors.BPW34S
{
    public class BPW34S_Photodiode : SensorBaseVM
    {
        #region fields

        private CSetting mSetting;
        private CBeaconSetting mBeaconSetting;
        private ObservableCollectionEx<CItem> mReadings;

        /// <summary>
        /// Passed to GetBytesLen as the record count; each reading is one byte.
        /// </summary>
        private const int BytesPerRead = 1;

        #endregion fields

        #region constructors

        public BPW34S_Photodiode(byte t_ID, CSetting t_Setting) : base(t_ID, en_SensorsTypes.Lux)
        {
            mSetting = t_Setting;
            mReadings = new ObservableCollectionEx<CItem>();

            // Callers see mReadings through this read-only wrapper, and all updates go through
            // mReadings.
            Readings = new SynchronizedReadOnlyObservableCollection<CItem>(mReadings);
        }

        #endregion constructors

        #region methods

        public override int ProcessAdvData(BrinolorBeaconBase t_Beacon, int t_n_Offset, byte[] t_AdvData)
        {
            // The advert carries one raw byte, stamped with the UTC receive time.
            CurrentRead = new CItem(DateTime.UtcNow, GetValue(t_AdvData[t_n_Offset]));

            return t_n_Offset + 1;
        }

        /// <summary>
        /// Replaces the readings with the downloaded block. Notifications are held off while the
        /// list is cleared and refilled, and the finally block turns them back on even if parsing
        /// throws.
        /// </summary>
        public override int ProcessData(BrinolorBeaconBase t_Beacon, int t_n_Offset, byte[] t_Data)
        {
            mReadings.SupressNotification = true;
            mReadings.Clear();

            try
            {
                // GetBytesLen reads the 3-byte length record and leaves t_n_Offset at the first
                // reading; the readings must fit in what remains.
                var t_n_CBytesLen = t_Beacon.GetBytesLen(BytesPerRead, t_Data, ref t_n_Offset);
                if (t_Data.Length - t_n_Offset < t_n_CBytesLen)
                {

                    throw new Exception(string.Format("Incorrect size of data."));
                }
                // Needs BeaconSetting from ProcessSetting; Interval is the beacon's PeriodicTask.
                var BulckInterval = BeaconSetting.Interval;
                var t_Items = new List<CItem>(t_n_CBytesLen);
                
                var t_Now = DateTime.UtcNow;
                
                while (t_n_CBytesLen > 0)
                {
                    var t_f_Value = GetValue(t_Data[t_n_Offset]);

                    // Readings run oldest first and the last is stamped now: 3 bytes at a 60 s
                    // interval get now − 120 s, now − 60 s and now.
                    var t_Date = t_Now - TimeSpan.FromMilliseconds((t_n_CBytesLen - 1) * BulckInterval.TotalMilliseconds);
                    t_Items.Add(new CItem(t_Date, t_f_Value));
                    
                    t_n_Offset += 1;
                    t_n_CBytesLen--;
                }
                mReadings.AddRange(t_Items);
            }
            finally
            {
                mReadings.SupressNotification = false;
            }
            return t_n_Offset;
        }

        /// <summary>
        /// Replaces BeaconSetting with a fresh object for this sensor's ID, then steps over three
        /// bytes of the settings block without reading them and returns the offset past them.
        /// </summary>
        public override int ProcessSetting(BrinolorBeaconBase t_Beacon, int t_n_Offset, byte[] t_Data)
        {
            BeaconSetting = new CBeaconSetting(t_Beacon, ID);

            t_n_Offset++;
            t_n_Offset++;
                        
            BeaconSetting.SupressNotification = false;
            return t_n_Offset+=1;
        }

        /// <summary>
        /// Returns null unless T is CItem or a reference type CItem converts to, through
        /// IEnumerable&lt;T&gt; covariance.
        /// </summary>
        public override IEnumerable<T> GetReadingsAs<T>()
        {
            return mReadings as IEnumerable<T>;
        }

        #endregion methods

        #region properties

        public CSetting Setting
        {
            get { return mSetting; }
            set { Set(ref mSetting, value); }
        }

        public CBeaconSetting BeaconSetting
        {
            get { return mBeaconSetting; }
            set { Set(ref mBeaconSetting, value); }
        }

        public override string ValueUnit
        {
            get { return "lx"; }
        }

        #endregion properties

        #region static methods

        /// <summary>
        /// lux = 13.2 × e^(0.00058 × b) × b: 0 gives 0, 100 gives about 1399, and 255 gives about
        /// 3902.
        /// </summary>
        private static float GetValue(byte t_Byte1)
        {
            var t_f_Byte = (float)t_Byte1;
            return 13.2f * (float)Math.Exp(0.00058f * t_f_Byte) * t_f_Byte;
        }

        /// <summary>
        /// Lux to byte, the inverse of GetValue: the highest byte whose lux does not exceed the
        /// value. Example: 1400 gives 100.
        /// </summary>
        private static byte SetValue(float t_f_Value)
        {
            // Linear search of up to 255 steps; values below GetValue(1), about 13.2, give 0 and
            // values above about 3902 give 255.
            byte t_Byte = 0;
            while (t_Byte < 255 && GetValue((byte)(t_Byte + 1)) <= t_f_Value)
                t_Byte++;
            return t_Byte;
        }

        #endregion static methods

        #region Sub

        #region Item

        public class CItem : SensorDataBaseVM, ISensorItem_DateValue
        {
            #region fields

            private float mValue;

            #endregion fields

            #region constructors

            public CItem(DateTime t_Date, float t_f_Value) : base(t_Date)
            {
                mValue = t_f_Value;
            }

            #endregion constructors

            #region Methods

            public override string ToString()
            {
                return Date.ToString() + " : " + mValue;
            }

            #endregion Methods

            #region properties

            public float Value
            {
                get { return mValue; }
                set { Set(ref mValue, value); }
            }

            #endregion properties
        }

        #endregion Item

        #region Setting

        public class CSetting : BaseViewModel
        {
        }

        #endregion Setting

        #region BeaconSetting

        public class CBeaconSetting : BeaconModuleSettingBase
        {
            #region fields

            private float mLimitMin;
            private float mLimitMax;

            #endregion fields
            #region constructors

            public CBeaconSetting(BrinolorBeaconBase t_Beacon, byte t_ID) : base(t_Beacon, t_ID)
            { }

            #endregion constructors
            #region properties


            /// <summary>
            /// Has no field of its own: it reads and writes the beacon's PeriodicTask, so a write
            /// goes through that setter and its whole-seconds encoding.
            /// </summary>
            [BeaconSettingPropertyAttribute(1)]
            public TimeSpan Interval
            {
                get { return (mBeacon.BeaconSetting as BrinolorBeacon_v0.CBeaconSetting).PeriodicTask; }
                set
                {
                    (mBeacon.BeaconSetting as BrinolorBeacon_v0.CBeaconSetting).PeriodicTask = value;
                }
            }

      
            /// <summary>
            /// Both limits are encoded by toLimit, with the raw byte in second position.
            /// </summary>
            [BeaconSettingPropertyAttribute(2)]
            public float LimitMin
            {
                get { return mLimitMin; }
                set { this.Set(ref mLimitMin, value, toLimit(value)); }
            }
            [BeaconSettingPropertyAttribute(3)]
            public float LimitMax
            {
                get { return mLimitMax; }
                set { this.Set(ref mLimitMax, value, toLimit(value)); }
            }
            [BeaconSettingPropertyAttribute(4)]
            public en_Modes Mode
            {
                get { return en_Modes.NotSet; }
                set
                {
                }
            }

            #endregion properties
            #region enums

            public enum en_Modes { NotSet = 0 }
            #endregion enums

            #region static methods

            /// <summary>
            /// Example: 1400 lx gives {0, 100}.
            /// </summary>
            private byte[] toLimit(float t_f_Value)
            {
                var t_Bytes = new byte[2];

                t_Bytes[0] = 0;

                t_Bytes[1] = SetValue(t_f_Value);
                return t_Bytes;
            }

            #endregion static methods
        }

        #endregion BeaconSetting
        #endregion Sub
    }
}
