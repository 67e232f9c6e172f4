/*
 * Holds session state that outlives scene loads: the local players, the lazily loaded GameConfig
 * and the level groups used for random level choice. Round count, last level name and lucky fish
 * round live in Photon room custom properties, while each online player's score, readiness, cat
 * indexes and flags live in Photon player custom properties, wrapped by the typed getters and
 * setters below. Offline scoring reads LocalPlayer.playerStats instead, so most scoring queries
 * branch on PhotonNetwork.OfflineMode. Room property writes take effect only on the master client,
 * and scene loads go through LoadScene so online play uses PhotonNetwork.LoadLevel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using InControl;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;

public class GameManager : MonoBehaviour
{
    public bool repeatCurrentLevel;
    public List<LocalPlayer> localPlayers;
    public static float defaultFixedDeltaTime = 0.01f;


    private GameConfig gameConfig;
    /// <summary>
    /// Each inner list is one base level scene plus its underscore variants; built on first use by
    /// SetupLevelGroups and then kept.
    /// </summary>
    private List<List<string>> levelGroups;
    [HideInInspector]
    public bool isNetworkDebugInfoToggled;

    private static GameManager instance;
    /// <summary>
    /// Creates the manager on first access on a new GameObject marked DontDestroyOnLoad, so the
    /// same instance and its localPlayers survive scene changes; AddComponent runs Awake at once,
    /// so localPlayers is non-null when the getter returns.
    /// </summary>
    public static GameManager Instance
    {
        get
        {
            if(instance == null)
            {
                GameObject go = new GameObject("_GameManager");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<GameManager>();
            }
            return instance;
        }
    }
    /// <summary>
    /// Loaded from a Resources asset named GameConfig and cached; the cast yields null if the asset
    /// is missing or of another type, and the next access then tries loading again.
    /// </summary>
    public GameConfig GameConfig
    {
        get
        {
            if(gameConfig == null)
            {
                gameConfig = Resources.Load("GameConfig") as GameConfig;
            }
            return gameConfig;
        }
    }
    public int NumLocalPlayers
    {
        get
        {
            return localPlayers == null ? 0 : localPlayers.Count;
        }
    }


    /// <summary>
    /// Keeps a list assigned in the Inspector and only creates an empty one when none exists.
    /// </summary>
    private void Awake()
    {
        if(localPlayers == null)
        {
            localPlayers = new List<LocalPlayer>();
        }
    }

    private void Update()
    {
        // If we're not in the editor, make the cusor invisible
        if(!Application.isEditor)
        {
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
        }

        // Toggling Photon Network debug info using TAB key
        if(Input.GetKeyDown(KeyCode.Tab))
        {
            isNetworkDebugInfoToggled = !isNetworkDebugInfoToggled;
        }

        // Toggling game audio mute using Control-M
        if(Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.M))
        {
            MusicPlayer.ToggleMute();
        }
    }

    /// <summary>
    /// Searches by playerNumber, not by list index; returns null when no player has that number,
    /// which DoesLocalPlayerExist relies on.
    /// </summary>
    public LocalPlayer GetLocalPlayerByPlayerNumber(int playerNumber)
    {
        for(int i = 0; i < localPlayers.Count; i++)
        {
            if(localPlayers[i].playerNumber == playerNumber)
                return localPlayers[i];
        }
        return null;
    }

    public bool AreAllPlayersReadyToStart()
    {
        // A lone player never counts as ready, so starting needs at least two local players, all
        // flagged isReadyToStart.
        if(localPlayers.Count < 2)
            return false;

        for(int i = 0; i < localPlayers.Count; i++)
        {
            if(!localPlayers[i].isReadyToStart)
                return false;
        }
        return true;
    }

    public bool DoesLocalPlayerExist(int playerNumber)
    {
        return GetLocalPlayerByPlayerNumber(playerNumber) != null;
    }

    /// <summary>
    /// Picks a group uniformly, then a level within it, so every group is equally likely however
    /// many variants it has. The last level is read from room properties, and the choice is written
    /// back through SetLastLevelName, which only takes effect on the master client.
    /// </summary>
    public string GetRandomLevel()
    {
        string lastLevelName = GetLastLevelName();
        if(levelGroups == null || levelGroups.Count == 0)
        {
            SetupLevelGroups();
        }

        // Make a copy of the levelGroups, so we don't mess with the original list
        List<List<string>> levelGroupsCopy = new List<List<string>>(levelGroups);

        // If we've got the name of the last level, remove it from the copy
        if(!string.IsNullOrEmpty(lastLevelName))
        {
            // Walking backwards keeps indexes valid during RemoveAt. Groups containing the last
            // level are dropped while more than one group is left; e.g. with groups [A], [B, B_2],
            // [C] and last level B_2, the copy becomes [A], [C], so neither B nor its variant can
            // come next.
            for(int i = levelGroupsCopy.Count-1; i >= 0; i--)
            {
                if(levelGroupsCopy[i].Count > 0)
                {
                    if(levelGroupsCopy[i].Contains(lastLevelName) && levelGroupsCopy.Count > 1)// If we find our lastLevelName, remove it from this copy (unless it is the only group)
                    {
                        levelGroupsCopy.RemoveAt(i);
                    }
                }
            }
        }

        // Choose a random level from our selection
        List<string> randomLevelGroup = levelGroupsCopy[UnityEngine.Random.Range(0, levelGroupsCopy.Count)];
        // Random.Range with int arguments excludes the upper bound, so both indexes run from 0 to
        // Count-1.
        string randomLevelName = randomLevelGroup[UnityEngine.Random.Range(0, randomLevelGroup.Count)];
        SetLastLevelName(randomLevelName);
        Debug.Log("GetRandomLevel() chose level name: "+randomLevelName);

        return randomLevelName;
    }
    /// <summary>
    /// Builds levelGroups from build-settings scenes whose path contains "Levels/". A name without
    /// an underscore starts its own group; a name with one joins the group keyed by the text before
    /// its first underscore, e.g. Dock and Dock_Night form [Dock, Dock_Night], while Pier_Night
    /// with no Pier scene is dropped. Dictionary.Add throws if two such base scenes share a name.
    /// </summary>
    private void SetupLevelGroups()
    {
        // First, group scenes with similar names together (ignoring those with irregular suffixes)
        Dictionary<string, List<string>> sortedLevelDictionary = new Dictionary<string, List<string>>();
        List<string> irregularScenes = new List<string>();
        for(int i = 0; i < SceneManager.sceneCountInBuildSettings; i++)
        {
            string path = SceneUtility.GetScenePathByBuildIndex(i);
            string[] pathSplit = path.Split('/');
            string nameAndExtension = pathSplit[pathSplit.Length-1];
            string name = nameAndExtension.Substring(0, nameAndExtension.Length - 6); // Remove ".unity" from the scene name

            if(path.Contains("Levels/"))
            {
                if(name.Contains("_"))
                {
                    irregularScenes.Add(name);
                }
                else
                {
                    sortedLevelDictionary.Add(name, new List<string>{ name });
                }
            }
        }

        // Variants are matched only after the scan, so a base scene listed later in the build
        // order still receives its variants.
        foreach(string scene in irregularScenes)
        {
            string prefix = scene.Split('_')[0];
            if(sortedLevelDictionary.ContainsKey(prefix))
            {
                sortedLevelDictionary[prefix].Add(scene);
            }
        }
        
        levelGroups = new List<List<string>>();
        foreach(List<string> list in sortedLevelDictionary.Values)
        {
            levelGroups.Add(list);
        }
    }

    /// <summary>
    /// Returns null once four players exist. playerNumber indexes GameConfig.playerColors, so it
    /// must be a valid index there; the given cat index becomes both the starting and the current
    /// cat.
    /// </summary>
    public LocalPlayer AddLocalPlayer(int playerNumber, string playerNickname, InputDevice inputDevice, bool useKeyboard, CustomController customController, int startingCatIndex = 0)
    {
        if(localPlayers.Count == 4)
        {
            // Oh boy, somehow we've hit our player limit...
            return null;
        }

        LocalPlayer newLocalPlayer = new LocalPlayer();
        newLocalPlayer.playerNumber = playerNumber;
        newLocalPlayer.playerNickname = playerNickname;
        newLocalPlayer.playerColor = GameConfig.playerColors[newLocalPlayer.playerNumber];
        newLocalPlayer.inputDevice = inputDevice;
        newLocalPlayer.useKeyboard = useKeyboard;
        newLocalPlayer.customController = customController;
        newLocalPlayer.startingCatIndex = startingCatIndex;
        newLocalPlayer.currentCatIndex = startingCatIndex;
        newLocalPlayer.playerStats = new LocalPlayerStats();

        if(PhotonNetwork.OfflineMode)// If we're in offline mode, we've got to be careful that players are inserted at their correct index, as we find them from their index throughout the game
        {
            // The insert position is the count of players with lower numbers, keeping the list
            // sorted: adding 1 to players [0, 2] inserts at index 1, giving [0, 1, 2]. With no
            // higher-numbered player, appending already keeps the order.
            if(localPlayers.Exists(p => p.playerNumber > playerNumber))
            {
                localPlayers.Insert(localPlayers.Count(p => p.playerNumber < playerNumber), newLocalPlayer);
            }
            else
            {
                localPlayers.Add(newLocalPlayer);
            }
        }
        else
        {
            // Online, players are appended in call order.
            localPlayers.Add(newLocalPlayer);
        }

        Debug.Log("GameManager -> AddLocalPlayer(): Added player "+newLocalPlayer.playerNumber+" with input device "+inputDevice);
        return newLocalPlayer;
    }


    /// <summary>
    /// A player leads when their score equals the highest local score, so ties all count as
    /// leading; e.g. scores 3, 5, 5 give a maximum of 5 and two leaders. The maximum starts at 0.
    /// </summary>
    public bool IsPlayerInLead(LocalPlayer localPlayer)
    {
        int maxScore = 0;

        for(int i = 0; i < localPlayers.Count; i++)
        {
            if(localPlayers[i].playerStats.score >= maxScore)
            {
                maxScore = localPlayers[i].playerStats.score;
            }
        }
        return localPlayer.playerStats.score == maxScore;
    }

    /// <summary>
    /// Same rule as the LocalPlayer overload, but scores come from each Photon player's
    /// PLAYER_SCORE property, which must be set for everyone in PhotonNetwork.PlayerList or the
    /// unboxing cast throws.
    /// </summary>
    public bool IsPlayerInLead(Player player)
    {
        int maxScore = 0;

        for(int i = 0; i < PhotonNetwork.PlayerList.Length; i++)
        {
            int playerScore = GetPlayerScore(PhotonNetwork.PlayerList[i]);
            if(playerScore >= maxScore)
            {
                maxScore = playerScore;
            }
        }
        return GetPlayerScore(player) == maxScore;
    }

    /// <summary>
    /// Counts leaders in whichever player list matches the current mode; AreMultiplePlayersInLead
    /// reads two or more as a shared lead.
    /// </summary>
    public int GetNumPlayersInLead()
    {
        int numPlayersInLead = 0;

        if(PhotonNetwork.OfflineMode)
        {
            for(int i = 0; i < localPlayers.Count; i++)
            {
                if(IsPlayerInLead(localPlayers[i]))
                    numPlayersInLead++;
            }
        }
        else
        {
            for(int i = 0; i < PhotonNetwork.PlayerList.Length; i++)
            {
                if(IsPlayerInLead(PhotonNetwork.PlayerList[i]))
                    numPlayersInLead++;
            }
        }
        
        return numPlayersInLead;
    }

    public bool AreMultiplePlayersInLead()
    {
        return GetNumPlayersInLead() >= 2;
    }

    /// <summary>
    /// A positive numRoundsToPlay ends the game once that many rounds are recorded in the room
    /// properties; only when that check fails is scoreForVictory tested, and then against local
    /// players' stats only. A setting of zero or less disables its condition.
    /// </summary>
    public bool AreVictoryConditionsMet()
    {
        if(GameConfig.numRoundsToPlay > 0 && GetNumRoundsPlayed() >= GameConfig.numRoundsToPlay)
        {
            return true;
        }
        else if(GameConfig.scoreForVictory > 0)
        {
            for(int i = 0; i < localPlayers.Count; i++)
            {
                if(localPlayers[i].playerStats.score >= GameConfig.scoreForVictory)
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Online, only the master client loads, through PhotonNetwork.LoadLevel; any other caller gets
    /// an error log and no scene change.
    /// </summary>
    public void LoadScene(string sceneName)
    {
        if(PhotonNetwork.OfflineMode)
        {
            SceneManager.LoadScene(sceneName);
        }
        else
        {
            if(PhotonNetwork.IsMasterClient)
            {
                PhotonNetwork.LoadLevel(sceneName);
            }
            else
            {
                Debug.LogError("Couldn't call LoadScene from GameManager, we're neither in offline mode, nor the master client connected to Photon. Maybe just use good old SceneManager?");
            }
        }
    }

    /// <summary>
    /// Online, the master client asks its own cat's PhotonView to run ReloadLevelRPC on all clients
    /// with the active scene's name; Find returns null if no cat in LevelManager is owned locally,
    /// and the call then throws. Non-master clients do nothing.
    /// </summary>
    public void ReloadCurrentScene()
    {
        if(PhotonNetwork.OfflineMode)
        {
            LoadScene(SceneManager.GetActiveScene().name);
        }
        else
        {
            if(PhotonNetwork.IsMasterClient)
            {
                LevelManager.Instance.cats.Find(c => c.PhotonView.IsMine).PhotonView.RPC("ReloadLevelRPC", RpcTarget.All, SceneManager.GetActiveScene().name);
            }
        }
    }


    /// <summary>
    /// Always clears the local player list; only a master client in a room also resets time scale,
    /// repeatCurrentLevel and the shared room properties. The lucky fish round is drawn from 3 up
    /// to numRoundsToPlay-1, as the int Random.Range excludes its upper bound, and the empty last
    /// level name makes GetRandomLevel skip its exclusion step.
    /// </summary>
    public void ResetGameProperties()
    {
        localPlayers = new List<LocalPlayer>();

        if(PhotonNetwork.IsMasterClient && PhotonNetwork.InRoom)
        {
            // Make sure the local timeScale isn't altered
            Time.timeScale = 1f;
            repeatCurrentLevel = false;

            // Reset Photon properties
            ExitGames.Client.Photon.Hashtable newProperties = new ExitGames.Client.Photon.Hashtable();
            newProperties.Add(PhotonPropertyKeys.NUM_ROUNDS_PLAYED, 0);
            newProperties.Add(PhotonPropertyKeys.LUCKY_FISH_ROUND_NUMBER, UnityEngine.Random.Range(3, GameConfig.numRoundsToPlay));
            newProperties.Add(PhotonPropertyKeys.LAST_LEVEL_NAME, "");
            PhotonNetwork.CurrentRoom.SetCustomProperties(newProperties);
        }
    }

    /// <summary>
    /// Writes the four per-player properties that the getters below cast, so running it first keeps
    /// those casts from failing on a missing key.
    /// </summary>
    public void ResetPlayerProperties(Player player)
    {
        SetPlayerScore(player, 0);
        SetPlayerIsReady(player, false);
        SetHasPlayerWonLuckyFish(player, false);
        SetCanPlayerCountdown(player, false);
    }


    /// <summary>
    /// Draws cat prefab indexes without replacement, so no two players share a cat; this needs at
    /// least as many cat prefabs as players, or indexing the emptied list throws. Offline it writes
    /// LocalPlayer fields; online only the master client assigns, through player properties.
    /// Starting cats change only when alsoAssignStartingCats is true.
    /// </summary>
    public void AssignRandomCatsToPlayers(bool alsoAssignStartingCats = false)
    {
        // Make a list of indexes into the available cat prefabs
        List<int> availableCatIndexes = new List<int>();
        for(int i = 0; i < GameConfig.catPrefabs.Count; i++)
        {
            availableCatIndexes.Add(i);
        }

        if(PhotonNetwork.OfflineMode)
        {
            // Assign to each local player a random cat
            for(int i = 0; i < localPlayers.Count; i++)
            {
                int randomIndex = UnityEngine.Random.Range(0, availableCatIndexes.Count);
                if(alsoAssignStartingCats)
                {
                    localPlayers[i].startingCatIndex = availableCatIndexes[randomIndex];
                }
                localPlayers[i].currentCatIndex = availableCatIndexes[randomIndex];
                availableCatIndexes.RemoveAt(randomIndex);
            }
        }
        else// If we're playing online, do the same for all photon players in the room
        {
            if(PhotonNetwork.IsMasterClient)
            {
                for(int i = 0; i < PhotonNetwork.PlayerList.Length; i++)
                {
                    int randomIndex = UnityEngine.Random.Range(0, availableCatIndexes.Count);
                    if(alsoAssignStartingCats)
                    {
                        SetPlayerStartingCatIndex(PhotonNetwork.PlayerList[i], availableCatIndexes[randomIndex]);
                    }
                    SetPlayerCurrentCatIndex(PhotonNetwork.PlayerList[i], availableCatIndexes[randomIndex]);
                    availableCatIndexes.RemoveAt(randomIndex);
                }
            }
        }
    }

    /// <summary>
    /// Reads the room's custom properties; the (int) cast throws if the key is absent, e.g. before
    /// ResetGameProperties has run on the master client.
    /// </summary>
    public int GetNumRoundsPlayed()
    {
        return (int)PhotonNetwork.CurrentRoom.CustomProperties[PhotonPropertyKeys.NUM_ROUNDS_PLAYED];
    }
    /// <summary>
    /// Ignored on non-master clients, so IncrementNumRoundsPlayed only advances the count when
    /// called on the master.
    /// </summary>
    public void SetNumRoundsPlayed(int numRoundsPlayed)
    {
        if(PhotonNetwork.IsMasterClient)
        {
            PhotonNetwork.CurrentRoom.SetCustomProperty(PhotonPropertyKeys.NUM_ROUNDS_PLAYED, numRoundsPlayed);
        }
    }
    public void IncrementNumRoundsPlayed()
    {
        SetNumRoundsPlayed(GetNumRoundsPlayed() + 1);
    }

    public string GetLastLevelName()
    {
        return (string)PhotonNetwork.CurrentRoom.CustomProperties[PhotonPropertyKeys.LAST_LEVEL_NAME];
    }
    public void SetLastLevelName(string lastLevelName)
    {
        if(PhotonNetwork.IsMasterClient)
        {
            PhotonNetwork.CurrentRoom.SetCustomProperty(PhotonPropertyKeys.LAST_LEVEL_NAME, lastLevelName);
        }
    }


    public int GetLuckyFishRoundNumber()
    {
        return (int)PhotonNetwork.CurrentRoom.CustomProperties[PhotonPropertyKeys.LUCKY_FISH_ROUND_NUMBER];
    }
    /// <summary>
    /// Compares rounds already played, so with a stored 3 this is true while the recorded count is
    /// 3.
    /// </summary>
    public bool IsLuckyFishRound()
    {
        return (GetNumRoundsPlayed() == GetLuckyFishRoundNumber());
    }

    /// <summary>
    /// Online score storage; offline scores live in LocalPlayer.playerStats instead.
    /// </summary>
    public int GetPlayerScore(Player player)
    {
        return (int)player.CustomProperties[PhotonPropertyKeys.PLAYER_SCORE];
    }
    public void SetPlayerScore(Player player, int score)
    {
        player.SetCustomProperty(PhotonPropertyKeys.PLAYER_SCORE, score);
    }

    public int GetPlayerStartingCatIndex(Player player)
    {
        return (int)player.CustomProperties[PhotonPropertyKeys.PLAYER_STARTING_CAT_INDEX];
    }
    public void SetPlayerStartingCatIndex(Player player, int index)
    {
        player.SetCustomProperty(PhotonPropertyKeys.PLAYER_STARTING_CAT_INDEX, index);
    }

    public int GetPlayerCurrentCatIndex(Player player)
    {
        return (int)player.CustomProperties[PhotonPropertyKeys.PLAYER_CURRENT_CAT_INDEX];
    }
    public void SetPlayerCurrentCatIndex(Player player, int index)
    {
        player.SetCustomProperty(PhotonPropertyKeys.PLAYER_CURRENT_CAT_INDEX, index);
    }

    /// <summary>
    /// Returns a zero-based rank by descending score. OrderByDescending keeps list order for equal
    /// scores, so tied players get different positions: scores [5, 7, 5] rank as 7, 5, 5 and the
    /// third player gets position 2. Outside offline mode it logs an error and returns 0.
    /// </summary>
    public int GetPlayerVictoryPosition(LocalPlayer localPlayer)
    {
        if(PhotonNetwork.OfflineMode)
        {
            List<LocalPlayer> rankedLocalPlayers = localPlayers.OrderByDescending(p => p.playerStats.score).ToList();
            return rankedLocalPlayers.IndexOf(localPlayer);
        }
        else
        {
            Debug.LogError("Trying to get player victory position for a local player while connected. Try passing in a PhotonPlayer instead");
            return 0;
        }
    }

    /// <summary>
    /// Ranks PhotonNetwork.PlayerList by the PLAYER_SCORE property with the same tie ordering; in
    /// offline mode it logs an error and returns 0.
    /// </summary>
    public int GetPlayerVictoryPosition(Player player)
    {
        if(!PhotonNetwork.OfflineMode)
        {
            List<Player> rankedPlayers = PhotonNetwork.PlayerList.ToList().OrderByDescending(p => GetPlayerScore(p)).ToList();
            return rankedPlayers.IndexOf(player);
        }
        else
        {
            Debug.LogError("Trying to get player victory position for an online player while in offline mode. Try passing in a LocalPlayer instead");
            return 0;
        }
    }

    /// <summary>
    /// Needs PLAYER_SCORE to be set already, as ResetPlayerProperties does.
    /// </summary>
    public void IncrementPlayerScore(Player player, int amount)
    {
        int score = GetPlayerScore(player);
        SetPlayerScore(player, score + amount);
    }

    public bool HasPlayerWonLuckyFish(Player player)
    {
        return (bool)player.CustomProperties[PhotonPropertyKeys.HAS_PLAYER_WON_LUCKY_FISH];
    }
    public void SetHasPlayerWonLuckyFish(Player player, bool hasPlayerWonLuckyFish)
    {
        player.SetCustomProperty(PhotonPropertyKeys.HAS_PLAYER_WON_LUCKY_FISH, hasPlayerWonLuckyFish);
    }

    public bool IsPlayerReady(Player player)
    {
        return (bool)player.CustomProperties[PhotonPropertyKeys.IS_PLAYER_READY];
    }
    public void SetPlayerIsReady(Player player, bool isReady)
    {
        player.SetCustomProperty(PhotonPropertyKeys.IS_PLAYER_READY, isReady);
    }

    public bool CanPlayerCountdown(Player player)
    {
        return (bool)player.CustomProperties[PhotonPropertyKeys.CAN_PLAYER_COUNTDOWN];
    }
    public void SetCanPlayerCountdown(Player player, bool canPlayerCountdown)
    {
        player.SetCustomProperty(PhotonPropertyKeys.CAN_PLAYER_COUNTDOWN, canPlayerCountdown);
    }

    /// <summary>
    /// Prefix for log messages, tagging them with the current PhotonNetwork.Time.
    /// </summary>
    public static string GetPhotonTimeStampDebug()
    {
        return "PN TIME ["+PhotonNetwork.Time+"] --- ";
    }


    /// <summary>
    /// Draws only while Tab has toggled the panel on and GameConfig allows it. The text is built as
    /// one string and shown in a single label over a 400-pixel-wide box; room properties are listed
    /// whenever in a room, local player properties only online.
    /// </summary>
    private void OnGUI()
    {
        if(isNetworkDebugInfoToggled && GameConfig.showNetworkingDebugInfo)
        {
            // Display on screen panel
            GUI.Box(new Rect(0, 0, 400, Screen.height), "");
            GUI.skin.label.fontSize = 14;
            GUI.color = Color.white;

            // Display useful debugging info
            string debugInfo = "PHOTON DEBUGGING:";
            debugInfo += "\n Is connected to Photon? " + PhotonNetwork.IsConnected;
            if(PhotonNetwork.IsConnected)
            {
                if(PhotonNetwork.OfflineMode)
                {
                    debugInfo += " (OFFLINE MODE)";
                    debugInfo += "\n Current Room: " + (PhotonNetwork.InRoom ? PhotonNetwork.CurrentRoom.Name : "None");
                }
                else
                {
                    debugInfo += "\n Player nickname: " + PhotonNetwork.LocalPlayer.NickName;
                    debugInfo += "\n Is master client? " + PhotonNetwork.IsMasterClient;
                    debugInfo += "\n Region: " + (PhotonNetwork.CloudRegion)+ " (Ping: "+PhotonNetwork.GetPing()+")";
                    debugInfo += "\n Photon time: " + PhotonNetwork.Time;
                    debugInfo += "\n Current Room: " + (PhotonNetwork.InRoom ? PhotonNetwork.CurrentRoom.Name : "None");
                }
                

                debugInfo += "\n Room Properties: ";
                if(PhotonNetwork.InRoom)
                {
                    foreach(string key in PhotonNetwork.CurrentRoom.CustomProperties.Keys)
                    {
                        debugInfo += "\n ---" + key + ": " + PhotonNetwork.CurrentRoom.CustomProperties[key];
                    }
                }

                if(!PhotonNetwork.OfflineMode)
                {
                    debugInfo += "\n Local Photon Player Properties: ";
                    if(PhotonNetwork.InRoom)
                    {
                        foreach(string key in PhotonNetwork.LocalPlayer.CustomProperties.Keys)
                        {
                            debugInfo += "\n ---" + key + ": " + PhotonNetwork.LocalPlayer.CustomProperties[key];
                        }
                    }
                }                
            }

            GUI.Label(new Rect(10, 10, 800, Screen.height), debugInfo);
        }
    }
}
