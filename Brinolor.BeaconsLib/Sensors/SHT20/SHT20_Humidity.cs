/*
 * Decodes humidity from a beacon's bytes, where each reading is a big-endian two-byte raw value
 * that GetHumidity turns into percent. ProcessAdvData sets CurrentRead from one pair in an
 * advertisement. ProcessData replaces the whole Readings history from a length-prefixed block and
 * back-dates each entry by the interval it stores in Setting. Each Process method returns the
 * offset just past the bytes it used, so the caller can pass the same buffer on to the next
 * sensor. Readings is a read-only synchronized view over mReadings, so only ProcessData changes
 * its contents.
 */
namespace Brinolor.BeaconsLib.Sensors.SHT20
{
    using System;
    using System.Collections.Generic;

    public class SHT20_Humidity : SensorBaseVM
    {
        private CSetting mSetting;

        /// <summary>
        /// Backing list for the public Readings view; ProcessData replaces its contents on each
        /// call.
        /// </summary>
        private ObservableCollectionEx<CItem> mReadings;
        private const int BytesPerRead = 2;
        public SHT20_Humidity(byte t_ID, CSetting t_Setting) : base(t_ID, en_SensorsTypes.Humidity)
        {
            this.mSetting = t_Setting;
            this.mReadings = new ObservableCollectionEx<CItem>();
            this.Readings = new SynchronizedReadOnlyObservableCollection<CItem>(this.mReadings);
        }

        public override int ProcessAdvData(BrinolorBeaconBase t_Beacon, int t_n_Offset, byte[] t_AdvData)
        {
            // Reads the two bytes at the offset with no length prefix and stamps the value with
            // the current UTC time.
            CurrentRead = new CItem(DateTime.UtcNow, GetHumidity(t_AdvData[t_n_Offset], t_AdvData[t_n_Offset + 1]));
            return (t_n_Offset += 2);
        }

        public override int ProcessData(BrinolorBeaconBase t_Beacon, int t_n_Offset, byte[] t_Data)
        {
            // Clear runs before the try, so if the size check throws the history stays empty;
            // finally restores notifications either way.
            mReadings.SupressNotification = true;
            mReadings.Clear();
            try
            {
                // GetBytesLen takes the offset by ref and gives the payload size; the check below
                // measures from the offset it leaves.
                int n_BytesLen = t_Beacon.GetBytesLen(1, t_Data, ref t_n_Offset);
                if (t_Data.Length - t_n_Offset < n_BytesLen)
                    throw new Exception("Incorrect size of data.");

                // The interval is read as whole seconds from one element of the beacon's scan
                // record.
                Setting.Interval = TimeSpan.FromSeconds(t_Beacon.ScanRecord[17]);
                // Whole pairs only; the odd byte of an odd length is skipped after them, so 5 bytes
                // give 2 readings and the next sensor starts after all 5.
                int n_BytesCount = n_BytesLen / 2;
                List<CItem> _tmpList = new List<CItem>(n_BytesCount);

                DateTime _date = DateTime.UtcNow;
                for (; n_BytesCount > 0; --n_BytesCount)
                {
                    float _f_Humidity = GetHumidity(t_Data[t_n_Offset], t_Data[t_n_Offset + 1]);
                    // The count runs down, so the first pair is the oldest: with 3 pairs and a 60
                    // s interval the dates are now-120 s, now-60 s and now.
                    DateTime _curDate = _date - TimeSpan.FromMilliseconds((n_BytesCount - 1) * Setting.Interval.TotalMilliseconds);
                    _tmpList.Add(new CItem(_curDate, _f_Humidity));
                    t_n_Offset += 2;
                }
                t_n_Offset += n_BytesLen % 2;
                // Items are gathered first and then added in one AddRange while notifications are
                // still suppressed.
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
            // Through IEnumerable covariance the as cast works for CItem or any type CItem derives
            // from or implements; any other T gives null.
            return mReadings as IEnumerable<T>;
        }

        private float GetHumidity(byte t_Byte1, byte t_Byte2)
        {
            // Raw value over 65536, times 125, minus 6: bytes 0x80,0x00 give 32768, so 0.5*125-6 =
            // 56.5; results range from -6 up to just under 119.
            return (float)(((t_Byte1 << 8) + t_Byte2) / Math.Pow(2, 16) * 125 - 6);
        }

        public override int ProcessSetting(BrinolorBeaconBase t_Beacon, int t_n_Offset, byte[] t_Data)
        {
            // Consumes no setting bytes and returns the offset unchanged.
            return t_n_Offset;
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

        public override string ValueUnit
        {
            get
            {
                return "%";
            }
        }

        public class CSetting : BaseViewModel
        {
            private TimeSpan mInterval;

            public TimeSpan Interval
            {
                get { return mInterval; }
                set { base.Set<TimeSpan>(() => this.Interval, ref this.mInterval, value); }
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
    }
}
