/*
 * Holds the game's shared data behind a lazily created singleton. Awake reads saved settings and
 * progress from PlayerPrefs with defaults, loads bullet prefabs, backgrounds, plane sprites, stage
 * prefabs and audio clips from Resources, and builds the special stage table. Bullets are pooled
 * per bullet type in an idle list and an in-flight list, and BulletGet, BulletCollection and
 * BulletCollectionAll move objects between them. The setters write each in-memory field and its
 * PlayerPrefs key together, so the next Awake starts from the same values. Other managers read its
 * arrays, so Awake has to run before they do.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class DataManager : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs keys; Awake, the Escape reset in Update and the setters below must use the same
    /// strings.
    /// </summary>
    public const string GUIDE = "Guide";
    public const string SKIN_TYPE = "SkinType";
    public const string BULLET_TYPE = "BulletType";
    public const string AUDIO_SWITCH = "AudioSwitch";
    public const string BEST_SCORE = "BestScore";

    /// <summary>
    /// Keys for the saved run: bullets left, score and stage index, mirrored in _inf in that order.
    /// </summary>
    public const string BULLET_COUNT = "BulletCount";
    public const string SCORE_COUNT = "ScoreCount";
    public const string STAGE_COUNT = "StageCount";

    /// <summary>
    /// Scratch reference used only inside BulletGet.
    /// </summary>
    private GameObject _bullet;
    /// <summary>
    /// Both pools are indexed by bullet type, the prefab's position in _bulletArray. A bullet sits
    /// in the idle (back) list while parked at _magazinePosition and in the used list while in
    /// play.
    /// </summary>
    private List<GameObject>[] _bulletBackList;
    private List<GameObject>[] _bulletUsedList;

    /// <summary>
    /// Values a cleared run is saved with: 20 bullets, score 0, stage 0.
    /// </summary>
    private readonly int[] DEFAULT_INF = new int[] { 20, 0, 0 };
    public int[] _inf { get; set; } = new int[3];

    private int i;
    private int _escapeCount;

    public Transform _root { get; set; }
    public Sprite[] _bgArray { get; set; }
    public Sprite[] _planeArray { get; set; }
    public GameObject[] _bulletArray { get; set; }
    public GameObject[] _pot { get; set; }
    /// <summary>
    /// Awake replaces this with an array sized to the number of stage prefabs. StageData fills
    /// chosen indices up to 49, so at least 50 stage prefabs are needed, and every other index
    /// stays null.
    /// </summary>
    public PotStage[][] _stageArray { get; set; } = new PotStage[5][];
    public int _bestScore { get; set; }

    /// <summary>
    /// Bullets are placed here both when created in BulletGet and when fired.
    /// </summary>
    public readonly Vector3 _bulletStartPosition = new Vector3(0, 2.5f, -14);
    private readonly Vector3 _magazinePosition = new Vector3(0, -2, -25);

    /// <summary>
    /// The first index is 0 for plane hits and 1 for bullet hits; the second is the material 0 to
    /// 4: Ceramics, Glass, Metal, Plastic, Wood.
    /// </summary>
    public AudioClip[][][] _potAudioClipArray { get; set; } = new AudioClip[2][][] { new AudioClip[5][], new AudioClip[5][] };
    public AudioClip[] _bulletAudioClip { get; set; }

    public int _guide { get; set; }
    public int _skinType { get; set; }
    public int _bulletType { get; set; }
    /// <summary>
    /// Sound is on only when this is exactly 1.
    /// </summary>
    public int _soundSwitch { get; set; }

    private static DataManager _instance;
    public static DataManager Instance
    {
        get { return GetInstance(); }
    }

    private static DataManager GetInstance()
    {
        if (null == _instance) _instance = new GameObject("DataManager").AddComponent<DataManager>();
        return _instance;
    }

    private void Awake()
    {
        _guide = PlayerPrefs.GetInt(GUIDE, 0);
        _skinType = PlayerPrefs.GetInt(SKIN_TYPE, 0);
        // The default type 5 indexes the pools and _bulletArray, so at least six bullet prefabs
        // must load.
        _bulletType = PlayerPrefs.GetInt(BULLET_TYPE, 5);
        _soundSwitch = PlayerPrefs.GetInt(AUDIO_SWITCH, 1);
        _bestScore = PlayerPrefs.GetInt(BEST_SCORE, 0);
        _inf[0] = PlayerPrefs.GetInt(BULLET_COUNT, 0);
        _inf[1] = PlayerPrefs.GetInt(SCORE_COUNT, 0);
        _inf[2] = PlayerPrefs.GetInt(STAGE_COUNT, 0);

        _bulletArray = Resources.LoadAll<GameObject>("Bullet");
        _bgArray = Resources.LoadAll<Sprite>("BG");
        _planeArray = Resources.LoadAll<Sprite>("Plane");

        // One idle and one used list per loaded bullet prefab, filled with empty lists in the loop
        // below before any BulletGet call.
        _bulletBackList = new List<GameObject>[_bulletArray.Length];
        _bulletUsedList = new List<GameObject>[_bulletArray.Length];

        _pot = Resources.LoadAll<GameObject>("Stage");

        _stageArray = new PotStage[_pot.Length][];
        _potAudioClipArray[0][0] = Resources.LoadAll<AudioClip>("Audio/Plane/Ceramics");
        _potAudioClipArray[0][1] = Resources.LoadAll<AudioClip>("Audio/Plane/Glass");
        _potAudioClipArray[0][2] = Resources.LoadAll<AudioClip>("Audio/Plane/Metal");
        _potAudioClipArray[0][3] = Resources.LoadAll<AudioClip>("Audio/Plane/Plastic");
        _potAudioClipArray[0][4] = Resources.LoadAll<AudioClip>("Audio/Plane/Wood");
        _potAudioClipArray[1][0] = Resources.LoadAll<AudioClip>("Audio/Bullet/Ceramics");
        _potAudioClipArray[1][1] = Resources.LoadAll<AudioClip>("Audio/Bullet/Glass");
        _potAudioClipArray[1][2] = Resources.LoadAll<AudioClip>("Audio/Bullet/Metal");
        _potAudioClipArray[1][3] = Resources.LoadAll<AudioClip>("Audio/Bullet/Plastic");
        _potAudioClipArray[1][4] = Resources.LoadAll<AudioClip>("Audio/Bullet/Wood");
        _bulletAudioClip = Resources.LoadAll<AudioClip>("Audio/Shoot");

        for (i = 0; i < _bulletArray.Length; i++)
        {
            _bulletBackList[i] = new List<GameObject>();
            _bulletUsedList[i] = new List<GameObject>();
        }

        StageData();
    }

    private void Update()
    {
        // 运行测试时使用
        // 连续按下 ESC 键 2 秒，可还原游戏进度
        if (Input.GetKey(KeyCode.Escape))
        {
            // Counts frames with Escape held, about 2 seconds at 60 fps; the counter starts again
            // when the key is released, and it fires only on reaching exactly 120.
            if (120 == _escapeCount++)
            {
                // Writes the same defaults Awake reads, but only to PlayerPrefs; the in-memory
                // fields keep their values until the next start.
                PlayerPrefs.SetInt(GUIDE, 0);
                PlayerPrefs.SetInt(SKIN_TYPE, 0);
                PlayerPrefs.SetInt(BULLET_TYPE, 5);
                PlayerPrefs.SetInt(AUDIO_SWITCH, 1);

                PlayerPrefs.SetInt(BEST_SCORE, 0);
                PlayerPrefs.SetInt(BULLET_COUNT, 0);
                PlayerPrefs.SetInt(SCORE_COUNT, 0);
                PlayerPrefs.SetInt(STAGE_COUNT, 0);

                Debug.LogWarning("Quit");
                Application.Quit();
            }    
        }
        else _escapeCount = 0;
    }

    public void BestScoreSave(int score)
    {
        // The assignment inside the call updates the field and the saved key at once, and only for
        // a strictly higher score, so an equal score is not rewritten.
        if (_bestScore < score) PlayerPrefs.SetInt(BEST_SCORE, _bestScore = score);
    }

    public void SkinTypeChange(int skinType)
    {
        _skinType = skinType;
        PlayerPrefs.SetInt(SKIN_TYPE, _skinType);
    }

    public void BulletTypeChange(int bulletType)
    {
        _bulletType = bulletType;
        PlayerPrefs.SetInt(BULLET_TYPE, _bulletType);
    }

    public void SoundSwitchChange(int soundSwitch)
    {
        _soundSwitch = soundSwitch;
        PlayerPrefs.SetInt(AUDIO_SWITCH, _soundSwitch);
    }

    public GameObject BulletGet()
    {
        // Reuses the most recently returned idle bullet when there is one; otherwise the pool
        // grows by one new instance parented to this object. Either way the bullet ends up in the
        // used list of the current type.
        if (0 == _bulletBackList[_bulletType].Count)
        {
            _bullet = Instantiate(_bulletArray[_bulletType], _bulletStartPosition, Quaternion.identity, transform);
            _bulletUsedList[_bulletType].Add(_bullet);
        }
        else
        {
            _bullet = _bulletBackList[_bulletType][_bulletBackList[_bulletType].Count - 1];
            _bulletBackList[_bulletType].Remove(_bullet);
            _bulletUsedList[_bulletType].Add(_bullet);
        }
        return _bullet;
    }

    public void BulletCollection(GameObject bullet)
    {
        // A kinematic, gravity-free body stays parked at _magazinePosition without falling. The
        // bullet is filed under the currently selected type, not the type it was taken as, and
        // calling this twice for one bullet adds it twice to the idle list.
        bullet.GetComponent<Rigidbody>().useGravity = false;
        bullet.GetComponent<Rigidbody>().isKinematic = true;
        bullet.transform.position = _magazinePosition;
        _bulletBackList[_bulletType].Add(bullet);
        _bulletUsedList[_bulletType].Remove(bullet);
    }

    public void BulletCollectionAll()
    {
        // Moves every in-flight bullet of the current type to the idle list, then empties the used
        // list with one Clear so the loop index stays valid while iterating.
        for (i = 0; i < _bulletUsedList[_bulletType].Count; i++)
        {
            _bulletUsedList[_bulletType][i].GetComponent<Rigidbody>().useGravity = false;
            _bulletUsedList[_bulletType][i].GetComponent<Rigidbody>().isKinematic = true;
            _bulletUsedList[_bulletType][i].transform.position = _magazinePosition;
            _bulletBackList[_bulletType].Add(_bulletUsedList[_bulletType][i]);
        }
        _bulletUsedList[_bulletType].Clear();
    }

    public void Over(int score)
    {
        // Same rule as BestScoreSave, then all bullets of the current type are parked.
        if (_bestScore < score) PlayerPrefs.SetInt(BEST_SCORE, _bestScore = score);
        BulletCollectionAll();
    }

    /// <summary>
    /// Each entry is the list of PotStage settings for one stage index into _pot; stage 37, for
    /// example, gets four settings and stage 49 gets eight. Indices not named here stay null.
    /// </summary>
    private void StageData()
    {
        // 每个特殊关卡需要单独新建一个实例：
        // PotStage(铜盆是否静止, 铜盆 A 轨迹 X 数值, 铜盆 B 轨迹X 数值, 铜盆 A 轨迹 Z 数值, 铜盆 B 轨迹 Z 数值, 铜盆 A 转动速度, 铜盆 B 转动速度, 铜盆碎片销毁时间)

        // ================================ 普通特殊关卡 ================================;
        _stageArray[4] = new PotStage[] { new PotStage(false, 2, -2, 0, 0, 0, 0, 300) };
        _stageArray[12] = new PotStage[] { new PotStage(false, 1, -1, 0, 0, 0, 0, 180) };
        _stageArray[14] = new PotStage[] { new PotStage(false, -3, 3, 0, 0, 0, 0, 240) };
        _stageArray[20] = new PotStage[] { new PotStage(false, 0, 0, 0, 4, 0, 0, 210) };
        _stageArray[25] = new PotStage[] { new PotStage(false, 0, 0, 4, 1, 0, 0, 135) };
        _stageArray[26] = new PotStage[] { new PotStage(false, 0.75f, -0.75f, 0, 0, 0, 0, 120) };
        _stageArray[29] = new PotStage[] { new PotStage(false, -3, 3, 0, 0, 0, 0, 360) };
        _stageArray[30] = new PotStage[] { new PotStage(false, 1.5f, -1.5f, 0, 0, 0, 0, 120) };
        _stageArray[32] = new PotStage[] { new PotStage(false, 2, -2, 0, 0, 0, 0, 210), new PotStage(false, 0, 0, 0.45f, 3.45f, 0, 0, 180) };
        _stageArray[33] = new PotStage[] { new PotStage(false, -2, 2, 0, 0, 0, 0, 180), new PotStage(false, 1.75f, -1.75f, 0, 0, 0, 0, 180) };
        _stageArray[35] = new PotStage[] { new PotStage(false, 1.5f, -1.25f, 0, 0, 0, 0, 90), new PotStage(false, -1, 1, 0, 0, 0, 0, 180) };
        _stageArray[36] = new PotStage[] { new PotStage(false, 0, 0, 0, 3, 0, 0, 180), new PotStage(false, 0, 0, 3, 0, 0, 0, 180) };
        _stageArray[37] = new PotStage[] { new PotStage(false, 0, 0, 4.5f, 5.5f, 0, 0, 100), new PotStage(false, 0, 0, 3.5f, 2.5f, 0, 0, 100),
            new PotStage(false, -0.35f, -1.35f, 0, 0, 0, 0, 100), new PotStage(false, 0.65f, 1.65f, 0, 0, 0, 0, 100) };
        _stageArray[38] = new PotStage[] { new PotStage(false, 2, -2, 0, 2, 0, 0, 180), new PotStage(false, -2, 2, 0, 2, 0, 0, 180) };
        _stageArray[39] = new PotStage[] { new PotStage(false, 1.35f, -1.35f, 0, 0, 0, 0, 120), new PotStage(false, 0, -2.35f, 0, 0, 0, 0, 180), new PotStage(false, 0, 2.35f, 0, 0, 0, 0, 180) };
        _stageArray[40] = new PotStage[] { new PotStage(false, -2, 2, 0, 0, -2, 2, 240)};
        _stageArray[41] = new PotStage[] { new PotStage(false, -0.75f, 0.75f, 0, 0, 0, 0, 180), new PotStage(false, -2, 2, 0, 0, 0, 0, 180), new PotStage(false, 1.75f, -1.75f, 0, 0, 0, 0, 180) };
        _stageArray[42] = new PotStage[] { new PotStage(false, 0, 0, 0, 3, 0, 0, 90), new PotStage(false, 0, 0, 3, 0, 0, 0, 180) };
        _stageArray[43] = new PotStage[] { new PotStage(false, -2, 2, 0, 0, 0, 0, 240), new PotStage(false, -1, 1, 0, 0, 0, 0, 120) };
        _stageArray[44] = new PotStage[] { new PotStage(false, -0.6f, -2.2f, 0, 0, 0, 0, 75), new PotStage(false, 0.6f, 2.2f, 0, 0, 0, 0, 75) };
        _stageArray[45] = new PotStage[] { new PotStage(false, 1.5f, -0.15f, 0, 0, 0, 0, 60), new PotStage(false, -1.5f, 0.15f, 0, 0, 0, 0, 60) };

        // ================================ 运动类特殊关卡 ================================;
        _stageArray[46] = new PotStage[] { new PotStage(true, -7, 0, 0, 0, 0, 0, 210), new PotStage(true, 0, 7, 0, 0, 0, 0, 210) };
        _stageArray[47] = new PotStage[] { new PotStage(true, 0, 0, 0, 0, -1.55f, 1.55f, 240), new PotStage(true, 2.15f, -2.15f, 0, 0, 0, 0, 240), 
            new PotStage(true, 0, 0, 0, 0, 1.55f, -1.55f, 240), new PotStage(true, -2.15f, 2.15f, 0, 0, 0, 0, 240) };

        // ================================ 组合类特殊关卡 ================================;
        _stageArray[48] = new PotStage[] { new PotStage(false, 0, 0, 0, 2, 0, 0, 120), new PotStage(false, 0, 0, 2, 0, 0, 0, 120) };
        _stageArray[49] = new PotStage[] { new PotStage(false, -7, 7, 0, 0, 0, 0, 750), new PotStage(false, 7, -7, 0, 0, 0, 0, 750), new PotStage(false, 0, 0, 0.45f, 3.45f, 0, 0, 240),
            new PotStage(true, -5, -3, 0, 0, 0, 0, 120), new PotStage(true, -3, -1, 0, 0, 0, 0, 120), new PotStage(true, -1, 1, 0, 0, 0, 0, 120), new PotStage(true, 1, 3, 0, 0, 0, 0, 120), new PotStage(true, 3, 5, 0, 0, 0, 0, 120) };
    }

    /// <summary>
    /// Each assignment inside the call keeps _inf and PlayerPrefs in step: bullets to slot 0, score
    /// to 1, stage index to 2.
    /// </summary>
    public void DataSave(int bulletCount, int scoreCount, int stageIndex)
    {
        PlayerPrefs.SetInt(BULLET_COUNT, _inf[0] = bulletCount);
        PlayerPrefs.SetInt(SCORE_COUNT, _inf[1] = scoreCount);
        PlayerPrefs.SetInt(STAGE_COUNT, _inf[2] = stageIndex);
    }

    public void DataClear()
    {
        // Saves 20, 0, 0 from DEFAULT_INF as the run to resume.
        DataSave(DEFAULT_INF[0], DEFAULT_INF[1], DEFAULT_INF[2]);
    }

}
