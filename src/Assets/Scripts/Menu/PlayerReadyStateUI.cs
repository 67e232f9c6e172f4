/*
 * Shows one player's lobby state as exclusive prompts: join, then press-to-start or hold-to-start,
 * then ready. Each Show method hides every prompt first and then enables its own. In custom
 * controller mode the hold prompt comes with a fill area whose child balls grow with
 * UpdateCounterFill.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerReadyStateUI : MonoBehaviour
{
    public GameObject join;
    public GameObject pressToStart;
    public GameObject holdToStart;
    public GameObject holdFillArea;
    public GameObject ready;

    List<Transform> holdFillBalls;


    private void Awake()
    {
        holdFillBalls = new List<Transform>();

        // Collects the fill area's children once; UpdateCounterFill scales each of them.
        for (int i = 0; i < holdFillArea.transform.childCount; i++)
        {
            holdFillBalls.Add(holdFillArea.transform.GetChild(i));
        }
    }

    void Start()
    {
        ShowInitialState();
    }

    public void ShowInitialState()
    {
        HideAllObjects();
        join.SetActive(true);
        UpdateCounterFill(0f);
    }

    void HideAllObjects()
    {
        join.SetActive(false);
        pressToStart.SetActive(false);
        holdToStart.SetActive(false);
        holdFillArea.SetActive(false);
        ready.SetActive(false);
    }

    public void ShowEnterGameState()
    {
        HideAllObjects();

        if (GameManager.Instance.GameConfig.customControllerMode)
        {
            holdToStart.SetActive(true);
            holdFillArea.SetActive(true);
        }
        else
        {
            pressToStart.SetActive(true);
        }
    }

    public void UpdateCounterFill(float value)
    {
        // Once ready is showing, fill updates are ignored so the fill stays full.
        if (ready.activeSelf)
        {
            return;
        }

		for (int i = 0; i < holdFillBalls.Count; i++)
        {
            // value is the scale itself: 0 shrinks the balls to nothing, 0.5 gives half size and 1
            // gives full size.
            holdFillBalls[i].localScale = Vector3.one * value;
        }
    }

    public void ShowReadyState()
    {
        HideAllObjects();
        // The fill is set to 1 before ready is activated, because UpdateCounterFill returns early
        // once ready is active.
        UpdateCounterFill(1f);
        holdFillArea.SetActive(true);
        ready.SetActive(true);
    }
}
