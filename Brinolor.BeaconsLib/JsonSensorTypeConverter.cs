/*
 * Reads sensor enums the way StringEnumConverter does, but turns a JSON null, or any value the
 * base cannot parse, into en_BeaconsSensors.None, logging each parse failure with the raw value.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Serilog;
using System;

namespace Brinolor.BeaconsLib
{
    public class JsonSensorTypeConverter : StringEnumConverter
    {
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A null token returns None without reaching the base converter or the log.
            if (reader.TokenType == JsonToken.Null)
                return en_BeaconsSensors.None;
            try
            {
                return base.ReadJson(reader, objectType, existingValue, serializer);
            }
            catch (Exception e)
            {
                Log.Error(e, "Error interpreting sensor value {enum_value}", reader.Value);
                return en_BeaconsSensors.None;
            }
        }
    }
}
