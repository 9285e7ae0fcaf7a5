using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// "+score" popup: flies from its place to the score label over 20 frames, then goes back and hands
/// itself to UIManager, which updates the label.
/// </summary>
public sealed class UIScore : MonoBehaviour
{
    const string FLY = "Fly";

    const int FPS = 20;

    private Transform _transform;
    private Text _text;
    private Vector3 _default, _target;

    private int i;

    private void Awake()
    {
        _transform = GetComponent<Transform>();
        _text = GetComponent<Text>();
    }

    public void Move(Vector3 target, int addScore)
    {
        _text.text = "+" + addScore;
        _target = target;
        StartCoroutine(FLY);
    }

    private IEnumerator Fly()
    {
        _default = _transform.localPosition;
        for (i = 1; i <= FPS; i++)
        {
            _transform.localPosition = _default + (_target - _default) * i / FPS;
            yield return null;
        }
        _transform.localPosition = _default;
        UIManager.Instance.UIScoreCollection(this);
    }
}
