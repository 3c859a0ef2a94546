using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Cancel (the back button) quits the app. Application.Quit is ignored in the editor.
/// </summary>
public class DeckBuilderInput : MonoBehaviour,
	ICancelHandler // called when back button is pressed
{
	public void OnCancel(BaseEventData eventData) 
	{
		Application.Quit();
	}
}
