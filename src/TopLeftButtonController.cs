/*
 * Manages the top-left menu: the list button expands the audio, home, shop and more-games buttons
 * by tweening them out, and collapses them back onto the list and audio positions. Start records
 * those resting positions, applies the saved audio setting and collapses the menu after one
 * second. Each show or hide blocks clicks for 0.35 s, a little longer than its 0.3 s tweens. Other
 * buttons load the home page through a new loading object or open the shop and contact panels.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 游戏页面左上方按钮管理器
/// </summary>
public class TopLeftButtonController : MonoBehaviour
{
    public Image btnList;
    public Image btnAudio;
    public Image btnRateus;
    public Image btnShop;
    public Image btnHome;
    public Image btnMoregame;

    public Sprite btnCloseSprite;
    public Sprite btnOpenSprite;

    public Sprite btnAudioCloseSprite;
    public Sprite btnAudioOpenSprite;

    private Vector2 audioPos;
    private Vector2 btnListPos;

    /// <summary>
    /// False until the first SetEnableClick, so clicks are ignored for about 1.35 s after Start.
    /// </summary>
    private bool m_clickEnable;
    /// <summary>
    /// Starts true because the buttons begin expanded; the HideButtons call in Start sets it to
    /// false.
    /// </summary>
    private bool m_listOpened = true;
    public GameObject Contact;
    public GameObject back;
    public GameObject back_1;
    public GameObject back_2;

    public GameObject button_1;
	public GameObject button_2;
    void Awake()
    {
        // The shop button is hidden when the SDK contact flag is off and back is assigned.
        if(!SDKManager.GetInstance().contact && back != null)
        {
            btnShop.gameObject.SetActive (false);
        }
    }

    IEnumerator Start()
    {
        audioPos = btnAudio.rectTransform.anchoredPosition;
        btnListPos = btnList.rectTransform.anchoredPosition;

        // The saved flag defaults to 1 (sound on), and the int is used directly as the listener
        // volume, 0 or 1.
        int audio = PlayerPrefs.GetInt("audio",1);
        btnAudio.GetComponent<Toggle>().isOn = audio == 1;
        btnAudio.GetComponent<Toggle>().onValueChanged.AddListener(OnAudioButtonChange);
        AudioListener.volume = audio;

        // Waits one second before collapsing, so the expanded menu is shown at first.
        yield return new WaitForSeconds(1);

        HideButtons();
    }

    /// <summary>
    /// 显示按钮
    /// </summary>
    public void ShowButtons()
    {
        m_clickEnable = false;
        Invoke("SetEnableClick",0.35f);

        float duration = 0.3f;
        btnAudio.gameObject.SetActive(true);
        // The shop button is shown only when the SDK contact flag is set; otherwise it stays as it
        // was.
        if(null!=btnShop&&SDKManager.GetInstance().contact)
        {
            btnShop.gameObject.SetActive (true);
            btnShop.rectTransform.DOAnchorPosX(315,duration).SetEase(Ease.OutBack);
        }
        btnHome.gameObject.SetActive(true);
        btnAudio.rectTransform.DOAnchorPosY(-155, duration).SetEase(Ease.OutBack);

        btnHome.rectTransform.DOAnchorPosX(155, duration).SetEase(Ease.OutBack);
        btnMoregame.rectTransform.DOAnchorPosY(-260, duration).SetEase(Ease.OutBack);

        btnList.sprite = btnCloseSprite;
        m_listOpened = true;
    }

    /// <summary>
    /// 隐藏按钮
    /// </summary>
    public void HideButtons()
    {
        m_clickEnable = false;
        Invoke("SetEnableClick", 0.35f);
        float duration = 0.3f;
        // Audio, home and shop collapse onto the list button; more-games moves to the audio
        // button's resting spot.
        btnAudio.rectTransform.DOAnchorPos(btnListPos, duration)
            .SetEase(Ease.InBack);
        btnHome.rectTransform.DOAnchorPos(btnListPos, duration)
            .SetEase(Ease.InBack);
        if(null!=btnShop)
        {
            btnShop.rectTransform.DOAnchorPos(btnListPos, duration)
            .SetEase(Ease.InBack);
        }
        // Only this tween has a callback, so deactivation waits for it; all four tweens share the
        // 0.3 s duration.
        btnMoregame.rectTransform.DOAnchorPos(audioPos, duration)
            .SetEase(Ease.InBack)
            .OnComplete(
            ()=>{
                btnAudio.gameObject.SetActive(false);
                btnHome.gameObject.SetActive(false);
                if(null!=btnShop)
                {
                    btnShop.gameObject.SetActive(false);
                }
            });
        btnList.sprite = btnOpenSprite;
        m_listOpened = false;
    }



    private void SetEnableClick()
    {
        m_clickEnable = true;
    }
    public void OnClickButton(string btnName)
    {
        // Clicks are also ignored once the component is disabled, which the home button does so
        // that a second load cannot start.
        if (!m_clickEnable || !enabled)
        {
            return;
        }
        AudioManager.Instance.PlaySoundEffect("UI/button1", 1);
        switch (btnName)
        {
            case "ButtonList":
                if (m_listOpened)
                {
                    HideButtons();
                }
                else
                {
                    ShowButtons();
                }
                // An ad request is sent each time the list is toggled.
                SDKManager.GetInstance ().RequestAd (AdType.ShowNativeInterstitialAd);
                break;
            case "ButtonRateus":
                break;
            case "ButtonHome":
                // The loader is built from a Resources prefab, and the added controller loads
                // HomePage after its 2 s delay.
                GameObject _loading2 = Instantiate(Resources.Load<GameObject>("SceneLoading2"));
                SceneLoadingAdsController _sceneLoading = _loading2.AddComponent<SceneLoadingAdsController>();
                _sceneLoading.nextScene = "HomePage";
                enabled = false;
                break;
			case "ButtonShop":
				back_1.SetActive (true);
				break;
			case "ButtonMoreGame":
				Contact.SetActive (true);
				break;
        }
    }

	public void CloceContact(){
		Contact.SetActive (false);
	}

	public void ShowBack_1()
	{
		back_1.SetActive (true);
		back.SetActive (false);
	}

	public void ShowBack_2()
	{
		back_2.SetActive (true);
		back.SetActive (false);
	}

    public void Close()
    {
		back_1.SetActive (false);
    }

    public void OnAudioButtonChange(bool isOn)
    {
        btnAudio.GetComponent<Toggle>().isOn = isOn;
        // Stored as 1 or 0, the form that Start reads back.
        PlayerPrefs.SetInt("audio",isOn?1:0);
        AudioListener.volume = isOn ? 1 : 0;
    }
}
