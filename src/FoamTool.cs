/*
 * Lets the player spread foam over a fixed grid of check points by dragging a hand icon, and
 * removes foam near a point within a radius. The static currentTool, shared with other tools,
 * decides which tool is active: OnClickTool toggles this tool in and out of it, and Update only
 * paints while this tool holds it. A press becomes a drag once the pointer moves more than 10
 * pixels. Each frame of a drag moves the hand and calls AddFoam. foamsDictionary allows at most
 * one foam per check point until RemoveFoam or ClearFoamData frees that point. Start must run
 * before AddFoam or RemoveFoam, because it creates the dictionary.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
public class FoamTool : BaseTool
{
    [Header("Foam Tool Setting")]
    [Space]
    //指定放置需要掃描檢查區
    public ScribbleCheckData checkData;

    public Image hand;
    public Transform foamPrefab;
    public Transform foamAddContainer;
    
    [Header("Sound Effect")]
    public AudioClip addFoamSound;
    public AudioClip removeFoamSound;
    public string addFoamSoundPath;
    public string removeFoamSoundPath;
    
    [Header("Random Offset/Scale")]
    public float randomOffset = 0.25f;
    public float randomScale = 0.5f;

    /// <summary>
    /// Check points in foamAddContainer's local space. This is the same list object as
    /// checkData.checkPoints, so changes to either are seen by both.
    /// </summary>
    List<Vector2> foamZonePoints;
    /// <summary>
    /// Keyed by a check point's "x-y" text, so (1.5, -2) gives "1.5--2" in a culture that writes
    /// decimals with a dot. A key being present means that point already has foam.
    /// </summary>
    Dictionary<string, Transform> foamsDictionary;
    /// <summary>
    /// The hand's starting local position, put back each time the tool is selected.
    /// </summary>
    Vector3 m_cacheHandPos;
	/// <summary>
	/// True from the moment a press passes the 10-pixel threshold until release or deactivation. It
	/// gates foam painting and the looping drag sound.
	/// </summary>
	bool m_isMouseMoved;
    Vector3 m_mousePressPos;
    
    protected override void Start()
    {
        base.Start();
        m_cacheHandPos = hand.transform.localPosition;
        foamZonePoints = checkData.checkPoints;
        foamsDictionary = new Dictionary<string, Transform>();
    }

    protected override void OnClickTool()
    {
        base.OnClickTool();

        // Clicking a different tool first turns off any active FoamTool and makes this one
        // current. Clicking the tool that is already current turns it off.
        if(this != currentTool)
        {

            DisableCurrentFoamTool();

            PlayRotateAnim();



            currentTool = this;
            
            
            hand.gameObject.SetActive(true);
            // Update only moves the hand and adds foam while the hand is the last sibling, so this
            // line enables painting.
            hand.transform.SetAsLastSibling();
            // Stops any fade-out still running, so its OnComplete cannot hide the hand after it
            // has been shown again.
            hand.DOKill();
            hand.transform.localPosition = m_cacheHandPos;
            hand.color = new Color(1, 1, 1, 0);
            hand.DOFade(1, 0.5f);
        }else
        {
            DisableCurrentFoamTool();
        }
    }

    /// <summary>
    /// Static so it can switch off whichever FoamTool is active. It does nothing when currentTool
    /// is null or is another kind of tool.
    /// </summary>
    public static void DisableCurrentFoamTool()
    {
        if (currentTool != null && currentTool is FoamTool)
        {
            currentTool.ResetAnim();

            FoamTool foamTool = currentTool as FoamTool;
            foamTool.hand.DOKill();
            foamTool.hand.DOFade(0, 0.5f).OnComplete(()=> {
                foamTool.hand.gameObject.SetActive(false);
            });
            // With currentTool cleared, the next Update of the old tool ends any drag in progress.
            currentTool = null;
        }
    }

    public override void ResetStatus()
    {
        ResetAnim();
        // When keepStatus is true, only the animation is reset and the foam and hand stay as they
        // are.
        if (!keepStatus)
        {

            // RemoveFoamAnim destroys each child only after its shrink tween, so childCount stays
            // the same during this loop. Each child plays its own remove sound.
            for (int i = 0; i < foamAddContainer.childCount; i++)
            {
                RemoveFoamAnim(foamAddContainer.GetChild(i));
            }

            hand.DOKill();
            hand.DOFade(0, 0.5f).OnComplete(() => {
                hand.gameObject.SetActive(false);
            });
            if (currentTool != null && currentTool is FoamTool)
            {

                currentTool = null;
            }
            // The dictionary is emptied at once, while old foam is still shrinking, so new foam
            // can be added at the same points right away.
            ClearFoamData();
        }
    }

    public override void InitStatus()
    {

    }

    /// <summary>
    /// Adds foam at every uncovered check point closer than gridSize.x * 0.01 to the given point in
    /// local units. For example, a gridSize.x of 50 gives a 0.5 radius. One call can add several
    /// foams and plays the add sound once for each.
    /// </summary>
    public void AddFoam(Vector3 worldPos)
    {
        Vector2 localPos = foamAddContainer.InverseTransformPoint(worldPos);

        for (int i = 0; i < foamZonePoints.Count; i++)
        {
            Vector2 checkVec2 = foamZonePoints[i];

            string key = checkVec2.x + "-" + checkVec2.y;

            if (!foamsDictionary.ContainsKey(key) && Vector2.Distance(localPos, checkVec2) < checkData.gridSize.x * 0.01f)
            {

                Transform foam = Instantiate(foamPrefab);
                foam.parent = foamAddContainer;
                foam.localScale = Vector3.zero;
                // Jitters x and y by up to ±randomOffset. z is -childCount*0.01, counting this
                // foam, so the third child gets -0.03 and each newer foam has a more negative z.
                foam.localPosition = new Vector3(checkVec2.x + Random.Range(-randomOffset, randomOffset), checkVec2.y + Random.Range(-randomOffset, randomOffset), -foamAddContainer.childCount*0.01f) ;
                // Grows from zero to the prefab's x scale ± randomScale on all axes. A prefab
                // scale of 1 with randomScale 0.5 gives a size between 0.5 and 1.5.
                foam.DOScale(foamPrefab.localScale.x + Random.Range(-randomScale, randomScale), 0.3f);


                foamsDictionary[key] = foam;
                if (addFoamSound)
				{
					AudioManager.Instance.PlaySoundEffect(addFoamSound, 1.0f);
				}
				else if (!string.IsNullOrEmpty(addFoamSoundPath))
				{
					AudioManager.Instance.PlaySoundEffect(addFoamSoundPath, 1.0f);
				}
			}
        }
    }

    /// <summary>
    /// radius is in foamAddContainer local units. Points without foam are skipped, and each removed
    /// point becomes free for AddFoam again.
    /// </summary>
    public void RemoveFoam(Vector3 worldPos, float radius)
    {
        Vector2 localPos = foamAddContainer.InverseTransformPoint(worldPos);

        for (int i = 0; i < foamZonePoints.Count; i++)
        {
            Vector2 checkVec2 = foamZonePoints[i];

            string key = checkVec2.x + "-" + checkVec2.y;

            if (foamsDictionary.ContainsKey(key) && Vector2.Distance(localPos, checkVec2) < radius)
            {
                RemoveFoamAnim(foamsDictionary[key]);
                foamsDictionary.Remove(key);
            }
        }
    }

    /// <summary>
    /// Called once per foam, so removing many foams in one call plays many sounds.
    /// </summary>
    void RemoveFoamAnim(Transform foam)
    {
        if (removeFoamSound)
        {
            AudioManager.Instance.PlaySoundEffect(removeFoamSound, 1.0f);
        }
        else if (!string.IsNullOrEmpty(removeFoamSoundPath))
        {
            AudioManager.Instance.PlaySoundEffect(removeFoamSoundPath, 1.0f);
        }
        foam.DOScale(0, 0.25f).OnComplete(() =>
        {
            Destroy(foam.gameObject);
        });
    }

    public void ClearFoamData()
    {
        foamsDictionary.Clear();
    }

    void Update()
    {
        if (currentTool == this)
        {
            if (Input.GetMouseButtonDown(0))
            {
                // The guard keeps the press position from being overwritten while a drag is still
                // marked as moving.
                if (!m_isMouseMoved)
                    m_mousePressPos = Input.mousePosition;
                m_OnToolStart.Invoke();
                if (startDragSound)
                {
                    AudioManager.Instance.PlaySoundEffect(startDragSound, 1.0f);
                }
                else if (!string.IsNullOrEmpty(startDragSoundPath))
                {
                    AudioManager.Instance.PlaySoundEffect(startDragSoundPath, 1.0f);
                }
            }

            if (Input.GetMouseButton(0))
            {
                // The threshold is 10 screen pixels.
                if (!m_isMouseMoved && Vector3.Distance(Input.mousePosition, m_mousePressPos) > 10)
                {
                    m_isMouseMoved = true;
                    if (dragingToolSound)
                    {
                        m_dragingToolSoundId = AudioManager.Instance.PlayMusic(dragingToolSound, 1.0f, true, false);
                    }
                    else if (!string.IsNullOrEmpty(dragingToolSoundPath))
                    {
                        m_dragingToolSoundId = AudioManager.Instance.PlayMusic(dragingToolSoundPath, 1.0f, true, false);
                    }
                }
                if (m_isMouseMoved){
                    Vector2 localPos;
                    // When the pointer maps into the hand's parent RectTransform, the hand follows
                    // the pointer and foam is added at the hand's world position. Otherwise foam
                    // is added at the camera's world point under the pointer.
                    if (hand && RectTransformUtility.ScreenPointToLocalPointInRectangle(hand.transform.parent as RectTransform, Input.mousePosition, Camera.main, out localPos))
                    {

                        // If other UI has been moved above the hand, no foam is added.
                        if (hand.transform.GetSiblingIndex() == hand.transform.parent.childCount - 1)
                        {
                            hand.rectTransform.anchoredPosition = localPos;
                            AddFoam(hand.transform.position);
                        }
                    }
                    else
                    {
                        AddFoam(Camera.main.ScreenToWorldPoint(Input.mousePosition));
                    }
                }
            }
        }

        // A drag ends when the button is released or when another tool takes over currentTool. A
        // drag must have actually started for this to run.
        if ((Input.GetMouseButtonUp(0) || currentTool != this) && m_isMouseMoved)
        {
            if (endDragSound)
            {
                AudioManager.Instance.PlaySoundEffect(endDragSound, 1.0f);
            }
            else if (!string.IsNullOrEmpty(endDragSoundPath))
            {
                AudioManager.Instance.PlaySoundEffect(endDragSoundPath, 1.0f);
            }
            // Stops the looping drag sound by the id saved when it started.
            if (!string.IsNullOrEmpty(m_dragingToolSoundId))
            {
				AudioManager.Instance.StopMusicByGUID(m_dragingToolSoundId);
                m_dragingToolSoundId = null;
            }
			m_isMouseMoved = false;
			m_OnToolEnd.Invoke();
        }
    }
}
