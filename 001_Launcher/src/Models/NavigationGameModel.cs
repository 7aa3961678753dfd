/*
 * Holds one settable hover flag for each of five navigation buttons.
 */
namespace Launcher.Models
{
    public class NavigationGameModel
    {
        public bool DiscordButtonHovered { get; set; }
        public bool NewsButtonHovered { get; set; }
        public bool ShopButtonHovered { get; set; }
        public bool ReportBugButtonHovered { get; set; }
        public bool SettingsButtonHovered { get; set; }
    }
}
