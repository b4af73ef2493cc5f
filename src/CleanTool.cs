/*
 * Cleaning tool whose colliders are leaf objects: hovering fades each enabled leaf out and drops
 * it 5 units over 2 s, then hides it. Start records each leaf's local position so that ResetStatus
 * and InitStatus can put the leaves back when the page changes, unless keepStatus is set.
 */
using UnityEngine;
using DG.Tweening;

public class CleanTool : CollisionTriggerTool
{

    private Vector3[] m_leafsPos;

    protected override void Start()
    {
        base.Start();

        if (colliders != null)
        {
            m_leafsPos = new Vector3[colliders.Length];
            for (int i = 0; i < colliders.Length; i++)
            {
                m_leafsPos[i] = colliders[i].transform.localPosition;
            }
        }
    }

	protected override void OnToolHover(Collider2D[] hoverObjs)
	{
		foreach (Collider2D col in hoverObjs)
		{
			// Disabling the collider at once stops the same leaf from being picked again while it
			// falls.
			if (col.enabled)
			{
                //渐隐
                col.GetComponent<SpriteRenderer>().DOFade(0, 2);
                col.enabled = false;
                col.transform.DOLocalMoveY(col.transform.localPosition.y - 5, 2).OnComplete(()=>{
                    col.gameObject.SetActive(false);
                });
			}
		}
	}

    public override void ResetStatus()
    {
        base.ResetStatus();
        if (!keepStatus)
        {
            for (int i = 0; i < colliders.Length; i++)
            {
                var leaf = colliders[i].transform;
                leaf.localPosition = m_leafsPos[i];

                // Tweens on the transform are killed so a falling leaf stops and stays at its
                // restored position.
                leaf.DOKill(false);
                var sr = leaf.GetComponent<SpriteRenderer>();
                sr.DOKill(false);
                sr.DOFade(0, 0.5f).OnComplete(()=>{
                    sr.gameObject.SetActive(false);
                });
            }
        }
    }

    public override void InitStatus()
    {
        if (!keepStatus)
        {
            for (int i = 0; i < colliders.Length; i++)
            {
                var leaf = colliders[i].transform;
                // Leaves are reactivated and faded from whatever alpha they had up to 1 over 0.5
                // s.
                leaf.gameObject.SetActive(true);
                leaf.localPosition = m_leafsPos[i];

                leaf.DOKill(false);
                var sr = leaf.GetComponent<SpriteRenderer>();
                sr.DOKill(false);
                sr.DOFade(1, 0.5f);
            }
        }
    }
}
