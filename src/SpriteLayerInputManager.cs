using UnityEngine;

/// <summary>
/// 精灵游戏层点击：点中Collider2D时向本物体发送OnClick消息
/// </summary>
public class SpriteLayerInputManager : MonoBehaviour
{
    public class TouchEvent
    {
        public GameObject pointerOnObject;
    }

    void Update()
    {
        if (!Input.GetMouseButtonDown(0) || InputUtil.CheckMouseOnUI())
        {
            return;
        }
        Collider2D col = Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition));
        if (col != null)
        {
            TouchEvent evt = new TouchEvent();
            evt.pointerOnObject = col.gameObject;
            this.SendMessage("OnClick", evt, SendMessageOptions.DontRequireReceiver);
        }
    }
}
