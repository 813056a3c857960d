using CalvaLor;

namespace BaaBaaPlane.ResConfig
{
    /// <summary>
    /// The screen panels: bundle and prefab of each.
    /// </summary>
    public static class PanelRepository
    {
        public static readonly PanelDescriptor LogoScreen = new PanelDescriptor("prefab/main", "logo_screen");
        public static readonly PanelDescriptor MainScreen = new PanelDescriptor("prefab/main", "main_screen");
        public static readonly PanelDescriptor GameScreen = new PanelDescriptor("prefab/ui/game_screen", "game_screen");
    }
}
