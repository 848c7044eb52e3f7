using UnityEngine;

public static class FileUtil
{
    // StreamingAssets 目录（WWW 用的地址）
    public static string streamingAssetPath
    {
        get { return "file://" + Application.dataPath + "/StreamingAssets/"; }
    }
}
