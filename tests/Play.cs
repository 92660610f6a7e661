using System;
using System.Linq;
using _GARTADOR.Grids;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives host/'s scene as a player would: typed commands and frames of game time.</summary>
static class Play
{
    public static string Run(this GameScene scene, params string[] lines) => lines.Select(scene.Execute).ToList().Last();

    public static Slot SlotAt(this GameScene scene, int x, int z) => scene.grid.SlotAtLocation(new Vector2Int(x, z));

    public static T[] All<T>(this GameScene scene) => scene.grid.GetComponentsInChildren<T>();

    public static Vector2Int Tile(Component c) =>
        new Vector2Int(Mathf.FloorToInt(c.transform.position.x), Mathf.FloorToInt(c.transform.position.z));

    public static float Bpm(this GameScene scene) => (float)GameScene.Get(scene.ticker, "bpm");

    public static void NextTick(this GameScene scene)
    {
        var ticks = scene.ticker.timesTicked;
        while (scene.ticker.timesTicked == ticks) FrameRunner.Run(1 / 60f);
    }

    /// <summary>Walks the pad east or west, then north or south, to the middle of a tile, and stops.</summary>
    public static void WalkTo(this GameScene scene, int pad, Vector2Int tile)
    {
        var player = scene.pads[pad - 1].transform;
        var dx = tile.x + 0.5f - player.position.x;
        scene.Run($"{pad} Move {Math.Sign(dx)} 0");
        scene.Wait(Math.Abs(dx) / 10);
        var dz = tile.y + 0.5f - player.position.z;
        scene.Run($"{pad} Move 0 {Math.Sign(dz)}");
        scene.Wait(Math.Abs(dz) / 10);
        scene.Run($"{pad} Move 0 0", "wait 0.1");
    }

    /// <summary>Puts a mushroom on every free slot but the given ones.</summary>
    public static void Fill(this GameScene scene, params Vector2Int[] except)
    {
        var mushroom = GameObject.Find("Mushrooms").GetComponent<EventMushroom>().mushroom;
        foreach (var slot in scene.grid.slots.Where(s => !s.Occupied && !except.Contains(s.Location)))
            UnityEngine.Object.Instantiate(mushroom, slot.transform);
    }
}
