/*
 * Builds a beacon view model for an address by asking the derived class for its stored model
 * through GetWebModel, then turning that model's seven sensor slots (2 through 8) into sensor
 * objects. Empty slots are dropped, and the remaining sensors go into a version-0 beacon with
 * fixed trigger IDs and characteristic UUIDs. The caller gets null when the address is unknown and
 * also when anything fails, including an unsupported version.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Brinolor.BeaconsLib;
using Brinolor.BeaconsLib.Models.ViewModels;
using System.Linq;
using Serilog;
using Brinolor.BeaconsLib.Sensors;
using Brinolor.BeaconsLib.Sensors.HDC1010;
using Brinolor.BeaconsLib.Sensors.BPW34S;
using Brinolor.BeaconsLib.Sensors.LIS2DH;
using Brinolor.BeaconsLib.Sensors.LPS22HB;
using Brinolor.BeaconsLib.Sensors.SL353;

namespace Brinolor.BeaconsLib.Common {
    public abstract class DBBeaconsBase : IBrinolorBeaconFactory {
        public abstract Task<BeaconWebModel> GetWebModel(string t_lp_Address);
        public abstract Task<T> GetSensorSetting<T>(string t_lp_SensorId);

        public virtual async Task<BrinolorBeaconBase> CreateBeacon(string t_lp_Address , BrinolorBeaconsManager t_Manager) {
            // The address is uppercased so that the lookup key and the beacon's address match
            // whatever case the caller used. This line sits outside the try, so a null address
            // throws to the caller instead of being logged.
            t_lp_Address = t_lp_Address.ToUpper();

            try {
            var Model = await GetWebModel(t_lp_Address);
            // A null model means the address has no entry, and the beacon is skipped.
            if(Model == null) {
                Log.Information("Beacon {MacAddress} ignored" , t_lp_Address);
                return null;
            }
            Log.Information("Beacon {MacAddress} accepted" , t_lp_Address);
                // Slots are awaited one after another in order 2 to 8, and each slot number
                // becomes that sensor's id. Null entries are filtered out later, so a model using
                // only slots 2 and 5 yields two sensors that keep ids 2 and 5.
                var sensors = new List<SensorBaseVM>() {
                        await GetSensor(Model.Sensor2 , Model.Sensor2Id , 2) ,
                        await GetSensor(Model.Sensor3 , Model.Sensor3Id , 3) ,
                        await GetSensor(Model.Sensor4 , Model.Sensor4Id , 4) ,
                        await GetSensor(Model.Sensor5 , Model.Sensor5Id , 5) ,
                        await GetSensor(Model.Sensor6 , Model.Sensor6Id , 6) ,
                        await GetSensor(Model.Sensor7 , Model.Sensor7Id , 7) ,
                        await GetSensor(Model.Sensor8 , Model.Sensor8Id , 8) };

            Log.Verbose("Beeacon {mac} created with sensors : {sensors}" , t_lp_Address , sensors.Where(q => q != null).Select(q => q.GetType().Name).ToArray());

            if(Model.BeaconVersion == en_BeaconsVersions.Version0) {
                return new BrinolorBeacon_v0_VM(t_lp_Address , sensors.Where(q => q != null).ToArray() , t_Manager) {
                    Name = Model.Name ,

                    DownloadData_SettingsTriggerID = 1 ,
                    DownloadData_SensorsTriggerID = 2 ,

                    UUID_DataReceiver_Channel = "0000023D-0000-1000-8000-00805F9B34FB" ,
                    UUID_SettingWriter = "0000022D-0000-1000-8000-00805F9B34FB" ,
                    UUID_DataReceiver_Control = "0000021D-0000-1000-8000-00805F9B34FB" ,
                };
            }

                // Any version other than Version0 lands here. Because the throw is inside the try,
                // the catch below turns it into a logged null.
                throw new NotSupportedException("Beacon version : " + Model.BeaconVersion);
           }catch (Exception ex) {
                // Every exception is caught here, so callers see the same null as for an ignored
                // beacon.
                Log.Fatal(ex , "Beacon {MacAddress}" , t_lp_Address);
                return null;
            }
        }
        /// <summary>
        /// Maps one slot's sensor type to a new sensor object with a freshly constructed default
        /// setting. None gives null, and a type missing from the switch throws
        /// NotSupportedException, which CreateBeacon catches.
        /// </summary>
        private async Task<SensorBaseVM> GetSensor(en_BeaconsSensors t_lp_SensorType , string t_lp_SensorId , byte t_Id) {
            if(t_lp_SensorType == en_BeaconsSensors.None) return null;

            switch(t_lp_SensorType) {
                case en_BeaconsSensors.HDC1010_Temperature: return new HDC1010_Temperature(t_Id , new HDC1010_Temperature_CDBSetting());
                case en_BeaconsSensors.HDC1010_Humidity: return new HDC1010_Humidity(t_Id , new HDC1010_Humidity_CDBSetting());
                case en_BeaconsSensors.BPW34S_Photodiode: return new BPW34S_Photodiode(t_Id , new BPW34S_Photodiode.CSetting());
                case en_BeaconsSensors.LIS2DH_Accelleromet: return new LIS2DH_Accelleromet(t_Id , new LIS2DH_Accelleromet.CSetting());
                case en_BeaconsSensors.LPS22HB_Pressure: return new LPS22HB_Pressure(t_Id , new LPS22HB_Pressure.CSetting());
                case en_BeaconsSensors.SL353_MagneticField: return new SL353_MagneticField(t_Id , new SL353_MagneticField.CSetting());
                case en_BeaconsSensors.Warning: return new Sensors.Warning.Warning(t_Id , new Sensors.Warning.Warning.CSetting());
            }

            throw new NotSupportedException(t_lp_SensorType.ToString());
        }
    }
}
