// The start: does the host's part. It builds in code what the scene and the prefabs would hold,
// then runs frames from the commands on standard input.
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;

CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
Game.Build();
string line;
while ((line = Console.ReadLine()) != null)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    switch (words.Length > 0 ? words[0] : "")
    {
        case "frames":
            Game.Frames(int.Parse(words[1]));
            break;
        case "mouse":
            Input.mousePosition = new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0);
            break;
        case "down":
        case "up":
            Engine.MouseHeld = words[0] == "down";
            break;
        case "show":
            Console.Write(Game.Show());
            break;
    }
}

public static class Game
{
    public static void Frames(int count)
    {
        for (var i = 0; i < count; i++)
            Engine.Step();
    }

    // The screen as text: the camera, then each object that draws, in the order made.
    public static string Show()
    {
        var camera = Camera.main.transform.position;
        var text = $"camera {camera.x:F2} {camera.y:F2}\n";
        foreach (var g in Engine.Scene)
        {
            var p = g.transform.position;
            var sprite = g.GetComponent<SpriteRenderer>();
            var line = g.GetComponent<LineRenderer>();
            if (sprite != null)
                text += $"{Path(g.transform)} {p.x:F2} {p.y:F2} alpha {sprite.color.a:F2}\n";
            else if (line != null)
                text += $"{Path(g.transform)} {p.x:F2} {p.y:F2} width {line.widthMultiplier:F2} "
                    + $"{line.GetPosition(0).x:F2} {line.GetPosition(0).y:F2} {line.GetPosition(1).x:F2} {line.GetPosition(1).y:F2}\n";
        }
        return text;
    }

    private static string Path(Transform t) => t.parent == null ? t.gameObject.name : Path(t.parent) + "/" + t.gameObject.name;

    // What the scene and the prefabs hold; the prefabs are kept out of the running scene.
    public static void Build()
    {
        Engine.Clear();
        LevelMgr.Instance = null;
        SoundManager.Instance = null;

        var camera = Make("Main Camera", null, 0, 0, -10);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        var blocker = Sprite("Blocker", camera, 0, 0);
        blocker.GetComponent<SpriteRenderer>().color = new Color { a = 1 };
        blocker.transform.localScale = new Vector3(16, 10, 1);
        var spawners = new[] { Make("Spawner", camera, -9, 0), Make("Spawner", camera, 9, 0) };
        var title = Sprite("Title", camera, 0, 2);
        var titleBall = Sprite("TitleBall", camera, 0, 0);

        var sound = Make("SoundManager", null, 0, 0);
        sound.AddComponent<SoundManager>().Set("efxSource", sound.AddComponent<AudioSource>()).Set("musicSource", sound.AddComponent<AudioSource>());

        var bubble = Sprite("Bubble", null, 0, 0);
        Engine.Prefab(bubble);
        var bond = Make("Bond", null, 0, 0);
        bond.AddComponent<LineRenderer>().widthMultiplier = 0.1f;
        bond.AddComponent<BondComp>().Set("_minStretch", 0.25f).Set("_optimalStretch", 1f).Set("_maxStretch", 4f).Set("_bubblePrefab", bubble)
            .Set("_formSFX", Clip("form")).Set("_breakSFX", Clip("break")).Set("_strengthenSFX", Clip("strengthen"));
        Engine.Prefab(bond);

        var dot = Sprite("Dot", null, 0, 0);
        Ball(dot, 0.5f, false);
        Ball(Make("Eye", dot, 0, 0), 0.1f, true).gameObject.tag = "Eye";
        var touch = Make("Touch", dot, 0, 0);
        Ball(touch, 0.45f, true);
        var dotComp = dot.AddComponent<DotComp>().Set("_moveSpeed", 1f).Set("_suckInterval", 3f).Set("_bondPrefab", bond.GetComponent<BondComp>())
            .Set("_closeEye", Sprite("CloseEye", dot, 0, 0)).Set("_whiteFace", Sprite("WhiteFace", dot, 0, 0));
        touch.AddComponent<DotColliderComp>()._dot = dotComp;
        dot.AddComponent<MoveDotToCentreOnSpawn>();
        Engine.Prefab(dot);

        var energy = Sprite("Energy", null, 0, 0);
        Ball(energy, 0.3f, false);
        var randomMove = energy.AddComponent<RandomMoveComp>().Set("_min", new Vector3(-1, -1, 0)).Set("_max", new Vector3(1, 1, 0))
            .Set("_minTime", 1f).Set("_maxtime", 2f).Set("_onStart", false);
        var energyComp = energy.AddComponent<EnergyComp>().Set("_moveSpeed", 1f).Set("_randMove", randomMove);
        energy.AddComponent<MoveDotToCentreOnSpawn>().Set("_randMove", randomMove);
        energy.AddComponent<ScaleComp>().Set("_minScale", new Vector3(0.8f, 0.8f, 1)).Set("_maxScale", new Vector3(1.2f, 1.2f, 1))
            .Set("_scaleTime", 0.5f).Set("_tweenType", LeanTweenType.easeInOutCubic);
        var energyTouch = Make("Touch", energy, 0, 0);
        Ball(energyTouch, 0.25f, true);
        energyTouch.AddComponent<EnergyColliderComp>()._energy = energyComp;
        Engine.Prefab(energy);

        var firstDot = Sleeper("FirstDot", dot, 0, -2, false);
        Sleeper("Dot", dot, -2.5f, -1, false);
        Sleeper("Vampire", dot, 2.5f, -1, true);
        var ascension = Make("Ascension", null, 0, 83);
        ascension.AddComponent<AscensionComp>();
        Ball(ascension, 3, true);

        Make("LevelMgr", null, 0, 0).AddComponent<LevelMgr>().Set("_camera", camera.GetComponent<Camera>()).Set("_dotPrefab", dot)
            .Set("_energyPrefab", energy).Set("_dotSpawnIntervals", 1f).Set("_riseSpeed", 1f).Set("_spawner", spawners)
            .Set("_bgm", Clip("bgm")).Set("_victory", Clip("victory")).Set("_blocker", blocker);
        Make("TitleComp", null, 0, 0).AddComponent<TitleComp>().Set("title", title).Set("titleBall", titleBall).Set("firstDot", firstDot);
    }

    // Sets a [SerializeField] field by its name, as Unity's loader does.
    public static T Set<T>(this T target, string field, object value)
    {
        typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        return target;
    }

    private static GameObject Make(string name, GameObject parent, float x, float y, float z = 0)
    {
        var g = new GameObject(name);
        g.transform.parent = parent?.transform;
        g.transform.localPosition = new Vector3(x, y, z);
        return g;
    }

    private static GameObject Sprite(string name, GameObject parent, float x, float y)
    {
        var g = Make(name, parent, x, y);
        g.AddComponent<SpriteRenderer>();
        return g;
    }

    private static SphereCollider Ball(GameObject g, float radius, bool isTrigger)
    {
        var c = g.AddComponent<SphereCollider>();
        c.radius = radius;
        c.isTrigger = isTrigger;
        return c;
    }

    private static AudioClip Clip(string name) => new AudioClip { name = name };

    private static DotComp Sleeper(string name, GameObject prefab, float x, float y, bool isVampire)
    {
        var dot = UnityEngine.Object.Instantiate(prefab, new Vector3(x, y, 0), Quaternion.identity);
        dot.name = name;
        dot.GetComponent<MoveDotToCentreOnSpawn>().Set("_isEnabled", false);
        return dot.GetComponent<DotComp>().Set("_isVampire", isVampire);
    }
}
