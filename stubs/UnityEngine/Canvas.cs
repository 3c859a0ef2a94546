// Stand-in for UnityEngine.RectTransform, Canvas and CanvasGroup (Unity is not here): UI layout
// values are kept but nothing is laid out or drawn. A CanvasGroup's interactable and blocksRaycasts
// apply to everything under it, as in Unity (Selectable.IsInteractable, Engine.Click).
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
    }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }

        // Whether the enabled groups on c's object and above allow interaction (or, with
        // interaction false, raycast hits), up to a group that ignores its parents.
        internal static bool Allows(Component c, bool interaction)
        {
            for (Transform t = c.transform; t != null; t = t.parent)
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!(interaction ? g.interactable : g.blocksRaycasts)) return false;
                    if (g.ignoreParentGroups) return true;
                }
            return true;
        }
    }
}
