/*
 * Tracks a warning sensor that carries only a current value. ProcessAdvData reads one byte into
 * CurrentRead, while ProcessData and ProcessSetting consume no bytes and return the offset as
 * given. It keeps no history, so GetReadingsAs throws instead of returning readings. CSetting
 * holds only an identifier, named id when serialized with Newtonsoft.Json.
 */
namespace Brinolor.BeaconsLib.Sensors.Warning
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;

    public class Warning : Brinolor.BeaconsLib.Sensors.SensorBaseVM
    {
        private CSetting mSetting;

        public Warning(byte t_ID, CSetting t_Setting) : base(t_ID, en_SensorsTypes.Warning)
        {
            this.mSetting = t_Setting;
        }

        public override int ProcessAdvData(BrinolorBeaconBase t_Beacon, int t_n_Offset, byte[] t_AdvData)
        {
            // The byte widens to float unchanged, giving 0 to 255, and is dated with the current
            // UTC time.
            this.CurrentRead = new CItem(DateTime.UtcNow, t_AdvData[t_n_Offset]);
            return (t_n_Offset += 1);
        }

        public override int ProcessData(BrinolorBeaconBase t_Beacon, int t_n_Offset, byte[] t_Data)
        {
            // No history block is read, so the offset is returned as given.
            return t_n_Offset;
        }

        public override IEnumerable<T> GetReadingsAs<T>()
        {
            // No readings collection stands behind this sensor, so every call throws.
            throw new NotImplementedException("GetReadingsAs for Warning sensor");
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

        public override int ProcessSetting(BrinolorBeaconBase t_Beacon, int t_n_Offset, byte[] t_Data)
        {
            return t_n_Offset;
        }

        public override string ValueUnit
        {
            get
            {
                return "x";
            }
        }

        public class CItem : Brinolor.BeaconsLib.Sensors.SensorDataBaseVM, Brinolor.BeaconsLib.Sensors.ISensorItem_DateValue
        {
            private float mValue;

            public CItem(DateTime t_Date, float t_f_Value) : base(t_Date)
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
                return (((base.Date.ToString() + " : ") + this.mValue) ?? "");
            }
        }

        public class CSetting
        {
            /// <summary>
            /// Serialized under the JSON name id.
            /// </summary>
            [JsonProperty(PropertyName="id")]
            public string Id { get; set; }
        }
    }
}
