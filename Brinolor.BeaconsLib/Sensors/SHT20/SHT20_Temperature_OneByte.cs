/*
 * Decodes temperature sent as one byte per reading, in steps of 0.3125 °C from −19.6875 to 60 °C.
 * ProcessAdvData sets CurrentRead from a single byte, and ProcessData rebuilds Readings from a
 * counted block whose time stamps are spaced by BeaconSetting.Interval. ProcessSetting must run
 * before ProcessData, because it is the only place BeaconSetting is created. CBeaconSetting
 * converts calibration to and from a sign byte and a magnitude byte.
 */
using Brinolor.BeaconsLib.Beacons;
using System;
using System.Collections.Generic;

namespace Brinolor.BeaconsLib.Sensors.SHT20
{
    public class SHT20_Temperature_OneByte : SensorBaseVM
    {

        private const Int32 BytesPerRead = 1;

        public SHT20_Temperature_OneByte(byte t_ID, CSetting t_Setting)
            : base(t_ID, en_SensorsTypes.Temperature)
        {
            mSetting = t_Setting;
            mReadings = new ObservableCollectionEx<SHT20.SHT20_Temperature_OneByte.CItem>();
            Readings = new SynchronizedReadOnlyObservableCollection<SHT20_Temperature_OneByte.CItem>(mReadings);
        }


        public CSetting Setting
        {
            get { return mSetting; }
            set { Set(() => Setting, ref mSetting, value); }
        }
        private CSetting mSetting;

        public CBeaconSetting BeaconSetting
        {
            get { return mBeaconSetting; }
            set { Set(() => BeaconSetting, ref mBeaconSetting, value); }
        }
        private CBeaconSetting mBeaconSetting;

        public override string ValueUnit
        {
            get { return "°C"; }
        }

        private ObservableCollectionEx<SHT20_Temperature_OneByte.CItem> mReadings;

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
            // One byte is consumed, so the returned offset is the start plus one.
            CurrentRead = new CItem(DateTime.UtcNow, GetTemperature(t_AdvData[t_n_Offset]));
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

                // Throws a NullReferenceException if ProcessSetting has not yet set BeaconSetting.
                var l_Interval = BeaconSetting.Interval;

                var l_Readings = new List<CItem>(l_n_Bytes);

                var l_Now = DateTime.UtcNow;

                while (l_n_Bytes > 0)
                {
                    float l_f_Value = GetTemperature(t_Data[t_n_Offset]);
                    // The last byte gets now and each earlier one is one interval older: 2 bytes
                    // at a 30 s interval give now−30 s and now.
                    var l_Date = l_Now - TimeSpan.FromMilliseconds((l_n_Bytes - 1) * l_Interval.TotalMilliseconds);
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

        public override IEnumerable<T> GetReadingsAs<T>()
        {
            return mReadings as IEnumerable<T>;
        }

        public override int ProcessSetting(BrinolorBeaconBase t_Beacon, int t_n_Offset, byte[] t_Data)
        {
            // The first byte is read before ++ moves the offset, since C# evaluates arguments left
            // to right.
            BeaconSetting = new CBeaconSetting(t_Beacon, ID) { Calibration = CBeaconSetting.fromCalibration(t_Data[t_n_Offset], t_Data[++t_n_Offset]) };
            t_n_Offset += 2;

            BeaconSetting.SupressNotification = false;

            // The method returns four bytes past its start, though only the first two feed
            // Calibration.
            return ++t_n_Offset;
        }


        private float GetTemperature(byte t_Byte1)
        {
            // 0 gives −19.6875 °C, 128 gives 20.3125 °C and 255 gives 60 °C.
            return (t_Byte1 * 0.3125f) - 19.6875f;
        }

        /// <summary>
        /// Holds no members; it only gives the constructor's setting argument a type.
        /// </summary>
        public class CSetting : BaseViewModel { }

        public class CBeaconSetting : BeaconModuleSettingBase
        {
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

            [BeaconSettingProperty(2)]
            public TimeSpan Interval
            {
                // The interval is stored on the beacon-wide setting, not on this sensor. If that
                // setting is not a BrinolorBeacon_v0.CBeaconSetting, the cast gives null and this
                // line throws.
                get { return (mBeacon.BeaconSetting as BrinolorBeacon_v0.CBeaconSetting).PeriodicTask; }
                set { (mBeacon.BeaconSetting as BrinolorBeacon_v0.CBeaconSetting).PeriodicTask = value; }
            }


            public static Byte[] toCalibration(Int16 t_n_Value)
            {
                // Only −16 to 16 is accepted, far less than the magnitude byte could carry; e.g.
                // −5 becomes {1, 5} and 16 becomes {0, 16}.
                if (t_n_Value < -16 || t_n_Value > 16)
                    throw new Exception("Incorrect Calibration value : " + t_n_Value);
                if (t_n_Value >= 0)
                    return new Byte[] { 0, (Byte)t_n_Value };
                return new Byte[] { 1, (Byte)(t_n_Value * -1) };
            }
            public static Int16 fromCalibration(Byte t_Byte1, Byte t_Byte2)
            {
                // A sign byte of 0 keeps the magnitude, 1 negates it, and anything else throws;
                // {1, 16} gives −16.
                if (t_Byte1 > 1)
                    throw new Exception("Incorrect Calibration byte1 value : " + t_Byte1);
                return (Int16)(t_Byte2 * (t_Byte1 == 0 ? 1 : -1));
            }
        }
    }
}
