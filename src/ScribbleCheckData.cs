using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 涂抹检查区：检查点（本地坐标）与网格大小
/// </summary>
public class ScribbleCheckData : MonoBehaviour
{
    public List<Vector2> checkPoints = new List<Vector2>();
    public Vector2 gridSize;
}
