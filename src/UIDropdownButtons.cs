/*
 * Shows the Buttons only while the required Toggle is on. It starts with the toggle off and the
 * buttons hidden, and clicking any button turns the toggle off again.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class UIDropdownButtons : MonoBehaviour
{
    public Button[] Buttons;

	// Use this for initialization
	void Start ()
    {
        var t = GetComponent<Toggle>();
        t.isOn = false;
        Toggle();

        foreach (var b in Buttons)
        {
            b.onClick.AddListener(OnClick);
        }
	}

    void OnClick()
    {
        // This only changes the toggle; the buttons are hidden by Toggle, which this method does
        // not call.
        GetComponent<Toggle>().isOn = false;
    }
    
    public void Toggle()
    {
        bool isOn = GetComponent<Toggle>().isOn;

        foreach(var b in Buttons)
        {
            b.gameObject.SetActive(isOn);
        }
    }
}
