/*
 * These tests check the game's rules by building a fresh GameScene(7) for each case, driving it
 * with typed commands and waits, and reading component state directly. The using declarations
 * dispose each scene when its test ends. Private fields are read and written through GameScene.Get
 * and GameScene.Set, so tests can fix chances and counters. The Vine and PlantBulb helpers
 * instantiate prefabs as children of a slot, which places them on that tile.
 */
using System.Collections.Generic;
using System.Linq;
using _GARTADOR.Grids;
using _GARTADOR.RootNetworks;
using _GARTADOR.Scripts.RootNetworks;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests
{
    /// <summary>
    /// The new vine is parented to the slot at (x, z) and is returned before any frame runs.
    /// </summary>
    static RootVine Vine(GameScene scene, int x, int z) =>
        Object.Instantiate(scene.grid.bulbPrefab.rootVinePrefab, scene.SlotAt(x, z).transform);

    static Bulb PlantBulb(GameScene scene, int x, int z)
    {
        var bulb = Object.Instantiate(scene.grid.bulbPrefab, scene.SlotAt(x, z).transform);
        // With straightAheadChance at 1, the growth paths that the roots test expects do not
        // depend on chance.
        GameScene.Set(bulb, "straightAheadChance", 1f);
        // A tenth of a second of frames runs, so the bulb has been through its first frames before
        // the test ticks it.
        scene.Run("wait 0.1");
        return bulb;
    }

    [Fact]
    public void VineMesh_FollowsTheCountAndSidesOfItsLinks()
    {
        using var scene = new GameScene(7);
        scene.Run("wait 0.1");
        var vine = Vine(scene, 5, 5);
        // The neighbours sit one tile from (5,5), with z growing northward: N is (5,6) and E is
        // (6,5).
        var sides = new Dictionary<char, RootVine> { ['N'] = Vine(scene, 5, 6), ['E'] = Vine(scene, 6, 5), ['S'] = Vine(scene, 5, 4), ['W'] = Vine(scene, 4, 5) };
        // Link order does not matter to the type: "SE" and "EN" are both corners. No links gives
        // Cross, the same as all four links.
        var cases = new (string links, ModelType type, float yaw)[]
        {
            ("", ModelType.Cross, 0), ("N", ModelType.Straight, 0), ("E", ModelType.Straight, 90), ("NS", ModelType.Straight, 0),
            ("EW", ModelType.Straight, 90), ("SE", ModelType.Corner, 270), ("WS", ModelType.Corner, 0), ("EN", ModelType.Corner, 180),
            ("NW", ModelType.Corner, 90), ("NSW", ModelType.TSplit, 90), ("ESW", ModelType.TSplit, 0), ("NES", ModelType.TSplit, 270),
            ("NEW", ModelType.TSplit, 180), ("NESW", ModelType.Cross, 0),
        };
        var updater = vine.modelUpdater;
        foreach (var (links, type, yaw) in cases)
        {
            // Each case replaces next and rebuilds the model, so one vine goes through every case
            // in turn.
            vine.next = links.Select(side => sides[side]).ToList();
            updater.UpdateModel();
            var mesh = type switch
            {
                ModelType.Straight => updater.vineStraight, ModelType.Corner => updater.vineCorner,
                ModelType.TSplit => updater.vineT, _ => updater.vineCross,
            };
            // Each type is paired with its links, so a failed assert shows which case broke.
            Assert.Equal((links, type), (links, updater.currentType));
            Assert.Equal(new[] { mesh }, new[] { updater.vineStraight, updater.vineCorner, updater.vineT, updater.vineCross }.Where(m => m.activeSelf));
            // This compares the mesh's forward vector with the expected yaw's forward. For
            // example, yaw 90 turns (0,0,1) into (1,0,0). Cross is exempt from the facing check.
            var facing = mesh.transform.localRotation * new Vector3(0, 0, 1) - Quaternion.Euler(0, yaw, 0) * new Vector3(0, 0, 1);
            Assert.True(type == ModelType.Cross || facing.magnitude < 0.001f, links);
        }
    }

    [Fact]
    public void Roots_DeadEndsCostALifeOnlyWhenLongSplitsSkipAheadAndTicksToGrowIsKept()
    {
        // A corridor of length 1 or 2 keeps all 3 lives, but length 3 costs one.
        foreach (var (length, lives) in new[] { (1, 3), (2, 3), (3, 2) })
        {
            using var scene = new GameScene(7);
            // For length 2 the free tiles are (0,0), (1,0), (2,0) and (2,1); Fill puts mushrooms
            // everywhere else.
            var corridor = Enumerable.Range(0, length + 1).Select(x => new Vector2Int(x, 0)).Append(new Vector2Int(length, 1)).ToArray();
            scene.Fill(corridor);
            var bulb = PlantBulb(scene, 0, 0);
            for (var tick = 0; tick <= length; tick++) bulb.Tick();
            scene.Run("wait 1");
            Assert.Equal(lives, scene.score.currentLives);
            // Whatever happens, exactly one vine is left and it is the head.
            Assert.True(scene.All<RootVine>().Single().isHead);
        }
        using (var scene = new GameScene(7))
        {
            var bulb = PlantBulb(scene, 12, 12);
            bulb.Tick();
            var head = scene.SlotAt(11, 12).GetComponentInChildren<RootVine>();
            // The first tick put the head at (11,12). Queuing a split there makes the next tick
            // branch to (11,11) and (11,13).
            head.queuedForSplit = true;
            bulb.Tick();
            Assert.Equal(new[] { new Vector2Int(11, 11), new Vector2Int(11, 13) }, head.next.Select(v => v.slot.Location));
            GameScene.Set(bulb, "ticksToGrow", 2);
            var counts = new List<int>();
            for (var tick = 0; tick < 4; tick++)
            {
                bulb.Tick();
                counts.Add(scene.All<RootVine>().Length);
            }
            // These are the vine totals after each of four ticks once ticksToGrow is 2.
            Assert.Equal(new[] { 4, 6, 6, 8 }, counts);
        }
    }

    [Fact]
    public void Slot_IsNotDugAgainWhileDugNorWhenUndiggable()
    {
        using var scene = new GameScene(7);
        scene.Run("join", "wait 2.1");
        var digs = new List<string>();
        foreach (var slot in scene.grid.slots) slot.onDig.AddListener(_ => digs.Add(slot.name));
        var mol = GameObject.Find("MolPoint").transform;
        // Two dig requests 0.1 s apart give only one dig, at Slot (3,3).
        scene.Run("set Mol MolScript.gravenKreng true", "wait 0.1", "set Mol MolScript.gravenKreng true", "wait 0.1");
        Assert.Equal(new[] { "Slot (3,3)" }, digs);
        // After 2 seconds the same request digs again.
        scene.Run("wait 2", "set Mol MolScript.gravenKreng true", "wait 0.1");
        Assert.Equal(2, digs.Count);
        var boulder = scene.All<Boulder>().Single();
        mol.position = boulder.transform.position;
        scene.Run("set Mol MolScript.gravenKreng true", "wait 0.1");
        Assert.Equal(2, digs.Count);
        // Unity's bool conversion is false for a destroyed object, so this asserts that the
        // boulder survived.
        Assert.True(boulder);
    }

    [Fact]
    public void Lives_AfterTheLastLifeNothingChangesAndDoOnLostFiresOnce()
    {
        using var scene = new GameScene(7);
        scene.Run("wait 0.1");
        var lost = 0;
        scene.score.DoOnLost.AddListener(() => lost++);
        // The five decrements are more than the 3 lives a scene starts with.
        for (var life = 0; life < 5; life++) scene.Run("send Score ChangeLiveCount -1");
        Assert.Equal((0, 1), (scene.score.currentLives, lost));
        // Run returns the status text that the last command produced.
        Assert.Contains("lives 0 |", scene.Run("wait 0.5"));
    }

    [Fact]
    public void FullField_RandomSlotGivesNullAndTheEventsTakeIt()
    {
        using var scene = new GameScene(7);
        // The Bonus event places exactly one fruit.
        scene.Run("wait 0.1", "send Bonus OnEvent");
        var fruit = scene.All<FruityPointsScript>().Single();
        var at = Play.Tile(fruit);
        // With no exceptions, Fill occupies every free slot, so RandomSlot(true) finds none.
        scene.Fill();
        Assert.Null(scene.grid.RandomSlot(true));
        // With no free slot, no leaves appear and the fruit stays on its tile, with a chainTracker
        // of 1.
        scene.Run("send Leaves OnEvent", "set Fruit(Clone) FruityPointsScript.testBehaviour true", "wait 0.1");
        Assert.Empty(scene.All<FallingLeaveAnimated>());
        Assert.Equal((1, at), (fruit.chainTracker, Play.Tile(fruit)));
        Object.Destroy(fruit.gameObject);
        scene.Run("wait 0.1", "send Bonus OnEvent");
        Assert.Empty(scene.All<FruityPointsScript>());
    }

    [Fact]
    public void SpecialTickEvents_RepeatOnceOrForever()
    {
        using var scene = new GameScene(7);
        int once = 0, forever = 0;
        MyTicker.TickSpecialEvent Special(int repeat, System.Action call)
        {
            // The repeat count is 1 for the once event and -1 for the forever event.
            var e = new MyTicker.TickSpecialEvent { betweenMinAndMax = new Vector2Int(1, 2), repeatXTimes = repeat, doOnEvent = new UnityEvent() };
            e.doOnEvent.AddListener(call);
            return e;
        }
        scene.ticker.specialTickEvents = new[] { Special(1, () => once++), Special(-1, () => forever++) };
        // 1080 BPM makes ticks frequent enough for several to land within 3.2 seconds.
        scene.Run("join", "send Ticker SetBPM 1080", "wait 3.2");
        Assert.True(scene.ticker.timesTicked >= 4);
        Assert.Equal((1, scene.ticker.timesTicked), (once, forever));
    }

    [Fact]
    public void Tempo_SetBPMAndAddBPMScalePitchAndAnimatorsFromTheStartTempo()
    {
        using var scene = new GameScene(7);
        var music = scene.ticker.GetComponent<AudioSource>();
        // 270 is twice the 135 start tempo, so pitch and animator speed become 2. Adding 135 makes
        // 405, which is 3 times the start.
        scene.Run("wait 0.1", "send Ticker SetBPM 270");
        Assert.Equal((2f, 2f), (music.pitch, scene.ticker.bouncyBois[1].speed));
        scene.Run("send Ticker AddBPM 135");
        Assert.Equal((405f, 3f, 3f), (scene.Bpm(), music.pitch, scene.ticker.bouncyBois[0].speed));
        scene.Run("send Ticker ResetTicker");
        Assert.Equal((135f, 1f), (scene.Bpm(), music.pitch));
    }

    [Fact]
    public void LeaveGameOver_WhileNoGameIsOverChangesNothing()
    {
        using var scene = new GameScene(7);
        scene.Run("join", "wait 4");
        var (beats, vines) = (scene.ticker.timesBeat, scene.All<RootVine>());
        // LeaveGameOver is sent from pad 1 during play. Beats keep counting, the vines are the
        // same objects and the screen stays on game.
        scene.Run("1 LeaveGameOver", "wait 0.1");
        Assert.True(scene.ticker.timesBeat >= beats);
        Assert.Equal(vines, scene.All<RootVine>());
        Assert.EndsWith("screen: game", scene.Run("show"));
    }
}
