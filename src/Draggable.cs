/*
 * Mouse drag-and-drop for an object with a collider. On mouse down it checks the static
 * isDragOperation flag and any IDragContainer parent, then moves itself, and any extra objects
 * that container adds, under a temporary DragParent that follows the pointer. While dragging it
 * raycasts ChecksPerSecond times a second for the nearest IDropTarget that accepts the drag, and
 * tints it. On release it calls Drop on that target and Dropped on the container, or else moves
 * the objects back and calls CancelDrag. Every colour change multiplies the saved material colour,
 * and resetColor restores it.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
[RequireComponent(typeof(Collider))]   // <- this turns on mouse events automatically
public class Draggable : MonoBehaviour
{
    /// <summary>
    /// Upper bound on how many colliders one search may step through.
    /// </summary>
    const int MAX_RAYCAST_OBJECTS = 100;
    /// <summary>
    /// Small step past each hit, so the next ray starts beyond the collider just hit.
    /// </summary>
    const float DISTANCE_DELTA = 0.000001f;

    public bool ChangeColorOnDragging = true;

    public Color DraggingColor = new Color(0.8f, 0.8f, 1.0f);

    public bool ChangeColorOnMouseOver = true;

    public Color MouseOverColor = new Color(0.8f, 1.0f, 0.8f);

    public bool ChangeColorOnDropTarget = true;

    public Color DropTargetColor = new Color(1.0f, 0.8f, 0.8f);

    public Vector3 OnDragOffset = new Vector3(0, 0, 0);

    /// <summary>
    /// Search rate while dragging; 10 means one drop-target search every 0.1 s.
    /// </summary>
    public int ChecksPerSecond = 10;

    /// <summary>
    /// Static and shared by every Draggable, so only one drag can run at a time.
    /// </summary>
    static bool isDragOperation = false;

    Color originalColor;
    /// <summary>
    /// True while originalColor holds a saved colour that resetColor must restore.
    /// </summary>
    bool colorChanged = false;
    bool isDragging = false;
    Vector3 originalPosition;
    Vector3 dragPoint;
    Vector3 offSet;

    IDropTarget dropTarget = null;
    Color originalDropColor;

    IDragContainer dragContainer = null;

    DragInfo dragInfo;
    GameObject dragParent;

    float nextCheck = 0.0f;

    void OnMouseEnter()
    {
        if (ChangeColorOnMouseOver && canDrag())
        {
            this.setColor(this.MouseOverColor);
        }
    }

    void OnMouseExit()
    {
        if (!this.isDragging)
        {
            this.resetColor();
        }
    }

    void setColor(Color color)
    {
        if (!this.colorChanged)
        {
            Material material = this.GetComponent<Renderer>().material;
            this.originalColor = material.color;
            // The first change keeps the original colour; every change tints it.
            material.color = this.originalColor * color;
            this.colorChanged = true;
        }
        else
        {
            this.GetComponent<Renderer>().material.color = this.originalColor * color;
        }
    }

    void resetColor()
    {
        if (this.colorChanged)
        {
            this.GetComponent<Renderer>().material.color = this.originalColor;
            this.colorChanged = false;
        }
    }

    void setParent(Transform transform)
    {

    }

    void resetParent()
    {

    }

    bool canDrag()
    {
        // Make sure we are not in the middle of another drag operation.
        if ((this.enabled == true) && (Draggable.isDragOperation == false))
        {
            // Check if we are dragging a container.
            if (this.transform.parent == null)
            {
                return (true);
            }
            else
            {
                // The nearest IDragContainer on this object or any ancestor decides whether the
                // drag may start.
                IDragContainer dragContainer = this.transform.GetComponentInParent<IDragContainer>();
                if (dragContainer == null)
                {
                    return (true);
                }
                else
                {
                    return (dragContainer.CanDrag(this.gameObject));
                }
            }
        }

        return (false);
    }

    /// <summary>
    /// fromContainer defaults to the direct parent but is replaced by the nearest IDragContainer's
    /// object, whose BeginDrag may fill extraDragObjects.
    /// </summary>
    void OnMouseDown()
    {
        if (this.canDrag())
        {
            this.dropTarget = null;
            this.nextCheck = Time.time + 1.0f / this.ChecksPerSecond;
            isDragging = true;
            Draggable.isDragOperation = true;
            this.dragInfo = new DragInfo();
            this.dragInfo.dragObject = this.gameObject;
            if (this.transform.parent != null)
            {
                this.dragInfo.fromContainer = this.transform.parent.gameObject;
                IDragContainer parentContainer = this.transform.GetComponentInParent<IDragContainer>();
                if (parentContainer != null)
                {
                    this.dragInfo.fromContainer = (parentContainer as MonoBehaviour).gameObject;
                    this.dragContainer = parentContainer;
                    this.dragContainer.BeginDrag(this.dragInfo);
                }
            }
            this.originalPosition = this.transform.position;
            // offSet keeps the grab point under the cursor. Because Input.mousePosition has z = 0,
            // offSet.z carries the object's screen depth, so ScreenToWorldPoint later returns
            // points at that same depth.
            this.dragPoint = Camera.main.WorldToScreenPoint(this.originalPosition + this.OnDragOffset);
            this.offSet = this.dragPoint - Input.mousePosition;
            // A temporary parent at the start position: moving it moves the dragged object and all
            // the extras together.
            this.dragParent = new GameObject("DragParent");
            this.dragParent.transform.position = this.originalPosition;
            this.transform.parent = this.dragParent.transform;
            if (this.ChangeColorOnDragging)
            {
                this.setColor(this.DraggingColor);
            }
            else
            {
                this.resetColor();
            }

            if (this.dragInfo.extraDragObjects != null)
            {
                foreach (GameObject extraDragObject in this.dragInfo.extraDragObjects)
                {
                    extraDragObject.transform.parent = this.dragParent.transform;

                    // Child Draggables of each extra object are tinted as well, such as cards
                    // attached to a card.
                    Draggable[] extradraggables = extraDragObject.GetComponentsInChildren<Draggable>();
                    foreach (Draggable draggable in extradraggables)
                    {
                        if (draggable != null)
                        {
                            if (draggable.ChangeColorOnDragging)
                            {
                                draggable.setColor(draggable.DraggingColor);
                            }
                            else
                            {
                                draggable.resetColor();
                            }
                        }

                    }
                }
            }
        }
    }

    void OnGUI()
    {
    }

    void OnMouseDrag()
    {
        if (isDragging)
        {
            this.dragParent.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition + offSet);
            // The search is throttled and only runs here when targets are tinted; otherwise a
            // single search runs on release.
            if (this.ChangeColorOnDropTarget && (Time.time >= this.nextCheck))
            {
                this.nextCheck = Time.time + 1.0f / this.ChecksPerSecond;
                this.findDropTarget();
            }

        }
    }

    void OnMouseUp()
    {
        if (isDragging)
        {
            this.resetColor();
            if (this.dragInfo.extraDragObjects != null)
            {
                foreach (GameObject extraDragObject in this.dragInfo.extraDragObjects)
                {
                    Draggable[] extradraggables = extraDragObject.GetComponentsInChildren<Draggable>();

                    foreach (Draggable draggable in extradraggables)
                    {
                        if (draggable != null)
                        {
                            draggable.resetColor();
                        }
                    }
                }
            }
            if (!this.ChangeColorOnDropTarget)
            {
                this.findDropTarget();
            }
            if (this.dropTarget != null)
            {
                if (this.ChangeColorOnDropTarget)
                {
                    (this.dropTarget as MonoBehaviour).GetComponent<Renderer>().material.color = this.originalDropColor;
                }
                // Drop runs before Dropped, so the target handles the objects before the source
                // container updates its own state.
                this.dropTarget.Drop(this.dragInfo);
                if (this.dragContainer != null)
                {
                    this.dragContainer.Dropped(this.dragInfo, (this.dropTarget as MonoBehaviour).gameObject);
                }
            }
            else
            {
                // Moving dragParent back first returns every child to its start position before it
                // is reparented.
                this.dragParent.transform.position = this.originalPosition;
                if (this.dragInfo.fromContainer != null)
                {
                    // On cancel the objects go back under fromContainer, or to the root when
                    // they had no parent; dragParent is then destroyed in either case.
                    this.transform.parent = this.dragInfo.fromContainer.transform;
                    if (dragInfo.extraDragObjects != null)
                    {
                        foreach (GameObject extraDragObject in this.dragInfo.extraDragObjects)
                        {
                            extraDragObject.transform.parent = dragInfo.fromContainer.transform;
                        }

                    }
                }
                else
                {
                    this.transform.parent = null;
                }
                if (this.dragContainer != null)
                {
                    this.dragContainer.CancelDrag(this.dragInfo);
                }
            }
            // Destroying dragParent also destroys anything still under it, so after a drop the
            // target's Drop must reparent or dispose of the dragged objects.
            Destroy(this.dragParent);
            isDragging = false;
            Draggable.isDragOperation = false;
        }
    }

    /// <summary>
    /// Walks up the ancestors, so the dragged objects themselves are never chosen as drop targets.
    /// </summary>
    bool isDragChild(Transform t)
    {
        for (Transform ancestor = t.parent; ancestor != null; ancestor = ancestor.parent)
        {
            if (ancestor == this.dragParent.transform)
            {
                return (true);
            }
        }
        return (false);
    }
    void findDropTarget()
    {

        // Each step casts from the current distance along the ray and takes the closest hit. The
        // first hit that is a drop target, is not being dragged, and is either the current target
        // or accepts CanDrop wins. Otherwise the start moves just past that hit, so hits 2 and
        // then 3 units further along put the next start about 5 units along.
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        RaycastHit hitInfo;
        IDropTarget newDropTarget = null;
        float distance = 0.0f;
        for (int i = 0; i < MAX_RAYCAST_OBJECTS; i++)
        {
            if (Physics.Raycast(ray.GetPoint(distance), ray.direction, out hitInfo) == false)
            {
                break;
            }
            newDropTarget = hitInfo.transform.GetComponent(typeof(IDropTarget)) as IDropTarget;
            if (newDropTarget != null)
            {
                // The current target is kept without asking CanDrop again.
                if (!isDragChild(hitInfo.transform) && (((newDropTarget == this.dropTarget)) || newDropTarget.CanDrop(this.dragInfo)))
                {
                    break;
                }
                else
                {
                    newDropTarget = null;
                }
            }

            distance += hitInfo.distance + DISTANCE_DELTA;
        }
        // The old target gets its saved colour back; a new target has its colour saved and is then
        // tinted.
        if (this.ChangeColorOnDropTarget)
        {
            if ((this.dropTarget != null) && (newDropTarget != dropTarget))
            {
                (this.dropTarget as MonoBehaviour).GetComponent<Renderer>().material.color = this.originalDropColor;
                this.dropTarget = null;
            }
            if ((newDropTarget != null) && (newDropTarget != dropTarget))
            {
                Material material = (newDropTarget as MonoBehaviour).GetComponent<Renderer>().material;
                this.originalDropColor = material.color;
                material.color = this.originalDropColor * DropTargetColor;
            }
        }
        this.dropTarget = newDropTarget;
    }
}
