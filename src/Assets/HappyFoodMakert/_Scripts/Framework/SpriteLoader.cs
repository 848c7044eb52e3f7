using UnityEngine;

// 从 Resources 加载图片：路径不带扩展名（url 里的 .png/.jpg 去掉）
public class SpriteLoader
{
    public static Sprite LoadSprite(string path)
    {
        if (path.EndsWith(".png") || path.EndsWith(".jpg"))
        {
            path = path.Substring(0, path.Length - 4);
        }
        return Resources.Load<Sprite>(path);
    }
}
