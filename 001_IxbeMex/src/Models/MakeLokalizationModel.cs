using IxbeMex.ViewModels;
using System.Collections.Generic;

namespace IxbeMex.Models
{
    public class MakeLokalizationModel : ViewModelBase
    {
        public List<Modd_Task> PreTasks { get; set; } = new List<Modd_Task>();
        public List<Modd_Task> PostTasks { get; set; } = new List<Modd_Task>();
        public string ProjectName { get; set; }
        public string ZipOutput { get; set; }
        public string LocalizationVersion { get; set; }
        public bool ShowReadMe { get; set; } = true;
        public string GameFolder { get; set; }

        public double PatchLimit { get; set; } = 50; //50 MB
        public string Readme {  get; set; }
        public string ExtOriginal {  get; set; } = ".orig";
        public string ExtImport {  get; set; } = ".import";
        public string ExPatch {  get; set; } = ".delta";

    }
}
