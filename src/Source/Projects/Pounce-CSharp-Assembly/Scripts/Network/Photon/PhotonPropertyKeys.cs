using UnityEngine;

public static class PhotonPropertyKeys
{
    // Custom event code to indicate the game is ending....
    public const byte EndRoundEventCode = 1;

    /// <summary>
    /// A PlayerPrefs key, not a Photon property.
    /// </summary>
    public static string NetworkRegionPlayerPrefsKey = "NetworkRegion";

    /// <summary>
    /// These strings are matched across clients, so every client must use the same value for each
    /// key.
    /// </summary>
    public static string NUM_ROUNDS_PLAYED = "NumRoundsPlayed"; // Counts the amount of rounds played. Property won't reset between rounds...
    public static string LUCKY_FISH_ROUND_NUMBER = "LuckyFishRoundNumber"; // The round where the lucky fish is spawned. A Room property...
    public static string LAST_LEVEL_NAME = "LastLevelName"; // The scene name of the last level loaded. Property won't reset between rounds..
    public static string PLAYER_SCORE = "PlayerScore"; // Win tracker for room. Property won't reset between rounds
    public static string IS_PLAYER_READY = "IsPlayerReady"; // Ready flag to players can agree to start the game
    public static string PLAYER_STARTING_CAT_INDEX = "PlayerStartingCatIndex"; // The index of the cat prefab the player has starting with. Applied when check in the waiting room
    public static string PLAYER_CURRENT_CAT_INDEX = "PlayerCurrentCatIndex"; // The index of the cat prefab the player is currently using in the victory rounds

    public static string HAS_PLAYER_WON_LUCKY_FISH = "HasPlayerWonLuckyFish";

    public static string CAN_PLAYER_COUNTDOWN = "CanPlayerCountdown"; // Flag set by master client when at least 2 players are ready
}
