/*
 * On click, plays a squash-and-stretch on the tool icon and creates the SceneLoading2 prefab with
 * a 0.75 s delay and an ads controller that loads nextPageName.
 */
using UnityEngine;
using DG.Tweening;

public class NextPageTool : BaseTool
{
    [Header("Next Page")]
    [Space]
    public string nextPageName;
    protected override void OnClickTool()
    {
        // The tool disables itself on the first click, so later clicks return here and load no
        // second scene.
        if(!enabled)return;
        base.OnClickTool();
        enabled = false;
        Sequence seq = DOTween.Sequence();
        seq.Append(tool_default_Image.transform.DOScale(new Vector3(1.05f, 0.9f,1), 0.2f));
        seq.Append(tool_default_Image.transform.DOScale(new Vector3(0.9f, 1.1f, 1), 0.2f));
        seq.Append(tool_default_Image.transform.DOScale(new Vector3(1f, 1f, 1), 0.15f));
        seq.Play();
        GameObject canvas = Instantiate(Resources.Load<GameObject>("SceneLoading2"));
        canvas.name = "[SceneLoading2]";
        canvas.GetComponent<SceneLoading2>().delay = 0.75f;
        SceneLoadingAdsController sceneLoading2Ad = canvas.AddComponent<SceneLoadingAdsController>();
        sceneLoading2Ad.nextScene = nextPageName;
    }

    public override void ResetStatus()
	{

	}

	public override void InitStatus()
	{

	}
}
