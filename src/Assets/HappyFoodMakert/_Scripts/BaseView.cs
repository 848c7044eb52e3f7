/*
 * Preloads a configured list of textures and sprites, from Resources or from the streaming-assets
 * path, into two caches keyed by path, and raises OnPreloaded once every asset has counted itself
 * done. StartPreLoad starts one LoadAsset coroutine per entry in preLoadTextures. Each coroutine
 * increments a shared counter, and the one that brings it to the total calls PreLoadComplete.
 * Subclasses then read loadedSprite and loadedTexture2D by asset path, and OnDestroy destroys the
 * cached objects and empties both maps. Two helper coroutines fetch a single image from streaming
 * assets, either for a SpriteRenderer or for a callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public class BaseView : MonoBehaviour
{

    #region Preload
    /// <summary>
    /// Keys are asset paths; for the Sprites type, each sub-sprite is stored under path + "/" +
    /// sprite name.
    /// </summary>
    public Dictionary<String, Sprite> loadedSprite = new Dictionary<String, Sprite>();//加载的图片
    /// <summary>
    /// Keyed by asset path; for the Sprites type, the entry is the texture of the first sprite
    /// found.
    /// </summary>
    public Dictionary<String, Texture2D> loadedTexture2D = new Dictionary<String, Texture2D>();
    
    [Header("预加载的资源")]
    public BasePageManager.Asset[] preLoadTextures;	//静态图片
    /// <summary>
    /// Each LoadAsset coroutine increments this once, whether its load succeeded, failed or was
    /// skipped because the asset was already cached.
    /// </summary>
    private int m_loadIndex;		//当前加载的图片索引
    /// <summary>
    /// Set to preLoadTextures.Length in StartPreLoad; completion is detected when m_loadIndex
    /// reaches it.
    /// </summary>
    private int m_loadTotal;		//已加载的图片数量

    private bool m_IsPreLoaded = false;		//是否已完成预加载

    public bool isPreloaded  {
        get{ return m_IsPreLoaded; }
    }

    
    /// <summary>
    /// Raised from PreLoadComplete; subscribe before calling StartPreLoad, because an empty list
    /// completes synchronously inside that call.
    /// </summary>
    public event System.Action OnPreloaded;

    /// <summary>
    /// With no entries configured, completion happens at once; otherwise all coroutines run
    /// concurrently and may finish in any order.
    /// </summary>
    public virtual void StartPreLoad ()
    {
        //开始加载,预加载
        if (preLoadTextures != null && preLoadTextures.Length > 0) {
            m_loadTotal = preLoadTextures.Length;
            foreach (BasePageManager.Asset asset in preLoadTextures) {
                StartCoroutine (LoadAsset(asset));
            }
        } else {
            PreLoadComplete ();
        }
    }

    /// <summary>
    /// Loads one asset into the caches, then checks whether it was the last to finish. For example,
    /// with three entries the counter goes 1, 2, 3, and only the coroutine that sees 3 waits 0.1 s
    /// and calls PreLoadComplete.
    /// </summary>
    private IEnumerator LoadAsset(BasePageManager.Asset asset)
    {
        if (asset.folder == BasePageManager.AssetPath.Resources) 
        {
                switch(asset.type)
                {
                case BasePageManager.AssetType.Texture2D:
                    if(!loadedTexture2D.ContainsKey(asset.path))
                    {
                        ResourceRequest rr = Resources.LoadAsync<Texture2D>(asset.path);
    					yield return rr;
                        if(rr.isDone)
                        {
                            loadedTexture2D[asset.path] = rr.asset as Texture2D;
                             
                        }
                    }
                    break;
                case BasePageManager.AssetType.Sprite:
                    if(!loadedSprite.ContainsKey(asset.path))
                    {
                        ResourceRequest rr = Resources.LoadAsync<Sprite>(asset.path);
    					yield return rr;
                        if(rr.isDone )
                        {
                            loadedSprite[asset.path] = rr.asset as Sprite;
                             
                        }
                    }
                    break;

                case BasePageManager.AssetType.Sprites:
                    // The Sprites type loads every sprite under the path synchronously, and its
                    // presence is tested against the texture cache because that is where the bare
                    // path is stored.
                    if (!loadedTexture2D.ContainsKey(asset.path))
                    {
                        Sprite[] sp = Resources.LoadAll<Sprite>(asset.path);

                        for (int i = 0; i < sp.Length; i++)
                        {
                            loadedSprite[asset.path + "/" + sp[i].name] = sp[i];
                        }

                        loadedTexture2D[asset.path] = sp[0].texture;
                    }
                    break;
                }
                
                // The counter is incremented after the switch, so skipped and failed entries still
                // advance toward the total.
                m_loadIndex++;
        } else {
            // In the streaming-assets branch, only Texture2D and Sprite entries are checked
            // against the caches; other types are requested every time.
            bool check = true;
            if (asset.type == BasePageManager.AssetType.Texture2D) {
                if (loadedTexture2D.ContainsKey (asset.path)) {
                    check = false;
                }
            } else if (asset.type == BasePageManager.AssetType.Sprite) {
                if (loadedSprite.ContainsKey (asset.path)) {
                    check = false;
                }
            }

            if (check) {
            
                var www = new WWW (FileUtil.streamingAssetPath + asset.path);
                yield return www;

                // A null or empty error string counts as success; failures are only printed and
                // leave no cache entry.
                if (www.error == null || www.error.Length == 0) {
                    switch (asset.type) {
                    case BasePageManager.AssetType.Texture2D:
                    case BasePageManager.AssetType.Sprite:
                        Texture2D tempTexture = null;
                        if (asset.readable) {
                            tempTexture = www.texture;
                        } else {
                            tempTexture = www.textureNonReadable;
                        }

                        tempTexture.wrapMode = (asset.warpMode == BasePageManager.AssetWarpMode.Clamp ? TextureWrapMode.Clamp : TextureWrapMode.Repeat);
                        tempTexture.filterMode = FilterMode.Bilinear;

                        loadedTexture2D [asset.path] = tempTexture;

                        // Sprite entries also keep their texture in loadedTexture2D; the sprite
                        // covers the full image, with the configured pivot, 100 pixels per unit
                        // and the configured mesh type.
                        if (asset.type == BasePageManager.AssetType.Sprite) {
                            Sprite sp = Sprite.Create (tempTexture, new Rect (0f, 0f, tempTexture.width, tempTexture.height), asset.pivot, 100, 0, asset.meshType);
                            loadedSprite [asset.path] = sp;
                        }
                        break;
                    }
                } else {
                    print (www.error);
                }
                // Disposed whether or not the request succeeded.
                www.Dispose ();
            }

            m_loadIndex++;
        }
		if (m_loadIndex == m_loadTotal) {
			yield return new WaitForSeconds (0.1f);
            PreLoadComplete ();
		} else {
			// Coroutines that are not the last to finish just yield one more frame and end.
			yield return new WaitForEndOfFrame ();
		}
    }

    /// <summary>
    /// The flag is set before the event is raised so handlers already see isPreloaded as true;
    /// overrides should call base to keep both.
    /// </summary>
    protected virtual void PreLoadComplete() {

        m_IsPreLoaded = true;
        if (OnPreloaded != null) {
            OnPreloaded ();
        }
    }

    /// <summary>
    /// Only sprites whose texture rect covers their entire texture are destroyed; sprites cut from
    /// part of a texture, as with the Sprites type, are skipped. The textures themselves are
    /// destroyed in the second loop.
    /// </summary>
    protected virtual void OnDestroy() {
        
        foreach (var item in loadedSprite.Values) {
            if (item != null) {
                if (item.textureRect.width == item.texture.width) {
                    if (item.textureRect.height == item.texture.height) {
                        DestroyImmediate(item);
                    }
                }
            }
        }
        foreach (var item in loadedTexture2D.Values) {
            if (item != null) {
                DestroyImmediate(item);
            }
        }
        loadedSprite.Clear();
        loadedTexture2D.Clear();
    }
 
    #endregion

    #region other method
    /// <summary>
    /// Downloads an image from streaming assets and swaps it onto sr. An existing unpacked sprite
    /// and its texture are destroyed, while a packed or textureless sprite is only cleared, and
    /// this happens even if the download fails. On success, the new sprite uses a centred pivot, a
    /// full-rect mesh and 100 pixels per unit, and the texture is named after url and passed to
    /// callBack; on error, callBack gets null.
    /// </summary>
    protected IEnumerator LoadSpriteAndReplace(string url, SpriteRenderer sr, Action<Texture2D> callBack = null)
    {
        WWW www = new WWW(FileUtil.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {
            if (sr)
            {
                if (sr.sprite && !sr.sprite.packed && sr.sprite.texture)
                {
                    DestroyImmediate(sr.sprite.texture, false);
                    DestroyImmediate(sr.sprite, false);
                }
                else
                {
                    sr.sprite = null;
                }
            }
            if (www.error == null || www.error.Length == 0)
            {
                Texture2D temp = www.textureNonReadable;
                temp.wrapMode = TextureWrapMode.Clamp;
                if (sr)
                {
                    sr.sprite = Sprite.Create(temp, new Rect(0, 0, temp.width, temp.height), Vector2.one * .5f, 100f, 0, SpriteMeshType.FullRect);
                }
                temp.name = url;
                if (callBack != null)
                {
                    callBack(temp);
                }
            }
            else if (callBack != null)
            {
                callBack(null);
            }
        }
        www.Dispose();
    }

    /// <summary>
    /// Uses the same download and naming as LoadSpriteAndReplace but touches no renderer. callBack
    /// receives the clamped, non-readable texture, or null on error. Nothing caches the texture
    /// here.
    /// </summary>
    protected IEnumerator LoadTexture(string url, Action<Texture2D> callBack = null)
    {
        WWW www = new WWW(FileUtil.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {
            if (www.error == null || www.error.Length == 0)
            {
                Texture2D temp = www.textureNonReadable;
                temp.wrapMode = TextureWrapMode.Clamp;
                temp.name = url;
                if (callBack != null)
                {
                    callBack(temp);
                }
            }
            else if (callBack != null)
            {
                callBack(null);
            }
        }
        www.Dispose();
    }

    #endregion
}
