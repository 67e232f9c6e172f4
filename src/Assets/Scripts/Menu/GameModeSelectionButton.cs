/*
 * Reacts to UI navigation events on this object: it grows to 1.2 times its size over 0.3 seconds
 * when selected, shrinks back over 0.3 seconds when deselected, and loads the scene named in
 * sceneToLoad on submit.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class GameModeSelectionButton : MonoBehaviour, ISelectHandler, IDeselectHandler, ISubmitHandler
{
    public object Scenemanager { get; private set; }

    public string sceneToLoad;

    public void OnDeselect(BaseEventData eventData)
    {
        transform.DOScale(Vector3.one, 0.3f);
    }

    public void OnSelect(BaseEventData eventData)
    {
        transform.DOScale(Vector3.one * 1.2f, 0.3f);
    }

    public void OnSubmit(BaseEventData eventData)
    {
        SceneManager.LoadScene(sceneToLoad);
    }
}
