/*
 * Chooses which fish the round uses. Everything is hidden first; then one pedestal, one fish and
 * one placeholder are shown, and that fish is stored as LevelManager's fish. The real fish's
 * sprite stays hidden behind its placeholder until OnFishGrabbed, called from Fish.SetGrabbed,
 * swaps them.
 */
using UnityEngine;
using UnityEngine.UI;

//Class for managing which fish to spawn, and disabling their pedestal until caught
public class FishPedestal : MonoBehaviour
{
    public GameObject regularPedestal, luckyPedestal;
    public Fish regularFish, luckyFish, goldFish;
    public GameObject regularFishPlaceholder, luckyFishPlaceholder, goldFishPlaceholder;
    public GameObject bubbles;

    private void Start()
    {
        regularPedestal.SetActive(false);
        luckyPedestal.SetActive(false);
        regularFish.gameObject.SetActive(false);
        luckyFish.gameObject.SetActive(false);
        goldFish.gameObject.SetActive(false);
        regularFishPlaceholder.SetActive(false);
        luckyFishPlaceholder.SetActive(false);
        goldFishPlaceholder.SetActive(false);
        
        // Lucky rounds are checked first, so a round flagged as both lucky and tiebreaker gets the
        // lucky fish.
        if (LevelManager.Instance.IsLuckyFishRound)
        {
            // Lucky fish round
            luckyPedestal.SetActive(true);
            luckyFish.gameObject.SetActive(true);
            // Only the sprite is hidden, so the fish object stays active while the placeholder is
            // drawn in its place.
            luckyFish.spriteRenderer.enabled = false;
            luckyFishPlaceholder.SetActive(true);
            if (LevelManager.Instance != null)
            {
                LevelManager.Instance.fish = luckyFish;
            }
        }
        else if (LevelManager.Instance.IsTiebreakerRound)
        {
            // Golden fish round
            regularPedestal.SetActive(true);
            // The gold fish sits on the regular pedestal; only the lucky round has a pedestal of
            // its own.
            goldFish.gameObject.SetActive(true);
            goldFish.spriteRenderer.enabled = false;
            goldFishPlaceholder.SetActive(true);
            if (LevelManager.Instance != null)
            {
                LevelManager.Instance.fish = goldFish;
            }
        }
        else
        {
            // Normal round
            regularPedestal.SetActive(true);
            regularFish.gameObject.SetActive(true);
            regularFish.spriteRenderer.enabled = false;
            regularFishPlaceholder.SetActive(true);
            if (LevelManager.Instance != null)
            {
                LevelManager.Instance.fish = regularFish;
            }
        }
    }

    public void OnFishGrabbed(Fish fish)
    {
        // All three placeholders are hidden whichever one is showing, so this works for every
        // round type.
        bubbles.SetActive(false);
        regularFishPlaceholder.SetActive(false);
        luckyFishPlaceholder.SetActive(false);
        goldFishPlaceholder.SetActive(false);
        fish.spriteRenderer.enabled = true;
    }
}
