/*
 * Looks up the Selectable component on its own GameObject once, in Awake, and keeps it in a field.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ForceHighlightOnSelect : MonoBehaviour
{
    private Selectable selectable;


    private void Awake()
    {
        selectable = GetComponent<Selectable>();
    }
}
