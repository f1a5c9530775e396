/*
 * Describes one file entry: priority, name, MD5 hashes before and after modification, install
 * type, and an optional flag.
 */
using IxbeMex.Converters;
using IxbeMex.Enums;
using System.Text.Json.Serialization;

namespace IxbeMex.Models
{
    public class Modd_Files
    {
        public int priority {  get; set; }
        public string name { get; set; }
        public string originalMD5 { get; set; }
        public string modedMD5 { get; set; }
        /// <summary>
        /// InstallTypeConverter decides installType's JSON form instead of the default enum
        /// handling.
        /// </summary>
        [JsonConverter(typeof(InstallTypeConverter))]
        public InstallType installType { get; set; }
        public bool optional { get; set; }
    }
}
