using System.Collections;
using UnityEngine;

/// <summary>
/// Slides a UI element along y or x to a target over 20 frames; a new slide replaces the running one.
/// </summary>
public sealed class UIMove : MonoBehaviour
{
    const string MOVE = "Move";

    const int FPS = 20;

    private Transform _transform;
    private Vector3 _start, _tempP;
    private bool _isY;
    private float _target;

    private int i;

    private void Awake()
    {
        _transform = GetComponent<Transform>();
    }

    public void MoveStart(bool isY, float target)
    {
        _isY = isY;
        _target = target;
        StopCoroutine(MOVE);
        StartCoroutine(MOVE);
    }

    private IEnumerator Move()
    {
        _start = _transform.localPosition;
        for (i = 1; i <= FPS; i++)
        {
            _tempP = _start;
            if (_isY) _tempP.y += (_target - _start.y) * i / FPS;
            else _tempP.x += (_target - _start.x) * i / FPS;
            _transform.localPosition = _tempP;
            yield return null;
        }
    }
}
