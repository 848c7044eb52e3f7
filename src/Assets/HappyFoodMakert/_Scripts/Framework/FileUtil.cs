/*
 * Gives the StreamingAssets address in URL form for the running platform: Android, iOS, or any
 * other.
 */
using UnityEngine;

public static class FileUtil
{
    // StreamingAssets 目录（WWW 用的地址），各平台的位置不同
    public static string streamingAssetPath
    {
        get
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                // On Android the folder is read from inside the package archive, marked by "!/".
                return "jar:file://" + Application.dataPath + "!/assets/";
            }
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return "file://" + Application.dataPath + "/Raw/";
            }
            return "file://" + Application.dataPath + "/StreamingAssets/";
        }
    }
}
