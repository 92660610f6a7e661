using System;
using System.Collections.Generic;
using System.Linq;
using _GARTADOR.Grids;
using _GARTADOR.Players;
using _GARTADOR.RootNetworks;
using _GARTADOR.Scripts.Utils;
using Cinemachine;
using UnityEngine;
using Xunit;

/// <summary>One test for each job of ../shared/JOBS.md, through host/'s scene.</summary>
public class JobTests
{
    [Fact]
    public void Start_OpensOnTheStartScreenAndTheSameSeedGivesTheSameGame()
    {
        string game;
        using (var scene = new GameScene(7))
        {
            // With no player the clock stays at beat 0 and tick 0 and the start screen stays up.
            Assert.EndsWith("beat 0 tick 0 bpm 135 | players 0 | screen: start", scene.Run("wait 2"));
            // 576 slots is a 24 by 24 grid, which matches the 0 to 24 range checked for the
            // decoration x positions.
            Assert.Equal(576, scene.grid.slots.Count);
            // Skip(1) drops the Decorations object's own transform, leaving only its descendants.
            var decorations = GameObject.Find("Decorations").GetComponentsInChildren<Transform>().Skip(1).ToList();
            Assert.Equal(20, decorations.Count);
            Assert.All(decorations, d => Assert.InRange(d.position.x, 0, 24));
            Assert.True(decorations.Select(d => d.rotation).Distinct().Count() > 1);
            game = scene.Run("join", "wait 6");
        }
        // A second scene with the same seed and the same commands must give the same final status
        // text, character for character.
        using (var scene = new GameScene(7)) Assert.Equal(game, scene.Run("wait 2", "join", "wait 6"));
        // Seed 0 must be replaced by some nonzero seed.
        using (var scene = new GameScene(0)) Assert.NotEqual(0, GameObject.Find("Seed").GetComponent<DebugSetSeed>().seed);
    }

    [Fact]
    public void JoinAndLeave_TheFirstJoinStartsARoundAndTheLastLeaveBringsBackTheStartScreen()
    {
        using var scene = new GameScene(7);
        scene.Run("wait 0.1", "join", "join", "wait 1");
        var (one, two) = (scene.pads[0].GetComponent<Player>(), scene.pads[1].GetComponent<Player>());
        // The second pad's player starts at (5.5, 0, 11.5).
        Assert.Equal(new Vector3(5.5f, 0, 11.5f), two.transform.position);
        Assert.Equal(2, GameObject.Find("Camera").GetComponent<CinemachineTargetGroup>().members.Count);
        Assert.Equal(Color.green, two.outfitRenderer.materials[1].color);
        Assert.Contains("players 2", scene.Run("show"));
        Assert.Equal(new Vector2Int(12, 12), Play.Tile(scene.All<Bulb>().Single()));
        // "1 JoinGame" from a joined pad removes that player, so player one is destroyed and reads
        // as false afterwards.
        Assert.EndsWith("screen: game", scene.Run("1 JoinGame", "wait 1"));
        Assert.False(one);
        Assert.EndsWith("players 1 (2 at 5,11 on .) | screen: game", scene.Run("show"));
        // When the last player leaves, the start screen comes back.
        Assert.EndsWith("players 0 | screen: start", scene.Run("2 JoinGame", "wait 1"));
        var beats = scene.ticker.timesBeat;
        // The beat count must not move for 3 seconds on the start screen, so the clock is stopped
        // there.
        scene.Run("wait 3");
        Assert.Equal(beats, scene.ticker.timesBeat);
        // joinOnStart puts one player in at once, and the clock must already be beating by 3
        // seconds.
        using var started = new GameScene(7, joinOnStart: true);
        Assert.EndsWith("players 1 | screen: game", started.Run("wait 3"));
        Assert.NotEqual(0, started.ticker.timesBeat);
    }

