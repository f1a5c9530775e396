/*
 * Holds localization project state, where fields marked ObservableProperty get generated public
 * properties that raise change notifications. Plain auto-properties such as LocalizationVersion,
 * ShowReadMe, PatchLimit and the extension strings notify no bindings when changed.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using IxbeMex.ViewModels;
using System.Collections.Generic;

namespace IxbeMex.Models
{
    public partial class MakeLokalizationModel : ViewModelBase
    {
        /// <summary>
        /// Only replacing the whole list notifies; adding to it does not, since List&lt;T&gt;
        /// raises no change events.
        /// </summary>
        [ObservableProperty]
        private List<Modd_Task> preTasks = new List<Modd_Task>();
        [ObservableProperty]
        private List<Modd_Task> postTasks = new List<Modd_Task>();
        [ObservableProperty]
        private string projectName;
        [ObservableProperty]
        private string zipOutput;
        public string LocalizationVersion { get; set; }
        public bool ShowReadMe { get; set; } = true;
        [ObservableProperty]
        private string gameFolder;

        /// <summary>
        /// Measured in megabytes, per the note, defaulting to 50.
        /// </summary>
        public double PatchLimit { get; set; } = 50; //50 MB
        [ObservableProperty]
        private string readme;
        public string ExtOriginal {  get; set; } = ".orig";
        public string ExtImport {  get; set; } = ".import";
        public string ExPatch {  get; set; } = ".delta";

    }
}
