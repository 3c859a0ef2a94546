using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Controls a stage, switches between displaying and hidding levels
/// </summary>
public class GameStage : MonoBehaviour, IPointerDownHandler
{
	/// <summary>
	/// Used as the topmost sibling index; must match the number of stage siblings under the parent.
	/// </summary>
	const int STAGE_COUNT = 10;
	const int STAGE_LEVELS = 4;
	
	//Connection to controller
	public GameController gameControler;

	//Unique number of this stage
	public int stage;		//set in inspector

	//Lock image for this stage
	public Image lockedImage;

	//Buttons for playing each level
	public Button playOne;
	public Button playTwo;
	public Button playThree;
	public Button playFour;

	//Lock images for each level
	public Image lockedTwo;
	public Image lockedThree;
	public Image lockedFour;


	//Player Portrait for level
	public Texture2D portrait;			//set in inspector

	public void Start ()
	{
	}
	
	//Updates the state of the display
	public void OnEnable ()
	{
		//Calculate state of stage and levels
		int levels = gameControler.Level;
		// Four levels per stage, so Level 0-3 gives stage 1, Level 4-7 gives stage 2; Level 5
		// gives curStage 2 and curLevel 2.
		int curStage = (levels / STAGE_LEVELS) + 1;
		// curLevel is 1-based within the stage: Level 5 leaves 5+1-4 = 2, so the first two buttons
		// of stage 2 are shown.
		int curLevel = levels + 1 - (curStage - 1) * STAGE_LEVELS;

		//Show unlocked if at or higher than player's current stage
		if (curStage >= stage) {
			//sets the color according to the stage it is representing
			GetComponent<Image> ().color = new Color (255,255,255);
			//hide lock image
			if (lockedImage != null)
				lockedImage.gameObject.SetActive (false);

		}
		//Show locked otherwise
		else {
			//sets the color according to the stage it is representing
			GetComponent<Image> ().color = new Color (0.03f,0.03f,0.03f);
			//show lock image
			if (lockedImage != null)
				lockedImage.gameObject.SetActive (true);
		}

		//Show and hide buttons & locks based on stage & level progress
        if (lockedTwo != null)
            lockedTwo.gameObject.SetActive(curStage == stage && curLevel < 2);
        // Level locks only appear on the current stage, so earlier and later stages never show
        // them.
        if (lockedThree != null)
            lockedThree.gameObject.SetActive(curStage == stage && curLevel < 3);
        if (lockedFour != null)
            lockedFour.gameObject.SetActive(curStage == stage && curLevel < 4);

        // Earlier stages show every button; the current stage shows buttons up to curLevel; later
        // stages show none.
        if (playOne != null)
            playOne.gameObject.SetActive(curStage > stage || (curStage == stage && curLevel >= 1));
        if (playTwo != null)
            playTwo.gameObject.SetActive(curStage > stage || (curStage == stage && curLevel >= 2));
        if (playThree != null)
            playThree.gameObject.SetActive(curStage > stage || (curStage == stage && curLevel >= 3));
        if (playFour != null)
            playFour.gameObject.SetActive(curStage > stage || (curStage == stage && curLevel >= 4));

        //Display This stage if on current stage
        if (curStage == stage)
			DisplayStage ();
	}

	//Displays this stage on click
	public void OnPointerDown (PointerEventData eventData)
	{
		DisplayStage ();
	}

	//Displays this stage, hiding overlapping siblings
	private void DisplayStage ()
	{
		//Display and hide parent children
		Component[] stages = transform.parent.GetComponentsInChildren<Component> ();
		// GetComponentsInChildren returns every component of every descendant, so non-GameStage
		// entries are filtered by the cast below.
		for (int i=0; i<stages.Length; i++) {
			GameStage stage = stages[i] as GameStage;
            // Stages numbered 0 or below are never reordered.
            if (stage != null && stage.stage > 0)
            {
                // Later stages go to the back in reverse order, e.g. with this stage 3, stage 4
                // goes to index 9 and stage 10 to index 3, so the nearest later stage draws above
                // the farther ones.
                if (stage.stage > this.stage)
                {
                    //places the current stage (1) at the end (10), (2) at the end - 1 (9), etc.
                    stages[i].transform.SetSiblingIndex(STAGE_COUNT - stage.stage + this.stage);
                } else if (stage.stage < this.stage) {
					//places the stages before the current stage at the incrementing end of the array, having its siblings overlap
                    stages[i].transform.SetSiblingIndex(stage.stage-1);
                }
			}
		}

		//Display prefab
		transform.SetSiblingIndex (STAGE_COUNT);
	}

	//Plays first level, sets level, and sends to display
	public void PlayFirst ()
	{
		//play button sound
		gameControler.PlayClick ();
		//play puzzle display
		gameControler.PlayCaravanLevel ((stage-1)*STAGE_LEVELS+0, portrait, string.Empty);
	}
	//Plays second level, sets level, and sends to display
	public void PlaySecond ()
	{
        gameControler.PlayClick ();
        gameControler.PlayCaravanLevel ((stage-1)*STAGE_LEVELS+1, portrait, string.Empty);
	}
	//Plays third level, sets level, and sends to display
	public void PlayThird ()
	{
        gameControler.PlayClick ();
        gameControler.PlayCaravanLevel ((stage-1)*STAGE_LEVELS+2, portrait, string.Empty);
	}
	//Plays fourth level, sets level, and sends to display
	public void PlayFourth ()
	{
        gameControler.PlayClick ();
        gameControler.PlayCaravanLevel ((stage-1)*STAGE_LEVELS+3, portrait, string.Empty);
	}

    //Plays the given level
	public void PlayLevel (int level)
	{
		//play button sound
		gameControler.PlayClick ();
		//play puzzle display
		gameControler.PlayCaravanLevel (level, portrait, string.Empty);
	}
}
