/*
 * Describes one task: priority, command, source, target, extra and comment. TaskEditorViewModel
 * renumbers priority to match list position.
 */
using IxbeMex.Converters;
using IxbeMex.Enums;
using System.Text.Json.Serialization;

namespace IxbeMex.Models
{
    public class Modd_Task
    {
        public int priority { get; set; }
        /// <summary>
        /// TaskTypeConverter decides command's JSON form.
        /// </summary>
        [JsonConverter(typeof(TaskTypeConverter))]
        public TaskType command { get; set; }
        public string source {  get; set; }
        public string target { get; set; }
        public string extra { get; set; }
        public string comment { get; set; }
    }
}
