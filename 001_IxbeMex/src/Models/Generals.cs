/*
 * Holds general install settings: a readme-display flag and a game data root path.
 */
namespace IxbeMex.Models
{
    public class Generals
    {
        public bool show_readme_after_install { get; set; }
        public string game_root_data { get; set; }

    }
}
