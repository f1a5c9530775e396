/*
 * Converts InstallType to and from JSON strings for System.Text.Json: reading accepts only string
 * tokens and maps any text Enum.TryParse cannot match to InstallType.unknown, while writing emits
 * the member name.
 */
using IxbeMex.Enums;
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace IxbeMex.Converters
{
    public class InstallTypeConverter : JsonConverter<InstallType>
    {
        public override InstallType Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // Numbers, nulls and other non-string tokens are rejected with an exception, not
            // mapped to unknown.
            if (reader.TokenType != JsonTokenType.String)
            {
                throw new JsonException();
            }

            string value = reader.GetString();
            if (Enum.TryParse(value, out InstallType installType))
            {
                return installType;
            }
            else
            {
                return InstallType.unknown;
            }
        }

        public override void Write(Utf8JsonWriter writer, InstallType value, JsonSerializerOptions options)
        {
            writer.WriteStringValue(value.ToString());
        }
    }
}
