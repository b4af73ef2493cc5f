using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 侧边图标按钮的解锁设置
/// </summary>
public class ToolIconButton : MonoBehaviour, IPointerClickHandler
{
    public string id;
    public Sprite adUnlockSprite;
    public UnlockManager.Type unlockType;

    protected Image m_lockImg;

    void Start()
    {
        if (adUnlockSprite != null)//设置为AD需要解锁
        {
            if (!UnlockManager.instance.GetSideIconUnlockStatus(this))
            {
                GameObject obj = new GameObject("lockImg");
                this.m_lockImg = obj.AddComponent<Image>();
                this.m_lockImg.raycastTarget = false;
                m_lockImg.sprite = adUnlockSprite;
                m_lockImg.rectTransform.SetParent(this.transform);
                m_lockImg.transform.localPosition = Vector3.zero;
                m_lockImg.transform.localScale = Vector3.one;
                m_lockImg.SetNativeSize();
                this.GetComponent<Button>().interactable = false;
            }
        }
    }

    void Update()
    {
        if (SDKManager.GetInstance().number == 1)
        {
            if (UnlockManager.instance.too == this && m_lockImg != null)
            {
                this.GetComponent<Button>().interactable = true;
                Destroy(m_lockImg.gameObject);
                SDKManager.GetInstance().number = 0;
            }
        }
    }

    //解锁触发逻辑
    public void OnPointerClick(PointerEventData eventData)
    {
        if (m_lockImg != null && !eventData.dragging)
        {
            SDKManager.GetInstance().number_1 = 1;
            UnlockManager.instance.SetSideIconUnlock(this);
            SDKManager.GetInstance().RequestAd(AdType.ShowReward);
        }
    }
}
