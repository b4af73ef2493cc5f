/*
 * Plays optional background music, then loads each listed asset in its own coroutine into static
 * caches shared by every page manager, and calls the overridable PreLoadComplete once the count of
 * finished loads equals the list length. Resources assets load through Resources.LoadAsync and
 * StreamingAssets ones through WWW; texture entries always go into cacheTexture2D, and sprite
 * entries also get a Sprite built over the whole texture. Caches are keyed by asset path, so a
 * repeated path overwrites the earlier entry. Destroying any manager destroys and clears every
 * cached object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BasePageManager : MonoBehaviour {

	/// <summary>
	/// bg music
	/// </summary>
	public AudioClip bgMusic;

	[System.Serializable]
	public class Asset {
		public string path;
		public AssetPath folder;
		public AssetType type;
		public string description;
		public SpriteMeshType meshType = SpriteMeshType.Tight;
	}

	public enum AssetPath {
		StreamingAssets,
		Resources
	}

	public enum AssetType {
		Sprite,
		Texture2D,
		Audio,
		Text,
	}


	/// <summary>
	/// pre load  assets
	/// </summary>
	public Asset[] preLoadTextures;

	public static Dictionary<string, Sprite> cacheSprite = new Dictionary<string, Sprite>();
	public static Dictionary<string, Texture2D> cacheTexture2D = new Dictionary<string, Texture2D>();

	public static Dictionary<string, object> sharedData = new Dictionary<string, object>(); 

	public void StartPreLoad() {
		if (bgMusic) {
			AudioManager.Instance.PlayBgMusic(bgMusic);
		}
		// With an empty or missing list, completion fires immediately.
		if (preLoadTextures != null && preLoadTextures.Length > 0) {
			m_loadTotal = preLoadTextures.Length;
			foreach (Asset a in preLoadTextures) {
				StartCoroutine(LoadAsset(a));
			}
		} else {
			PreLoadComplete();
		}
	}
	
	IEnumerator LoadAsset(Asset asset) {
		if (asset.folder == AssetPath.Resources) {
			switch (asset.type) {
				case AssetType.Sprite:
				case AssetType.Texture2D:
					ResourceRequest req = Resources.LoadAsync<Texture2D>(asset.path);
					yield return req;
					Texture2D t = (Texture2D)req.asset;
					cacheTexture2D[asset.path] = t;
					if (asset.type == AssetType.Sprite) {
						// Resources sprites always use FullRect and ignore meshType, with a
						// centred pivot at 100 pixels per unit.
						cacheSprite[asset.path] = Sprite.Create(t, new Rect(0, 0, t.width, t.height), Vector2.one * 0.5f, 100, 0, SpriteMeshType.FullRect);
					}
					break;
			}
			// Audio and Text entries cache nothing here but still count toward completion.
			m_loadIndex++;
		} else {
			WWW www = new WWW(FileUtil.streamingAssetPath + asset.path);
			yield return www;
			switch (asset.type) {
				case AssetType.Sprite:
				case AssetType.Texture2D:
					Texture2D t = www.textureNonReadable;
					cacheTexture2D[asset.path] = t;
					if (asset.type == AssetType.Sprite) {
						cacheSprite[asset.path] = Sprite.Create(t, new Rect(0, 0, t.width, t.height), Vector2.one * 0.5f, 100, 0, asset.meshType);
					}
					break;
			}
			www.Dispose();
			m_loadIndex++;
		}
		if (m_loadIndex == m_loadTotal) {
			PreLoadComplete();
		}
	}

	int m_loadIndex;

	int m_loadTotal;

	protected virtual void PreLoadComplete() {
		
	}

	protected virtual void OnDestroy() {
		foreach (Sprite s in cacheSprite.Values) {
			DestroyImmediate(s);
		}
		foreach (Texture2D t in cacheTexture2D.Values) {
			DestroyImmediate(t);
		}
		cacheSprite.Clear();
		cacheTexture2D.Clear();
	}

}
