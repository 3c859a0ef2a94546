/*
 * Assigns the game's UI camera to the Canvas on the same object at start, so that object needs a
 * Canvas.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICameraConnect : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        var canvas = GetComponent<Canvas>();
        canvas.worldCamera = GameController.Instance.UICamera;
    }
}
