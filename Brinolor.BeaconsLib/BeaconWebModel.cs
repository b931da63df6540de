/*
 * Carries a beacon record as exchanged in JSON: an id, a name, a version and seven sensor slots
 * numbered 2 to 8, each a pair of an id string and a sensor type. Newtonsoft.Json maps each
 * property to the key named in its JsonProperty attribute. The sensor enums are read through
 * JsonSensorTypeConverter, so a null or unreadable sensor value becomes en_BeaconsSensors.None
 * instead of failing the whole object. ToString builds a short label from the name and the id.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Brinolor.BeaconsLib
{
    public class BeaconWebModel
    {
        /// <summary>
        /// id
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }
        /// <summary>
        /// по дефолту equipmentName
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// по дефолту EquipmentProductionCode
        /// </summary>
        [JsonConverter(typeof(JsonSensorTypeConverter))]
        [JsonProperty(PropertyName = "beaconVersion")]
        public en_BeaconsVersions BeaconVersion { get; set; }

        /// <summary>
        /// Each slot N has a SensorNId string and a SensorN type under separate JSON keys, and
        /// nothing here checks that the two agree or are both present.
        /// </summary>
        [JsonProperty(PropertyName = "sensor2Id")]
        public string Sensor2Id { get; set; }
        /// <summary>
        /// по дефолту prop2
        /// </summary>
        [JsonProperty(PropertyName = "sensor2")]
        [JsonConverter(typeof(JsonSensorTypeConverter))]
        public en_BeaconsSensors Sensor2 { get; set; }

        [JsonProperty(PropertyName = "sensor3Id")]
        public string Sensor3Id { get; set; }
        /// <summary>
        /// по дефолту prop3
        /// </summary>
        [JsonConverter(typeof(JsonSensorTypeConverter))]
        [JsonProperty(PropertyName = "sensor3")]
        public en_BeaconsSensors Sensor3 { get; set; }
        [JsonProperty(PropertyName = "sensor4Id")]
        public string Sensor4Id { get; set; }
        /// <summary>
        /// по дефолту prop4
        /// </summary>
        [JsonProperty(PropertyName = "sensor4")]
        [JsonConverter(typeof(JsonSensorTypeConverter))]
        public en_BeaconsSensors Sensor4 { get; set; }
        /// <summary>
        /// по дефолту prop5
        /// </summary>
        [JsonProperty(PropertyName = "sensor5Id")]
        public string Sensor5Id { get; set; }
        [JsonConverter(typeof(JsonSensorTypeConverter))]
        [JsonProperty(PropertyName = "sensor5")]
        public en_BeaconsSensors Sensor5 { get; set; }
        [JsonProperty(PropertyName = "sensor6Id")]
        public string Sensor6Id { get; set; }
        [JsonProperty(PropertyName = "sensor6")]
        [JsonConverter(typeof(JsonSensorTypeConverter))]
        public en_BeaconsSensors Sensor6 { get; set; }
        /// <summary>
        /// JSON keys come only from the JsonProperty names, so renaming a C# property here leaves
        /// the serialized format unchanged.
        /// </summary>
        [JsonProperty(PropertyName = "sensor7Id")]
        public string Sensor7Id { get; set; }
        [JsonProperty(PropertyName = "sensor7")]
        [JsonConverter(typeof(JsonSensorTypeConverter))]
        public en_BeaconsSensors Sensor7 { get; set; }
        [JsonProperty(PropertyName = "sensor8Id")]
        public string Sensor8Id { get; set; }
        [JsonProperty(PropertyName = "sensor8")]
        [JsonConverter(typeof(JsonSensorTypeConverter))]
        public en_BeaconsSensors Sensor8 { get; set; }

        /// <summary>
        /// Falls back to Id alone when Name is null or empty; with Name "Pump" and Id "17" the
        /// result is "Pump (17)".
        /// </summary>
        public override string ToString()
        {
            return string.IsNullOrEmpty(Name) ? Id :$"{Name} ({Id})";
        }
    }
}
