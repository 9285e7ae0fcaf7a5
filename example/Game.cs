// The host's part, which Unity's scene and player would do: builds the scene the scripts look up and
// blank placeholder assets, runs frames, and turns commands into clicks, taps, knocks and keys.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Runs the game from outside: the constructor empties Host, holds the Resources assets, builds the
/// scene and runs one frame, and each input method ends with at least one frame so its effect is
/// visible before Status is read.
/// </summary>
public sealed class Game
{
    /// <summary>
    /// Five names, so the indexes into this array are taken modulo 5; they prefix pot names and
    /// name the pot audio clips.
    /// </summary>
    static readonly string[] MATERIALS = { "Ceramics", "Glass", "Metal", "Plastic", "Wood" };

    public Transform Root { get; }

    public Game(int width = 1080, int height = 1920)
    {
        // Host keeps every object, asset and input in static lists, so a new Game wipes whatever
        // an earlier one built.
        Host.Reset(width, height);
        Assets();
        Root = Scene();
        // Host calls Start on the scene's scripts during this first frame.
        Host.Frame();
    }

    static void Assets()
    {
        for (var i = 0; i < 6; i++)
        {
            var bullet = Host.Asset("Bullet", new GameObject("Bullet" + i));
            bullet.AddComponent<Rigidbody>();
            bullet.AddComponent<Bullet>();
        }
        foreach (var folder in new[] { "BG", "Plane", "Catapult0", "Catapult1", "Magazine" })
            for (var i = 0; i < 3; i++) Host.Asset(folder, new Sprite(folder + i));
        for (var i = 0; i < 3; i++) Host.Asset("Materials", new Material("Material" + i));
        // Eight parts a stage, for the special stages that move up to eight; 4 or 5 pots on them.
        for (var i = 0; i < 50; i++)
        {
            // The "00" format gives "Stage00" to "Stage49".
            var stage = Host.Asset("Stage", new GameObject("Stage" + i.ToString("00")));
            for (var part = 0; part < 8; part++) Child(stage.transform, "Part" + part);
            // Even stage indexes get 4 pots and odd ones 5, one under each of the first parts; for
            // stage 3, pot 2 is MATERIALS[(3 + 2) % 5], named "Ceramics2".
            for (var p = 0; p < 4 + i % 2; p++)
            {
                var pot = Child(stage.transform.GetChild(p), MATERIALS[(i + p) % 5] + p);
                pot.tag = "Pot";
                // Pots sit in a row at x -3, -1.5, 0, 1.5 and 3, at 1.5 above their part.
                pot.transform.localPosition = new Vector3(p * 1.5f - 3, 1.5f, 5);
                // PotCount's Awake takes the pots by the "Pot" tag on a Rigidbody, and they start
                // kinematic.
                pot.AddComponent<Rigidbody>().isKinematic = true;
                pot.AddComponent<AudioSource>();
            }
            stage.AddComponent<PotCount>();
        }
        foreach (var material in MATERIALS)
        {
            Host.Asset("Audio/Plane/" + material, new AudioClip("Plane/" + material));
            Host.Asset("Audio/Bullet/" + material, new AudioClip("Bullet/" + material));
        }
        Host.Asset("Audio/Shoot", new AudioClip("Shoot0"));
        // Both clips share one folder; Host keeps assets as a list of pairs, so the second does
        // not replace the first.
        Host.Asset("Audio/Shoot", new AudioClip("Shoot1"));
    }

    static Transform Scene()
    {
        var root = new GameObject("Root").transform;
        // The title sound is silent.
        Sound(root.gameObject, "Title").volume = 0;
        Sound(Child(root, "Player"), "Shot").gameObject.AddComponent<Player>();
        var camera = Child(root, "Main Camera");
        camera.AddComponent<Camera>();
        camera.transform.Rotate(new Vector3(1, 0, 0), 15);
        Sound(camera, "Start");
        var canvas = Child(root, "Canvas").transform;
        Sound(canvas.gameObject, "Click");
        for (var i = 0; i < 2; i++) Child(root, "Light" + i).AddComponent<Light>();
        for (var i = 0; i < 3; i++) Child(root, "Reflection" + i);
        // Each table gets its own material, named "Table" plus its index.
        for (var i = 0; i < 3; i++) Child(root, "Table" + i).AddComponent<MeshRenderer>().material = new Material("Table" + i);
        var catapult = Child(root, "Catapult0");
        // The catapult, its two children, the background and the plane each get a SpriteRenderer;
        // Status reads the sprite on BG as the skin.
        foreach (var part in new[] { catapult, Child(catapult.transform, "Catapult1"), Child(catapult.transform, "Magazine"), Child(root, "BG"), Child(root, "PlaneMain") })
            part.AddComponent<SpriteRenderer>();

        // Buttons are named Button0 to Button20, the index Click takes.
        for (var i = 0; i < 21; i++)
        {
            var button = Child(canvas, "Button" + i);
            button.AddComponent<ButtonEnhanced>();
            button.AddComponent<UIMove>();
            button.AddComponent<Image>();
        }
        Child(canvas.Find("Button1"), "BestScoreCount").AddComponent<Text>();
        Child(canvas.Find("Button2"), "Sound").AddComponent<Image>();
        Child(canvas.Find("Button17"), "Text").AddComponent<Text>();
        // A clear color keeps the counter out of Status, which lists it only when its alpha is
        // above 0.
        Child(canvas, "FPSCount").AddComponent<Text>().color = Color.clear;
        Child(canvas, "ScoreCount").AddComponent<Text>();
        // Scale zero hides the popup, since Shows tests for a positive x scale.
        Child(canvas, "Extra").AddComponent<Text>().transform.localScale = Vector3.zero;
        var bullet = Child(canvas, "Bullet").transform;
        Child(bullet, "PotCount").AddComponent<Text>();
        Child(bullet, "BulletCount").AddComponent<Text>();
        Sound(Child(canvas, "Clear"), "Clear");
        Sound(Child(canvas, "Fail"), "Fail");
        Child(canvas, "Select");
        Child(Child(canvas, "Stage").transform, "StageCount").AddComponent<Text>();
        var text = Child(canvas, "Text").transform;
        for (var i = 0; i < 10; i++)
        {
            var score = Child(text, "Score" + i);
            score.AddComponent<Text>();
            score.AddComponent<UIScore>();
        }
        var bulletAdd = Child(canvas, "BulletAdd");
        bulletAdd.AddComponent<Text>();
        bulletAdd.AddComponent<UIBulletAdd>();

        // Main goes on last, after every child the managers look up under the root.
        root.gameObject.AddComponent<Main>();
        return root;
    }

