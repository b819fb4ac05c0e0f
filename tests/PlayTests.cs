/*
 * Drives the spinner game through the test harness. Each test calls Game.Load, starts a round with
 * Game.Play (sometimes with a count), and advances time with Engine.Frame, Game.Run or
 * Game.RunUntil. It then checks state on the GameManager, GUiManager, CollisionSystem and
 * PoolManager singletons, PlayerPrefs and the static MoveJoystick. Tests set fields such as rpm,
 * Position and getHitTime directly to build exact situations rather than waiting for play to reach
 * them.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests
{
    [Fact]
    public void PlayUsesTypedNameSelectedSkinInGamePanelsAndCurrentMission()
    {
        Game.Load();
        Scene.nameField.text = "Alice";
        var player = Game.Play();
        Assert.Equal("Alice", player.nameTxt.text);
        Assert.Same(GameManager.instance.selectedSkin.skin.sprite, player.sprite.sprite);
        Assert.True(GUiManager.instance.InGameMenuPanel.activeSelf);
        Assert.False(GUiManager.instance.mainMenuPanel.activeSelf);
        // One frame with lifeTime at 10 meets the first mission, which must move the saved
        // currentMissionIndex to 1.
        player.lifeTime = 10f;
        Engine.Frame();
        Assert.Equal(1, PlayerPrefs.GetInt("currentMissionIndex"));
    }

    [Fact]
    public void EmptyNameGivesARandomNameNotOnTheMap()
    {
        Game.Load();
        // Names are taken before Play so the generated name can be checked against every name
        // already in use.
        var names = GameManager.instance.allPlayers.Select(p => p.name).ToList();
        var player = Game.Play(30);
        Assert.False(string.IsNullOrEmpty(player.name));
        Assert.DoesNotContain(player.name, names);
    }

    [Fact]
    public void DragSteersSpinnerAndCameraReleaseStopsSteering()
    {
        Game.Load();
        var player = Game.Play();
        var start = player.Position;
        // The drag sign depends on which side of x = 50 the spinner starts, e.g. start.x = 20
        // drags +50 and start.x = 80 drags -50.
        float dx = start.x < 50f ? 50f : -50f;
        Assert.True(Scene.Drag(dx, 0f));
        Game.Run(1f);
        // One second of plain steering must cover about 5 units in x with no y drift, and the
        // camera's x must match the spinner's.
        Assert.InRange(Math.Abs(player.Position.x - start.x), 4.5f, 5.5f);
        Assert.Equal(start.y, player.Position.y, 3);
        Assert.Equal(player.Position.x, GameManager.instance.myCamera.transform.position.x, 3);
        Assert.True(Scene.Click("release"));
        Assert.Equal(Vector2.zero, MoveJoystick.direction);
    }

    [Fact]
    public void BoostDoublesSpeedDrainsRpmAndEndsAt26OrOnRelease()
    {
        Game.Load();
        var player = Game.Play();
        var x = player.Position.x;
        // The same drag as the steering test, so the boosted 9.5–10.5 units below can be read as
        // double its 5.
        Scene.Drag(x < 50f ? 50f : -50f, 0f);
        Assert.True(Scene.Click("boost"));
        Game.Run(1f);
        Assert.InRange(Math.Abs(player.Position.x - x), 9.5f, 10.5f);
        Assert.True(player.rpm < 92f);
        // Just above 26, one frame of drain crosses the limit, so boost must switch off and
        // speedScale return to 1.
        player.rpm = 26.05f;
        Engine.Frame();
        Assert.False(player.isSpeedPressed);
        Assert.Equal(1f, player.speedScale);
        Scene.Click("boost");
        Assert.True(player.isSpeedPressed);
        Assert.True(Scene.Click("unboost"));
        Assert.False(player.isSpeedPressed);
    }

    [Fact]
    public void DotGivesOneRpmAndMovesDeadMassGivesSixAndGoesBackToPool()
    {
        Game.Load();
        var player = Game.Play();
        var cs = CollisionSystem.instance;
        // Emptying every cell leaves only the two dots added below for the collision check to
        // find.
        foreach (var cell in cs.map) cell.Clear();
        var dots = cs.staticEatables.Where(e => e.objType == GameObjType.staticEatable).Take(2).ToList();
        var dot = dots[0];
        var at = dot.Position;
        dots[1].Position = at;
        // Cells are indexed row-major as y * mapSize + x, e.g. a point at (3.7, 5.2) lands in cell
        // 5 * mapSize + 3.
        cs.map[(int)at.y * CollisionSystem.mapSize + (int)at.x].AddRange(dots);
        player.Position = at;
        player.rpm = 100f;
        Engine.Frame();
        // Both dots sit on the same spot and each gives 1 rpm: 100 + 1 + 1 = 102.
        Assert.Equal(102f, player.rpm, 1);
        Assert.NotEqual(at, dot.Position);
        // An eaten dot is moved elsewhere rather than removed, so the count of static eatables
        // stays at 300.
        Assert.Equal(300, cs.staticEatables.Count(e => e.objType == GameObjType.staticEatable));
        var pooled = PoolManager.instance.deadEatables.Count;
        cs.SpawnDeadMasses(1, at);
        var mass = cs.staticEatables.Last();
        player.Position = mass.Position;
        Engine.Frame();
        // A dead mass gives 6 rpm on top of the 102: 108. Its pool count returns to the value from
        // before the spawn.
        Assert.Equal(108f, player.rpm, 1);
        Assert.Equal(pooled, PoolManager.instance.deadEatables.Count);
        Assert.Equal(new Vector2(-1200f, -1000f), mass.Position);
    }

    [Fact]
    public void BumpTradesRpmAndAKillIsCountedAndTheDeadAIComesBackElsewhere()
    {
        Game.Load();
        var player = Game.Play(1);
        var ai = GameManager.instance.allPlayers.First(p => !p.IsPlayer());
        player.rpm = ai.rpm = 100f;
        ai.Position = player.Position;
        Engine.Frame();
        // At equal rpm (100 each) the bump must leave the player with 20 to 70 rpm.
        Assert.InRange(player.rpm, 20f, 70f);
        player.rpm = 1000f;
        ai.rpm = 100f;
        // The first bump set both hit timers. Zeroing them lets the second bump count, as the
        // final GetHit in the next test shows.
        ai.getHitTime = player.getHitTime = 0f;
        ai.Position = player.Position;
        var pooled = PoolManager.instance.deadEatables.Count;
        Engine.Frame();
        Assert.True(ai.isDead);
        // A kill takes dead masses out of the pool to spill them.
        Assert.True(PoolManager.instance.deadEatables.Count < pooled);
        Assert.Equal("1", GUiManager.instance.killCountTxt.text);
        Game.Run(0.1f);
        Assert.False(ai.isDead);
        // After 0.1 s the AI is alive again at least 6 units from the player, with its name label
        // restored.
        Assert.True((ai.Position - player.Position).magnitude >= 6f);
        Assert.Equal(ai.name, ai.nameTxt.text);
    }

    [Fact]
    public void GetHitTakesRpmWithinItsCapsKillsAt4xOrAtZeroAndSpillsDeadMasses()
    {
        Game.Load();
        var victim = GameManager.instance.allPlayers[0];
        var hitter = GameManager.instance.allPlayers[1];
        // victim rpm, hitter rpm, rpm left (or -1: killed), dead masses spilled
        var cases = new[,] { { 100, 100, 25, 9 }, { 300, 100, 208.33f, 11 }, { 1000, 50, 950, 6 }, { 300, 250, 195.5f, 12 },
            { 100, 400, -1, 14 }, { 100, 399, -1, 14 }, { 1000, 4000, -1, 30 } };
        // Each row resets the victim, hits it once and compares kills and pool size. E.g. victim
        // 300 against hitter 100 leaves 208.33 rpm and takes 11 masses from the pool, while 399
        // against 100 still kills.
        for (int i = 0; i < cases.GetLength(0); i++)
        {
            victim.isDead = false;
            victim.getHitTime = 0f;
            victim.rpm = cases[i, 0];
            int kills = hitter.killCount, pooled = PoolManager.instance.deadEatables.Count;
            victim.GetHit(new Vector2(1f, 0f), hitter, (int)cases[i, 1]);
            Assert.Equal(cases[i, 2] < 0, victim.isDead);
            Assert.Equal(kills + (victim.isDead ? 1 : 0), hitter.killCount);
            if (!victim.isDead) Assert.Equal(cases[i, 2], victim.rpm, 1);
            Assert.Equal(pooled - (int)cases[i, 3], PoolManager.instance.deadEatables.Count);
        }
        // getHitTime is not reset here, so this hit falls inside the timer left by the last case
        // and rpm must stay 100.
        victim.isDead = false;
        victim.rpm = 100f;
        victim.GetHit(new Vector2(1f, 0f), hitter, 100);
        Assert.Equal(100f, victim.rpm);
    }

    [Fact]
    public void AIGoesForADeadMassNearItFleesAStrongerChasesAWeakerAndBoosts()
    {
        Game.Load();
        var player = Game.Play(1);
        var a = GameManager.instance.allPlayers.First(p => !p.IsPlayer());
        player.Position = new Vector2(20f, 20f);
        // a dead mass to the right, then one in the top row of the cells the AI looks at
        foreach (var at in new[] { new Vector2(72.9f, 70.2f), new Vector2(70.5f, 73.1f) })
        {
            // The AI starts still, so the first non-zero MoveVector is its first decision.
            a.Position = new Vector2(70f, 70f);
            a.MoveVector = Vector2.zero;
            var mass = PoolManager.instance.SpawnDeadMass();
            mass.Position = at;
            CollisionSystem.instance.map[(int)at.y * CollisionSystem.mapSize + (int)at.x].Add(mass);
            for (int i = 0; i < 200 && a.MoveVector == Vector2.zero; i++) Engine.Frame();
            // MoveVector is the raw offset to the mass, e.g. (72.9, 70.2) - (70, 70) = (2.9, 0.2).
            Assert.Equal(at - new Vector2(70f, 70f), a.MoveVector);
            Game.Run(0.5f);
            Assert.Equal(new Vector2(-1200f, -1000f), mass.Position);
        }

        // the AI's heading against the way to the player: 1 straight at it, -1 straight away; kept within range
        Func<float, float> heading = range =>
        {
            // The AI is pulled back to range - 0.3 left of the player if it drifts beyond range:
            // 3.8 while fleeing, 4.8 while chasing.
            if ((a.Position - player.Position).magnitude > range) a.Position = player.Position - new Vector2(range - 0.3f, 0f);
            var d = player.Position - a.Position;
            return (a.MoveVector.x * d.x + a.MoveVector.y * d.y) / (a.MoveVector.magnitude * d.magnitude + 1e-6f);
        };
        a.rpm = 100f;
        player.rpm = 300f;
        a.MoveVector = Vector2.zero;
        // A 100 rpm AI facing a 300 rpm player must end up heading straight away from it.
        Game.RunUntil(() => heading(3.8f) < -0.999f, 1f);
        Assert.True(heading(3.8f) < -0.999f, "fled");

        a.rpm = 2000f;
        player.rpm = 30f;
        // The player is marked as recently hit by this AI before the chase is checked.
        player.getHitPlayer = a;
        player.getHitTime = 10f;
        a.MoveVector = Vector2.zero;
        Game.RunUntil(() => heading(4.8f) > 0.999f, 1.5f);
        Assert.True(heading(4.8f) > 0.999f, "chased");
        Game.RunUntil(() => a.isSpeedPressed, 1.5f);
        Assert.True(a.isSpeedPressed, "boosted");

        // four spinners in reach, the three equal ones listed first: the stronger, nearest one is among the closest
        Game.Load();
        Game.Play(4);
        var all = GameManager.instance.allPlayers;
        a = all[0];
        // It starts moving up, so only a switch to a pure -x heading passes.
        a.MoveVector = new Vector2(0f, 1f);
        Func<bool> fled = () =>
        {
            // The AI sits at (50, 50) with the three 100 rpm spinners 3.8 up, left and down, and
            // the 300 rpm one 3.2 to the right. The layout is reapplied on each check so that
            // movement cannot change it.
            var around = new[] { new Vector2(50f, 50f), new Vector2(50f, 53.8f), new Vector2(46.2f, 50f), new Vector2(50f, 46.2f), new Vector2(53.2f, 50f) };
            for (int i = 0; i < around.Length; i++)
            {
                all[i].Position = around[i];
                all[i].rpm = i < 4 ? 100f : 300f;
            }
            // Fleeing the nearest, stronger spinner on the right means moving only in -x.
            return a.MoveVector.y == 0f && a.MoveVector.x < 0f;
        };
        Game.RunUntil(fled, 1f);
        Assert.True(fled(), "fled the nearest of four");
    }

    [Fact]
    public void LeaderboardShowsTopFiveByScoreEverySecondWithThePlayerInColour()
    {
        Game.Load();
        Scene.nameField.text = "Alice";
        var player = Game.Play(30);
        // A very large rpm puts the player at the top of the board.
        player.rpm = 100000f;
        Game.Run(0.9f);
        // Nothing is shown before 1 s; by 1.1 s the list is filled.
        Assert.Equal("", GameManager.instance.leaderboard.leaderList.text);
        Game.Run(0.2f);
        var lines = GameManager.instance.leaderboard.leaderList.text.Trim().Split('\n').Select(l => l.Trim()).ToList();
        Assert.Equal(5, lines.Count);
        Assert.Equal("<color=#DE4D4EFF>Alice</color>", lines[0]);
        // After the player's coloured line, each entry's score is its last space-separated token,
        // and the scores must be in descending order.
        var scores = lines.Skip(1).Select(l => int.Parse(l.Split(' ').Last())).ToList();
        Assert.Equal(scores.OrderByDescending(s => s), scores);
        // the player falls behind the AI, none of which is near enough to bump it
        GameManager.instance.allPlayers.RemoveAll(p => !p.IsPlayer() && (p.Position - player.Position).magnitude < 15f);
        player.rpm = 1f;
        Game.Run(1.5f);
        Assert.DoesNotContain("Alice", GameManager.instance.leaderboard.leaderList.text);
        Assert.InRange(GameManager.instance.leaderboard.playerRank, 6, 31);
    }

    [Fact]
    public void GameOverShowsStatsKeepsBestScoreThenMenuWithMissionAndAdsOnlyAfterDelays()
    {
        Game.Load();
        // This count is compared after three rounds to show that no extra text objects remain.
        var texts = UnityEngine.Object.FindObjectsOfType<TMPro.TextMeshPro>().Length;
        var player = Game.Play();
        player.rpm = 300f;
        Game.Run(1.2f);
        Game.Die();
        var gui = GUiManager.instance;
        // The best score shown is maxRPM cut to an integer, and the lifetime shows 1 after 1.2 s.
        var best = ((int)player.maxRPM).ToString();
        Assert.InRange(player.maxRPM, 299f, 305f);
        Assert.Equal(best, gui.maxRpmTxt.text);
        Assert.Equal("1", gui.lifeTimeTxt.text);
        Assert.Equal(best, gui.higheScoreEndGameTxt.text);
        Assert.False(gui.InGameMenuPanel.activeSelf);
        Assert.False(gui.mainMenuPanel.activeSelf);
        // The main menu and the mission popup appear only after a 1.5 s delay.
        Game.Run(1.5f);
        Assert.True(gui.mainMenuPanel.activeSelf);
        Assert.True(gui.showCurrentMissionPopUp.activeSelf);
        Assert.StartsWith("Live for '10' seconds", gui.showCurrentMissionTxt.text);
        Assert.True(Scene.Click("ok"));
        Assert.Equal(0, Game.Count("interstitial"));
        // The interstitial is counted once after a death that follows 60 s of waiting, and not
        // again for a death straight after.
        Game.Run(60f);
        Game.Play();
        Game.Die();
        Game.Run(1.5f);
        Assert.Equal(1, Game.Count("interstitial"));
        Game.Play();
        Game.Die();
        Game.Run(1.5f);
        Assert.Equal(1, Game.Count("interstitial"));
        Assert.Equal(texts, UnityEngine.Object.FindObjectsOfType<TMPro.TextMeshPro>().Length);
        // After a reload with false, the high score text still shows the earlier best, so it was
        // kept across loads.
        Game.Load(false);
        Assert.Equal(best, GUiManager.instance.higheScoreEndGameTxt.text);
    }
}
