// The start: stands in for the engine's scene file and player loop. It builds the game's scene in
// code as the scene would hold it (art is a blank placeholder: empty objects, plain materials,
// silent clips), runs frames on the stand-in's frame runner, plays the animation clips' events and
// takes typed commands as the players' pads, the inspector and the scene's events.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using _GARTADOR.Grids;
using _GARTADOR.Players;
using _GARTADOR.RootNetworks;
using _GARTADOR.Scripts.RootNetworks;
using _GARTADOR.Scripts.UI;
using _GARTADOR.Scripts.Utils;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// Built once per run: the constructor wires the scene and plays its first frame, then Execute
/// turns each typed line into pad input, field writes, method calls or waiting, and Screen reads
/// the state back through the public fields kept here.
/// </summary>
public sealed class GameScene : IDisposable
{
    public readonly BasicGrid grid;
    public readonly MyTicker ticker;
    public readonly ScoreManager score;
    public readonly GameOver gameOver;
    public readonly CanvasGroup startScreen;
    public readonly PlayerManager players;
    /// <summary>
    /// Pad number n in a command means pads[n - 1]. Entries are only ever added, so a pad whose
    /// object was destroyed keeps its number, and each lookup tests it with Unity's bool conversion
    /// before using it.
    /// </summary>
    public readonly List<PlayerInput> pads = new List<PlayerInput>();
    readonly PlayerInputManager inputManager;
    const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    public GameScene(int seed, bool joinOnStart = false)
    {
        // Both the template parent and the scene root start inactive, so fields can be filled
        // before anything is switched on; the root is activated only at the end, and its
        // components wake with their references already set.
        var prefabs = Obj("Prefabs", null, active: false);
        var root = Obj("Scene", null, active: false);
        Add<DebugSetSeed>(Obj("Seed", root), ("seed", seed));

        var slot = Add<Slot>(Obj("Slot", prefabs), ("dugBeats", 4));
        var vine = Obj("RootVine", prefabs);
        var vineModel = Obj("Model", vine);
        Add<ViezeBamiSchijf>(vineModel);
        // The order Straight, Corner, T, Cross matters: the indices 0 to 3 below hand each mesh to
        // vineStraight, vineCorner, vineT and vineCross.
        var meshes = new[] { "Straight", "Corner", "T", "Cross" }.Select(n => Obj(n, vineModel)).ToArray();
        Add<Occupier>(Obj("Occupier", vine));
        var rootVine = Add<RootVine>(vine);
        Add<RootVineModelUpdater>(vine, ("vineStraight", meshes[0]), ("vineCorner", meshes[1]), ("vineT", meshes[2]),
            ("vineCross", meshes[3]));
        var bulbObject = Obj("Bulb", prefabs);
        var loseLife = Obj("LoseLifeSound", bulbObject);
        Add<AudioSource>(loseLife);
        var bulb = Add<Bulb>(bulbObject, ("rootVinePrefab", rootVine), ("straightAheadChance", 0.75f),
            ("rootLengthThatCostsALife", 3), ("loseLifeSource", loseLife.transform), ("audioLoseLife", Clip("LoseLife", 1)),
            ("ticksToGrow", 1));
        var boulder = Obj("Boulder", prefabs);
        Add<Boulder>(boulder);
        Add<Undiggable>(boulder);
        Add<Occupier>(boulder);

        var leaf = Obj("Leaf", prefabs);
        var leafRotation = Obj("Rotation", leaf);
        Add<FallingLeaveAnimated>(leaf, ("rotationParent", leafRotation.transform), ("leave", Obj("Leave", leafRotation).transform),
            ("fallingTimeMinMax", new Vector2(1.5f, 2.5f)));
        var fruit = Obj("Fruit", prefabs);
        Add<AudioSource>(fruit, ("clip", Clip("Fruit", 0.5f)));
        Add<FruityPointsScript>(fruit, ("fType", FruityPointsScript.FruityType.chain), ("chainAMount", 3), ("beatsUntilDie", 16),
            ("pitchUp", 0.1f), ("visualBeetPrefab", Obj("Beet", prefabs)), ("completeClip", Clip("Complete", 1)),
            ("puntenLijst", new List<int> { 100, 250, 500 }));
        var fruitTrigger = Obj("Trigger", fruit);
        // The trigger sits inside the fruit's tile: for a fruit at (3, 0, 4) its bounds run from x
        // 3.1 to 3.9, y 0 to 1 and z 4.1 to 4.9, so a player's controller must overlap that inner
        // part to touch it.
        Add<BoxCollider>(fruitTrigger, ("isTrigger", true), ("center", new Vector3(0.5f, 0.5f, 0.5f)), ("size", new Vector3(0.8f, 1, 0.8f)));
        Add<VertelVaderDatIkBenAangeraakt>(fruitTrigger);
        var mushroom = Obj("Mushroom", prefabs);
        Add<Occupier>(mushroom);
        var lifeIcon = Obj("LifeIcon", prefabs);
        Add<Image>(lifeIcon);

        var player = Obj("Player", prefabs);
        var model = Obj("Model", player);
        var shovel = Obj("Shovel", model, active: false);
        var outfitMaterial = new Material(Shader.Find("Outfit"));
        var outfit = Add<Renderer>(Obj("Outfit", model), ("sharedMaterials", new[] { new Material(Shader.Find("Skin")), outfitMaterial }));
        var rim = Add<Renderer>(Obj("Rim", model), ("sharedMaterials", new[] { new Material(Shader.Find("Rim")) }));
        var interaction = Obj("InteractionPoint", model, new Vector3(0, 0, 1));
        Add<Animator>(model);
        var stepClip = Clip("Step", 0.2f);
        Add<PlayerAnimEvents>(model, ("audioFootstep", stepClip), ("audioFootstepPitch", 1.2f), ("audioDig", new[] { Clip("Dig", 0.3f) }),
            ("audioDigHit", Clip("DigHit", 0.2f)), ("shovel", shovel));
        Add<AnimationEvents>(model);
        var indicator = Obj("Indicator", player);
        Add<Renderer>(indicator, ("sharedMaterials", new[] { new Material(Shader.Find("Indicator")) }));
        Add<PlayerInput>(player);
        Add<Player>(player, ("characterController", Add<CharacterController>(player)), ("interactionPosition", interaction.transform),
            ("outfitMaterial", outfitMaterial), ("outfitRenderer", outfit), ("rimRenderer", rim), ("indicator", indicator));
        Add<PlayerLocomotion>(player, ("canMove", true));
        Add<AudioSource>(player);
        Add<PlayerActions>(player);
        Add<HetGroteUpgradeScript>(player);

        grid = Add<BasicGrid>(Obj("Grid", root), ("slotPrefab", slot), ("bulbPrefab", bulb), ("boulderPrefab", boulder));
        var leaves = Add<EventSpawnLeaf>(Obj("Leaves", root), ("leafPrefab", leaf), ("minLeafCount", 4), ("leavesPerSpawn", 2));
        var bonus = Add<EventBonus>(Obj("Bonus", root), ("bonusBulb", fruit));
        var mushrooms = Add<EventMushroom>(Obj("Mushrooms", root), ("mushroom", mushroom));
        var tickerObject = Obj("Ticker", root);
        var levelUp = Add<EventLevelUp>(Obj("LevelUp", root), ("speedStep", 5f), ("startSkips", 2));
        var bouncy = new List<Animator> { Add<Animator>(Obj("Bouncy 1", tickerObject)), Add<Animator>(Obj("Bouncy 2", tickerObject)) };
        // The ticker does not start itself: the players' doOnEnoughPlayers event resets it, and
        // doOnNotEnoughPlayers and DoOnLost both stop it.
        ticker = Add<MyTicker>(tickerObject, ("bpm", 135f), ("beatsPerTick", 4), ("autoStartOnAwake", false),
            ("musicSource", Add<AudioSource>(tickerObject)), ("musicIntro", Clip("Intro", 2)), ("music", Clip("Music", 30)),
            ("bouncyBois", bouncy), ("specialTickEvents", new[]
            {
                Special(2, 4, -1, bonus.OnEvent), Special(3, 6, -1, mushrooms.StartEvent), Special(4, 6, -1, levelUp.LevelUp)
            }));
        // Set afterwards because the level-up event must exist before the ticker, whose special
        // events already call levelUp.LevelUp.
        levelUp.ticker = ticker;
        Add<SubToTicker>(tickerObject).OnTick.AddListener(leaves.OnEvent);

        var scoreObject = Obj("Score", root);
        // Starts hidden; DoOnLost shows it, and Screen reports "game over" exactly while it is
        // active.
        var gameOverObject = Obj("GameOver", root, active: false);
        var finalScore = Add<TextMeshProUGUI>(Obj("FinalScore", gameOverObject));
        gameOver = Add<GameOver>(gameOverObject, ("scoreText", finalScore));
        score = Add<ScoreManager>(scoreObject, ("scoreTextComp", Add<TextMeshProUGUI>(Obj("ScoreText", scoreObject))),
            ("endScreenScoreComp", finalScore), ("lifeIconPrefab", lifeIcon), ("lifeIconContainer", Obj("Lives", scoreObject).transform),
            ("maxLives", 3), ("ShakeImpulseSource", Add<CinemachineImpulseSource>(scoreObject)),
            ("DoOnLost", Event(() => gameOverObject.SetActive(true), gameOver.UpdateScoreText, ticker.StopTicker)));
        startScreen = Add<CanvasGroup>(Obj("StartScreen", root));

        var playersObject = Obj("Players", root);
        inputManager = Add<PlayerInputManager>(playersObject, ("playerPrefab", player));
        players = Add<PlayerManager>(playersObject, ("cinemachineTargetGroup", Add<CinemachineTargetGroup>(Obj("Camera", root))),
            ("playerSpawn", Obj("Spawn", playersObject, new Vector3(5.5f, 0, 11.5f)).transform), ("startScreenCanvasGroup", startScreen),
            ("doOnEnoughPlayers", Event(ticker.ResetTicker, grid.Reset, score.Reset, () => score.SetScore(0))),
            ("doOnNotEnoughPlayers", Event(ticker.StopTicker)), ("joinOnStart", joinOnStart));
        Add<PlayerColorManager>(playersObject);

        // Centred at (12, 0, 12) with a 24 by 24 box, the ground spans 0 to 24 on x and z.
        var ground = Obj("Ground", root, new Vector3(12, 0, 12));
        Add<BoxCollider>(ground, ("size", new Vector3(24, 0, 24)));
        Add<SpawnRandomOnPlane>(ground, ("maxAmount", 20), ("toSpawn", new[] { Obj("Decoration", prefabs) }),
            ("spawnedObjectContainer", Obj("Decorations", root).transform), ("randomRotations", new Vector3(0, 180, 0)),
            ("minMaxScale", new Vector2(0.5f, 1.5f)), ("spawnOn", ground));
        var mol = Obj("Mol", root);
        Add<MolScript>(mol, ("interactionPosition", Obj("MolPoint", mol, new Vector3(3, 0, 3)).transform));

        root.SetActive(true);
        FrameRunner.Run(1 / 60f); // the first frame plays as the scene loads, before any pad is read
    }

