/*
 * Sets GameController's MenuButtonClicking flag while a pointer is held down on this object and
 * clears it on release.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIMenuButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public void OnPointerDown(PointerEventData eventData)
    {
        GameController.Instance.MenuButtonClicking = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        GameController.Instance.MenuButtonClicking = false;
    }
}
