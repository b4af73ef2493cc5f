/*
 * Grows the object to baseScale times (1 + scale) when pressed and tweens it back to baseScale on
 * release, both over `during` seconds; a disabled component ignores both events.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class UITouchScale : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public float scale = 0.1f;

	public float during = 0.15f;
	public Vector3 baseScale = Vector3.one;

	void Start()
	{

	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if(enabled)
		transform.DOScale( baseScale * (1 + scale), during);
	    
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (enabled)
			transform.DOScale( baseScale, during);
	}
}
