using UnityEngine;

/// <summary>
/// 侧边图标按钮的解锁设置
/// </summary>
public class ToolIconButton : MonoBehaviour
{
    public string id;
    public Sprite adUnlockSprite;
    public UnlockManager.Type unlockType;
}
