using UnityEngine;

// A card on the table: its definition, its face on the renderer, and a flight to a target that
// it makes in Update. The art is not here, so the face is the name of the renderer's material:
// the definition's Tag. A card with the identity rotation shows its face to the camera; turned
// 180 degrees around y it shows its back (face down).
[RequireComponent(typeof(MeshRenderer))]
public class Card : MonoBehaviour
{
    public CardDef Definition;

    static readonly Quaternion FaceDown = Quaternion.Euler(0, 180, 0);

    bool m_flying;
    float m_flyTime, m_elapsed;
    Vector3 m_fromPosition, m_toPosition, m_fromScale, m_toScale, m_midOffset;
    Quaternion m_fromRotation, m_toRotation, m_midTurn;

    public bool TryBuild()
    {
        if (Definition == null)
            return false;
        Rebuild();
        return true;
    }

    public void Rebuild()
    {
        GetComponent<Renderer>().material.name = Definition.Tag;
    }

    // From where it is to a world position, rotation and local scale.
    public void SetFlyTarget(Vector3 position, Quaternion rotation, Vector3 scale, float time)
    {
        SetFlyTarget(position, rotation, scale, Vector3.zero, Quaternion.identity, time);
    }

    // As above, passing midOffset away from the straight line and turned by midTurn halfway.
    public void SetFlyTarget(Vector3 position, Quaternion rotation, Vector3 scale, Vector3 midOffset, Quaternion midTurn, float time)
    {
        SetFlyTarget(transform.position, transform.rotation, transform.localScale, position, rotation, scale, midOffset, midTurn, time);
    }

    // From one position to another, landing face up, or face down when asked; the scale stays.
    public void SetFlyTarget(Vector3 from, Vector3 to, float time, bool faceDown)
    {
        SetFlyTarget(from, transform.rotation, transform.localScale, to, faceDown ? FaceDown : Quaternion.identity,
            transform.localScale, Vector3.zero, Quaternion.identity, time);
    }

    public void SetFlyTarget(Vector3 fromPosition, Quaternion fromRotation, Vector3 fromScale,
        Vector3 toPosition, Quaternion toRotation, Vector3 toScale, Vector3 midOffset, Quaternion midTurn, float time)
    {
        m_fromPosition = fromPosition;
        m_fromRotation = fromRotation;
        m_fromScale = fromScale;
        m_toPosition = toPosition;
        m_toRotation = toRotation;
        m_toScale = toScale;
        m_midOffset = midOffset;
        // A zero quaternion turns nothing.
        m_midTurn = (midTurn.x == 0 && midTurn.y == 0 && midTurn.z == 0 && midTurn.w == 0) ? Quaternion.identity : midTurn;
        m_flyTime = time;
        m_elapsed = 0f;
        m_flying = true;
        Fly();
    }

    protected virtual void Update()
    {
        if (m_flying)
        {
            m_elapsed += Time.deltaTime;
            Fly();
        }
    }

    // Places the card at the current point of its flight; at the end, exactly on the target.
    void Fly()
    {
        if (m_elapsed >= m_flyTime)
        {
            transform.position = m_toPosition;
            transform.rotation = m_toRotation;
            transform.localScale = m_toScale;
            m_flying = false;
            return;
        }
        float t = m_elapsed / m_flyTime;
        float mid = Mathf.Sin(t * Mathf.PI);
        transform.position = Vector3.Lerp(m_fromPosition, m_toPosition, t) + m_midOffset * mid;
        transform.rotation = Quaternion.Slerp(m_fromRotation, m_toRotation, t) * Quaternion.Slerp(Quaternion.identity, m_midTurn, mid);
        transform.localScale = Vector3.Lerp(m_fromScale, m_toScale, t);
    }
}