    [Fact]
    public void Walk_MovesTurnsMarksTheTileAheadAndStepsWithAlternatingPitch()
    {
        using var scene = new GameScene(7);
        scene.Run("join", "1 Move 1 0", "wait 0.5");
        var player = scene.pads[0].GetComponent<Player>();
        // After half a second of moving in +x the player is near x = 10.5, and its model now faces
        // +x.
        Assert.InRange(player.transform.position.x, 10.3f, 10.7f);
        var facing = player.transform.GetChild(0).rotation * new Vector3(0, 0, 1);
        Assert.InRange(facing.x, 0.999f, 1.001f);
        // The indicator marks the tile ahead, (11, 11), not the tile underfoot.
        Assert.Equal(new Vector3(11, 0, 11), player.indicator.transform.position);
        var audio = player.GetComponent<AudioSource>();
        var pitches = new List<float>();
        // 72 frames of 1/60 s is 1.2 s of walking. Only pitch changes are recorded, and at least
        // four are expected.
        for (var frame = 0; frame < 72; frame++)
        {
            scene.Wait(1 / 60f);
            if (pitches.Count == 0 || pitches[^1] != audio.pitch) pitches.Add(audio.pitch);
        }
        Assert.True(pitches.Count >= 4);
        // Each neighbouring pair of step pitches sums to 2.2, so the pitch alternates between two
        // values, for instance 1.0 and 1.2.
        Assert.All(pitches.Zip(pitches.Skip(1)), p => Assert.Equal(1 + 1.2f, p.First + p.Second, 3));
        scene.Run("1 Move 0 0", "wait 0.1");
        // Once stopped, the indicator moves back to the player's own tile column.
        Assert.Equal(new Vector3(Play.Tile(player).x, 0, 11), player.indicator.transform.position);
    }

    [Fact]
    public void Dig_ShowsTheShovelFreezesTheDiggerAndDigsTheSlotForDugBeats()
    {
        using var scene = new GameScene(7);
        // The 2.5 s wait passes the intro before the dig.
        scene.Run("join", "wait 2.5", "1 Action", "wait 0.1");
        var locomotion = scene.pads[0].GetComponent<PlayerLocomotion>();
        var events = scene.pads[0].GetComponentInChildren<PlayerAnimEvents>();
        Assert.True(events.shovel.activeSelf);
        Assert.False(locomotion.canMove);
        // Half a second after the dig, the status shows slot (5, 11) as ':', the shovel is hidden
        // and movement is back.
        Assert.EndsWith("(1 at 5,11 on :) | screen: game", scene.Run("wait 0.5"));
        Assert.False(events.shovel.activeSelf);
        Assert.True(locomotion.canMove);
        // After 1.5 s more the slot is no longer dug, so a dug slot lasts only a limited time.
        scene.Run("wait 1.5");
        Assert.False(scene.SlotAt(5, 11).isDug);
    }

    [Fact]
    public void BeatClock_PlaysTheIntroThenBeatsAndTicks()
    {
        using var scene = new GameScene(7);
        int editorBeats = 0, firstTicks = 0;
        scene.ticker.OnBeatEditor.AddListener(() => editorBeats++);
        MyTicker.TickEvent onFirstTick = () => firstTicks++;
        MyTicker.OnFirstTick += onFirstTick;
        // No beat comes within the first 1.9 s.
        scene.Run("join", "wait 1.9");
        Assert.Equal(0, scene.ticker.timesBeat);
        // At 135 bpm a beat lasts 60/135 ≈ 0.444 s, so 8 beats take about 3.56 s, just inside this
        // 3.6 s wait. That gives 2 ticks, 8 editor beats and a single first-tick event.
        scene.Run("wait 3.6");
        MyTicker.OnFirstTick -= onFirstTick;
        Assert.Equal((8, 2, 8, 1), (scene.ticker.timesBeat, scene.ticker.timesTicked, editorBeats, firstTicks));
        Assert.NotEmpty(scene.All<FallingLeaveAnimated>());
        // After StopTicker the count stays at 8 through 2 s; ResetTicker sets it to 0.
        scene.Run("send Ticker StopTicker", "wait 2");
        Assert.Equal(8, scene.ticker.timesBeat);
        scene.Run("send Ticker ResetTicker");
        Assert.Equal(0, scene.ticker.timesBeat);
    }

