using UnityEngine;

/// <summary>
/// The catapult: a tap in play fires a pooled bullet toward the tapped point on the ground.
/// </summary>
public sealed class Player : MonoBehaviour
{
    private readonly Plane _ground = new Plane(Vector3.up, Vector3.zero);
    private Ray _ray;
    private float _distance;

    /// <summary>
    /// True on the title screen, false in play; GM and UIManager set it.
    /// </summary>
    public bool _isReloading { get; set; }

    public void Shoot()
    {
        if (!Input.GetMouseButtonDown(0) || _isReloading || 0 >= GM.Instance._bulletCount) return;

        _ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        if (!_ground.Raycast(_ray, out _distance)) return;

        DataManager.Instance.BulletGet().GetComponent<Bullet>().Fire(_ray.GetPoint(_distance));
        AudioManager.Instance.Shoot();
        GM.Instance._lockCount = 0;
        GM.Instance._potCount.Lock(GM.Instance._isLocked = false);
        GM.Instance.BulletCountChange(false, 1);
    }
}
