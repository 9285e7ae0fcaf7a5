/*
 * Launches a pooled bullet from a fixed start point toward a target under physics and spins it
 * each frame until it strikes a Plane- or Pot-tagged collider; entering a Lazer trigger hands it
 * back to DataManager's pool.
 */
using System.Collections;
using UnityEngine;

public sealed class Bullet : MonoBehaviour
{
    const string ROTATE = "Rotate";
    const string PLANE = "Plane";
    const string POT = "Pot";
    const string LAZER = "Lazer";

    const char _0 = '0';
    const char _1 = '1';
    const char _4 = '4';

    private Transform _transform;
    private Rigidbody _rigidbody;

    private int i;
    private char _typeDigit;

    public int _hitCount { get; set; }

    private void Awake()
    {
        _transform = GetComponent<Transform>();
        _rigidbody = GetComponent<Rigidbody>();
        // The seventh character of the object's name picks the spin axis in Rotate; a name shorter
        // than seven characters throws here.
        _typeDigit = name[6];
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag(PLANE) || collision.gameObject.CompareTag(POT))
            StopCoroutine(ROTATE);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag(LAZER))
            DataManager.Instance.BulletCollection(gameObject);
    }

    public void Fire(Vector3 target)
    {
        _hitCount = 2;
        target.y += 1.25f; //提升出现高度（遮住陶瓷罐的标记height）
        _transform.position = DataManager.Instance._bulletStartPosition;
        _transform.LookAt(target);
        _rigidbody.useGravity = true;
        _rigidbody.isKinematic = false;
        // The force scales with the distance to the raised target: aiming at the origin gives (0,
        // 1.25, 0) minus (0, 2.5, -14), times 300, which is (0, -375, 4200).
        _rigidbody.AddForce((target - _transform.position) * 300);
        StartCoroutine(ROTATE);
    }

    private IEnumerator Rotate()
    {
        // 180 frames of 15 degrees make 2700 degrees, seven and a half turns, unless a hit stops
        // it first.
        for (i = 0; i < 180; i++)
        {
            if (_typeDigit == _0 || _typeDigit == _1 || _typeDigit == _4)
                _transform.Rotate(Vector3.up, 15);
            else
                _transform.Rotate(Vector3.forward, -15);
            yield return null;
        }
    }
}