    [Fact]
    public void RootsGrow_EachTickGrowsAHeadAndEachVineShowsOneMesh()
    {
        using var scene = new GameScene(7);
        scene.Run("join", "wait 1");
        var counts = new List<int>();
        for (var tick = 0; tick < 4; tick++)
        {
            scene.NextTick();
            counts.Add(scene.All<RootVine>().Length);
        }
        // One vine at start grows by one on each tick: 2, 3, 4, 5.
        Assert.Equal(new[] { 2, 3, 4, 5 }, counts);
        // Each vine's model holder has exactly one descendant under its first child, so a single
        // mesh is shown per vine.
        Assert.All(scene.All<RootVine>(), v => Assert.Single(v.modelUpdater.transform.GetChild(0).GetComponentsInChildren<Transform>().Skip(1)));
    }

    [Fact]
    public void CutRoots_TheParentBecomesAHeadAndTheRestShrinksAway()
    {
        using var scene = new GameScene(7);
        scene.Run("join", "wait 1");
        for (var tick = 0; tick < 5; tick++) scene.NextTick();
        // After five ticks, the vine two steps from the bulb is cut. Its prev vine is expected to
        // become a head queued for a split.
        var cut = scene.All<RootVine>().Single(v => v.distanceFromBulb == 2);
        var parent = cut.prev;
        var gone = scene.All<RootVine>().Where(v => v.distanceFromBulb >= 2).ToList();
        // Moving MolPoint onto the vine and setting gravenKreng digs there without a player.
        GameObject.Find("MolPoint").transform.position = cut.transform.position;
        scene.Run("set Mol MolScript.gravenKreng true", "wait 0.1");
        Assert.True(parent.isHead && parent.queuedForSplit);
        scene.Run("wait 1");
        // One second later every vine at distance 2 or more is destroyed. They also leave their
        // slots and the bulb's rootVines list, which is read through GameScene.Get.
        Assert.All(gone, v => Assert.False(v));
        Assert.Equal(2, scene.All<RootVine>().Length);
        Assert.All(gone, v => Assert.False(v.slot.Occupied));
        Assert.All(gone, v => Assert.DoesNotContain(v, (List<RootVine>)GameScene.Get(scene.All<Bulb>().Single(), "rootVines")));
    }

    [Fact]
    public void ScoreAndLives_CountsUpShakesOnBigGainsAndDarkensALostLife()
    {
        using var scene = new GameScene(7);
        // A gain of 1500 counts up over time, so after 1 s the text shows a value strictly between
        // 0 and 1500.
        scene.Run("wait 0.1", "send Score AddScore 1500", "wait 1");
        Assert.InRange(int.Parse(scene.score.scoreTextComp.text), 1, 1499);
        scene.Run("send Score AddScore 10", "wait 3");
        Assert.Equal("1510", scene.score.scoreTextComp.text);
        // Only the 1500 gain made a camera impulse, with values (1, 9); the 10 added none.
        Assert.Equal((1f, 9f), GameObject.Find("Score").GetComponent<CinemachineImpulseSource>().impulses.Single());
        // Losing one life takes lives from 3 to 2.
        Assert.Contains("score 1510 | lives 2 |", scene.Run("send Score ChangeLiveCount -1", "wait 0.5"));
        // Reset restores 3 lives, and SetScore 0 clears the score.
        scene.Run("send Score Reset", "send Score SetScore 0", "wait 3.1");
        Assert.StartsWith("score 0 | lives 3 |", scene.Run("show").Split('\n').Last());
    }

