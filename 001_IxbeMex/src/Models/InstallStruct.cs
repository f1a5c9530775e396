/*
 * Groups general settings, pre-task and post-task lists, and file entries into one object with no
 * behavior of its own.
 */
using System.Collections.Generic;

namespace IxbeMex.Models
{
    public class InstallStruct
    {
        public Generals generals {  get; set; }
        public List<Modd_Task> pre_tasks { get; set; }
        public List<Modd_Task> post_tasks { get; set; }
        public List<Modd_Files> modd_files { get; set; }
    }
}
