/*
 * Bath bomb tool: when dropped over a target it shows its bath water variant, returns to its start
 * position with drag and touch disabled, and plays its sound. Input comes back when the return
 * tween ends.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BathWaterTool : CollisionTriggerTool
{
    [Header("Bath Water Tool")]
    [Space]
    public int showWaterIndex;

	public AudioClip usedSound;
	public string usedSoundPath;

	protected override void OnToolHover (Collider2D[] hoverObjs)
	{
		BathPageManager.Instance.bathtubController.ShowBathWater(showWaterIndex);
		this.SetDragEnable (false);
		this.SetTouchEnable (false);
		this.m_drag.BackPosition ();
		// An assigned clip takes priority over the resource path; with neither set, no sound
		// plays.
		if (usedSound) {
			AudioManager.Instance.PlaySoundEffect (usedSound,1f);
		} else if(!string.IsNullOrEmpty(usedSoundPath)){
			AudioManager.Instance.PlaySoundEffect (usedSoundPath,1f);
		}
	}
	protected override void OnDragToolTweenOver (UGUIDrag drag)
	{
		base.OnDragToolTweenOver (drag);
		this.SetDragEnable (true);
		this.SetTouchEnable (true);
	}
	public override void ResetStatus ()
	{
		foreach (var collider in colliders) {
			collider.enabled = false;
		}
	}

	public override void InitStatus ()
	{
	}
}
