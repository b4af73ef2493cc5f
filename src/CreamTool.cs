/*
 * Cream painting tool built on ScribbleTool: when a stroke ends, the painted canvas fades out, is
 * cleared, then fades back in empty, ready for the next stroke.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class CreamTool : ScribbleTool
{
    private Coroutine m_fadeOut;

    protected override void Start()
    {
        base.Start();
        m_OnToolEnd.AddListener(OnToolEnd);
    }

    private void OnToolEnd()
    {
        // A running fade is stopped before a new one starts, so two coroutines never set the
        // canvas alpha at once.
        if (m_fadeOut != null)
        {
            StopCoroutine(m_fadeOut);
        }
        m_fadeOut = StartCoroutine(FadeOut());
    }

    IEnumerator FadeOut()
    {
        if (painterCanvas.isInited)
        {
            for (int i = 0; i < 100; i++)
            {
                float a = painterCanvas.GetCanvasAlpha();
                // Steps alpha down by 0.01 per frame and skips steps already passed: at alpha 0.5
                // the first step is i = 51, so the fade is shorter when less was showing.
                if (a > 1 - i * 0.01f)
                {
                    painterCanvas.SetCanvasAlpha(1 - i * 0.01f);
                    yield return new WaitForEndOfFrame();
                }
            }

            //重置
            painterCanvas.ResetCanvas();

            for (int i = 0; i < 100; i++)
            {
                float a = painterCanvas.GetCanvasAlpha();
                if (a < i * 0.01f)
                {
                    painterCanvas.SetCanvasAlpha(i * 0.01f);
                    yield return new WaitForEndOfFrame();
                }
            }

            // The fade-in loop stops at 0.99, so full alpha is set here.
            painterCanvas.SetCanvasAlpha(1);
        }
    }

    public override void ResetStatus()
    {
        ScribbleTool.DisableCurrentScribbleTool();
    }
}
