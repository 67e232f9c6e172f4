/*
 * Plain data for one local player: slot number, nickname, colour, input sources, cat indexes and
 * match stats. LocalPlayerStats also turns its counters into a single award line.
 */
using InControl;
using System;
using UnityEngine;

[Serializable]
public class LocalPlayerStats
{
    public int score;
    public bool hasWonLuckyFish;
    public int numCatsClawed;
    public float timeWithFish;
    public int numTimesFishGrabbed;
    public int numMiaows;
    public float timeOnCeiling;
    public int numTimesPlayedAsGareth;
    public int numItemsKnockedOnFloor;
    
    /// <summary>
    /// Scores each stat (claws / 10, fish seconds × 2, grabs × 3, knocked items × 2) and keeps the
    /// highest. A strict &gt; lets earlier stats win ties. Since the best score starts at -1,
    /// all-zero stats still yield "clawed other cats 0 times". Example: 20 claws give 2 and 1.5
    /// fish seconds give 3. One grab also gives 3, but as a tie it loses, so the text is "spent 2
    /// seconds holding the fish", because "##0" rounds 1.5 to 2.
    /// </summary>
    public string GetBestStatAwardText()
    {
        float bestAward = -1;
        string result = "";

        float catsClawedAward = numCatsClawed / 10.0f;
        if (catsClawedAward > bestAward)
        {
            bestAward = catsClawedAward;
            result = "clawed other cats " + numCatsClawed + " times";
        }

        float timeWithFishAward = timeWithFish * 2;
        if (timeWithFishAward > bestAward)
        {
            bestAward = timeWithFishAward;
            result = "spent " + timeWithFish.ToString("##0") + " seconds holding the fish";
        }

        float fishGrabbedAward = numTimesFishGrabbed * 3;
        if (fishGrabbedAward > bestAward)
        {
            bestAward = fishGrabbedAward;
            result = "got the fish " + numTimesFishGrabbed + " times";
        }

        float knockItemsAward = numItemsKnockedOnFloor * 2;
        if (knockItemsAward > bestAward)
        {
            bestAward = knockItemsAward;
            result = "knocked " + numItemsKnockedOnFloor + " things onto the floor";
        }

        return result;
    }
}

[Serializable]
public class LocalPlayer
{
    /// <summary>
    /// Defaults to -1, and other code indexes lists with it, such as playerVictoryFlags, so it must
    /// be set to a real slot before use.
    /// </summary>
    public int playerNumber = -1;
    public string playerNickname;
    public Color playerColor;
    public bool isReadyToStart = false;
    public InputDevice inputDevice;
    public bool useKeyboard;
    public CustomController customController;

    public int startingCatIndex;
    public int currentCatIndex;

    public LocalPlayerStats playerStats;
}
