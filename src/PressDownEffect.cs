/*
 * Nudges the label 15 units down on mouse press and back up on release or when the pointer leaves.
 */
using UnityEngine;
using UnityEngine.UI;

public class PressDownEffect : MonoBehaviour
{
    public Text text;

    private bool down;
    private void OnMouseDown()
    {
        Vector3 pos = text.transform.position;
        pos.Set(pos.x, pos.y - 15, pos.z);
        text.transform.position = pos;
        down = true;
    }

    private void OnMouseUp()
    {
        restore();
    }

    private void OnMouseExit()
    {
        restore();
    }

    void restore()
    {
        // The flag keeps a release followed by an exit from raising the label twice for one press.
        if (down)
        {
            down = false;
            Vector3 pos = text.transform.position;
            pos.Set(pos.x, pos.y + 15, pos.z);
            text.transform.position = pos;
        }
    }
}
