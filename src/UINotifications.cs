/*
 * Shows a timed popup with a message, optional images and response buttons, and reports which
 * button was pressed. Every ShowNotification overload ends in the six-argument one, which lays out
 * the canvas and then starts popupNotification to fade the canvas in, hold it for runTime seconds
 * and fade it out. mHideRoutine keeps that coroutine so a new notification or a button press can
 * stop it, and mStartTime, set as it starts, keeps presses from counting during the fade-in.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UINotifications : MonoBehaviour 
{
	public enum NotificationButtons
	{
		Close,
		Yes,
		No,
		Play
	}

	/// <summary>
	/// Lets a caller supply an image later: the loader receives a callback to invoke with the
	/// sprite once it is ready.
	/// </summary>
	public delegate void LoadImage (System.Action<Sprite> imageLoaded);

	public Canvas NotificationCanvas;

	public Image NotificationImage;
	public RectTransform MessageArea;
	public Image MessageImage;
	public Text MessageText;

	public Button CloseButton;
	public Button YesButton;
	public Button NoButton;
	public Button PlayButton;

	public float FadeInDuration = 0.2f;
	public float FadeOutDuration = 0.5f;

	System.Action<NotificationButtons> mCallback;

	Coroutine mHideRoutine;

	float mStartTime;

	/// <summary>
	/// Hides the canvas until a notification is shown and wires each assigned button to report its
	/// own enum value.
	/// </summary>
	void Start()
	{
		if (NotificationCanvas != null)
		{
			NotificationCanvas.gameObject.SetActive(false);
		}

		if (CloseButton != null)
		{
			CloseButton.onClick.AddListener
			(
				delegate { ButtonClicked(NotificationButtons.Close); }
			);
		}

		if (YesButton != null)
		{
			YesButton.onClick.AddListener
			(
				delegate { ButtonClicked(NotificationButtons.Yes); }
			);
		}

		if (NoButton != null)
		{
			NoButton.onClick.AddListener
			(
				delegate { ButtonClicked(NotificationButtons.No); }
			);
		}

		if (PlayButton != null)
		{
			PlayButton.onClick.AddListener
			(
				delegate { ButtonClicked(NotificationButtons.Play); }
			);
		}
	}

	void ButtonClicked(NotificationButtons button)
	{
		// Presses count only after the fade-in time, so with FadeInDuration 0.2 a click 0.1
		// seconds after showing is ignored and the popup stays up.
		if (Time.time - mStartTime > FadeInDuration)
		{
			StopCoroutine(mHideRoutine);
			mHideRoutine = null;
			NotificationCanvas.gameObject.SetActive(false);

			mCallback(button);
		}
	}

	public void ShowNotification(string message, float runTime)
	{
		ShowNotification(null, null, message, null, null, runTime);
	}

	public void ShowNotification(string message, 
		NotificationButtons[] buttons, 
		System.Action<NotificationButtons> callback, 
		float runTime)
	{
		ShowNotification(null, null, message, buttons, callback, runTime);
	}

	public void ShowNotification(Sprite placeHolderImage,
		Sprite messageImage,
		string message,
		NotificationButtons[] buttons,
		System.Action<NotificationButtons> callback,
		float runTime,
		LoadImage imageLoader)
	{
		ShowNotification(placeHolderImage, messageImage, message, buttons, callback, runTime);

		// The placeholder shows at once and a non-null loaded sprite replaces it; if
		// placeHolderImage was null, the image object stays hidden.
		if (imageLoader != null)
		{
			imageLoader(delegate (Sprite image) 
			{
				if (image != null)
				{
					NotificationImage.sprite = image;
				}
			});
		}
	}

	public void ShowNotification(Sprite notificationImage,
		Sprite messageImage,
		string message,
		NotificationButtons[] buttons,
		System.Action<NotificationButtons> callback,
		float runTime)
	{
		GameController.Instance.PlayNotification();

		// Stops the earlier popup first so its fade-out cannot hide this one.
		if (mHideRoutine != null)
		{
			StopCoroutine(mHideRoutine);
			mHideRoutine = null;
			NotificationCanvas.gameObject.SetActive(false);
		}

		if (messageImage != null)
		{
			MessageImage.sprite = messageImage;
			MessageImage.gameObject.SetActive(true);
			// With an image, the text's top anchor drops to 0.3 of its parent's height, leaving
			// the space above for the image.
			MessageText.rectTransform.anchorMax = new Vector2(1, 0.3f);
		}
		else
		{
			MessageImage.gameObject.SetActive(false);
			MessageText.rectTransform.anchorMax = new Vector2(1, 1f);
		}

		MessageText.text = message;

		mCallback = callback;
		if (notificationImage != null)
		{
			NotificationImage.sprite = notificationImage;
			NotificationImage.gameObject.SetActive(true);
			// A side image takes the left 20% of the width, so the message area starts there.
			MessageArea.anchorMin = new Vector2(0.2f, 0);
		}
		else
		{
			NotificationImage.gameObject.SetActive(false);
			MessageArea.anchorMin = new Vector2(0f, 0);
		}

		if (CloseButton != null)
		{
			CloseButton.gameObject.SetActive(false);
		}
		if (YesButton != null)
		{
			YesButton.gameObject.SetActive(false);
		}
		if (NoButton != null)
		{
			NoButton.gameObject.SetActive(false);
		}
		if (PlayButton != null)
		{
			PlayButton.gameObject.SetActive(false);
		}

		if (buttons == null)
		{
			MessageArea.anchorMax = new Vector2(1f, 1f);
		}
		else
		{
			// Each requested button reserves 15% of the width at the right: for two buttons
			// minAnchor is 0.7, the message ends at 0.7 and the buttons span 0.7 to 0.85 and 0.85
			// to 1.0.
			float minAnchor = 1f - (buttons.Length * 0.15f);
			MessageArea.anchorMax = new Vector2(minAnchor, 1);

			for(int i = 0; i < buttons.Length; ++i)
			{
				Button b = null;
				switch (buttons[i])
				{
				case NotificationButtons.Close:
					b = CloseButton;
					break;
				
				case NotificationButtons.Yes:
					b = YesButton;
					break;

				case NotificationButtons.No:
					b = NoButton;
					break;

				case NotificationButtons.Play:
					b = PlayButton;
					break;

				default:
					break;
				}

				// An entry whose button field is unassigned still reserves width but does not
				// advance minAnchor, so its slot stays empty at the right.
				if (b != null)
				{
					b.gameObject.SetActive(true);
					RectTransform rt = b.GetComponent<RectTransform>();
					rt.anchorMin = new Vector2(minAnchor, 0);
					minAnchor += 0.15f;
					rt.anchorMax = new Vector2(minAnchor, 1f);
				}
			}
		}

		mHideRoutine = StartCoroutine(popupNotification(runTime));
	}

	IEnumerator popupNotification(float runTime)
	{
		mStartTime = Time.time;

		CanvasGroup cg = NotificationCanvas.GetComponent<CanvasGroup>();
		if (cg == null)
		{
			NotificationCanvas.gameObject.SetActive(true);
			yield return new WaitForSeconds(runTime);
		}
		else
		{
			cg.alpha = 0;

			NotificationCanvas.gameObject.SetActive(true);

			// fade in
			float startTime = Time.time;
			yield return null;
			float fadeTime = Time.time - startTime;

			while (fadeTime < FadeInDuration)
			{
				// After one frame at alpha 0, alpha grows linearly, e.g. 0.5 at 0.1 seconds into a
				// 0.2 second fade-in.
				cg.alpha = fadeTime / FadeInDuration;
				yield return null;
				fadeTime = Time.time - startTime;
			}
			cg.alpha = 1;

			// run time
			yield return new WaitForSeconds(runTime);

			// fade out
			startTime = Time.time;
			fadeTime = Time.time - startTime;
			while (fadeTime < FadeOutDuration)
			{
				cg.alpha = 1f - (fadeTime / FadeOutDuration);
				yield return null;
				fadeTime = Time.time - startTime;
			}
		}

		NotificationCanvas.gameObject.SetActive(false);
		mHideRoutine = null;
	}
}
