using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// "+bullets" popup of a bonus stage: flies to the bullets label over 20 frames, then goes back and
/// updates the label.
/// </summary>
public sealed class UIBulletAdd : MonoBehaviour
{
    const string FLY = "Fly";

    const int FPS = 20;

    private Transform _transform;
    private Text _text;
    private Vector3 _default;

    private int i;

    private void Awake()
    {
        _transform = GetComponent<Transform>();
        _text = GetComponent<Text>();
    }

    public void Move(int count)
    {
        _text.text = "+" + count;
        StartCoroutine(FLY);
    }

    private IEnumerator Fly()
    {
        _default = _transform.localPosition;
        for (i = 1; i <= FPS; i++)
        {
            _transform.localPosition = _default + (UIManager.Instance._bulletUIPosition - _default) * i / FPS;
            yield return null;
        }
        _transform.localPosition = _default;
        UIManager.Instance.BulletUpdate();
    }
}
