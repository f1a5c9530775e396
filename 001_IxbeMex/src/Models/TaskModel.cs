/*
 * Simple holder for an id, name and description, all set through the constructor and left mutable.
 */
namespace IxbeMex.Models
{
    public class TaskModel
    {
        public TaskModel(int id, string name, string description)
        {
            Id = id;
            Name = name;
            Description = description;
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
