/*
 * Each fact starts a fresh scene through the Play helpers, drives it with numbered button clicks,
 * screen taps, knocks and frame waits, then checks labels, saved PlayerPrefs, object state and the
 * lines collected by Heard. Frame counts stand for time: the stub Time.deltaTime is fixed at 1/60
 * s, so 60 frames make a second. The printed lines come from the stubs, with analytics events as
 * "event id key=value" and sounds as "play" followed by two names. Stage labels show the saved
 * index plus one.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test a feature of the game, played through the example's scene.
/// </summary>
public sealed class Features : Play
{
    [Fact]
    public void Launch_ShowsTheTitleWithTheSavedSettings()
    {
        // Each saved setting must appear on the title: best score 70 in the label, skin 2 as the
        // BG2 sprite, bullet type 3 in the data, and sound switch 0 as a muted AudioListener.
        PlayerPrefs.SetInt(DataManager.BEST_SCORE, 70);
        PlayerPrefs.SetInt(DataManager.SKIN_TYPE, 2);
        PlayerPrefs.SetInt(DataManager.BULLET_TYPE, 3);
        PlayerPrefs.SetInt(DataManager.AUDIO_SWITCH, 0);
        Start().Wait(20);

        // All four Instance singletons must hold the root of the scene just started, not a root
        // from an earlier fact.
        Assert.Same(Game.Root, DataManager.Instance._root);
        Assert.Same(Game.Root, AudioManager.Instance._root);
        Assert.Same(Game.Root, GM.Instance._root);
        Assert.Same(Game.Root, UIManager.Instance._root);
        Assert.Equal("70", Game.Label("Button1/BestScoreCount"));
        // With no guide saved, button 18 shows, and button 17 has no bound method and grey text.
        Assert.True(Button(18).activeSelf);
        Assert.Null(Button(17).GetComponent<ButtonEnhanced>()._method);
        Assert.Equal(Color.gray, Game.Root.Find("Canvas/Button17/Text").GetComponent<Text>().color);
        // The music source plays at full volume even with sound off, because muting goes through
        // AudioListener.volume.
        Assert.True(Game.Root.GetComponent<AudioSource>().isPlaying);
        Assert.Equal(1, Game.Root.GetComponent<AudioSource>().volume);
        Assert.Equal("BG2", Game.Root.Find("BG").GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(3, DataManager.Instance._bulletType);
        Assert.Equal(0, AudioListener.volume);
    }

    [Fact]
    public void NewGame_ClearsTheProgressAndBuildsStageOne()
    {
        // The saved index 7 must be overwritten with 0 by the new game, so the label then reads 1.
        PlayerPrefs.SetInt(DataManager.STAGE_COUNT, 7);
        Start().Wait(20);
        Game.Click(1);
        // Heard drains the log here, so it holds what the click printed and nothing from the 100
        // frames that follow.
        var heard = Heard();
        Game.Wait(100);

        Assert.Contains("event 0", heard);
        // With no bullet type saved, the event reports type 5, the same value a full reset saves.
        Assert.Contains("event 1 bulletType=5", heard);
        Assert.Contains("play Main Camera Start", heard);
        // Once play starts, the music source drops to volume 0 and the camera settles at height
        // 3.3.
        Assert.Equal(0, Game.Root.GetComponent<AudioSource>().volume);
        Assert.Equal(3.3, Camera.main.transform.position.y, 3);
        // A new game starts at stage label 1, score 0, 20 bullets and 4 pots.
        Assert.Equal(("1", "0", "20", "4"), (Game.Label("Stage/StageCount"), Game.Label("ScoreCount"), Game.Label("Bullet/BulletCount"), Game.Label("Bullet/PotCount")));
        Assert.Equal(0, PlayerPrefs.GetInt(DataManager.STAGE_COUNT, -1));
        Assert.True(Button(20).activeSelf);
    }

    [Fact]
    public void Continue_ResumesTheSavedProgress()
    {
        // Saved index 2 shows as stage 3, and the saved bullets and score come back unchanged.
        Continue(2, bullets: 7, score: 120);

        Assert.Equal(("3", "120", "7"), (Game.Label("Stage/StageCount"), Game.Label("ScoreCount"), Game.Label("Bullet/BulletCount")));
    }

    [Fact]
    public void Sound_OffMutesEverySoundAndIsSaved()
    {
        // Button 2 toggles the sound: off saves 0, sets AudioListener.volume to 0 and turns the
        // icon white, while on sets 1 and makes the icon clear.
        Start().Click(2);
        Assert.Equal(0, PlayerPrefs.GetInt(DataManager.AUDIO_SWITCH, 1));
        Assert.Equal(0, AudioListener.volume);
        Assert.Equal(Color.white, Game.Root.Find("Canvas/Button2/Sound").GetComponent<Image>().color);

        // With sound off, a whole round of click, shot and four knocks must print no line
        // containing "play".
        Heard();
        Game.Click(1);
        Game.Wait(100);
        Game.Tap(540, 500);
        Game.Knock(4);
        Assert.DoesNotContain("play", Heard());

        Game.Click(2);
        Assert.Equal(1, AudioListener.volume);
        Assert.Equal(Color.clear, Game.Root.Find("Canvas/Button2/Sound").GetComponent<Image>().color);
    }

    [Fact]
    public void Skin_ListOpensPicksAndCloses()
    {
        Start().Wait(20);
        // Button 6 opens the skin list, and 20 frames let button 4 reach x 280.
        Game.Click(6);
        Game.Wait(20);
        Assert.Equal(280, Button(4).transform.localPosition.x, 3);

        // Picking button 4 saves skin 1 and swaps every skinned part: the sprites and material
        // numbered 1, the Catapult11 sprite, fixed table and light colours, and only the second of
        // the three reflections shown.
        Game.Click(4);
        Assert.Equal(1, PlayerPrefs.GetInt(DataManager.SKIN_TYPE, 0));
        Assert.Equal("BG1", Game.Root.Find("BG").GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("Plane1", Game.Root.Find("PlaneMain").GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("Catapult11", Game.Root.Find("Catapult0/Catapult1").GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("Material1", Game.Root.Find("Table1").GetComponent<MeshRenderer>().material.name);
        Assert.Equal(new Color(0.133f, 0.101f, 0.105f), Game.Root.Find("Table0").GetComponent<MeshRenderer>().material.color);
        Assert.Equal(new Color(0.906f, 0.859f, 0.859f), Game.Root.Find("Light0").GetComponent<Light>().color);
        Assert.Equal(new[] { false, true, false }, Enumerable.Range(0, 3).Select(i => Game.Root.Find("Reflection" + i).gameObject.activeSelf));

        // Button 0 closes the list, and 20 frames later button 4's x equals button 6's y.
        Game.Click(0);
        Game.Wait(20);
        Assert.Equal(Button(6).transform.localPosition.y, Button(4).transform.localPosition.x, 3);
    }

    [Fact]
    public void BulletType_IsSavedAndFired()
    {
        // Button 14 and then button 9 pick bullet type 2, which is saved at once.
        Start().Click(14);
        Game.Click(9);
        Assert.Equal(2, PlayerPrefs.GetInt(DataManager.BULLET_TYPE, 5));

        Heard();
        // Buttons 13 and 16 each print "Not ready yet", two matches in all.
        Game.Click(13);
        Game.Click(16);
        Assert.Equal(2, Regex.Matches(Heard(), "Not ready yet").Count);

        Game.Click(1);
        Game.Wait(100);
        Game.Tap(540, 500);
        // The fired bullet is a clone of the Bullet2 asset, named with the "(Clone)" suffix that
        // Instantiate adds.
        Assert.Equal("Bullet2(Clone)", Bullets().Single().name);
    }

    [Fact]
    public void Guide_StepsThroughAndUnlocksContinue()
    {
        // Button 18 opens the guide and hides itself, and button 19 closes it.
        Start().Click(18);
        Assert.True(Button(19).activeSelf);
        Assert.False(Button(18).activeSelf);
        Game.Click(19);
        Assert.False(Button(19).activeSelf);

        Game.Click(1);
        Game.Wait(100);
        // In play, button 20 ends the guide and saves GUIDE as 1; a pause with button 15 then
        // gives button 17 a method and leaves button 18 hidden.
        Game.Click(20);
        Assert.False(Button(20).activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt(DataManager.GUIDE, 0));

        Game.Click(15);
        Assert.NotNull(Button(17).GetComponent<ButtonEnhanced>()._method);
        Assert.False(Button(18).activeSelf);
    }

    [Fact]
    public void Shoot_FiresASpinningBulletTowardTheTap()
    {
        NewGame();
        Heard();
        // A tap to the right of the 540 centre must give a bullet moving toward +x and +z, use one
        // of the 20 bullets and unfreeze every standing pot.
        Game.Tap(900, 500);
        var bullet = Bullets().Single();

        Assert.Matches("play Player Shoot[01]", Heard());
        Assert.Equal("19", Game.Label("Bullet/BulletCount"));
        Assert.True(0 < bullet.velocity.x && 0 < bullet.velocity.z);
        Assert.All(Game.StandingPots(), pot => Assert.False(pot.isKinematic));

        // The bullet turns on every frame until a Plane-tagged object hits it, which SendMessage
        // delivers as OnCollisionEnter; after that, a frame leaves its rotation unchanged.
        var turned = bullet.transform.rotation;
        Game.Wait(1);
        Assert.NotEqual(turned, bullet.transform.rotation);

        bullet.gameObject.SendMessage("OnCollisionEnter", new Collision(new GameObject("PlaneMain") { tag = "Plane" }));
        turned = bullet.transform.rotation;
        Game.Wait(1);
        Assert.Equal(turned, bullet.transform.rotation);
    }

    [Fact]
    public void PotDown_ScoresTenWhenThePopupArrives()
    {
        NewGame().Tap(540, 500);
        // One knock takes the pot count from 4 to 3 at once and shows a "+10" popup, but the score
        // reads 10 only after 20 more frames.
        Game.Knock(1);

        Assert.Equal("3", Game.Label("Bullet/PotCount"));
        Assert.Equal("0", Game.Label("ScoreCount"));
        Assert.Contains(Game.Root.Find("Canvas/Text").GetComponentsInChildren<Text>(), text => "+10" == text.text);
        Game.Wait(20);
        Assert.Equal("10", Game.Label("ScoreCount"));
    }

    [Fact]
    public void StageClear_ShowsClearAndBuildsTheNextStage()
    {
        // Four of four pots on one shot gives Perfect, and 4 × 10 plus a 100 extra makes 140 after
        // 30 frames.
        NewGame().Tap(540, 500);
        var bullet = Bullets().Single();
        Game.Knock(4);

        Assert.True(Shows("Clear"));
        Assert.Equal("Perfect", Game.Label("Extra"));
        Assert.Contains("play Clear Clear", Heard());
        Game.Wait(30);
        Assert.Equal("140", Game.Label("ScoreCount"));

        // By 130 frames the next stage is built, label 2 with 5 pots, and the old bullet is parked
        // frozen at z -25.
        Game.Wait(100);
        Assert.Equal(("2", "5"), (Game.Label("Stage/StageCount"), Game.Label("Bullet/PotCount")));
        Assert.True(bullet.isKinematic);
        Assert.Equal(-25, bullet.transform.position.z);
    }

    [Fact]
    public void BonusStage_AddsAmmoWhenThePopupArrives()
    {
        // Index 5 adds 8 to the 10 saved bullets, shown as "+8" and saved as 18 once the popup
        // arrives.
        Continue(5, bullets: 10);
        Game.Wait(20);

        Assert.Equal("18", Game.Label("Bullet/BulletCount"));
        Assert.Equal("+8", Game.Label("BulletAdd"));
        Assert.Equal(18, PlayerPrefs.GetInt(DataManager.BULLET_COUNT, 0));
    }

    [Fact]
    public void OutOfAmmo_EndsTheGameThreeSecondsLater()
    {
        // Three seconds are 180 frames, so nothing is printed by frame 170 and the game over event
        // comes by frame 190, reporting stage 2 for index 1 and saving 90 as best.
        Continue(1, bullets: 1, score: 90).Tap(540, 500);
        Heard();
        Game.Wait(170);
        Assert.DoesNotContain("event 3", Heard());

        Game.Wait(20);
        Assert.Contains("event 3 StageIndex=2", Heard());
        Assert.Equal(90, PlayerPrefs.GetInt(DataManager.BEST_SCORE, 0));
        Assert.True(GM.Instance._player._isReloading);
    }

    [Fact]
    public void Pause_EndsTheGameAtOnce()
    {
        // Button 15 ends the game at once: the event reports stage 1, _potCount is cleared,
        // reloading is set and the camera is back at the title height 26.8.
        NewGame().Click(15);

        Assert.Contains("event 3 StageIndex=1", Heard());
        Assert.True(null == GM.Instance._potCount);
        Assert.True(GM.Instance._player._isReloading);
        Assert.Equal(26.8, Camera.main.transform.position.y, 3);

        // A pause right after a clear builds no next stage behind the title.
        NewGame().Tap(540, 500);
        Game.Knock(4);
        Game.Click(15);
        // 150 frames is longer than the 130 after which a cleared stage is built in the other
        // facts.
        Game.Wait(150);
        Assert.True(null == GM.Instance._potCount);
    }

    [Fact]
    public void Pots_LockAgain300FramesAfterAShot()
    {
        // Pots stay free for 299 frames after a shot and become kinematic again on frame 300, five
        // seconds at 60 frames a second.
        NewGame().Tap(540, 500);
        Game.Wait(299);
        Assert.False(GM.Instance._isLocked);

        Game.Wait(1);
        Assert.True(GM.Instance._isLocked);
        Assert.All(Game.StandingPots(), pot => Assert.True(pot.isKinematic));
    }

    [Fact]
    public void SpecialStage_MovesWhileLockedAndStaticPartsAlways()
    {
        // At index 4 the first part moves toward -x while locked and stops once a shot unlocks the
        // pots; at index 46 it moves toward +x even after a shot.
        Continue(4);
        var part = GM.Instance._potCount.transform.GetChild(0);
        var x = part.localPosition.x;
        Game.Wait(10);
        Assert.True(part.localPosition.x < x);

        Game.Tap(540, 500);
        x = part.localPosition.x;
        Game.Wait(10);
        Assert.Equal(x, part.localPosition.x);

        Continue(46).Tap(540, 500);
        part = GM.Instance._potCount.transform.GetChild(0);
        x = part.localPosition.x;
        Game.Wait(10);
        Assert.True(x < part.localPosition.x);
    }

    [Fact]
    public void LastStage_ClearedResetsTheProgress()
    {
        // Clearing index 49 ends the game, reports stage 50 and resets the saved bullets, score
        // and stage to 20, 0 and 0.
        Continue(49, bullets: 5, score: 10).Tap(540, 500);
        Game.Knock(5);
        Game.Wait(130);

        Assert.Contains("event 3 StageIndex=50", Heard());
        Assert.Equal(new[] { 20, 0, 0 }, new[] { DataManager.BULLET_COUNT, DataManager.SCORE_COUNT, DataManager.STAGE_COUNT }.Select(k => PlayerPrefs.GetInt(k, -1)));
        Assert.True(GM.Instance._player._isReloading);
    }

    [Fact]
    public void Escape_HeldTwoSecondsResetsAllAndQuits()
    {
        PlayerPrefs.SetInt(DataManager.SKIN_TYPE, 2);
        PlayerPrefs.SetInt(DataManager.BEST_SCORE, 50);
        PlayerPrefs.SetInt(DataManager.GUIDE, 1);
        // 121 frames is just past two seconds, 120 frames; skin, best score and guide reset to 0
        // and the bullet type to 5, and "Quit" is printed.
        Start().Hold(KeyCode.Escape, 121);

        Assert.True(Host.HasQuit);
        Assert.Contains("Quit", Heard());
        Assert.Equal(new[] { 0, 0, 0, 5 }, new[] { DataManager.SKIN_TYPE, DataManager.BEST_SCORE, DataManager.GUIDE, DataManager.BULLET_TYPE }.Select(k => PlayerPrefs.GetInt(k, -1)));
    }

    [Fact]
    public void Escape_ReleasedShowsTheFrameRate()
    {
        // Releasing Escape after 5 frames shows the frame rate in white, 60 from the fixed 1/60 s
        // frame.
        Start().Hold(KeyCode.Escape, 5);
        var fps = Game.Root.Find("Canvas/FPSCount").GetComponent<Text>();

        Assert.Equal(Color.white, fps.color);
        Assert.Equal(60, float.Parse(fps.text), 1);
    }

    [Theory]
    [InlineData(1080, 2340, 72, 23.8, -1009)]
    [InlineData(1536, 2048, 48, 29.3, -560)]
    [InlineData(1080, 1920, 60, 26.8, -800)]
    [InlineData(1080, 2240, 60, 26.8, -800)]
    public void Layout_FollowsTheScreen(int width, int height, float fieldOfView, double cameraY, double titleX)
    {
        // 1080 by 2240 still gets the same camera and title values as 1080 by 1920, and in play
        // the camera height is 3.3 in each case.
        Start(width, height).Wait(20);
        Assert.Equal(fieldOfView, Camera.main.fieldOfView);
        Assert.Equal(cameraY, Camera.main.transform.position.y, 3);
        Assert.Equal(titleX, Button(0).transform.localPosition.x, 3);

        Game.Click(1);
        Game.Wait(100);
        Assert.Equal(3.3, Camera.main.transform.position.y, 3);
    }

    [Fact]
    public void Sounds_PlayForClicksShotsClearAndFail()
    {
        // A sound line reads "play", then the object name, then the clip name, as in "Canvas
        // Click".
        Start().Click(1);
        Assert.Contains("play Canvas Click", Heard());
        Game.Wait(100);
        Game.Tap(540, 500);
        Assert.Matches("play Player Shoot[01]", Heard());
        Game.Knock(4);
        Assert.Contains("play Clear Clear", Heard());
        AudioManager.Instance.GG();
        Assert.Contains("play Fail Fail", Heard());
    }

    [Fact]
    public void BulletPool_GrowsCollectsAtTheLazerAndReuses()
    {
        NewGame().Tap(540, 500);
        var first = Bullets().Single();
        // An untagged trigger leaves the bullet in use, so the next tap makes a second bullet.
        first.gameObject.SendMessage("OnTriggerEnter", new GameObject("Wall").AddComponent<Collider>());
        Game.Tap(540, 500);
        Assert.Equal(2, Bullets().Length);

        var lazer = new GameObject("Lazer") { tag = "Lazer" };
        // A Lazer-tagged trigger freezes the bullet at z -25, and the next tap reuses it instead
        // of making a third.
        first.gameObject.SendMessage("OnTriggerEnter", lazer.AddComponent<Collider>());
        Assert.True(first.isKinematic);
        Assert.Equal(-25, first.transform.position.z);

        Game.Tap(540, 500);
        Assert.Equal(2, Bullets().Length);
        Assert.False(first.isKinematic);
    }
}
