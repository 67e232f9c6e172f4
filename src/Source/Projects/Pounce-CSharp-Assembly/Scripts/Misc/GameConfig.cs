/*
 * A ScriptableObject asset, created from the asset menu, holding game-wide settings: victory
 * limits, debug and menu flags, cat prefabs, and per-player colours and flags. Other scripts index
 * playerColors and playerVictoryFlags by player number. It also holds vibration multipliers, each
 * keyed by controller style.
 */
using InControl;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ControllerVibrationMultiplier
{
    public InputDeviceStyle deviceStyle;
    public float vibrationMultiplier = 1;
}

[CreateAssetMenu]
public class GameConfig : ScriptableObject
{
    [Header("Editor Only Game Settings")]
    public bool force4Players;

    [Header("Game Victory Conditions: 0 is unlimited")]
    public int scoreForVictory;
    public int numRoundsToPlay;


    [Header("Game Settings")]
    public bool showNetworkingDebugInfo;

    public bool customControllerMode;

    public bool enableQuitButton;

    public List<Cat> catPrefabs;

    public List<Color> playerColors;

    public List<Sprite> playerVictoryFlags;

    public SoundPlayer roundVictorySoundPlayer;

    public List<CustomControllerButtons> customControllerButtons;

    /// <summary>
    /// PlayerInput takes the first entry whose deviceStyle matches its device; a style with no
    /// entry keeps a multiplier of 1.
    /// </summary>
    public List<ControllerVibrationMultiplier> vibrationMultipliers;
}
