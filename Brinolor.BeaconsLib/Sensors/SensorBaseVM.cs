/*
 * Abstract base for one sensor of a beacon, holding a fixed ID and sensor type, a readings
 * collection filled by subclasses, and a CurrentRead that notifies on change. Subclasses supply
 * the parsing of advertisement, data and setting bytes and the unit for values.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Brinolor.BeaconsLib.Sensors
{
    public abstract class SensorBaseVM : BaseViewModel
    {
        public byte ID { get; private set; }
        public ICollection Readings { get; protected set; }

        public SensorBaseVM(byte t_ID, en_SensorsTypes t_Type)
        {
            ID = t_ID;
            Type = t_Type;
        }
        public SensorDataBaseVM CurrentRead { get { return mCurrentRead; } set { Set(() => CurrentRead, ref mCurrentRead, value); } }
        public en_SensorsTypes Type { get; private set; }
        SensorDataBaseVM mCurrentRead;
        /// <summary>
        /// Each parser receives the beacon and reads its buffer starting at t_n_Offset; the meaning
        /// of the int result is defined by the subclass.
        /// </summary>
        public abstract int ProcessAdvData(BrinolorBeaconBase t_Beacon, int t_n_Offset, byte[] t_AdvData);
        public abstract int ProcessData(BrinolorBeaconBase t_Beacon, int t_n_Offset, byte[] t_Data);
        public abstract int ProcessSetting(BrinolorBeaconBase t_Beacon, int t_n_Offset, byte[] t_Data);
        public abstract IEnumerable<T> GetReadingsAs<T>();
        public abstract string ValueUnit { get; }
    }
}
