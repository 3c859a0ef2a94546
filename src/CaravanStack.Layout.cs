using UnityEngine;

public partial class CaravanStack
{
    // How much nearer the camera (along -z) each card lies than the one before it.
    const float DepthSpacing = 0.1f;

    // The place of the index-th number card in the stack's own space (callers take it to the
    // world with TransformPoint): VerticalSpacing further down per card and a little nearer the
    // camera, so later cards lie on top. The rotation is the stack's, in world space.
    void getCardTransform(int index, out Vector3 position, out Quaternion rotation)
    {
        position = new Vector3(0f, -index * VerticalSpacing, -(index + 1) * DepthSpacing);
        rotation = transform.rotation;
    }
}
