using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Root of each stage prefab: counts its pots down, locks and unlocks them around a shot and moves
/// the parts of a special stage by its PotStage entries.
/// </summary>
public sealed class PotCount : MonoBehaviour
{
    const string POT = "Pot";

    /// <summary>
    /// Pots still standing, with the height each stood at; one that drops 1 below it is down.
    /// </summary>
    private readonly List<Rigidbody> _potList = new List<Rigidbody>();
    private readonly List<float> _standList = new List<float>();

    private Transform _transform;
    private PotStage[] _potStage;
    private int[] _frameArray;
    private Vector3 _tempP;

    private int _potTotal;
    private int _onceCount;

    private int i;

    private void Awake()
    {
        _transform = GetComponent<Transform>();

        foreach (Rigidbody pot in GetComponentsInChildren<Rigidbody>())
            if (pot.CompareTag(POT))
            {
                _potList.Add(pot);
                _standList.Add(pot.transform.position.y);
            }
        _potTotal = _potList.Count;

        // GM has already moved the index past the stage being created.
        _potStage = DataManager.Instance._stageArray[GM.Instance._stageIndex - 1];
        if (null != _potStage) _frameArray = new int[_potStage.Length];

        UIManager.Instance.PotUpdate(_potTotal);
    }

    private void Update()
    {
        for (i = _potList.Count - 1; i >= 0; i--)
            if (1 <= _standList[i] - _potList[i].transform.position.y)
            {
                _potList.RemoveAt(i);
                _standList.RemoveAt(i);
                _onceCount++;
                GM.Instance.ScoreAdd(10);
                UIManager.Instance.PotUpdate(_potList.Count);

                if (0 == _potList.Count)
                {
                    GM.Instance.ExtraScore();
                    GM.Instance.StageClear();
                }
            }

        if (null != _potStage)
            for (i = 0; i < _potStage.Length; i++)
                if (_potStage[i]._isStatic || GM.Instance._isLocked) Move(i);
    }

    /// <summary>
    /// Part index goes from A to B over _time frames and back, turning by a rate between the two
    /// speeds.
    /// </summary>
    private void Move(int index)
    {
        PotStage potStage = _potStage[index];
        Transform part = _transform.GetChild(index);
        int frame = _frameArray[index]++ % (2 * potStage._time);
        float t = (frame < potStage._time ? frame : 2 * potStage._time - frame) * 1f / potStage._time;

        _tempP = part.localPosition;
        _tempP.x = potStage._aX + (potStage._bX - potStage._aX) * t;
        _tempP.z = potStage._aZ + (potStage._bZ - potStage._aZ) * t;
        part.localPosition = _tempP;
        part.Rotate(Vector3.up, potStage._aSpeed + (potStage._bSpeed - potStage._aSpeed) * t);
    }

    public void Lock(bool isLocked)
    {
        foreach (Rigidbody pot in _potList) pot.isKinematic = isLocked;

        // Unlocking starts the count of a new shot.
        if (!isLocked) _onceCount = 0;
    }

    /// <summary>
    /// The share of the stage's pots that fell since the last shot.
    /// </summary>
    public float Once()
    {
        return _onceCount * 1f / _potTotal;
    }
}