    public void Dispose() => FrameRunner.Unload();

    /// <summary>
    /// With worldPositionStays false the position is local to the parent; a null parent puts the
    /// object at the top level. The active flag is applied last.
    /// </summary>
    static GameObject Obj(string name, GameObject parent, Vector3 position = default, bool active = true)
    {
        var o = new GameObject(name);
        o.transform.SetParent(parent?.transform, false);
        o.transform.localPosition = position;
        o.SetActive(active);
        return o;
    }

    /// <summary>
    /// Fields are set right after the component is added, in the order listed; a name no field has
    /// throws ArgumentException.
    /// </summary>
    static T Add<T>(GameObject o, params (string field, object value)[] fields) where T : Component, new()
    {
        var component = o.AddComponent<T>();
        foreach (var (field, value) in fields) Set(component, field, value);
        return component;
    }

    /// <summary>
    /// Searches the type itself with DeclaredOnly, then each base type in turn, so private fields
    /// of base classes are found and the most derived declaration wins; past object it gives null.
    /// </summary>
    static FieldInfo Field(Type type, string name) =>
        type == null ? null : type.GetField(name, AnyInstance | BindingFlags.DeclaredOnly) ?? Field(type.BaseType, name);

    /// <summary>What the inspector does: sets a field, public or serialized, from a value or its text.</summary>
    public static void Set(object target, string name, object value)
    {
        // A string value is always parsed to the field's type, so typed commands can set numbers,
        // bools and enums: "150" for a float field becomes 150f. Other values are stored as given.
        var field = Field(target.GetType(), name) ?? throw new ArgumentException($"no field {name} on {target.GetType().Name}");
        field.SetValue(target, value is string text ? Parse(text, field.FieldType) : value);
    }

