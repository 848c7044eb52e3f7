/*
 * Turns an audio file name into a Resources path by prefixing one of four folders and dropping a
 * known extension. The single instance is created on first use.
 */
using UnityEngine;

// 音频文件名 → Resources 路径
public class AudioPathManager
{
    private static AudioPathManager m_Instance;

    public const string SOUND_FOLDER = "Sounds/";
    public const string VOICE_OVER_FOLDER = "Vo/";
    public const string BG_MUSIC_FOLDER = "Music/";
    public const string UI_SOUND_FOLDER = "UI/";

    public static AudioPathManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new AudioPathManager();
            }
            return m_Instance;
        }
    }

    // Resources 路径不带扩展名
    private string GetPath(string folder, string fileName, bool removeExtension)
    {
        string name = fileName;
        // Only these three endings are stripped, by cutting the last four characters. "click.wav"
        // becomes "Sounds/click". The check is case-sensitive, so "A.MP3" keeps its ending.
        if (removeExtension && (name.EndsWith(".mp3") || name.EndsWith(".wav") || name.EndsWith(".ogg")))
        {
            name = name.Substring(0, name.Length - 4);
        }
        return folder + name;
    }

    public string GetSoundPath(string fileName, bool removeExtension = true)
    {
        return GetPath(SOUND_FOLDER, fileName, removeExtension);
    }

    public string GetVoiceOverPath(string fileName, bool removeExtension = true)
    {
        return GetPath(VOICE_OVER_FOLDER, fileName, removeExtension);
    }

    // 随机选一个
    public string GetVoiceOverPath(string[] fileNames, bool removeExtension = true)
    {
        // The integer Random.Range excludes its upper bound, so any index from 0 to Length-1 can
        // be picked. An empty array gives index 0 and throws.
        return GetVoiceOverPath(fileNames[Random.Range(0, fileNames.Length)], removeExtension);
    }

    public string GetBGMusicPath(string fileName, bool removeExtension = true)
    {
        return GetPath(BG_MUSIC_FOLDER, fileName, removeExtension);
    }

    public string GetUISoundPath(string fileName)
    {
        return GetPath(UI_SOUND_FOLDER, fileName, true);
    }
}