    [Fact]
    public void GameOver_ShowsTheFinalScoreStopsTheClockAndLeaveGameOverStartsANewRound()
    {
        using var scene = new GameScene(7);
        scene.Run("join", "wait 6", "send Score AddScore 40");
        // Three lost lives end the game, and the game-over screen shows the current score.
        for (var life = 0; life < 3; life++) scene.Run("send Score ChangeLiveCount -1");
        Assert.EndsWith($"screen: game over {scene.score.currentScore}", scene.Run("wait 0.5"));
        var beats = scene.ticker.timesBeat;
        scene.Run("wait 1");
        Assert.Equal(beats, scene.ticker.timesBeat);
        // LeaveGameOver starts a new round. Lives, beat, tick and score are back at their start,
        // with the bulb at (12, 12) and a single vine.
        Assert.EndsWith("screen: game", scene.Run("1 LeaveGameOver", "wait 1"));
        Assert.Contains("| lives 3 | beat 0 tick 0", scene.Run("show"));
        Assert.Equal(0, scene.score.currentScore);
        Assert.Equal(new Vector2Int(12, 12), Play.Tile(scene.All<Bulb>().Single()));
        Assert.Single(scene.All<RootVine>());
    }

    [Fact]
    public void FallingLeaves_FallOntoFreeSlotsAndAreScoredOnceLanded()
    {
        using var scene = new GameScene(7);
        scene.Run("wait 0.1", "send Leaves OnEvent");
        var leaf = scene.All<FallingLeaveAnimated>().First();
        // A new leaf starts 20 units up.
        Assert.Equal(20, leaf.rotationParent.position.y);
        var vinePrefab = scene.grid.bulbPrefab.rootVinePrefab;
        // A vine prefab is put on the leaf's slot while the leaf is still falling.
        UnityEngine.Object.Instantiate(vinePrefab, leaf.transform.parent);
        scene.Run("wait 1");
        Assert.Equal(0, scene.score.currentScore);
        // At 1 s the leaf is still in the air and nothing is scored.
        Assert.True(leaf.rotationParent.position.y > 0);
        scene.Run("wait 1.6");
        // By 2.6 s it has landed, scored 100 and been destroyed.
        Assert.Equal(100, scene.score.currentScore);
        Assert.False(leaf);
        for (var spawn = 0; spawn < 5; spawn++) scene.Run("send Leaves OnEvent");
        // Five more spawns give 4 or 5 leaves, every one on an unoccupied slot.
        Assert.InRange(scene.All<FallingLeaveAnimated>().Length, 4, 5);
        Assert.All(scene.All<FallingLeaveAnimated>(), l => Assert.False(l.GetComponentInParent<Slot>().Occupied));
    }

    [Fact]
    public void BonusFruit_MovesOnTouchPaysEachStepAndGoesAtTheEndOfTheChain()
    {
        using var scene = new GameScene(7);
        scene.Run("join", "wait 0.1", "send Bonus OnEvent", "send Bonus OnEvent");
        var fruit = scene.All<FruityPointsScript>().Single();
        var from = Play.Tile(fruit);
        // Walking pad 1 onto the fruit's tile touches it once: the chain count becomes 1, the
        // fruit moves to another tile and its sound pitch is 1.1.
        scene.WalkTo(1, from);
        Assert.Equal(1, fruit.chainTracker);
        Assert.NotEqual(from, Play.Tile(fruit));
        Assert.Equal(1.1f, fruit.GetComponent<AudioSource>().pitch, 3);
        scene.Run("wait 1");
        Assert.Equal(100, scene.score.currentScore);
        // Two forced touches through testBehaviour take the score from 100 to 850.
        scene.Run("set Fruit(Clone) FruityPointsScript.testBehaviour true", "wait 0.02", "set Fruit(Clone) FruityPointsScript.testBehaviour true", "wait 1");
        Assert.Equal(850, scene.score.currentScore);
        // A third forced touch ends the chain and removes the fruit.
        scene.Run("set Fruit(Clone) FruityPointsScript.testBehaviour true", "wait 0.1");
        Assert.False(fruit);
        // 1080 bpm is 8 times 135, so an untouched fruit is gone within about 1.1 s.
        scene.Run("wait 2", "send Bonus OnEvent", "send Ticker SetBPM 1080", "wait 0.5");
        var leftAlone = scene.All<FruityPointsScript>().Single();
        scene.Run("wait 0.6");
        Assert.False(leftAlone);
    }

