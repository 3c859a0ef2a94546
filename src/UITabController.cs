/*
 * Shows only the panel at the given index and hides all others, playing a click when the
 * controller is active and that panel was hidden; Start opens DefaultTab the same way.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ToggleGroup))]
public class UITabController : MonoBehaviour 
{
	public GameObject[] Panels;
	public int DefaultTab;

	public void TabPressed(int index)
	{
		if (gameObject.activeSelf)
		{
			if (!Panels[index].activeInHierarchy)
			{
				GameController.Instance.PlayClick();
			}
		}

		for(int i = 0; i < Panels.Length; ++i)
		{
			if (i == index)
			{
				Panels[i].SetActive(true);
			}
			else
			{
				Panels[i].SetActive(false);
			}
		}
	}

	void Start()
	{
		TabPressed(DefaultTab);
	}
}
