/*
 * Plays the game's sounds from AudioSource components under a root transform, through a lazily
 * created singleton. Start takes the title source from _root itself and five others from child
 * paths, so _root must be set before Start runs. Each effect method checks DataManager's sound
 * switch first and stays silent unless it is 1. Shot and pot-hit clips are picked at random from
 * arrays that DataManager loads in Awake. The title track fades in and out on alternate Title
 * calls.
 */
using System.Collections;
using UnityEngine;

public sealed class AudioManager : MonoBehaviour
{
    const string TITLE_CHANGE = "TitleChange";

    const char C = 'C';
    const char G = 'G';
    const char M = 'M';
    const char P = 'P';
    const char W = 'W';

    const int FPS = 20;

    public Transform _root { get; set; }

    private AudioSource _title;

    private AudioSource _buttonAudio;
    private AudioSource _start;
    private AudioSource _clear;
    private AudioSource _fail;
    private AudioSource _shoot;
    /// <summary>
    /// Each frame subtracts this from the title volume, so the negative start value makes the first
    /// fade rise; its sign flips after every fade.
    /// </summary>
    private float _volume = -0.05f;

    private int i;

    private static AudioManager _instance;
    public static AudioManager Instance
    {
        get { return GetInstance(); }
    }

    private static AudioManager GetInstance()
    {
        if (null == _instance) _instance = new GameObject("AudioManager").AddComponent<AudioManager>();
        return _instance;
    }

    private void Start()
    {
        _title = _root.GetComponent<AudioSource>();

        _buttonAudio = _root.Find("Canvas").GetComponent<AudioSource>();
        _start = _root.Find("Main Camera").GetComponent<AudioSource>();
        _clear = _root.Find("Canvas/Clear").GetComponent<AudioSource>();
        _fail = _root.Find("Canvas/Fail").GetComponent<AudioSource>();
        _shoot = _root.Find("Player").GetComponent<AudioSource>();
    }

    public void Title()
    {
        StartCoroutine(TITLE_CHANGE);
    }

    /// <summary>
    /// Fades over 20 frames at 0.05 per frame, 1.0 in total: from silence the first call plays and
    /// rises to full volume, and the next falls back and stops once the volume reads 0.
    /// </summary>
    private IEnumerator TitleChange()
    {
        if (_title.volume == 0) _title.Play();
        for (i = 0; i < FPS; i++)
        {
            _title.volume -= _volume;
            yield return null;
        }
        if (_title.volume == 0) _title.Stop();
        _volume = -_volume;
        // Calling Title again before this finishes runs two fades at once and flips the direction
        // twice.
        StopCoroutine(TITLE_CHANGE);
    }

    public void Button()
    {
        if (AudioSwitch()) _buttonAudio.Play();
    }

    public void StarT()
    {
        if (AudioSwitch()) _start.Play();
    }

    public void Clear()
    {
        if (AudioSwitch()) _clear.Play();
    }

    public void GG()
    {
        if (AudioSwitch()) _fail.Play();
    }

    public void Shoot()
    {
        if (AudioSwitch())
        {
            // Random.Range with int arguments excludes the upper bound, so any loaded shoot clip
            // can be chosen.
            _shoot.clip = DataManager.Instance._bulletAudioClip[Random.Range(0, DataManager.Instance._bulletAudioClip.Length)];
            _shoot.Play();
        }
    }

    public void PotAudioPlay(AudioSource audioSource, bool isPlane)
    {
        if (AudioSwitch())
        {
            // The first letter of the source's GameObject name selects material slot 0 to 4, in
            // the same order as DataManager's folders; any other letter keeps the current clip and
            // still plays it.
            switch (audioSource.name[0])
            {
                case C: audioSource.clip = AudioClipGet(isPlane, 0); break;
                case G: audioSource.clip = AudioClipGet(isPlane, 1); break;
                case M: audioSource.clip = AudioClipGet(isPlane, 2); break;
                case P: audioSource.clip = AudioClipGet(isPlane, 3); break;
                case W: audioSource.clip = AudioClipGet(isPlane, 4); break;
            }
            audioSource.Play();
        }
    }

    private AudioClip AudioClipGet(bool isPlane, int index)
    {
        // Plane hits use the Plane clip folder (index 0) and bullet hits the Bullet folder (index
        // 1), as loaded in DataManager.Awake; an empty folder makes Random.Range return 0 and the
        // index throws.
        return isPlane ? DataManager.Instance._potAudioClipArray[0][index][Random.Range(0, DataManager.Instance._potAudioClipArray[0][index].Length)]
                       : DataManager.Instance._potAudioClipArray[1][index][Random.Range(0, DataManager.Instance._potAudioClipArray[1][index].Length)];
    }

    private bool AudioSwitch()
    {
        return 1 == DataManager.Instance._soundSwitch;
    }
}
