/// <summary>
/// Holds Unity tag names as constants, and each one must match a tag defined in the project.
/// </summary>
public class Tags
{
    public const string UNTAGGED = "Untagged";
    public const string RESPAWN = "Respawn";
    public const string FINISH = "Finish";
    public const string EDITOR_ONLY = "EditorOnly";
    public const string MAIN_CAMERA = "MainCamera";
    public const string PLAYER = "Player";
    public const string GAME_CONTROLLER = "GameController";
    public const string PLAYER_COLOR_SPRITE = "PlayerColorSprite";
}
