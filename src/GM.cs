/*
 * Runs the stage loop through a lazily created singleton. Each frame Update asks the Player to
 * shoot and, after enough idle frames, locks the current stage's pots. StageCreat builds the stage
 * prefabs in order, saving progress and granting bonus bullets every fifth stage. ScoreAdd,
 * ExtraScore and BulletCountChange track score and bullets for the UI. Over comes when bullets
 * reach zero or the stages run out; it reports the stage, records the best score, recalls bullets
 * and resets the counters.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class GM : MonoBehaviour
{
    public Transform _root { get; set; }

    public const string CREAT = "Creat";
    const string OVER = "Over";

    private Transform _transform;
    private GameObject _stage;

    private Dictionary<string, string> _dic = new Dictionary<string, string>(1);

    public Player _player { get; set; }
    public PotCount _potCount { get; set; }

    public int _scoreCount { get; set; }
    public int _bulletCount { get; set; }
    /// <summary>
    /// After StageCreat this is one past the stage just built, so StageCreat(0) builds _pot[0] and
    /// leaves 1.
    /// </summary>
    public int _stageIndex { get; set; }

    public bool _isLocked { get; set; } = true;
    public int _lockCount { get; set; }

    private const int _lockMax = 300;

    public WaitForSeconds _waitFor1S { get; set; } = new WaitForSeconds(1f);
    public WaitForSeconds _waitForFrame { get; set; } = new WaitForSeconds(1f / 60);

    private int _addBullet = 8;

    private float _onceShare;

    private static GM _instance;
    public static GM Instance
    {
        get { return GetInstance(); }
    }

    private static GM GetInstance()
    {
        if (null == _instance) _instance = new GameObject("GM").AddComponent<GM>();
        return _instance;
    }

    private void Start()
    {
        _transform = GetComponent<Transform>();
        _player = _root.Find("Player").GetComponent<Player>();
    }

    private void Update()
    {
        _player.Shoot();

        if (!_isLocked && !_player._isReloading)
            if (_lockMax < ++_lockCount)
            {
                _potCount.Lock(_isLocked = true);
                _lockCount = 0;
            }
    }

    public void StageClear()
    {
        UIManager.Instance.GG(true);
        AudioManager.Instance.Clear();

        // Because _stageIndex is one past the cleared stage, this holds before stages 5, 10 and so
        // on, whose creation adds bonus bullets, so an Over pending from a zero bullet count is
        // dropped.
        if (0 == _stageIndex % 5)
            CancelInvoke(OVER);

        Invoke(CREAT, 2);
    }

    private void Creat()
    {
        StageCreat(_stageIndex);
    }

    public void StageCreat(int stageIndex)
    {
        _stageIndex = stageIndex;

        if (DataManager.Instance._pot.Length > _stageIndex)
        {
            DataManager.Instance.BestScoreSave(_scoreCount);
            _player._isReloading = false;
            DataManager.Instance.BulletCollectionAll();

            if (null != _stage) Destroy(_stage);

            UIManager.Instance.StageUpdate();

            // In a run started from stage 0, bonus bullets come with stages 5 to 40 in steps of
            // five: 8 at stage 5, growing by 2 each time to 22 at stage 40. The save records the
            // stage index before the increment below.
            if (0 < _stageIndex && 0 == _stageIndex % 5 && 45 > _stageIndex)
            {
                DataManager.Instance.DataSave(_bulletCount + _addBullet, _scoreCount, _stageIndex);
                _bulletCount += _addBullet;
                UIManager.Instance.BulletAdd(_addBullet);
                _addBullet += 2;
            }

            _stage = Instantiate(DataManager.Instance._pot[_stageIndex++], Vector3.zero, Quaternion.identity, _transform).gameObject;
            _potCount = _stage.GetComponent<PotCount>();
        }
        else
        {
            DataManager.Instance.DataClear();
            Over();
        }
    }

    private void GA()
    {
        _dic.Clear();
        _dic.Add("StageIndex", _stageIndex.ToString());
        Umeng.Analytics.Event("3", _dic);
    }

    public void ScoreAdd(int addScore)
    {
        _scoreCount += addScore;
        UIManager.Instance.ScoreAdd(addScore);
    }

    public void ExtraScore()
    {
        _onceShare = _potCount.Once();

        // A share of exactly 1 earns 100, above 0.75 earns 50 and above 0.5 earns 30; 0.75 itself
        // earns 30, and 0.5 or less earns nothing.
        if (1 == _onceShare)
        {
            UIManager.Instance.ExtraText(0);
            ScoreAdd(100);
        }
        else if (0.75f < _onceShare)
        {
            UIManager.Instance.ExtraText(1);
            ScoreAdd(50);
        }
        else if (0.5f < _onceShare)
        {
            UIManager.Instance.ExtraText(2);
            ScoreAdd(30);
        }
    }

    public void BulletCountChange(bool isAdd, int count)
    {
        _bulletCount = isAdd ? _bulletCount + count : _bulletCount - count;
        UIManager.Instance.BulletUpdate();

        // Only an exact zero schedules Over, three seconds later; StageClear may cancel it within
        // that time.
        if (0 == _bulletCount) Invoke(OVER, 3);
    }

    public void Over()
    {
        // GA runs before the counters are reset, so it reports the stage index reached.
        GA();
        
        if (null != _stage) Destroy(_stage);

        DataManager.Instance.Over(_scoreCount);
        UIManager.Instance.UIOver();

        _bulletCount = _scoreCount = _stageIndex = 0;
        _addBullet = 8;
    }
}
