/*
 * Applies the configured sorting layer and order to this object's Renderer on Start, in edit mode
 * too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ModifySortingOrder : MonoBehaviour {

	public int sortingOrder;

	public string sortingLayerName = "Default";

	void Start() {
		Renderer spriteRenderer = GetComponent<Renderer>();

		if (spriteRenderer != null) {
			spriteRenderer.sortingLayerName = sortingLayerName;
			spriteRenderer.sortingOrder = sortingOrder;
		}
	}
}
