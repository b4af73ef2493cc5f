/*
 * Captures the screen into a texture and keeps a PNG copy in a shared static buffer, which the
 * album and email calls write to screenshot.png and pass by path to Android activity methods.
 * Capture must run first; Clear empties the buffer so those calls do nothing.
 */
using UnityEngine;

public class ScreenShot
{
	private static byte[] m_bytes = null;

	public static byte[] imgBytes
	{
		get
		{
			return m_bytes;
		}
	}

	public static Texture2D Capture()
	{
		//创建截图区域大小
		int width = Screen.width;
		int height = Screen.height;
		
		Texture2D tex = new Texture2D (width, height, TextureFormat.RGB24, false);
		tex.ReadPixels (new Rect (0f, 0f, width, height), 0, 0, false);
		//将图片信息编码为字节信息
		m_bytes = tex.EncodeToPNG();
		tex.Compress (false);
		tex.Apply ();

		return tex;
	}
	
	//保存到app私有途径
	static string SaveToLocal()
	{
		string filename = null;
		if(m_bytes != null && m_bytes.Length > 0)
		{
			if(Application.platform == RuntimePlatform.OSXEditor || 
			   Application.platform == RuntimePlatform.WindowsEditor)
			{
				// Trims the six-character Assets folder name so the file lands in the project
				// folder.
				filename = Application.dataPath.Substring(0,Application.dataPath.Length-6) + "/screenshot.png";
			}
			else
			{
				filename = Application.persistentDataPath + "/screenshot.png";
			}
			System.IO.File.WriteAllBytes(filename, m_bytes);
		}
		return filename;
	}
	
	//保存到系统相册中
	public static void ScreenshotWriteToAlbum()
	{
		if(m_bytes != null && m_bytes.Length > 0)
		{
			CallActivity("screenshotWriteToAlbum", SaveToLocal());
		}
	}
	
	//发送邮件
	public static void SendEmail()
	{
		if(m_bytes != null && m_bytes.Length > 0)
		{
			CallActivity("sendEmail", SaveToLocal());
		}
	}
	
	public static void SetGameObject(string gameObjectName)
	{
		CallActivity("setGameObject", gameObjectName);
	}

	static void CallActivity(string method, params object[] args)
	{
		// Off Android this does nothing, though callers still write the file.
		if(Application.platform == RuntimePlatform.Android)
		{
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
				jo.Call(method, args);
			}
		}
	}

	public static void Clear()
	{
		m_bytes = null;
	}
}
