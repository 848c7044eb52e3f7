/*
 * Describes an asset to preload without loading it: where it comes from (Resources or
 * StreamingAssets), what kind it is, and the settings for building a sprite from it.
 */
using System;
using UnityEngine;

public class BasePageManager
{
    public enum AssetPath
    {
        Resources,
        StreamingAssets
    }

    public enum AssetType
    {
        Texture2D,
        Sprite,
        Sprites
    }

    public enum AssetWarpMode
    {
        Clamp,
        Repeat
    }

    // 预加载的资源
    [Serializable]
    public class Asset
    {
        public AssetPath folder = AssetPath.Resources;
        public AssetType type = AssetType.Sprite;
        public string path;
        public bool readable;
        public AssetWarpMode warpMode = AssetWarpMode.Clamp;
        /// <summary>
        /// The default pivot is the centre of the image.
        /// </summary>
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public SpriteMeshType meshType = SpriteMeshType.FullRect;
    }
}
