using UnityEngine;

/// <summary>
/// Scene root: hands the root to the managers, creating them in this order so their Start methods
/// run in it too (UIManager needs GM's player and the others' data).
/// </summary>
public sealed class Main : MonoBehaviour
{
    private void Awake()
    {
        DataManager.Instance._root = transform;
        AudioManager.Instance._root = transform;
        GM.Instance._root = transform;
        UIManager.Instance._root = transform;
    }
}
