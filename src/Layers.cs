/// <summary>
/// Keeps each layer's name and its index side by side. The name constants suit name-based lookups
/// such as LayerMask.GetMask in Grabbable, and the index constants compare directly with
/// GameObject.layer, as in the floor check. Each pair must match the project's layer settings,
/// since nothing here ties a name to its number. Layers 0, 1, 2, 4 and 5 are Unity's built-in ones,
/// and Unity allows layers 0 to 31.
/// </summary>
public class Layers
{
    public const string DEFAULT = "Default";
    public const string TRANSPARENT_FX = "TransparentFX";
    public const string IGNORE_RAYCAST = "Ignore Raycast";
    public const string WATER = "Water";
    public const string UI = "UI";
    public const string CAT = "Cat";
    public const string FOREGROUND_DOODAD = "ForegroundDoodad";
    public const string MOVING_OBSTACLE = "MovingObstacle";
    public const string CAT_FOOT = "CatFoot";
    public const string MOVING_OBSTACLE_GROUND = "MovingObstacleGround";
    public const string BACKGROUND_DOODAD = "BackgroundDoodad";
    public const string OBSTACLE = "Obstacle";
    public const string DOG = "Dog";
    public const string DOG_FOOT = "DogFoot";
    public const string WALL = "Wall";
    public const string FOREGROUND_OBSTACLE = "ForegroundObstacle";
    public const string FLOOR = "Floor";
    public const string CEILING = "Ceiling";
    public const string OUT_OF_BOUNDS = "OutOfBounds";
    public const string FISH = "Fish";

    public const int DEFAULT_INT = 0;
    public const int TRANSPARENT_FX_INT = 1;
    public const int IGNORE_RAYCAST_INT = 2;
    public const int WATER_INT = 4;
    public const int UI_INT = 5;
    public const int CAT_INT = 8;
    public const int FOREGROUND_DOODAD_INT = 9;
    public const int MOVING_OBSTACLE_INT = 10;
    public const int CAT_FOOT_INT = 11;
    public const int MOVING_OBSTACLE_GROUND_INT = 12;
    public const int BACKGROUND_DOODAD_INT = 13;
    public const int OBSTACLE_INT = 14;
    public const int DOG_INT = 15;
    public const int DOG_FOOT_INT = 16;
    public const int WALL_INT = 17;
    public const int FOREGROUND_OBSTACLE_INT = 18;
    public const int FLOOR_INT = 19;
    public const int CEILING_INT = 20;
    public const int OUT_OF_BOUNDS_INT = 21;
    public const int FISH_INT = 22;
}
