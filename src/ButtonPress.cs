/*
 * Pointer handlers that shift the selected button's child Text down 20 units on press and back up
 * on release, giving a pressed look.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonPress : MonoBehaviour {
    public void OnPointerDown (BaseEventData eventData)
    {
        var btn = eventData.selectedObject;
        var text = btn.GetComponentInChildren<Text>();

        // Down and up must stay paired: every press subtracts 20 and every release adds 20, so an
        // unmatched call leaves the label offset.
        var text_p = text.transform.position;
        text_p.Set(text_p.x, text_p.y - 20, text_p.z);
        text.transform.position = text_p;
    }

    public void OnPointerUp (BaseEventData eventData)
    {
        var btn = eventData.selectedObject;
        var text = btn.GetComponentInChildren<Text>();

        var text_p = text.transform.position;
        text_p.Set(text_p.x, text_p.y + 20, text_p.z);
        text.transform.position = text_p;
    }
}