    [Fact]
    public void Mushrooms_ThreeComeOnFreeSlots()
    {
        using var scene = new GameScene(7);
        scene.Run("wait 0.1", "send Mushrooms StartEvent", "wait 0.1");
        var mushrooms = scene.All<Occupier>().Where(o => o.name == "Mushroom(Clone)").ToList();
        // Three mushrooms sit under three different slots.
        Assert.Equal(3, mushrooms.Select(m => m.transform.parent).Distinct().Count());
    }

    [Fact]
    public void LevelUp_SpeedsTheClockUpOnceItsSkipsAreUsed()
    {
        using var scene = new GameScene(7);
        var bpms = new List<float>();
        for (var call = 0; call < 3; call++)
        {
            scene.Run("send LevelUp LevelUp");
            bpms.Add(scene.Bpm());
        }
        // The first LevelUp keeps 135 bpm, and each later call adds 5.
        Assert.Equal(new[] { 135f, 140, 145 }, bpms);
    }

    [Fact]
    public void Upgrades_SpeedChangesTheWalkAndStrengthBreaksOneBoulder()
    {
        using var scene = new GameScene(7);
        scene.Run("join", "wait 0.1");
        var player = scene.pads[0].GetComponent<Player>();
        var locomotion = player.GetComponent<PlayerLocomotion>();
        scene.Run("send 1 GainUpgrade speed");
        // The speed upgrade raises the walk speed from 10 to 15, and ResetUpgrade puts it back.
        Assert.Equal(15, locomotion.walkSpeed);
        scene.Run("send 1 ResetUpgrade");
        Assert.Equal(10, locomotion.walkSpeed);
        scene.Run("send 1 SetNewSpeed 20");
        Assert.Equal(20, locomotion.walkSpeed);
        scene.Run("send 1 SetNewSpeed 10");
        var boulder = scene.All<Boulder>().Single();
        scene.WalkTo(1, Play.Tile(boulder));
        // Without the strength upgrade, an Action on the boulder's tile leaves the boulder
        // standing.
        scene.Run("1 Action", "wait 1");
        Assert.True(boulder);
        // With the strength upgrade it breaks, and the upgrade is used up, leaving the upgrade
        // string empty.
        scene.Run("send 1 GainUpgrade strength", "1 Action", "wait 1");
        Assert.False(boulder);
        Assert.Equal("", player.upgrade);
    }

    [Fact]
    public void PlayerColours_TintByJoinOrderWrapRoundAndFillEightHues()
    {
        using var scene = new GameScene(7);
        scene.Run("join", "join", "join", "join", "wait 0.1");
        var players = scene.pads.Select(p => p.GetComponent<Player>()).ToList();
        // Colours follow join order (red, green, blue) and wrap back to red for the fourth player.
        // The same colour also tints the rim and the indicator's _MainColor.
        Assert.Equal(new[] { Color.red, Color.green, Color.blue, Color.red }, players.Select(p => p.outfitRenderer.materials[1].color));
        Assert.Equal(Color.blue, players[2].rimRenderer.material.color);
        Assert.Equal(Color.blue, players[2].indicator.GetComponent<Renderer>().material.GetColor("_MainColor"));
        scene.Run("send Players FillColors");
        var colors = GameObject.Find("Players").GetComponent<PlayerColorManager>().colors;
        // Each hue times 8, rounded, must be distinct across all 8 colours. For example, a hue of
        // 0.25 gives 2 and a hue of 0.5 gives 4.
        Assert.Equal(8, colors.Select(c => { Color.RGBToHSV(c, out var h, out _, out _); return MathF.Round(h * 8); }).Distinct().Count());
    }

    [Fact]
    public void DigTestHelper_DigsAtItsPointWithNoPlayer()
    {
        using var scene = new GameScene(7);
        scene.Run("wait 0.1", "set Mol MolScript.gravenKreng true", "wait 0.1");
        // Slot (3, 3) is dug with no player joined.
        Assert.True(scene.SlotAt(3, 3).isDug);
    }
}