    static GameObject Child(Transform parent, string name)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent);
        return child;
    }

    /// <summary>
    /// Returns the source so a caller can set its volume or reach its object, as Scene does.
    /// </summary>
    static AudioSource Sound(GameObject owner, string clip)
    {
        var source = owner.AddComponent<AudioSource>();
        source.clip = new AudioClip(clip);
        return source;
    }

    public void Wait(int frames)
    {
        // Stops early once the game has quit; zero or negative frames run none.
        for (var i = 0; i < frames && !Host.HasQuit; i++) Host.Frame();
    }

    // Clicks Canvas button index as UIManager counts them; a hidden one can't be clicked.
    public void Click(int index)
    {
        // A missing button throws ArgumentException, which Program catches and answers with the
        // command list.
        var button = Root.Find("Canvas/Button" + index) ?? throw new System.ArgumentException();
        if (button.gameObject.activeSelf) button.GetComponent<ButtonEnhanced>().OnPointerClick(new PointerEventData());
        else System.Console.WriteLine($"button {index} is hidden");
        // One frame lets the handler's effects reach the labels.
        Wait(1);
    }

    // Taps screen pixel x, y, origin bottom left.
    public void Tap(float x, float y)
    {
        // Host marks the mouse down only until the end of the next frame, so the Wait(1) delivers
        // the tap to that frame's Update.
        Host.Tap(x, y);
        Wait(1);
    }

    /// <summary>
    /// Empty when no stage is loaded; a pot counts as standing while its world y is above 0.
    /// </summary>
    public Rigidbody[] StandingPots() => null == GM.Instance._potCount ? new Rigidbody[0]
        : GM.Instance._potCount.GetComponentsInChildren<Rigidbody>().Where(p => p.CompareTag("Pot") && 0 < p.transform.position.y).ToArray();

    // Stands in for physics: the first count standing pots of the stage drop 2.
    public void Knock(int count)
    {
        // Dropping 2 passes PotCount's threshold of 1, so its Update in the next frame counts each
        // moved pot as down; knocking more than are standing moves them all.
        foreach (var pot in StandingPots().Take(count)) pot.transform.position -= new Vector3(0, 2);
        Wait(1);
    }

    public void Hold(KeyCode key, int frames)
    {
        // The key stays held for the given frames, then the release frame lets Input report it as
        // released once, since Host clears that list after each frame.
        Host.Press(key);
        Wait(frames);
        Host.Release(key);
        Wait(1);
    }

    public string Label(string path) => Root.Find("Canvas/" + path).GetComponent<Text>().text;

    bool Shows(string path) => 0 < Root.Find("Canvas/" + path).localScale.x;

    // One line of what the screen shows.
    public string Status()
    {
        // Lists Clear and Fail when shown, Extra with its text, Button18 to Button20 as Guide18 to
        // Guide20 while active, and the FPS counter once it is visible.
        var popups = string.Join(" ", new[] { "Clear", "Fail" }.Where(Shows).Concat(Shows("Extra") ? new[] { $"Extra({Label("Extra")})" } : new string[0])
            .Concat(Enumerable.Range(18, 3).Where(i => Root.Find("Canvas/Button" + i).gameObject.activeSelf).Select(i => "Guide" + i))
            .Concat(0 < Root.Find("Canvas/FPSCount").GetComponent<Text>().color.a ? new[] { "FPS " + Label("FPSCount") } : new string[0]));
        return $"stage {Label("Stage/StageCount")} | score {Label("ScoreCount")} | bullets {Label("Bullet/BulletCount")} | pots {Label("Bullet/PotCount")}"
            + $" | best {Label("Button1/BestScoreCount")} | shows: {popups} | camera y {Camera.main.transform.position.y:0.0}"
            + $" | skin {Root.Find("BG").GetComponent<SpriteRenderer>().sprite.name} | bullet {DataManager.Instance._bulletType} | sound {(0 < AudioListener.volume ? "on" : "off")}";
    }
}
