/*
 * Forwards press and release on this object to OurGalaxy.ZoomBtnDown and ZoomBtnUp, passing the
 * Button component on the same object.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ZoomBtnScript : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public void OnPointerDown(PointerEventData eventData)
    {
        OurGalaxy.instance.ZoomBtnDown(gameObject.GetComponent<Button>());
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        OurGalaxy.instance.ZoomBtnUp(gameObject.GetComponent<Button>());
    }
}
