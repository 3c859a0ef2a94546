/*
 * Captures the view of a Camera on the same object as PNG bytes. F12 saves them to a file, while
 * ScreenCapture hands them to a caller. Both use TakeScreenShot, which never calls back if no
 * Camera is attached.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;

public class UIScreenCapture : MonoBehaviour
{
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.F12))
		{
			StartCoroutine(TakeScreenShot(Screen.width, Screen.height, 
				delegate(byte[] pngData) 
				{
					string filename = ScreenShotName(Screen.width, Screen.height);
					System.IO.File.WriteAllBytes(filename, pngData) ;
					Debug.Log(string.Format("Took screenshot to: {0}", filename));

				}));
		}
	}

	static string ScreenShotName(int width, int height) 
	{
		// For a 1920x1080 screen this gives screen_1920x1080_ plus the local time as
		// yyyy-MM-dd_HH-mm-ss and .png.
		return string.Format("{0}/screen_{1}x{2}_{3}.png", 
			Application.persistentDataPath, 
			width, height, 
			System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
	}

	public void ScreenCapture(Action<byte[]> callback)
	{
		StartCoroutine(TakeScreenShot(Screen.width, Screen.height, callback));
	}

	IEnumerator TakeScreenShot(int width, int height, Action<byte[]> callback)
	{ 
		// Waits until the frame has finished rendering before capturing.
		yield return new WaitForEndOfFrame(); 

		Camera cam = GetComponent<Camera>(); 

		if (cam != null)
		{
			RenderTexture rt = new RenderTexture(width, height, 24); 
			cam.targetTexture = rt; 

			Texture2D screenShot = new Texture2D(width, height, TextureFormat.RGB24, false); 

			cam.Render(); 

			// ReadPixels copies from the active render texture, so rt must be made active first.
			RenderTexture.active = rt; 

			screenShot.ReadPixels(new Rect(0, 0, width, height), 0, 0); 

			// restore to before state
			cam.targetTexture = null; 
			RenderTexture.active = null; 
			Destroy(rt); 

			byte[] pngData = screenShot.EncodeToPNG();
			Destroy(screenShot);
			callback(pngData);
		}
	} 
}
