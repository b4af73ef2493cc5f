/*
 * A draggable UI tool. Start records the tool image's rest position, scale, rotation and sprite,
 * hooks handlers onto a UGUIDrag on the same object, and then applies lock state. A locked tool
 * shows a lock image and has its UGUIDrag disabled. Tapping it starts a rewarded ad or opens the
 * shop, and Update removes the lock once the unlock manager names this tool. Pointer events are
 * shared with the parent PageView: DragValidCheck accepts only steep upward drags for the tool,
 * and OnDrag passes other movement to the page. m_isDown and m_isDragTool carry state between
 * these handlers and decide whether the tool accepts raycasts.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using DG.Tweening;

public class BaseTool : MonoBehaviour, ICanvasRaycastFilter, 
    IPointerClickHandler, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    //tool id
    [Header ("Unlock Settting")]
    public string id;
    public static BaseTool currentTool;
    //tool will keep status forever or reset to default
    public bool keepStatus;

    //special group unlock
    public string groudId;

    //for unlock
    public Sprite iapUnlockSprite;
    public Sprite adUnlockSprite;
	public UnlockManager.Type unlockType;

	/// <summary>
	/// Local position and uniform scale of the generated lock image. In the ad-locked case the
	/// position is also multiplied by lockImgScale; in the IAP case it is used as is.
	/// </summary>
	public Vector2 lockImgPos;
    public float lockImgScale = 1;
    //call functions
    [Header("Call Functions")]
    [SerializeField]
    protected UnityEvent m_OnToolStart = new UnityEvent();
    [SerializeField]
    protected UnityEvent m_OnToolEnd = new UnityEvent();
    [SerializeField]
    protected UnityEvent m_OnToolClick = new UnityEvent();

    /// <summary>
    /// These expose the serialized events to code. BaseTool itself raises only the click event,
    /// from OnClickTool; derived tools such as CollisionTriggerTool raise the start and end events.
    /// </summary>
    public UnityEvent onToolStart { get { return m_OnToolStart; } }
    public UnityEvent onToolEnd { get { return m_OnToolEnd; } }
    public UnityEvent onToolClick { get { return m_OnToolClick; } }

    //default images
    [Header("Images")]
    public Image tool_default_Image;
    public Image tool_bottom_img;
    public Sprite tool_used_sprite;
    /// <summary>
    /// Sprite captured in Start. It is put back in OnDragToolTweenOver after tool_used_sprite has
    /// replaced it during a drag.
    /// </summary>
    protected Sprite m_tool_default_sprite;

    //edge filp
    [Header("Edge Flip")]
    public bool canEdgeFlip;

    //Anim
    [Header("Anim")]
    public float jumpHeight = 25; 
    public float rotateAngle = 15;
    /// <summary>
    /// Distance in screen pixels from the left or right edge at which FlipTool mirrors or restores
    /// the tool.
    /// </summary>
    public float edgeDistance = 20;

    //drag zone restrict
    [Header("Drag Zone Restrict")]
    public bool restrict;
    /// <summary>
    /// World-space box that clamps the drag target when restrict is on. With the default it spans x
    /// from -3.84 to 3.84 and y from -3 to 5.
    /// </summary>
    public Rect dragZone = new Rect(-3.84f, -3, 7.68f, 8);

    //sound
    [Header("Sound AudioClip")]
    public AudioClip clickToolSound;
    public AudioClip startDragSound; 
    public AudioClip dragingToolSound; 
    public AudioClip endDragSound;

    /// <summary>
    /// Each path is used only when the matching AudioClip field is empty; the clip always wins.
    /// </summary>
    public string clickToolSoundPath;
    public string startDragSoundPath;
    public string dragingToolSoundPath;
    public string endDragSoundPath;

    //cache value
    protected UGUIDrag m_drag;
    protected PageView m_pageView;
    /// <summary>
    /// The three cache fields are filled in Start only when tool_default_Image is set. ResetAnim
    /// and PlayJumpAnim tween back to them.
    /// </summary>
    protected Vector3 m_cacheToolScale;
    protected Vector3 m_cacheDefaultPos;
    protected Vector3 m_cacheDefaultRotate;
    /// <summary>
    /// Handle returned by PlayMusic for the looping drag sound. It is null when no loop is playing.
    /// </summary>
    protected string m_dragingToolSoundId;
    protected Image m_lockImg;
    GameObject backups;
    /// <summary>
    /// Tools in one group end up holding the same Image instance through this property, which
    /// Update relies on to find them.
    /// </summary>
    public Image lockImg
    {
        get
        {
            return m_lockImg;
        }
        set
        {
            this.m_lockImg = value;
        }
    }


    //cache status
	protected bool m_isDragTool;
	/// <summary>
	/// Set by OnBeginDrag and cleared by OnEndDrag and SetDragEnable(false). OnDrag ignores events
	/// while it is false.
	/// </summary>
	protected bool m_isDown;
    protected virtual void Start()
    {
        if (string.IsNullOrEmpty(this.id))
        {
            // For example, an object named Brush gets the id tool_Brush.
            this.id = "tool_" + this.gameObject.name;
        }
        if (tool_default_Image)
        {
            this.m_cacheDefaultPos = tool_default_Image.rectTransform.anchoredPosition;
            this.m_cacheToolScale = tool_default_Image.transform.localScale;
            this.m_cacheDefaultRotate = tool_default_Image.transform.localEulerAngles;
            this.m_tool_default_sprite = tool_default_Image.sprite;
        }
        // GetComponentInParent also checks this object. The drag and click handlers use m_pageView
        // without a null check.
        this.m_pageView = this.GetComponentInParent<PageView>();
        this.m_drag = this.GetComponent<UGUIDrag>();
        if (m_drag)
        {
            this.m_drag.DragValidCheckEvent += DragValidCheck;
            this.m_drag.OnBeginDragAction += OnDragToolBegin;
            this.m_drag.OnEndDragAction += OnDragToolEnd;
            this.m_drag.OnDragAction += OnDragTool;
            this.m_drag.OnTweenOverAction += OnDragToolTweenOver;
        }


        // Runs after the handlers are hooked. A locked tool keeps its handlers, but its UGUIDrag
        // is switched off.
        InitUnlockStatus();
    }


    /// <summary>
    /// The first matching case wins: an IAP sprite, then an ad sprite, then group membership. A
    /// tool with a sprite builds a lock image only if the unlock manager reports it as still
    /// locked.
    /// </summary>
    protected virtual void InitUnlockStatus()
    {
        if (iapUnlockSprite != null)//设置为IAP需要解锁
        {
            if (!UnlockManager.instance.GetToolUnlockStatus(this))
            {
                GameObject obj = new GameObject("lockImg");
                this.m_lockImg = obj.AddComponent<Image>();
                // The lock image does not take raycasts, so taps fall through to the tool, and
                // OnPointerClick can run the unlock flow.
                this.m_lockImg.raycastTarget = false;
                m_lockImg.sprite = iapUnlockSprite;
                if (string.IsNullOrEmpty(this.groudId))
                {
                    m_lockImg.rectTransform.SetParent(this.transform);
                }
                else
                {
                    // A grouped tool puts its lock under the shared parent, so one image stands
                    // for the whole group.
                    m_lockImg.rectTransform.SetParent(this.transform.parent);
                }
                m_lockImg.transform.localPosition = lockImgPos ;
                m_lockImg.transform.localScale = Vector3.one * lockImgScale;
                // Sizes the rect to the sprite's pixel size; the local scale set above applies on
                // top of that.
                m_lockImg.SetNativeSize();

                UGUIDrag drag = this.GetComponent<UGUIDrag>();
                if (drag)
                {
                    // A locked tool cannot be dragged until Update re-enables the UGUIDrag.
                    drag.enabled = false;
                }
            }
        }
        else if ( adUnlockSprite != null)//设置为AD需要解锁
        {
            if (!UnlockManager.instance.GetToolUnlockStatus(this))
            {
                GameObject obj = new GameObject("lockImg");
                this.m_lockImg = obj.AddComponent<Image>();
                this.m_lockImg.raycastTarget = false;
                m_lockImg.sprite = adUnlockSprite;
                if (string.IsNullOrEmpty(this.groudId))
                {
                    m_lockImg.rectTransform.SetParent(this.transform);
                }
                else
                {
                    m_lockImg.rectTransform.SetParent(this.transform.parent);
                }
                m_lockImg.transform.localPosition = this.lockImgPos * lockImgScale;
                m_lockImg.transform.localScale = Vector3.one * lockImgScale;
                m_lockImg.SetNativeSize();
                UGUIDrag drag = this.GetComponent<UGUIDrag>();
                if (drag)
                {
                    drag.enabled = false;
                }
            }
        }
        else if (!string.IsNullOrEmpty(groudId))
        {
            //其他需要解锁
            BaseTool[] this_tools_list = this.transform.parent.GetComponentsInChildren<BaseTool>();
            foreach (BaseTool tool in this_tools_list)
            {
                if (tool != this && tool.groudId == groudId && tool.lockImg != null)
                {
                    this.lockImg = tool.lockImg;
                    this.id = tool.id;
                    this.adUnlockSprite = tool.adUnlockSprite;
                    this.iapUnlockSprite = tool.iapUnlockSprite;
                    UGUIDrag drag = this.GetComponent<UGUIDrag>();
                    if (drag)
                    {
                        drag.enabled = false;
                    }
                    // The first matching sibling is used.
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Polled every frame. When the SDK manager's number is 2 and the unlock manager's basetoo
    /// carries this tool's id, the lock is removed once.
    /// </summary>
    public void Update()
    {
        if (SDKManager.GetInstance().number == 2)
        {
            if (UnlockManager.instance.basetoo.id == id)
            {
                // A tool with no lock image does nothing here.
                backups = m_lockImg != null ? m_lockImg.gameObject : null;
                if (backups != null)
                {
                    //同组的工具共用一个锁
                    foreach (BaseTool tool in string.IsNullOrEmpty(groudId) ? new BaseTool[] { this } : this.transform.parent.GetComponentsInChildren<BaseTool>())
                    {
                        if (tool.lockImg == m_lockImg) tool.GetComponent<UGUIDrag>().enabled = true;
                    }
                    // Unity destroys the object at the end of the frame. After that, m_lockImg
                    // compares equal to null in every tool that shared it, so Unlocked returns
                    // true for all of them.
                    Destroy(backups);
                    // Resetting the number stops other tools from acting on the same signal.
                    SDKManager.GetInstance().number = 0;
                }
            }
        }
    }

    //解锁触发逻辑
    protected virtual bool Unlocked(PointerEventData eventData = null)
    {
        if (m_lockImg != null)
        {
            if (adUnlockSprite != null)
            {
                if (eventData == null || !eventData.dragging)
                {
                    SDKManager.GetInstance().number_1 = 2;
                    // Records this tool with the unlock manager before the rewarded ad is
                    // requested.
                    UnlockManager.instance.SetToolUnlock(this);
                    SDKManager.GetInstance().RequestAd(AdType.ShowReward);
                }
            }
            else if (iapUnlockSprite != null)
            {
                if (eventData == null || !eventData.dragging)
                {
                    AudioManager.Instance.PlaySoundEffect("UI/button_shop_pop", 1f);
                    GameObject obj = GameObject.Instantiate(Resources.Load<GameObject>("ShopPopUp"));
                    // SetParent keeps the world position by default, which is why scale and local
                    // position are reset right after.
                    obj.transform.SetParent(GameObject.Find("/Canvas").transform);
                    obj.transform.localScale = Vector3.one;
                    obj.transform.localPosition = Vector3.zero;
                }
            }
            return false;
        }
        return true;
    }

    protected bool DragValidCheck(PointerEventData eventData)
    {
        // Example: a drag straight up by 100 px gives atan2(-100, 0) = -90°, which is negated to
        // 90° and accepted. A drag to the right gives atan2(0, -100) = 180°, negated to -180°, and
        // is rejected.
        float angle = -(Mathf.Atan2(eventData.pressPosition.y - eventData.position.y , eventData.pressPosition.x - eventData.position.x )) * Mathf.Rad2Deg;//pressPosition－start point. position－end point.
        // The pointer must also be moving up in this frame, not just be above the press point.
        if (eventData.delta.y > 0 && angle > 30 && angle < 150)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// reset tool status
    /// </summary>
    public virtual void ResetStatus()
    {
    }
    /// <summary>
    /// init tool status
    /// </summary>
    public virtual void InitStatus()
    {
    }

    /// <summary>
    /// UGUIDrag calls this when the tool itself starts moving. The bottom-image fade and the sprite
    /// swap are undone in OnDragToolTweenOver.
    /// </summary>
    protected virtual void OnDragToolBegin(UGUIDrag drag, PointerEventData eventData)
    {
         //temp set tool image
         if (tool_used_sprite)
         {
             tool_default_Image.sprite = tool_used_sprite;
             tool_default_Image.SetNativeSize();
         }
        //bottom anim
        if (tool_bottom_img)
        {
            tool_bottom_img.DOFade(0, 0.5f);
        }
        this.m_isDragTool = true;
        //set sound
        if (startDragSound)
        {
            AudioManager.Instance.PlaySoundEffect(startDragSound);
        }
        else if( !string.IsNullOrEmpty(startDragSoundPath))
        {
            AudioManager.Instance.PlaySoundEffect(startDragSoundPath);
        }

        if (dragingToolSound)
        {
            // The looping drag sound keeps playing until OnDragToolEnd stops it by this handle.
            this.m_dragingToolSoundId = AudioManager.Instance.PlayMusic(dragingToolSound, 1, true);
        }
        else if (!string.IsNullOrEmpty(dragingToolSoundPath))
        {
            this.m_dragingToolSoundId = AudioManager.Instance.PlayMusic(dragingToolSoundPath, 1, true);
        }
    }

    /// <summary>
    /// Each drag step clamps before flipping. Derived tools call this first, so they read the
    /// clamped target position.
    /// </summary>
    protected virtual void OnDragTool(UGUIDrag drag, PointerEventData eventData)
    {
        DragZoneRestrict();

        FlipTool();
    }

    /// <summary>
    /// Example with the default zone: a target at (5, 6) is clamped to (3.84, 5).
    /// </summary>
    protected virtual void DragZoneRestrict()
    {
        if (restrict && m_drag)
        {
            Vector3 dragTargetPos = m_drag.dragTargetWorldPos;
            if (dragTargetPos.x < dragZone.xMin)
            {
                dragTargetPos.x = dragZone.xMin;
            }
            else if (dragTargetPos.x > dragZone.xMax)
            {
                dragTargetPos.x = dragZone.xMax;
            }
            if (dragTargetPos.y < dragZone.yMin)
            {
                dragTargetPos.y = dragZone.yMin;
            }
            else if (dragTargetPos.y > dragZone.yMax)
            {
                dragTargetPos.y = dragZone.yMax;
            }

            // Vector3 is a value type, so the clamped copy must be written back.
            m_drag.dragTargetWorldPos = dragTargetPos;
        }
    }

    /// <summary>
    /// Uses the pointer's screen x. With edgeDistance 20 on a 1080-wide screen, x &lt; 20 mirrors
    /// the image and x &gt; 1060 restores it. In between, the current facing is kept, so the tool
    /// does not flicker mid-screen.
    /// </summary>
    protected virtual void FlipTool()
    {
        if (canEdgeFlip)
        {
            if (Input.mousePosition.x < edgeDistance)
            {
                tool_default_Image.transform.localScale = new Vector3(-this.m_cacheToolScale.x, this.m_cacheToolScale.y, this.m_cacheToolScale.z);
            }
            else if (Input.mousePosition.x > Screen.width - edgeDistance)
            {
                tool_default_Image.transform.localScale = this.m_cacheToolScale;
            }
        }
    }

    /// <summary>
    /// UGUIDrag calls this when the tool is released. It sends the page view back to its current
    /// page, plays the end sound and stops the drag loop.
    /// </summary>
    protected virtual void OnDragToolEnd(UGUIDrag drag, PointerEventData eventData)
    {
        this.m_isDragTool = true;
        this.m_pageView.GotoPage(this.m_pageView.currentPage, true);
        if (endDragSound)
        {
            AudioManager.Instance.PlaySoundEffect(endDragSound);
        }
        else if (!string.IsNullOrEmpty(endDragSoundPath))
        {
            AudioManager.Instance.PlaySoundEffect(endDragSoundPath);
        }

        if (!string.IsNullOrEmpty(this.m_dragingToolSoundId))
        {
            AudioManager.Instance.StopMusicByGUID(this.m_dragingToolSoundId);
            // Clearing the handle makes a repeated end call skip stopping the sound again.
            this.m_dragingToolSoundId = null;
        }
    }

    /// <summary>
    /// Runs when UGUIDrag reports its tween as finished. Clearing m_isDragTool here, not at
    /// release, keeps the tool out of raycasts until it has settled.
    /// </summary>
    protected virtual void OnDragToolTweenOver(UGUIDrag drag)
    {
        if (tool_used_sprite)
        {
            tool_default_Image.sprite = m_tool_default_sprite;
            tool_default_Image.SetNativeSize();
        }
        if (tool_bottom_img)
        {
            tool_bottom_img.DOFade(1, 0.5f);
        }
        this.m_isDragTool = false;
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        // A locked tool never reaches the jump, the sound or the click event; a tap on it starts
        // the unlock flow instead.
        if (!Unlocked(eventData)) return;

        if (!eventData.dragging)
        {
            // PlayJumpAnim disables m_drag until it finishes, so repeated taps during a jump do
            // not stack jumps.
            if (m_drag && m_drag.enabled)
            {
                PlayJumpAnim();
            }
            if (clickToolSound)
            {
                AudioManager.Instance.PlaySoundEffect(clickToolSound);
            }
            else if (!string.IsNullOrEmpty(clickToolSoundPath))
            {
                AudioManager.Instance.PlaySoundEffect(clickToolSoundPath);
            }
            OnClickTool();
        }

        // The page view receives OnEndDrag whether or not the pointer was dragging.
        m_pageView.OnEndDrag(eventData);
    }

    /// <summary>
    /// Without a UGUIDrag, every move scrolls the page. Otherwise steep upward moves are left to
    /// UGUIDrag, and any other move scrolls the page unless the tool is already being dragged.
    /// </summary>
    public virtual void OnDrag(PointerEventData eventData)
    {
        if (!this.m_isDown)
        {
            return;
        }
        this.m_isDragTool = false;
        if (!m_drag)
        {
            this.m_pageView.OnDrag(eventData);
            return;
        }

        float angle = -(Mathf.Atan2(eventData.pressPosition.y - eventData.position.y, eventData.pressPosition.x - eventData.position.x)) * Mathf.Rad2Deg;//pressPosition－start point. position－end point.

        if (eventData.delta.y > 0 && angle > 30 && angle < 150)//只负责横向
        {
            //do nothing
        }
        else
        {
            if (!this.m_drag.isDragging)
            {
                this.m_pageView.OnDrag(eventData);
            }
            // Records whether UGUIDrag took over, so OnEndDrag knows whether to settle the page or
            // finish a scroll.
            this.m_isDragTool = m_drag.isDragging;
        }
    }

    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        // A second begin while m_isDown is already set is ignored.
        if (this.m_isDown)
        {
            return;
        }
        this.m_isDown = true;
        this.m_pageView.OnBeginDrag(eventData);
    }

    public virtual void OnEndDrag(PointerEventData eventData)
    {
        // After a tool drag, the page snaps back to its current page instead of handling the end
        // of a scroll.
        if (this.m_isDragTool)
        {
            this.m_pageView.GotoPage(this.m_pageView.currentPage, true);
        }
        else
        {
            this.m_pageView.OnEndDrag(eventData);
        }
        this.m_isDown = false;
    }

    protected virtual void OnClickTool()
    {
        this.m_OnToolClick.Invoke(); 
    }

    /// <summary>
    /// Four 0.1 s tweens from the cached rest y. With jumpHeight 25 and rest y 0, the path is 25,
    /// 0, 12.5, 0 over 0.4 s, so the image always lands at rest. The drag and this component stay
    /// off until OnComplete turns them back on.
    /// </summary>
    public virtual void PlayJumpAnim()
    {
        this.m_drag.enabled = false;
        this.enabled = false;
        Sequence seq = DOTween.Sequence();
        float currentPosY = m_cacheDefaultPos.y;
        seq.Append(tool_default_Image.rectTransform.DOAnchorPosY(currentPosY + jumpHeight, 0.1f));
        seq.Append(tool_default_Image.rectTransform.DOAnchorPosY(currentPosY, 0.1f));
        seq.Append(tool_default_Image.rectTransform.DOAnchorPosY(currentPosY + jumpHeight / 2, 0.1f));
        seq.Append(tool_default_Image.rectTransform.DOAnchorPosY(currentPosY, 0.1f));
        seq.OnComplete(()=> { this.m_drag.enabled = true; this.enabled = true; });
        seq.Play();

        if (tool_bottom_img)
        {
            Sequence seqB = DOTween.Sequence();
            // The bottom image mirrors the jump downward, starting from where it currently is.
            currentPosY = tool_bottom_img.rectTransform.anchoredPosition.y;
            seqB.Append(tool_bottom_img.rectTransform.DOAnchorPosY(currentPosY - jumpHeight, 0.1f));
            seqB.Append(tool_bottom_img.rectTransform.DOAnchorPosY(currentPosY, 0.1f));
            seqB.Append(tool_bottom_img.rectTransform.DOAnchorPosY(currentPosY - jumpHeight / 2, 0.1f));
            seqB.Append(tool_bottom_img.rectTransform.DOAnchorPosY(currentPosY, 0.1f));

            seqB.Play();
        }
    }

    /// <summary>
    /// Lifts the image by jumpHeight and tilts it to rotateAngle in 0.25 s. It then swings between
    /// ±rotateAngle with an endless yoyo loop until ResetAnim kills it.
    /// </summary>
    public virtual void PlayRotateAnim()
    {
        this.tool_default_Image.rectTransform.DOKill();
        this.tool_default_Image.rectTransform.DOAnchorPosY(m_cacheDefaultPos.y + jumpHeight, 0.25f);

        this.tool_default_Image.rectTransform.DOLocalRotate(new Vector3(0, 0, rotateAngle), 0.25f).OnComplete(() =>
        {
            //rotate spring
            this.tool_default_Image.rectTransform.DOLocalRotate(new Vector3(0, 0, -rotateAngle), 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        });

        if (this.tool_bottom_img)
        {
            this.tool_bottom_img.DOKill();
            this.tool_bottom_img.DOFade(0, 0.5f);
        }
    }

    /// <summary>
    /// Stops every tween on the image and eases it back to the values cached in Start.
    /// </summary>
    public virtual void ResetAnim()
    {
        this.tool_default_Image.rectTransform.DOKill();
        this.tool_default_Image.rectTransform.DOAnchorPos(m_cacheDefaultPos, 0.5f);
        this.tool_default_Image.rectTransform.DOLocalRotate(m_cacheDefaultRotate, 0.25f);
        this.tool_default_Image.rectTransform.DOScale(m_cacheToolScale, 0.5f);
        if (this.tool_bottom_img)
        {
            this.tool_bottom_img.DOKill();
            this.tool_bottom_img.DOFade(1, 0.5f);
        }
    }

    public virtual void SetTouchEnable(bool value)
    {
        // Needs a Graphic on this object. With raycastTarget off, the tool receives no pointer
        // events.
        this.GetComponent<Graphic>().raycastTarget = value;
    }

    public bool GetTouchEnable()
    {
        return this.GetComponent<Graphic>().raycastTarget;
    }

    /// <summary>
    /// Passing false also clears m_isDown, so OnDrag ignores movement until the next OnBeginDrag.
    /// </summary>
    public virtual void SetDragEnable(bool value)
    {
        if (!value)
        {
            if (m_drag)
            {
                m_drag.canDrag = false;
            }
            this.m_isDown = false;
        }
        else
        {
            if (m_drag)
            {
                m_drag.canDrag = true;
            }
        }
    }

    /// <summary>
    /// Returning false hides the tool from UI raycasts, so while it is dragged, pointer events
    /// reach whatever lies beneath.
    /// </summary>
    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
	{
		return !this.m_isDragTool;
	}
}
