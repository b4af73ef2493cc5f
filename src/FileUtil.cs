using UnityEngine;

public class FileUtil
{
    /// <summary>
    /// StreamingAssets 目录，以 "/" 结尾，可直接作为 WWW 的 URL
    /// </summary>
    public static string streamingAssetPath
    {
        get
        {
            string path = Application.streamingAssetsPath;
            return (path.Contains("://") ? path : "file://" + path) + "/";
        }
    }
}
