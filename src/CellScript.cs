/*
 * Makes a list cell respond to pointer input. Holding it down tints it after a 0.2 s delay. A
 * click tints it at once, then 0.2 s later notifies the IClickedDelegate component found on
 * clickedDelegate and clears the tint.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CellScript : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
    public GameObject clickedDelegate;
    public int index;
    public bool showsHighlight = true;
    private bool _down;

    private void DoClick()
    {
        if (clickedDelegate != null)
        {
            var del = clickedDelegate.GetComponent<IClickedDelegate>();
            del?.CellClicked(gameObject);
        }
        Unhighlight();
    }

    private void Highlight()
    {
        // The _down check drops a delayed Highlight whose press ended within the 0.2 s, so quick
        // taps don't flash. Night vision uses a red tint instead of yellow, both at 15% alpha.
        if (showsHighlight && _down)
        {
            var img = gameObject.GetComponent<Image>();
            if (Utility.NightVision)
            {
                img.color = new Color(1f, 0f, 0f, 0.15f);
            }
            else
            {
                img.color = new Color(1f, 1f, 0f, 0.15f);
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        _down = true;
        if (showsHighlight)
        {
            // Invoke finds Highlight and DoClick by their names as strings, so renaming either
            // method silently stops these delayed calls.
            Invoke("Highlight", 0.2f);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        _down = false;
        Unhighlight();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        _down = true;
        Highlight();
        _down = false;
        Invoke("DoClick", 0.2f);
    }

    private void Unhighlight()
    {
        if (showsHighlight)
        {
            gameObject.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
        }
    }
}