    public static object Get(object target, string name) => Field(target.GetType(), name).GetValue(target);

    /// <summary>
    /// Enum names are matched as written; other types go through Convert with the invariant
    /// culture, so "1.5" is read with a decimal point on any machine.
    /// </summary>
    static object Parse(string text, Type type) =>
        type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);

    /// <summary>
    /// Silent mono clip at 44100 Hz with 44100 samples per second: Clip("Step", 0.2f) has 8820
    /// samples.
    /// </summary>
    static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);

    static UnityEvent Event(params Action[] calls)
    {
        var e = new UnityEvent();
        foreach (var call in calls) e.AddListener(call);
        return e;
    }

    static MyTicker.TickSpecialEvent Special(int min, int max, int repeat, Action call) =>
        new MyTicker.TickSpecialEvent { betweenMinAndMax = new Vector2Int(min, max), repeatXTimes = repeat, doOnEvent = Event(call) };

    /// <summary>Game time passes in frames of 1/60 s.</summary>
    public void Wait(float seconds)
    {
        // Runs the seconds times 60 frames, rounded: "wait 0.5" runs 30 frames, and "wait 0.008"
        // runs none.
        for (var i = 0; i < MathF.Round(seconds * 60); i++) FrameRunner.Run(1 / 60f);
    }

    /// <summary>
    /// Pad numbers are 1-based: "2" gives pads[1]. Text that is not a number, a number outside 1 to
    /// the pad count, or a destroyed pad all give null.
    /// </summary>
    PlayerInput Pad(string name) => int.TryParse(name, out var n) && n >= 1 && n <= pads.Count && pads[n - 1] ? pads[n - 1] : null;

    /// <summary>
    /// A name that parses as an integer is always taken as a pad number, so an object is reached by
    /// name only when its name is not a number.
    /// </summary>
    GameObject Target(string name) => int.TryParse(name, out _) ? Pad(name)?.gameObject : GameObject.Find(name);

    /// <summary>Runs one typed command and gives what it prints.</summary>
    public string Execute(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words)
            {
                case ["join"]:
                    pads.Add(inputManager.JoinPlayer());
                    return "";
                case ["wait", var seconds]:
                    Wait(float.Parse(seconds, CultureInfo.InvariantCulture));
                    return Screen();
                case ["show"]:
                    return Screen();
                // Looks only at MonoBehaviours on the named object itself, not its children, and
                // takes the first whose type has a method of that name, private ones included.
                // Each parameter is parsed from the single word after the method name; a method
                // without parameters ignores extra words, one with parameters needs exactly one
                // word.
                case ["send", var name, var method, .. var argument] when Target(name) is { } target:
                    var receiver = target.GetComponentsInChildren<MonoBehaviour>().Where(c => c.gameObject == target)
                        .Select(c => (c, m: c.GetType().GetMethod(method, AnyInstance))).FirstOrDefault(r => r.m != null);
                    if (receiver.m == null) return $"{name} has no method {method}";
                    receiver.m.Invoke(receiver.c, receiver.m.GetParameters()
                        .Select(p => Parse(argument is [var a] ? a : throw new ArgumentException("it takes one argument"), p.ParameterType))
                        .ToArray());
                    return "";
                // The path is a component's bare type name and a field, as in "set Ticker
                // MyTicker.bpm 150"; only components on the named object itself are searched.
                case ["set", var name, var path, var value] when Target(name) is { } target && path.Split('.') is [var type, var field]:
                    var component = target.GetComponentsInChildren<Component>().FirstOrDefault(c => c.gameObject == target && c.GetType().Name == type);
                    if (component == null) return $"{name} has no {type}";
                    Set(component, field, value);
                    return "";
                // "1 Move 0 1" gives pad 1 the move value (0, 1); both numbers are read with the
                // invariant culture.
                case [var pad, "Move", var x, var y] when Pad(pad) is { } input:
                    input.Perform("Move", new Vector2(float.Parse(x, CultureInfo.InvariantCulture), float.Parse(y, CultureInfo.InvariantCulture)));
                    return "";
                case [var pad, "Action" or "Lift" or "JoinGame" or "LeaveGameOver"] when Pad(pad) is { } input:
                    input.Perform(words[1]);
                    return "";
            }
        }
        catch (Exception e) when (e is FormatException or ArgumentException or InvalidOperationException or OverflowException
                                      or TargetInvocationException)
        {
            return $"cannot do '{line}': {(e.InnerException ?? e).Message}";
        }
        // Reached when no pattern matches, or when one matches but its pad or object lookup fails.
        return $"unknown command or no such pad or object: '{line}'";
    }

    /// <summary>The field, north at the top, then one status line read off the scene.</summary>
    public string Screen()
    {
        var text = new StringBuilder();
        var slots = grid.slots.ToDictionary(s => s.Location);
        // Rows run from the highest z down to 0, so north prints at the top; x grows to the right.
        for (var z = grid.size.y - 1; z >= 0; z--)
        {
            for (var x = 0; x < grid.size.x; x++)
            {
                // A pad is drawn over its tile as its number; when several share a tile, the
                // lowest number shows.
                var pad = pads.FindIndex(p => p && Tile(p) == new Vector2Int(x, z));
                text.Append(pad >= 0 ? (char)('1' + pad) : Glyph(slots[new Vector2Int(x, z)]));
            }
            text.AppendLine();
        }
        // A life icon counts as a remaining life while its red channel is above 0.5.
        var lives = score.lifeIconContainer.GetComponentsInChildren<Image>().Count(i => i.color.r > 0.5f);
        // Game over takes precedence; otherwise the start screen counts as shown while its alpha
        // is above 0.5.
        var shown = gameOver.gameObject.activeSelf ? "game over " + gameOver.scoreText.text : startScreen.alpha > 0.5f ? "start" : "game";
        text.Append($"score {score.scoreTextComp.text} | lives {lives} | beat {ticker.timesBeat} tick {ticker.timesTicked} " +
                    $"bpm {Convert.ToString(Get(ticker, "bpm"), CultureInfo.InvariantCulture)} | players {players.players.Count}" +
                    string.Concat(Enumerable.Range(0, pads.Count).Where(i => pads[i]).Select(PadStatus)) +
                    $" | screen: {shown}");
        return text.ToString();

        string PadStatus(int i)
        {
            var tile = Tile(pads[i]);
            return $" ({i + 1} at {tile.x},{tile.y} on {(slots.TryGetValue(tile, out var under) ? Glyph(under) : ' ')})";
        }
    }

    /// <summary>
    /// Floors world x and z: the spawn at (5.5, 0, 11.5) is tile (5, 11), and x of -0.2 is tile -1.
    /// </summary>
    static Vector2Int Tile(Component c) => new Vector2Int(Mathf.FloorToInt(c.transform.position.x), Mathf.FloorToInt(c.transform.position.z));

    /// <summary>
    /// The first match wins, so a slot with both a bulb and a vine shows B; M covers any Occupier
    /// not caught above, such as a mushroom, and an empty slot shows : when dug and . when not.
    /// </summary>
    static char Glyph(Slot slot) =>
        slot.GetComponentInChildren<Bulb>() ? 'B' :
        slot.GetComponentInChildren<RootVine>() ? '#' :
        slot.GetComponentInChildren<FallingLeaveAnimated>() ? 'L' :
        slot.GetComponentInChildren<FruityPointsScript>() ? 'F' :
        slot.GetComponentInChildren<Boulder>() ? 'O' :
        slot.GetComponentInChildren<Occupier>() ? 'M' :
        slot.isDug ? ':' : '.';
}

