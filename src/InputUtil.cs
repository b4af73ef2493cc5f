/*
 * Reports whether the pointer is over UI, via the isOnUI flag or the current EventSystem.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InputUtil  {

	public static bool isOnUI = false;

	public static bool CheckMouseOnUI() {
		if (isOnUI) {
			return true;
		}
		return CheckMouseOnUGUI();
	}

	public static bool CheckMouseOnUGUI() {
		if (EventSystem.current) {
			if (Input.touchSupported && Input.touchCount > 0) {
				// With touches active, the first touch's finger id is tested.
				return EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId);
			} else {
				return EventSystem.current.IsPointerOverGameObject();
			}
		}
		return false;
	}
}
