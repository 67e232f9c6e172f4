// Where the options menu is opened from, deciding which buttons it keeps and whether it pauses the game
public enum OptionsMenuContext
{
    /// <summary>
    /// Unity serializes enums by value, so reordering these changes saved fields.
    /// </summary>
    InMainMenu,
    InLocalGame,
    InOnlineGame
}