/// <summary>
/// Plays the player's animation clips' events, as the engine's Animator would: the dig clip while
/// GoDig is set, the walk clip's steps while MoveSpeed is above 0.1.
/// </summary>
public class AnimationEvents : MonoBehaviour
{
    /// <summary>
    /// A dig lasts DigLength seconds with its hit halfway, at 0.25 s; one step is sent per
    /// StepInterval of movement.
    /// </summary>
    const float DigLength = 0.5f, StepInterval = 0.3f;
    Animator animator;
    float digTime = -1, stepTime;

    void Awake() => animator = GetComponent<Animator>();

    void Update()
    {
        // A dig starts only when none is running (digTime below 0); the shovel and freeze messages
        // carry the text "true", not a bool.
        if (digTime < 0 && animator.GetBool("GoDig"))
        {
            digTime = 0;
            SendMessage("Shovel", "true");
            SendMessage("WhyDontTHeyJustFreezeHim", "true");
        }
        else if (digTime >= 0)
        {
            digTime += Time.deltaTime;
            // Fires once, in the frame that first reaches half the dig: at 60 frames a second,
            // about the 15th frame after the start frame, which adds no time.
            if (digTime >= DigLength / 2 && digTime - Time.deltaTime < DigLength / 2)
            {
                SendMessage("AnimOnDig");
                SendMessage("AnimDigHit");
            }
            if (digTime >= DigLength)
            {
                SendMessage("WhyDontTHeyJustFreezeHim", "false");
                SendMessage("Shovel", "false");
                // Clearing GoDig keeps the next frame from starting the same dig again.
                animator.SetBool("GoDig", false);
                digTime = -1;
            }
        }
        // Stopping resets the timer, so a walk waits a full 0.3 s before its first step.
        stepTime = animator.GetFloat("MoveSpeed") > 0.1f ? stepTime + Time.deltaTime : 0;
        if (stepTime < StepInterval) return;
        // Subtracting keeps the leftover time so steps keep an even 0.3 s rhythm; at most one step
        // is sent per frame.
        stepTime -= StepInterval;
        SendMessage("AnimOnStep");
    }
}
