/// <summary>
/// How one part of a special stage moves: x from A to B and z from A to B and back, Time frames
/// each way, turning about y at a rate from ASpeed to BSpeed degrees a frame. A static part keeps
/// moving after a shot; the others move only while the pots are locked.
/// </summary>
public sealed class PotStage
{
    public bool _isStatic { get; set; }
    public float _aX { get; set; }
    public float _bX { get; set; }
    public float _aZ { get; set; }
    public float _bZ { get; set; }
    public float _aSpeed { get; set; }
    public float _bSpeed { get; set; }
    public int _time { get; set; }

    public PotStage(bool isStatic, float aX, float bX, float aZ, float bZ, float aSpeed, float bSpeed, int time)
    {
        _isStatic = isStatic;
        _aX = aX;
        _bX = bX;
        _aZ = aZ;
        _bZ = bZ;
        _aSpeed = aSpeed;
        _bSpeed = bSpeed;
        _time = time;
    }
}
