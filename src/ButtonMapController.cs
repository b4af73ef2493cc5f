/*
 * The map button asks for confirmation; on yes, it spawns the SceneLoading2 prefab with a
 * SceneLoadingAdsController aimed at MapPage and disables itself so that later clicks do nothing.
 */
using UnityEngine;

public class ButtonMapController : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{

	}
	public void OnClickMap()
	{
		if (enabled)
		{
			AudioManager.Instance.PlaySoundEffect("UI/button1");
			ConfirmPopUpController confirmPopUpController = ConfirmPopUpController.CreateAlert();
			confirmPopUpController.Show("你确定你要回到地图上去吗?你会在仙境中失去记忆。", (result) =>
				{
					if (result)
					{
						GameObject loadingSceneGo =
							Instantiate(Resources.Load<GameObject>("SceneLoading2"));
						SceneLoadingAdsController sceneAdsController = loadingSceneGo.AddComponent<SceneLoadingAdsController>();
						sceneAdsController.nextScene = "MapPage";
						enabled = false;
					}
				});
		}

		// The interstitial request is made on every click, even when the component is disabled and
		// before the dialog is answered.
		SDKManager.GetInstance().RequestAd(AdType.ShowInterstitialAd);
	}
}
