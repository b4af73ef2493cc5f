/*
 * Tweezers tool: hovering starts tracking the first collider and plays particles. While a collider
 * is tracked, a per-frame counter rises, and at 100 frames the collider is destroyed and its
 * sprite fades out and is removed. The tool image alternates between two sprites on a 21-frame
 * cycle. Ending the drag clears tracking and stops the particles.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;

public class TweezersTool : CollisionTriggerTool
{
    [Header("Tweezers Tool")]
    [Space]
    public ParticleSystem usingParticle;
    public Sprite usedSprite1;
    public Sprite usedSprite2;

    private Collider2D m_currCollider;
    private int m_hoverTime;

    private int m_tick;

    protected override void OnToolHover(Collider2D[] hoverObjs)
    {
        // Only a new first collider resets the count, so repeated hovers over the same object keep
        // adding frames.
        if (hoverObjs[0] != m_currCollider)
        {
            m_currCollider = hoverObjs[0];
            m_hoverTime = 0;

            if (usingParticle)
            {
                usingParticle.Play();
            }
        }
    }

    private void OnToolHoverOut()
    {
        m_hoverTime = 0;
        m_currCollider = null;

        if (usingParticle)
        {
            usingParticle.Stop();
        }
    }

    protected override void OnDragToolEnd(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragToolEnd(drag, eventData);

        OnToolHoverOut();
    }
    
    private void Update()
    {
        if(m_currCollider)
        {
            m_hoverTime++;

            // The count is in frames, so hold time depends on frame rate: 100 frames is about 1.7
            // seconds at 60 fps.
            if (m_hoverTime == 100)
            {
                var sr = m_currCollider.GetComponent<SpriteRenderer>();
                sr.DOFade(0, 0.5f).OnComplete(() =>
                {
                    Destroy(sr);
                });
                Destroy(m_currCollider);
                m_currCollider = null;
                m_hoverTime = 0;
            }

            m_tick++;
            if (m_tick == 1)
            {
                tool_default_Image.sprite = usedSprite1;
            }
            else if(m_tick == 10)
            {
                tool_default_Image.sprite = usedSprite2;
            }
            else if (m_tick > 20)
            {
                m_tick = 0;
            }
        }
    }
}
