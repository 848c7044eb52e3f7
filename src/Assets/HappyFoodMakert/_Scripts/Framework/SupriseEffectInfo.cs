using UnityEngine;

// 惊喜特效：头像的位置、缩放、旋转与图片路径
public class SupriseEffectInfo
{
    /// <summary>
    /// Saved per surprise index by GameData.setSupriseEffectInfo, as PlayerPrefs strings.
    /// </summary>
    public Vector3 pos;
    public Vector3 scale;
    public Vector3 rotate;
    public string customHeadPath;
    public string effectPath;
    public string oriEffectPath;
}
