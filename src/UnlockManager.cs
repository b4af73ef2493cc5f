/*
 * A lazily created singleton that decides whether a tool or a side icon is unlocked. An item is
 * unlocked either by a purchase flag for its whole type in PlayerPrefs or by a recent reward
 * timestamp saved under the item's id. Callers first store the target with SetToolUnlock or
 * SetSideIconUnlock, and then ShowReward_1 or ShowReward writes the current time for it. The
 * status getters compare that stored time with now. BaseTool and ToolIconButton each have their
 * own parallel path.
 */
using UnityEngine;
public class UnlockManager
{
    /// <summary>
    /// A stored value of 1 unlocks every item of that type; any other value falls through to the
    /// reward-time check.
    /// </summary>
    public const string allBeautyItemsKey = "AllBeautyItems";

    public const string allDressUpKey = "AllDressUp";

    public enum Type
    {
        None,
        BeautyItems,
        DressUp
    }

    private static UnlockManager m_instance;
    public ToolIconButton too;
    public BaseTool basetoo;
    private UnlockManager()
    {

    }

    public static UnlockManager instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new UnlockManager();
            }
            return m_instance;
        }
    }

    public bool GetToolUnlockStatus(BaseTool tool)
    {
        if (tool.unlockType == Type.BeautyItems)
        {
            if (PlayerPrefs.GetInt(allBeautyItemsKey, 0) == 1)
            {
                return true;
            }
        }
        else if (tool.unlockType == Type.DressUp)
        {
            if (PlayerPrefs.GetInt(allDressUpKey, 0) == 1)
            {
                return true;
            }
        }
        if (tool.adUnlockSprite != null)
        {
            if (!string.IsNullOrEmpty(tool.id))
            {
                // Ticks are 100 ns, so Ticks * 1e-8 / 60 counts units of 600 seconds. The window
                // of 1000 units is 600,000 seconds, about 6.9 days. A stored 0, which PlayerPrefs
                // returns for a missing key, means no reward was ever saved.
                int saveTime = (int)(System.DateTime.Now.Ticks * 0.00000001F / 60);
                int lastTime = PlayerPrefs.GetInt(tool.id);
                if (saveTime - lastTime < 1000 && lastTime != 0)
                {
                    return true;
                }
            }    
        }
        return false;
    }
    /// <summary>
    /// Writes the time for the tool stored by SetToolUnlock, so that call must come first.
    /// </summary>
    public void ShowReward_1()
    {
        if (basetoo.adUnlockSprite != null)
        {
            if (!string.IsNullOrEmpty(basetoo.id))
            {
                int saveTime = (int)(System.DateTime.Now.Ticks * 0.00000001F / 60);
                PlayerPrefs.SetInt(basetoo.id, saveTime);
            }
        }
    }
    public void SetToolUnlock(BaseTool tool)
    {
        basetoo = tool;
    }
    public bool GetSideIconUnlockStatus(ToolIconButton icon)
    {
        if (icon.unlockType == Type.BeautyItems)
        {
            if (PlayerPrefs.GetInt(allBeautyItemsKey, 0) == 1)
            {
                return true;
            }
        }
        else if (icon.unlockType == Type.DressUp)
        {
            if (PlayerPrefs.GetInt(allDressUpKey, 0) == 1)
            {
                return true;
            }
        }
        if (icon.adUnlockSprite != null)
        {
            if (!string.IsNullOrEmpty(icon.id))
            {
                int saveTime = (int)(System.DateTime.Now.Ticks * 0.00000001F / 60);
                int lastTime = PlayerPrefs.GetInt(icon.id);
                if (saveTime - lastTime < 1000 && lastTime != 0)
                {
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Writes the time for the icon stored by SetSideIconUnlock, so that call must come first.
    /// </summary>
    public void ShowReward()
    {
        if (too.adUnlockSprite != null)
        {
            if (!string.IsNullOrEmpty(too.id))
            {
                int saveTime = (int)(System.DateTime.Now.Ticks * 0.00000001F / 60);
                PlayerPrefs.SetInt(too.id, saveTime);
            }
        }
    }
    public void SetSideIconUnlock(ToolIconButton icon)
    {
        too = icon;
    }
}
