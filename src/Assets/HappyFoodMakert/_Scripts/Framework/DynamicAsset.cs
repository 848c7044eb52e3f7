/*
 * Loads the sprite at url through SpriteLoader into a SpriteRenderer, or into an Image if there is
 * none. m_LoadedUrl remembers the last url tried, which is how LateUpdate notices a change.
 */
using UnityEngine;
using UnityEngine.UI;

// 按 url（modulePath + stepPath + "x.png"）从 Resources 加载图片到 SpriteRenderer 或 UI Image
// autoLoad 时 url 一变就重新加载；LoadSprite 立即加载
public class DynamicAsset : MonoBehaviour
{
    public string url = string.Empty;

    public bool autoLoad = true;

    private string m_LoadedUrl;

    void LateUpdate()
    {
        if (autoLoad && url != m_LoadedUrl)
        {
            LoadSprite();
        }
    }

    public void LoadSprite()
    {
        // Recorded before the empty check, so an empty url is not retried every frame.
        m_LoadedUrl = url;
        if (string.IsNullOrEmpty(url))
        {
            return;
        }
        Sprite sprite = SpriteLoader.LoadSprite(url);
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
        // A SpriteRenderer wins over an Image on the same object.
        if (spriteRenderer != null)
        {
            spriteRenderer.sprite = sprite;
            return;
        }
        Image image = GetComponent<Image>();
        if (image != null)
        {
            image.sprite = sprite;
        }
    }
}
