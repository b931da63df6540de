/*
 * Decodes temperature from two-byte readings, high byte first, in a beacon's payloads.
 * ProcessAdvData sets CurrentRead from one pair, and ProcessData rebuilds Readings from a counted
 * block, spacing the time stamps by an interval it first stores in Setting. This sensor has no
 * settings block, so ProcessSetting consumes nothing.
 */
using System;
using System.Collections.Generic;

namespace Brinolor.BeaconsLib.Sensors.SHT20
{
    public class SHT20_Temperature : SensorBaseVM
    {
        private const Int32 BytesPerRead = 2;

        public SHT20_Temperature(byte t_ID, CSetting t_Setting)
            : base(t_ID, en_SensorsTypes.Temperature)
        {
            mSetting = t_Setting;
            mReadings = new ObservableCollectionEx<SHT20.SHT20_Temperature.CItem>();
            Readings = new SynchronizedReadOnlyObservableCollection<SHT20_Temperature.CItem>(mReadings);
        }

        public CSetting Setting
        {
            get { return mSetting; }
            set { Set(() => Setting, ref mSetting, value); }
        }
        private CSetting mSetting;

        public override string ValueUnit
        {
            get { return "°C"; }
        }
        private ObservableCollectionEx<SHT20_Temperature.CItem> mReadings;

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
            CurrentRead = new CItem(DateTime.UtcNow, GetTemperature(t_AdvData[t_n_Offset + 0], t_AdvData[t_n_Offset + 1]));
            return t_n_Offset + 2;
        }

        public override int ProcessData(BrinolorBeaconBase t_Beacon, int t_n_Offset, byte[] t_Data)
        {
            // If the size check throws, the list stays cleared and the finally block still turns
            // notifications back on.
            mReadings.SupressNotification = true;
            mReadings.Clear();
            try
            {
                // The count here is in bytes, not readings, which is why it is halved below.
                var l_n_Bytes = t_Beacon.GetBytesLen(1, t_Data, ref t_n_Offset);

                if ((t_Data.Length - t_n_Offset) < l_n_Bytes)
                    throw new Exception("Incorrect size of data.");

                // The interval is read from the beacon's scan record as whole seconds, 0 to 255,
                // and overwrites Setting.Interval on every call; Setting must not be null here.
                Setting.Interval = TimeSpan.FromSeconds(t_Beacon.ScanRecord[17]);

                // Whole pairs only; the odd byte of an odd count is skipped after them, so the next
                // sensor starts right after the counted length.
                var l_n_Count = l_n_Bytes / 2;

                var l_Readings = new List<CItem>(l_n_Count);

                var l_Now = DateTime.UtcNow;

                while (l_n_Count > 0)
                {
                    float l_f_Value = GetTemperature(t_Data[t_n_Offset], t_Data[t_n_Offset + 1]);
                    // With 3 pairs at a 10 s interval the dates are now−20 s, now−10 s and now, so
                    // the last pair is the newest.
                    var l_Date = l_Now - TimeSpan.FromMilliseconds((l_n_Count - 1) * Setting.Interval.TotalMilliseconds);
                    l_Readings.Add(new CItem(l_Date, l_f_Value));
                    t_n_Offset += 2;
                    l_n_Count--;
                }
                t_n_Offset += l_n_Bytes % 2;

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
            // No settings bytes are read for this sensor, so the offset is returned unchanged.
            return t_n_Offset;
        }

        private float GetTemperature(byte t_Byte1, byte t_Byte2)
        {
            // Treats the pair as an unsigned 16-bit value scaled onto −46.85 to about 128.87 °C;
            // 0x66, 0x66 is 26214, which gives about 23.44 °C.
            return (float)((((t_Byte1 << 8) + t_Byte2) / Math.Pow(2, 16)) * 175.72 - 46.85);
        }

        public class CSetting : BaseViewModel
        {
            public TimeSpan Interval
            {
                get { return mInterval; }
                set { Set(() => Interval, ref mInterval, value); }
            }
            private TimeSpan mInterval;
        }
    }
}
