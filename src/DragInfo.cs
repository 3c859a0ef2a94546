using UnityEngine;
using System.Collections.Generic;

// What a drag carries: the grabbed object, the container it left, and the objects dragged along
// with it (a stack drag takes the whole caravan).
public class DragInfo
{
    public GameObject dragObject;
    public GameObject fromContainer;
    public List<GameObject> extraDragObjects;
}

// An object that a dragged object can be dropped on.
public interface IDropTarget
{
    bool CanDrop(DragInfo info);
    void Drop(DragInfo info);
}

// A parent whose children can be dragged out of it.
public interface IDragContainer
{
    bool CanDrag(GameObject obj);
    void BeginDrag(DragInfo info);
    void Dropped(DragInfo info, GameObject target);
    void CancelDrag(DragInfo info);
}
