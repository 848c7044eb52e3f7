/*
 * Builds save-file paths and keeps small settings in PlayerPrefs through one lazily created
 * GameData. Photo and new-face saves rotate through fixed slot counts. The last slot used is
 * stored in PlayerPrefs, and both the next save path and the newest-first listings start from it.
 * Surprise effect transforms are stored per index as culture-invariant vector strings and parsed
 * back from them. Video paths join a per-platform folder with a name that generateVideoName sets,
 * and "tmp" is used until it is called.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;

//runtime platform: http://docs.unity3d.com/ScriptReference/RuntimePlatform.html
public class GameData 
{
    /// <summary>
    /// Backing field for instance; it stays null until the first read.
    /// </summary>
    private static GameData inst;
    public ItemType itemType;

    /// <summary>
    /// PlayerPrefs key for the last photo slot written. A missing key reads as -1, which means no
    /// photo has been saved yet.
    /// </summary>
    private static string kPhotoSavedIndexKey = "PhotoSavedIndexKey";
    private static string kNewFaceSavedIndexKey = "NewFaceSavedIndexKey";


    private static string kPhotoSaveNamePre = "Photo";
    private static string kNewFaceSaveNamePre = "NewFace";
    
    
    private static string kNewEyeSaveNamePre = "NewEye";
    private static string kNewEarSaveNamePre = "NewEar";
    private static string kNewNoseSaveNamePre = "NewNose";
    private static string kNewFaceIconSaveNamePre = "NewFaceIcon";
    
    
    
    private static string kSuprisePhotoSaveNamePre = "SuprisePhoto";
    private static string kSupriseHeadSaveNamePre = "SupriseHead";
    
    
    private static string kPhotoSaveNameExt = ".png";
    
    /// <summary>
    /// The photo ring has slots 0 to 9, and after slot 9 the next save reuses slot 0.
    /// </summary>
    private static int kMaxPhoto = 10;
    /// <summary>
    /// The new-face ring has slots 0 to 4.
    /// </summary>
    private static int kMaxNewFace = 5;

    /// <summary>
    /// Name used by every video path method; it holds "tmp" until generateVideoName replaces it.
    /// </summary>
    private string videoName = "tmp";
    public float videoSeconds = 5.5f;


    public static int supriseEditIndex = 0;
    public static byte[] shareImgBytes;

    public Texture2D capturedTexture;
    public bool isCapturedVideo;
    public int currentNewFaceFilterIndex;
    public int currentSurpriseFaceIndex;
    public string selectedCustomHeadPath;
    public Sprite selectedCustomHead;
    public bool recording;
    public GameObject smallFood;

    public Vector2 designSize = new Vector2(768f, 1136f);
    public string permissionCode = "1000";

    public Vector3[] candlesFirePos = new Vector3[] {
        new Vector3(0.11f, 0.55f, 0f),
        new Vector3(0.11f, 0.55f, 0f),
        new Vector3(0.11f, 0.55f, 0f),
        new Vector3(0.11f, 0.55f, 0f),
        new Vector3(0.11f, 0.55f, 0f),
        new Vector3(0.11f, 0.55f, 0f),
        new Vector3(0.11f, 0.55f, 0f),
        new Vector3(0.11f, 0.55f, 0f),
        new Vector3(0.11f, 0.75f, 0f),
        new Vector3(0.11f, 0.75f, 0f),
        new Vector3(0.08f, 0.67f, 0f),
        new Vector3(0.11f, 0.83f, 0f),
        new Vector3(-0.03f, 1.26f, 0f),
        new Vector3(0f, 1.04f, 0f),
        new Vector3(0f, 0.91f, 0f)
    };

    public Vector2[] candlesBoxSize = new Vector2[] {
        new Vector2(1.08f, 1.71f),
        new Vector2(1.08f, 1.71f),
        new Vector2(1.08f, 1.71f),
        new Vector2(1.08f, 1.71f),
        new Vector2(1.08f, 1.71f),
        new Vector2(1.08f, 1.71f),
        new Vector2(1.08f, 1.71f),
        new Vector2(1.08f, 1.71f),
        new Vector2(1.08f, 1.71f),
        new Vector2(1.08f, 1.71f),
        new Vector2(1.08f, 1.71f),
        new Vector2(1.08f, 1.71f),
        new Vector2(1.13f, 2.28f),
        new Vector2(0.23f, 1.89f),
        new Vector2(2.07f, 1.67f)
    };

    public Vector2[] sparklingcandlesBoxSize = new Vector2[] {
        new Vector2(0.85f, 2.48f),
        new Vector2(0.85f, 2.48f),
        new Vector2(0.85f, 2.48f),
        new Vector2(0.85f, 2.48f),
        new Vector2(0.85f, 2.48f),
        new Vector2(0.85f, 2.48f),
        new Vector2(0.85f, 2.48f),
        new Vector2(0.85f, 2.48f),
        new Vector2(0.85f, 2.48f),
        new Vector2(0.85f, 2.48f)
    };

    public enum FlashlightState{
        eOff = 0,
        eOn=1,
        eAuto=2
    }

    /// <summary>
    /// Private, so the only instance is the one created by the instance property.
    /// </summary>
    private GameData()
    {
    }

    public static GameData instance
    {
        get
        {
            // Created on the first read; every later read returns the same object.
            if(inst == null)
            {
                inst = new GameData();
            }
            return inst;
        }
    }

	private int getPhotoSavedIndex(){
		// The -1 default makes (index + 1) give slot 0 on the first save.
		int photoIndex = PlayerPrefs.GetInt (kPhotoSavedIndexKey, -1);
		Debug.Log ("getPhotoSavedIndex.photoIndex: " + photoIndex);
		return photoIndex;
	}

    private int getNewFaceSavedIndex()
    {
        int newFaceIndex = PlayerPrefs.GetInt(kNewFaceSavedIndexKey, -1);
        Debug.Log("getNewFaceSavedIndex.newFaceIndex: " + newFaceIndex);
        return newFaceIndex;
    }

	public string getPhotoSaveDir(){
		string fullPath = null;
		if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor) {
			// In the editor, dataPath ends with the Assets folder. Cutting its six characters puts
			// the files in the project folder rather than inside Assets. On devices, the writable
			// per-app folder is used.
			fullPath = Application.dataPath.Substring (0, Application.dataPath.Length - 6) + "/";
		} else {
			fullPath = Application.persistentDataPath + "/";
		}
		return fullPath;
	}

	public string getVideoSaveDir(){
		string fullPath = null;
		if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor) {
			// Same root choice as getPhotoSaveDir plus a Video/ subfolder. The folder is only
			// named here, not created.
			fullPath = Application.dataPath.Substring (0, Application.dataPath.Length - 6) + "/" + "Video/";
		} else {
			fullPath = Application.persistentDataPath + "/" + "Video/";
		}
		return fullPath;
	}

	public string getVideoDecorationSaveDir(){
		string fullPath = null;
		if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor) {
			fullPath = Application.dataPath.Substring (0, Application.dataPath.Length - 6) + "/" + "VideoDeco/";
		} else {
			fullPath = Application.persistentDataPath + "/" + "VideoDeco/";
		}
		return fullPath;
	}


	public string generateVideoName(){
        // DateTime.Now.ToString follows the current culture, so separators vary. The replacements
        // below turn ':', '/' and spaces into '_', so "10:05:00" becomes "10_05_00". The result is
        // also stored in videoName for the later path calls.
        videoName = DateTime.Now.ToString();
        Debug.Log("videoName: " + videoName);
        videoName = videoName.Replace(":", "_");
        videoName = videoName.Replace("/", "_");
        videoName = videoName.Replace(" ", "_");
        
        Debug.Log("videoName2: " + videoName);

		return videoName;
	}

	public string getVideoName(){
		return videoName;
	}

	public string getOriVideoSavePath(){
		// Always ends in .avi, whatever the platform.
		string videoSavePath = GameData.instance.getVideoSaveDir () + getVideoName () + ".avi";
		return videoSavePath;
	}

	public string getVideoSavePath(){
		string videoSavePath = string.Empty;
		// iOS and Android players get .mp4; every other platform, the editors included, gets .avi.
		if (Application.platform == RuntimePlatform.IPhonePlayer
			|| Application.platform == RuntimePlatform.Android) {
			videoSavePath = GameData.instance.getVideoSaveDir () + getVideoName () + ".mp4";
		} else {
			videoSavePath = GameData.instance.getVideoSaveDir () + getVideoName () + ".avi";
		}
		return videoSavePath;
	}

    public NewFacePath getNewFaceSavePath(int filterIndex)
    {
        int getNewFaceIndex = getNewFaceSavedIndex();
        // The next slot wraps modulo 5: a stored -1 gives 0, a stored 2 gives 3, and a stored 4
        // gives 0 again, so that slot's five files get overwritten.
        int newFaceIndex = (getNewFaceIndex + 1) % kMaxNewFace;
        string saveNameEar = kNewEarSaveNamePre + newFaceIndex + kPhotoSaveNameExt;
        string saveNameEye = kNewEyeSaveNamePre + newFaceIndex + kPhotoSaveNameExt;
        string saveNameFace = kNewFaceSaveNamePre + newFaceIndex + kPhotoSaveNameExt;
        string saveNameNose = kNewNoseSaveNamePre + newFaceIndex + kPhotoSaveNameExt;
        string saveNameFaceIcon = kNewFaceIconSaveNamePre + newFaceIndex + kPhotoSaveNameExt;

        NewFacePath newFacePath = new NewFacePath();
        newFacePath.ear = getPhotoSaveDir() + saveNameEar;
        newFacePath.eye = getPhotoSaveDir() + saveNameEye;
        newFacePath.face = getPhotoSaveDir() + saveNameFace;
        newFacePath.nose = getPhotoSaveDir() + saveNameNose;
        newFacePath.faceIcon = getPhotoSaveDir() + saveNameFaceIcon;
        newFacePath.typeIndex = filterIndex;
        // Records the filter per slot under "NewFace" plus the slot number; listAllNewFace reads
        // it back as typeIndex.
        PlayerPrefs.SetInt(kNewFaceSaveNamePre + newFaceIndex, filterIndex);

        Debug.Log("getNewFaceSavePath.newFacePath: " + newFacePath);
        // The counter advances as soon as paths are handed out, whether or not any file is then
        // written.
        PlayerPrefs.SetInt(kNewFaceSavedIndexKey, newFaceIndex);
        return newFacePath;
    }


	public string getPhotoSavePath(){
		int getPhotoIndex = getPhotoSavedIndex ();
		// Same ring logic with 10 slots: a stored 9 gives (9 + 1) % 10 = 0.
		int photoIndex = (getPhotoIndex + 1) % kMaxPhoto;
        
        string photoName = kPhotoSaveNamePre + photoIndex + kPhotoSaveNameExt;
        Debug.Log("getNextPhotoSaveName.photoName: " + photoName);
        PlayerPrefs.SetInt(kPhotoSavedIndexKey, photoIndex);
        return getPhotoSaveDir() + photoName;
		
	}


    public string getPhotoSaveToSharePath()
    {  
        // One fixed file name, so each new share image replaces the previous one.
        return getPhotoSaveDir() + "toShare.png";

    }

    public string getSuprisePhotoSavePath(int supriseIndex){
        // The path depends only on the index and moves no counter, so saving again for the same
        // index replaces the file.
        string photoName = kSuprisePhotoSaveNamePre + supriseIndex + kPhotoSaveNameExt;
        Debug.Log("getSuprisePhotoSavePath.photoName: " + photoName);
        return getPhotoSaveDir() + photoName;

    }

    public string getSupriseHeadSavePath(int supriseIndex)
    {
        string photoName = kSupriseHeadSaveNamePre + supriseIndex + kPhotoSaveNameExt;
        Debug.Log("getSupriseHeadSavePath.photoName: " + photoName);
        return getPhotoSaveDir() + photoName;

    }

    private static string supriseHeadPosKey = "SupriseHeadPos";
    private static string supriseHeadScaleKey = "SupriseHeadScale";
    private static string supriseHeadRotateKey = "SupriseHeadRotate";
    private static string supriseHeadPathKey = "SupriseHeadPath";

    private static string supriseEffectPathKey = "SupriseEffectPath";
    private static string supriseOriEffectPathKey = "SupriseOriEffectPath";

    public void setSupriseEffectInfo(SupriseEffectInfo info, int index)
    {
		Debug.Log ("setSupriseEffectInfo.pos: " + info.pos.ToString ());
        // Each field goes under its own key with the index appended, for example "SupriseHeadPos3"
        // for index 3. getSupriseEffectInfo reads the same keys.
        PlayerPrefs.SetString(supriseHeadPosKey + index, Vector3ToString(info.pos));
        PlayerPrefs.SetString(supriseHeadScaleKey + index, Vector3ToString(info.scale));
        PlayerPrefs.SetString(supriseHeadRotateKey + index, Vector3ToString(info.rotate));
        PlayerPrefs.SetString(supriseHeadPathKey + index, info.customHeadPath);
        PlayerPrefs.SetString(supriseEffectPathKey + index, info.effectPath);
        PlayerPrefs.SetString(supriseOriEffectPathKey + index, info.oriEffectPath);
        Debug.Log("setSupriseEffectInfo.customHeadPath: " + info.customHeadPath);
	}
	
	// 不取整、与系统语言无关的写法，Vector3FromString 读得回来
	private string Vector3ToString(Vector3 v){
		return string.Format (CultureInfo.InvariantCulture, "({0:R}, {1:R}, {2:R})", v.x, v.y, v.z);
	}
	
	private Vector3 Vector3FromString(string vector3string){
		Debug.Log ("Vector3FromString.vector3string: " + vector3string);
		// PlayerPrefs.GetString returns "" for a missing key, so unset entries come back as the
		// zero vector.
		if (vector3string.Length <= 0) {
			return new Vector3(0.0f, 0.0f, 0.0f);
		}
		// remove braces "(" and ")" from the string
		vector3string = vector3string.Replace("(", "");
		vector3string = vector3string.Replace(")", "");
		// remove space from the string
		vector3string = vector3string.Replace(" ", "");
		
		// split the string into x,y,z
		char[] punctuation = new char[1];
		punctuation[0] = ',';
		
		// Given "(1.5, 2, 0)", the cleanup yields "1.5,2,0" and the vector (1.5, 2, 0). With fewer
		// than three parts, the indexing below throws IndexOutOfRangeException. A non-numeric part
		// makes float.Parse throw FormatException.
		String[] arrayOfCoords =  vector3string.Split(punctuation);
		
		float x = float.Parse(arrayOfCoords[0], CultureInfo.InvariantCulture);
		float y = float.Parse(arrayOfCoords[1], CultureInfo.InvariantCulture);
		float z = float.Parse(arrayOfCoords[2], CultureInfo.InvariantCulture);
		
		Vector3 vector = new Vector3(x,y,z);
		return vector;
	}
	
	public SupriseEffectInfo getSupriseEffectInfo(int index){
        SupriseEffectInfo info = new SupriseEffectInfo();
		// For an index never saved, pos, scale and rotate come back as zero vectors and the three
		// paths as empty strings.
		info.pos = Vector3FromString (PlayerPrefs.GetString (supriseHeadPosKey + index));
		Debug.Log ("getSupriseEffectInfo.pos: " + info.pos.ToString ());
		info.scale = Vector3FromString (PlayerPrefs.GetString (supriseHeadScaleKey + index));
        info.rotate = Vector3FromString(PlayerPrefs.GetString(supriseHeadRotateKey + index));
        info.customHeadPath = PlayerPrefs.GetString(supriseHeadPathKey + index);

        info.effectPath = PlayerPrefs.GetString(supriseEffectPathKey + index);
        info.oriEffectPath = PlayerPrefs.GetString(supriseOriEffectPathKey + index);
        Debug.Log("getSupriseEffectInfo.customHeadPath: " + info.customHeadPath);
		return info;
	}

	private string surpriseUnlockKey = "SurpriseUnlockKey";
	/// <summary>
	/// Upper bound for the stored surprise progress. setSurpriseIndex clamps to it, and
	/// unlockedAllSurprise compares against it.
	/// </summary>
	public int maxSurpriseIndex = 7;
	private string surpriseIndexKey = "SurpriseIndexKey";

	public bool isSupriseUnlocked(int index){
		// A missing key reads as 0, so a surprise counts as unlocked only after unlockSuprise has
		// stored 1.
		int isUnlocked = PlayerPrefs.GetInt (surpriseUnlockKey + index);
		if (isUnlocked == 1) {
			return true;
		} else {
			return false;
		}
	}

	public void unlockSuprise(int index){
		PlayerPrefs.SetInt (surpriseUnlockKey + index, 1);
	}

	public int getSurpriseIndex(){
		return PlayerPrefs.GetInt (surpriseIndexKey, 0);
	}

	public void setSurpriseIndex(int index){
		// Only the upper end is clamped: 9 is stored as 7, while a negative index is stored as it
		// is.
		if (index > maxSurpriseIndex) {
			index = maxSurpriseIndex;
		}
		PlayerPrefs.SetInt (surpriseIndexKey, index);
	}

	public bool unlockedAllSurprise(){
		// Progress defaults to 0, so this stays false until the stored index reaches
		// maxSurpriseIndex.
		return getSurpriseIndex () >= maxSurpriseIndex;
	}

    public List<string> listAllPhoto()
	{
		List<string> hadSavedPhoto = new List<string>();
		// Lists existing photos newest first. It walks down from the last slot written, then wraps
		// from slot 9 down to the slot after it. With last slot 3 the order is
		// 3,2,1,0,9,8,7,6,5,4. With -1 the first loop is skipped and the second covers 9 to 0.
		// Slots whose file is missing are left out.
		int photoIndex = getPhotoSavedIndex();
		//遍历保存的图片
        for (int i = photoIndex; i >= 0; i--)
		{
			string photoPath = getPhotoSaveDir() + kPhotoSaveNamePre + i + kPhotoSaveNameExt;
			if(File.Exists(photoPath))
			{
				hadSavedPhoto.Add(photoPath);
			}
		}
		
		for (int i = (kMaxPhoto - 1); i > photoIndex; i--)
		{
			string photoPath = getPhotoSaveDir() + kPhotoSaveNamePre + i + kPhotoSaveNameExt;
			
			if(File.Exists(photoPath))
			{
				hadSavedPhoto.Add(photoPath);
			}
		}
		return hadSavedPhoto;
	}

    public List<NewFacePath> listAllNewFace()
    {
        List<NewFacePath> hadSavedPhoto = new List<NewFacePath>();
        // Same newest-first order over five slots. Each entry carries the stored filter index,
        // which is 0 when none was stored.
        int getNewFaceIndex = getNewFaceSavedIndex();
        //遍历保存的图片
        for (int i = getNewFaceIndex; i >= 0; i--)
        {
            var faceIconSaveName = kNewFaceIconSaveNamePre + i + kPhotoSaveNameExt;
            var earSaveName = kNewEarSaveNamePre + i + kPhotoSaveNameExt;
            var eyeSaveName = kNewEyeSaveNamePre + i + kPhotoSaveNameExt;
            var faceSaveName = kNewFaceSaveNamePre + i + kPhotoSaveNameExt;
            var noseSaveName = kNewNoseSaveNamePre + i + kPhotoSaveNameExt;
            NewFacePath newFacePath = new NewFacePath();
            newFacePath.faceIcon = getPhotoSaveDir() + faceIconSaveName;
            newFacePath.ear = getPhotoSaveDir() + earSaveName;
            newFacePath.eye = getPhotoSaveDir() + eyeSaveName;
            newFacePath.face = getPhotoSaveDir() + faceSaveName;
            newFacePath.nose = getPhotoSaveDir() + noseSaveName;
            newFacePath.typeIndex = PlayerPrefs.GetInt(kNewFaceSaveNamePre + i);
            // In this pass a slot is listed only when its face icon file exists.
            if (File.Exists(newFacePath.faceIcon))
            {
                hadSavedPhoto.Add(newFacePath);
            }
        }

        for (int i = (kMaxNewFace - 1); i > getNewFaceIndex; i--)
        {
            var faceIconSaveName = kNewFaceIconSaveNamePre + i  + kPhotoSaveNameExt;
            var earSaveName = kNewEarSaveNamePre + i + kPhotoSaveNameExt;
            var eyeSaveName = kNewEyeSaveNamePre + i + kPhotoSaveNameExt;
            var faceSaveName = kNewFaceSaveNamePre + i + kPhotoSaveNameExt;
            var noseSaveName = kNewNoseSaveNamePre + i + kPhotoSaveNameExt;
            NewFacePath newFacePath = new NewFacePath();
            newFacePath.faceIcon = getPhotoSaveDir() + faceIconSaveName;
            newFacePath.ear = getPhotoSaveDir() + earSaveName;
            newFacePath.eye = getPhotoSaveDir() + eyeSaveName;
            newFacePath.face = getPhotoSaveDir() + faceSaveName;
            newFacePath.nose = getPhotoSaveDir() + noseSaveName;
            newFacePath.typeIndex = PlayerPrefs.GetInt(kNewFaceSaveNamePre + i);
            // In this pass the face file decides whether the slot is listed.
            if (File.Exists(newFacePath.face))
            {
                hadSavedPhoto.Add(newFacePath);
            }
        }
        return hadSavedPhoto;
    }


	private const string flashLightOpenedKey = "FlashLightOpendKey";
	public bool flashLightOpened(){
		// Reads the same key as getFlashLightState, so true here means a stored 1 (eOn); eAuto (2)
		// reads as false.
		return PlayerPrefs.GetInt (flashLightOpenedKey) == 1; 
	}

	public void setFlashLightOpened(bool opened){
		if (opened) {
			PlayerPrefs.SetInt(flashLightOpenedKey, 1);
		} else {
			PlayerPrefs.SetInt(flashLightOpenedKey, 0);
		}
	}

	public FlashlightState getFlashLightState(){
		// A missing key gives 0 (eOff); whatever int is stored is cast to the enum as it is.
		return (FlashlightState)PlayerPrefs.GetInt (flashLightOpenedKey, 0); 
	}

	public void setFlashLightState(FlashlightState state){
		PlayerPrefs.SetInt (flashLightOpenedKey, (int)state);
	}

    //安卓ab包路径
    public string StreamingAssetsPath()
    {
        string path = string.Empty;
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
        {
            path = "file:///" + Application.dataPath + "/StreamingAssets";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            path = "file:///" + Application.dataPath + "/Raw";
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            path = "jar:file://" + Application.dataPath + "!/assets";
        }
        return path;
    }
}
