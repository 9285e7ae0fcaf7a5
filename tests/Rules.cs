/*
 * Each fact pins one rule behind the features, using the same helpers: the extra for the last
 * shot, bonus ammo, the timing of a game over, best score, when a tap fires nothing, pot sounds
 * and the Escape hold. The numbers are traced from progress saved by Continue.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules and branches that the features rest on.
/// </summary>
public sealed class Rules : Play
{
    /// <summary>
    /// Stage 0 has 4 pots and stage 1 has 5, at 10 each; the extra follows the last tap's share: 4
    /// of 4 gives 100, 4 of 5 gives 50, 3 of 4 gives 30, and 2 of 4 gives none.
    /// </summary>
    [Theory]
    [InlineData(0, 0, 4, "140", "Perfect")]
    [InlineData(1, 1, 4, "100", "Excellent")]
    [InlineData(0, 1, 3, "70", "Well Done")]
    [InlineData(0, 2, 2, "40", null)]
    public void ExtraScore_ByTheShareOfThePotsTheLastShotFelled(int stageIndex, int first, int last, string score, string extra)
    {
        Continue(stageIndex).Tap(540, 500);
        Game.Knock(first);
        Game.Tap(540, 500);
        Game.Knock(last);
        Game.Wait(30);

        Assert.Equal(score, Game.Label("ScoreCount"));
        Assert.Equal(null != extra, Shows("Extra"));
        if (null != extra) Assert.Equal(extra, Game.Label("Extra"));
    }

    [Fact]
    public void BonusAmmo_GrowsByTwoUpToStage40AndOverResetsIt()
    {
        // Index 45 adds nothing and index 5 adds 8; five clears then cost a bullet each and index
        // 10 adds 10, so 18 − 5 + 10 = 23, and after a game over index 10 adds 8 again.
        Continue(45, bullets: 10);
        Assert.Equal(10, GM.Instance._bulletCount);

        Continue(5, bullets: 10);
        Assert.Equal(18, GM.Instance._bulletCount);
        for (var stage = 5; stage < 10; stage++)
        {
            Game.Tap(540, 500);
            Game.Knock(5);
            Game.Wait(130);
        }
        Assert.Equal(18 - 5 + 10, GM.Instance._bulletCount);

        Game.Click(15);
        Game.Click(17);
        Game.Wait(100);
        Assert.Equal(23 + 8, GM.Instance._bulletCount);
    }

    [Fact]
    public void StageClear_CancelsAPendingGameOverOnlyBeforeABonusStage()
    {
        // With one bullet, clearing index 4 reaches bonus index 5 with 8 bullets, so no game over
        // comes; clearing index 1 gives no bonus, and the game ends.
        Continue(4, bullets: 1).Tap(540, 500);
        Game.Knock(4);
        Game.Wait(240);
        Assert.DoesNotContain("event 3", Heard());
        Assert.Equal(("6", 8), (Game.Label("Stage/StageCount"), GM.Instance._bulletCount));

        Continue(1, bullets: 1).Tap(540, 500);
        Game.Knock(5);
        Game.Wait(240);
        Assert.Contains("event 3", Heard());
    }

    [Theory]
    [InlineData(30, 140)]
    [InlineData(500, 500)]
    public void BestScore_KeepsTheHigher(int saved, int best)
    {
        PlayerPrefs.SetInt(DataManager.BEST_SCORE, saved);
        Continue(0).Tap(540, 500);
        Game.Knock(4);
        Game.Wait(130);

        Assert.Equal(best, PlayerPrefs.GetInt(DataManager.BEST_SCORE, 0));
    }

    [Fact]
    public void Shoot_NotOnTheTitleNorWithoutBullets()
    {
        Start().Tap(540, 500);
        Assert.Empty(Bullets());

        Continue(0, bullets: 0).Tap(540, 500);
        Assert.Empty(Bullets());
    }

    [Fact]
    public void PotSound_ByMaterialLetterFromThePlaneOrBulletFolder()
    {
        Continue(1);
        var pots = Game.StandingPots().Select(pot => pot.GetComponent<AudioSource>()).ToArray();
        Assert.Equal("CGMPW", string.Concat(pots.Select(pot => pot.name[0]).OrderBy(c => c)));
        foreach (var pot in pots)
        {
            // The trailing digits are trimmed from a pot name to give its material; an unknown
            // name such as "Stone" still plays a Bullet clip.
            var material = pot.name.TrimEnd("0123456789".ToCharArray());
            AudioManager.Instance.PotAudioPlay(pot, true);
            Assert.Equal("Plane/" + material, pot.clip.name);
            AudioManager.Instance.PotAudioPlay(pot, false);
            Assert.Equal("Bullet/" + material, pot.clip.name);
        }

        pots[0].name = "Stone";
        Heard();
        AudioManager.Instance.PotAudioPlay(pots[0], true);
        Assert.StartsWith("play Stone Bullet/", Heard());
    }

    [Fact]
    public void Escape_SeparatePressesDoNotAddUp()
    {
        PlayerPrefs.SetInt(DataManager.GUIDE, 1);
        // Two holds of 70 frames, each under 120, neither quit nor reset.
        Start().Hold(KeyCode.Escape, 70);
        Game.Hold(KeyCode.Escape, 70);

        Assert.False(Host.HasQuit);
        Assert.Equal(1, PlayerPrefs.GetInt(DataManager.GUIDE, 0));
    }
}
