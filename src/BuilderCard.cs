using UnityEngine;

public class BuilderCard : Card 
{
	public bool selected;
	/// <summary>
	/// World-space distance along x, not screen pixels, despite the name.
	/// </summary>
	public float dragPixels = 0.25f;	//Amount after wich we consider the drag to start
	public DeckBuilder deckBuilder;
	public bool topDeck = true;
	Vector3 origin;
	Vector3 diference;
	bool dragging = false;		//Know if we are dragging
	float xBoundry;		//The bondry to wich the map can be dragged
	
	void Start()
	{
		dragging = false;
	}
	
	void OnMouseDown()
	{
		dragging = false;
		//Gets the original mouse click position
		origin = new Vector3(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, Camera.main.transform.position.y, Camera.main.transform.position.z);
		//Tell the DeckBuilder of the boundry
		xBoundry = deckBuilder.GetXBoundry();
	}
	
	/// <summary>
	/// Dragging a card scrolls the camera along x instead of moving the card.
	/// </summary>
	void OnMouseDrag()
	{
		if(!GameController.Instance.UIShown){
			// The drag is happening, this will recenter the map with the new pos
			//Gets the new mouse click position
			Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			//Calculates the diference and ignores the y as we don't wanna move that way
			diference = new Vector3(pos.x - Camera.main.transform.position.x, 0, 0);
			
			//Set the dragging if was enough to be considered to be dragging
			if (Mathf.Abs(pos.x - origin.x) > dragPixels)
				dragging = true;
			
			// If dragging we use the origin
			Camera.main.transform.position = origin - diference;
			//But stops it from falling outside of the boundry
			Camera.main.transform.position = new Vector3(Mathf.Clamp(Camera.main.transform.position.x, 0, xBoundry),
			                                             Camera.main.transform.position.y, Camera.main.transform.position.z);
		}
	}
	
	void OnMouseUp()
	{
		//If we are not dragging then it was a card click
		if (!dragging){
			if(!GameController.Instance.UIShown){
				deckBuilder.SelectCard(this);
				deckBuilder.PlayCardSound();
			}
		}
		else
			dragging = false;
	}
	
	
}
