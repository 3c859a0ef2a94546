using UnityEngine;

// The Facebook example scene, as its scene file would hold it: a camera and one object per example menu
// (AccessTokenMenu, AppEvents, AppLinks), each drawing its buttons with OnGUI. The menus are internal to the
// game's assembly, as in the SDK's example, so they are found there by name, as a scene names its scripts.
public static partial class Scenes
{
    public static void Facebook()
    {
        var cam = new GameObject("Main Camera").AddComponent<Camera>();
        cam.gameObject.tag = "MainCamera";
        cam.orthographic = true;
        cam.transform.position = new Vector3(0, 0, -10);
        foreach (string menu in new[] { "AccessTokenMenu", "AppEvents", "AppLinks" })
            new GameObject(menu).AddComponent(typeof(GameController).Assembly.GetType("Facebook.Unity.Example." + menu, true));
    }
}
