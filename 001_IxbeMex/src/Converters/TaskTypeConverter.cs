/*
 * Converts TaskType to and from JSON strings: string tokens are parsed with Enum.TryParse,
 * unmatched text falls back to TaskType.unknown, and values are written back as member names so
 * the output reads in again.
 */
using IxbeMex.Enums;
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace IxbeMex.Converters
{
    public class TaskTypeConverter : JsonConverter<TaskType>
    {
        public override TaskType Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType != JsonTokenType.String)
            {
                throw new JsonException();
            }

            string value = reader.GetString();
            // Matching is case-sensitive, so a name that differs only in letter case becomes
            // unknown.
            if (Enum.TryParse(value, out TaskType taskType))
            {
                return taskType;
            }
            else
            {
                return TaskType.unknown;
            }
        }

        public override void Write(Utf8JsonWriter writer, TaskType value, JsonSerializerOptions options)
        {
            writer.WriteStringValue(value.ToString());
        }
    }
}
