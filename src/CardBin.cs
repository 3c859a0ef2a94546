/*
 * Discard pile that starts hidden and accepts any drop. Drop destroys the dragged objects, while
 * AddToBin unparents a card, flies it to the bin and destroys it once flyTime has passed.
 */
using UnityEngine;

public class CardBin : MonoBehaviour, IDropTarget
{
    private void Start()
    {
        gameObject.SetActive(false);
    }
    // Methods
    public bool CanDrop(DragInfo info)
    {
        return true;
    }

    public void Drop(DragInfo info)
    {
        Destroy(info.dragObject);
        if (info.extraDragObjects != null)
        {
            foreach (GameObject extraDragObject in info.extraDragObjects)
            {
                Destroy(extraDragObject);
            }
        }
    }

    public void AddToBin(CaravanCard card, float flyTime)
    {
        card.transform.SetParent(null);
        card.SetFlyTarget(transform.position, card.transform.rotation, card.transform.localScale, flyTime);
        Destroy(card.gameObject, flyTime);
    }
}
