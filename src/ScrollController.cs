/*
 * Drags the main camera sideways with the pointer pressed on this object, keeping its x between
 * zero and the boundary read from the deck builder at press time.
 */
using UnityEngine;
public class ScrollController: MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}	
	
	public DeckBuilder deckBuilder;
	Vector3 origin;
	Vector3 diference;
	float xBoundry;
	
	void OnMouseDown(){
		origin = new Vector3(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, Camera.main.transform.position.y, Camera.main.transform.position.z);
		xBoundry = deckBuilder.GetXBoundry();
	}
	void OnMouseDrag(){
		if (!GameController.Instance.UIShown){
			diference = new Vector3(Camera.main.ScreenToWorldPoint(Input.mousePosition).x - Camera.main.transform.position.x, 0, 0);
			// Subtracting the pointer's offset from the press origin keeps the grabbed point under
			// the pointer; dragging is ignored while UI is shown.
			Camera.main.transform.position =origin - diference;
			Camera.main.transform.position = new Vector3(Mathf.Clamp(Camera.main.transform.position.x,0,xBoundry),Camera.main.transform.position.y,Camera.main.transform.position.z);
		}
	}
	void OnMouseUp(){
	}
}
