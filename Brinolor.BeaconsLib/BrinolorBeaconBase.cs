/*
 * Abstract model of one beacon that holds its identity, connection state, battery figures, device
 * info and last advertisement, and raises change notifications through Set. An advertisement goes
 * through UpdateAdv: the beacon fields are read first, then each sensor reads its own part in turn
 * and returns the offset where the next part starts. Full data reads in UpdateSensorsData chain
 * through the sensors the same way and then call OnAllDataReaded. Pending setting changes are kept
 * one per module and property pair. Equality and hashing depend only on the address string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using Brinolor.Common;
using Brinolor.BeaconsLib.NativeInterfaces;
using Brinolor.BeaconsLib.Models;
using Brinolor.BeaconsLib.Sensors;

namespace Brinolor.BeaconsLib
{
    /// <summary>
    /// Subclasses provide the connection and download operations, the parsing of settings and the
    /// battery-time calculation. This base class handles the shared advertisement fields and the
    /// bookkeeping.
    /// </summary>
    public abstract class BrinolorBeaconBase : BaseViewModel
    {

        BeaconModuleSettingBase mBeaconSetting;
        en_ConnectionState mConnectionState;
        string mName;
        float mBatteryLvl;
        /// <summary>
        /// Recomputed through GetBatteryRemine whenever a BeaconSetting property change is raised.
        /// </summary>
        TimeSpan mBatteryRemine;
        float mBatteryCapacity;
        string mMacAddress;

        string mHardwareRevision;
        string mModelNumber;
        string mSerialNumber;
        string mFirmwareRevision;
        string mSoftwareRevision;
        string mErrorCode;
        byte[] mScanRecord;
        int mRSSI;
        DateTime mDiscoveryTime;
        protected BrinolorBeaconsManager mManager;

        protected abstract TimeSpan GetBatteryRemine();
        /// <summary>
        /// The offset is passed by ref, so an implementation can move the caller's read position
        /// forward.
        /// </summary>
        public abstract int GetBytesLen(int t_n_MpCount, byte[] t_Bytes, ref int t_n_Offset);
        public abstract int ProcessSetting(byte[] t_Buffer, int t_n_Offset);
        public abstract void OnAllDataReaded();

        public abstract void Connect();
        public abstract void Disconnect();
        public abstract void DownloadData();
        public abstract void DownloadSetting();
        public abstract void DownloadDeviceSystemInfo();
        public abstract void ApplyPendingSettings();

        /// <summary>
        /// The order of t_Sensors sets the order in which the sensors read advertisement and data
        /// bytes, so it must match the device's byte layout.
        /// </summary>
        public BrinolorBeaconBase(String t_lp_Address, SensorBaseVM[] t_Sensors, BrinolorBeaconsManager t_Manager)
        {
            mMacAddress = t_lp_Address;
            mManager = t_Manager;

            ObservableCollectionEx<SensorBaseVM> l_tmpCol = new ObservableCollectionEx<SensorBaseVM>();
            l_tmpCol.AddRange(t_Sensors);
            Sensors = new SynchronizedReadOnlyObservableCollection<SensorBaseVM>(l_tmpCol);
            mPendingSettings = new ObservableCollectionEx<ChangeSettingVM>();
            PendingSettings = new SynchronizedReadOnlyObservableCollection<ChangeSettingVM>(mPendingSettings);

                            
            mConnectionState = en_ConnectionState.Disconnected;
            BatteryRemine = TimeSpan.FromMilliseconds(0);

            // Subscribing to its own event keeps BatteryRemine in line with each new
            // BeaconSetting.
            this.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(BrinolorBeaconVM_PropertyChanged);                                                

        }

        /// <summary>
        /// With Name "Probe" and address X this returns "Probe ( X )". With a null or empty name it
        /// returns only X.
        /// </summary>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(mName))
            {
                return mMacAddress;
            }
            else
            {
                return mName + " ( " + mMacAddress + " )";
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == this)
            {
                return true;
            }
            if ((obj == null) || (!(obj is BrinolorBeaconBase)))
            {
                return false;
            }

            // The comparison is ordinal and case-sensitive, so the same address written in
            // different letter case counts as a different beacon.
            return string.Equals(((BrinolorBeaconBase)obj).mMacAddress, mMacAddress, StringComparison.Ordinal);
        }

        public override int GetHashCode()
        {
            // This throws if the address is null. It matches Equals because both use only
            // mMacAddress.
            return mMacAddress.GetHashCode();
        }

        public virtual void UpdateAdv(byte[] t_ScanRecord)
        {
            ScanRecord = t_ScanRecord;

            // The beacon's own fields start at byte index 7 of the scan record.
            int l_n_Offset = UpdateBeaconAdv(t_ScanRecord, 7);

            UpdateSensorsAdv(t_ScanRecord, l_n_Offset);
        }

        /// <summary>
        /// Starting at 7, the battery level is read from byte 7, the software revision from byte 8
        /// and the error code from byte 9, and the method returns 10. A record shorter than offset
        /// + 3 throws IndexOutOfRangeException.
        /// </summary>
        public virtual int UpdateBeaconAdv(byte[] t_ScanRecord, int t_n_Offset)
        {
            // The raw byte, from 0 to 255, is stored as the float level without scaling.
            BatteryLvl = t_ScanRecord[t_n_Offset];
            SoftwareRevision = t_ScanRecord[++t_n_Offset].ToString();
            ErrorCode = t_ScanRecord[++t_n_Offset].ToString();

            return ++t_n_Offset;
        }

        public virtual void UpdateSensorsAdv(byte[] t_ScanRecord, int t_n_Offset)
        {
            foreach (SensorBaseVM l_Sensor in Sensors)
            {
                // Each sensor returns the offset just past the bytes it read, and that offset
                // becomes the next sensor's starting point.
                t_n_Offset = l_Sensor.ProcessAdvData(this, t_n_Offset, t_ScanRecord);
            }
        }

        public virtual void UpdateSensorsData(byte[] t_Buffer, int offset)
        {
            foreach (SensorBaseVM l_Sensor in Sensors)
            {
                offset = l_Sensor.ProcessData(this, offset, t_Buffer);
            }
            // Called only after every sensor has read its part of the buffer.
            this.OnAllDataReaded();
        }

        public void AddPendingSetting(ChangeSettingVM t_Change)
        {
            // ToArray collects the matches before anything is removed, so the collection is not
            // changed while the query is still enumerating it.
            ChangeSettingVM[] l_Changes = mPendingSettings.Where(q => (q.ModuleID == t_Change.ModuleID) && (q.PropertyID == t_Change.PropertyID)).ToArray();
            // The removals and the add happen with SupressNotification set. One PendingSettings
            // change is raised afterwards.
            mPendingSettings.SupressNotification = true;
            foreach(ChangeSettingVM l_Change in l_Changes)
            {
                mPendingSettings.Remove(l_Change);
            }
            mPendingSettings.Add(t_Change);
            mPendingSettings.SupressNotification = false;
            RaisePropertyChanged("PendingSettings");
        }

        public void RemovePendingSetting(ChangeSettingVM t_Change)
        {
            // The PendingSettings change is raised whether or not the item was found.
            mPendingSettings.Remove(t_Change);
            RaisePropertyChanged("PendingSettings");
        }


        void BrinolorBeaconVM_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(BeaconSetting))
            {
                BatteryRemine = GetBatteryRemine();
            }
        }


        public BeaconModuleSettingBase BeaconSetting { get { return mBeaconSetting; } protected set { Set(() => BeaconSetting, ref mBeaconSetting, value); } }

        public SynchronizedReadOnlyObservableCollection<SensorBaseVM> Sensors { get; private set; }
        public SynchronizedReadOnlyObservableCollection<ChangeSettingVM> PendingSettings { get; private set; }
        /// <summary>
        /// Private writable store. PendingSettings gives outside code a read-only view of it, so
        /// changes go only through AddPendingSetting and RemovePendingSetting.
        /// </summary>
        ObservableCollectionEx<ChangeSettingVM> mPendingSettings { get; set; }
        public en_ConnectionState ConnectionState { get { return mConnectionState; } set { Set(() => ConnectionState, ref mConnectionState, value); } }

        public String Name { get { return mName; } set { Set(() => Name, ref mName, value); } }
        /// <summary>
        /// Set only from UpdateBeaconAdv.
        /// </summary>
        public float BatteryLvl { get { return mBatteryLvl; } private set { Set<float>(() => BatteryLvl, ref mBatteryLvl, value); } }
        public TimeSpan BatteryRemine { get { return mBatteryRemine; } protected set { Set(() => BatteryRemine, ref mBatteryRemine, value); } }
        public float BatteryCapacity { get { return mBatteryCapacity; } set { Set(() => BatteryCapacity, ref mBatteryCapacity, value); } }
        /// <summary>
        /// Equals and GetHashCode use this address, so it must not change while the beacon is held
        /// in a hash-based collection.
        /// </summary>
        public string MacAddress { get { return mMacAddress; } private set { Set(() => MacAddress, ref mMacAddress, value); } }

        public string HardwareRevision { get { return mHardwareRevision; } set { Set(() => HardwareRevision, ref mHardwareRevision, value); } }
        public string ModelNumber { get { return mModelNumber; } set { Set(() => ModelNumber, ref mModelNumber, value); } }
        public string SerialNumber { get { return mSerialNumber; } set { Set(() => SerialNumber, ref mSerialNumber, value); } }
        public string FirmwareRevision { get { return mFirmwareRevision; } set { Set(() => FirmwareRevision, ref mFirmwareRevision, value); } }
        public string SoftwareRevision { get { return mSoftwareRevision; } private set { Set(() => SoftwareRevision, ref mSoftwareRevision, value); } }
        public string ErrorCode { get { return mErrorCode; } private set { Set(() => ErrorCode, ref mErrorCode, value); } }
        public byte[] ScanRecord { get { return mScanRecord; } protected set { Set(() => ScanRecord, ref mScanRecord, value); } }

        public int RSSI { get { return mRSSI; } set { Set(() => RSSI, ref mRSSI, value); } }
        public DateTime DiscoveryTime { get { return mDiscoveryTime; } set { Set(() => DiscoveryTime, ref mDiscoveryTime, value); } }
    }
}
