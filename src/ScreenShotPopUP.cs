/*
 * Takes and shows the snapshot. The pop-up starts at zero scale. It hides the stage's corner
 * buttons around the capture, restores them, plays a quick flash, and half a second later shows
 * itself with the captured texture. On destroy it frees the texture and clears ScreenShot's state.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ScreenShotPopUP : MonoBehaviour
{
	public RawImage pic;

	private IEnumerator Start ()
	{
		transform.localScale = Vector3.zero;

		// These fixed paths must exist under /Canvas, or the SetActive calls below throw.
		GameObject bottomRight_Anchor = GameObject.Find ("/Canvas/BottomRight_Anchor");
		GameObject buttonMap = GameObject.Find ("/Canvas/ButtonMap");
		GameObject topLeft_Buttons = GameObject.Find ("/Canvas/TopLeft_Buttons");

		bottomRight_Anchor.SetActive (false);
		buttonMap.SetActive (false);
		topLeft_Buttons.SetActive (false);
		yield return new WaitForEndOfFrame ();
		Texture2D texture = ScreenShot.Capture ();
		yield return new WaitForEndOfFrame ();
		bottomRight_Anchor.SetActive (true);
		buttonMap.SetActive (true);
		topLeft_Buttons.SetActive (true);
		
		ShowPageManager.Instance.uiController.ShowMask (0.1f, 0);
		yield return new WaitForSeconds (0.5f);

		transform.localScale = Vector3.one;

		pic.texture = texture;
		// Matches the picture to the capture's aspect ratio while keeping one side. For a 2:1
		// capture in a 400×300 frame (ratio 1.33), the height stays 300 and the width becomes 600.
		float textureSc = (float)texture.width / texture.height;
		float currSc = pic.rectTransform.sizeDelta.x / pic.rectTransform.sizeDelta.y;
		if (currSc > textureSc) {
			Vector2 size = pic.rectTransform.sizeDelta;
			size.y = size.x / textureSc;
			pic.rectTransform.sizeDelta = size;
		} else {
			Vector2 size = pic.rectTransform.sizeDelta;
			size.x = size.y * textureSc;
			pic.rectTransform.sizeDelta = size;
		}
		
		yield return new WaitForSeconds (0.1f);

		SaveToAlbum ();
	}

	private void SaveToAlbum ()
	{
		ScreenShot.ScreenshotWriteToAlbum ();
	}

	public void OnClickClose ()
	{
		Destroy (gameObject);
	}

	public void OnClickEmail ()
	{
		ScreenShot.SendEmail ();
	}

	private void OnDestroy ()
	{
		Destroy (pic.texture);
		ScreenShot.Clear ();
	}
}
