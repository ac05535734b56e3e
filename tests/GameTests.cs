using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test loads the start's scene, seeds Random, waits out the title and plays as a player does.
public class GameTests
{
    private readonly StringWriter _log = new StringWriter();
    private readonly DotComp _first, _dot, _vampire;

    public GameTests()
    {
        // Console output is process-wide, so capturing it here is why test parallelization is
        // turned off. The "play ..." lines that sounds write are asserted from this log.
        System.Console.SetOut(_log);
        // Seeding before Build keeps spawn sides, spawn times and sfx pitch the same on every run.
        Random.InitState(7);
        Game.Build();
        _first = Find("FirstDot").GetComponent<DotComp>();
        _dot = Find("Dot").GetComponent<DotComp>();
        _vampire = Find("Vampire").GetComponent<DotComp>();
        // 600 frames waits out the title so each test starts with the first dot awake and the
        // camera at y 3.
        Game.Frames(600);
    }

    private static GameObject Find(string name) => Engine.Scene.FirstOrDefault(g => g.name == name);

    private static float Alpha(Component owner, string child) =>
        Engine.Scene.First(g => g.name == child && g.transform.parent == owner.transform).GetComponent<SpriteRenderer>().color.a;

    private static float Width(GameObject bond) => bond.GetComponent<LineRenderer>().widthMultiplier;

    private static void Point(Vector3 world)
    {
        var camera = Camera.main.transform.position;
        // Maps world to screen at 80 pixels per unit, with the camera's position at pixel (640,
        // 400). For example, world (2, 2) with the camera at (0, 3) becomes (800, 320). The z
        // coordinate is ignored.
        Input.mousePosition = new Vector3(640 + (world.x - camera.x) * 80, 400 + (world.y - camera.y) * 80, 0);
    }

    private static void Drag(GameObject g, Vector3 to, int frames = 120)
    {
        Point(g.transform.position);
        Engine.MouseHeld = true;
        // One held frame at the object's own position lets the grab register before the pointer
        // moves away.
        Game.Frames(1);
        Point(to);
        Game.Frames(frames);
    }

    private static void Release()
    {
        Engine.MouseHeld = false;
        Game.Frames(1);
    }

    private GameObject Bond(DotComp other)
    {
        Drag(_first.gameObject, other.transform.position);
        Release();
        // This returns the first bond clone found, so it assumes this is the only bond in the
        // scene.
        return Find("Bond(Clone)");
    }

    private static GameObject Orb()
    {
        // Polls for up to 1200 frames. If no orb appears in that time, the result is null and
        // callers fail when they use it.
        for (var i = 0; i < 1200 && Find("Energy(Clone)") == null; i++)
            Game.Frames(1);
        Game.Frames(120);
        return Find("Energy(Clone)");
    }

    private static GameObject Feed(DotComp dot)
    {
        var orb = Orb();
        Drag(orb, dot.transform.position);
        Release();
        return orb;
    }

    private static void Unlink(DotComp a, DotComp b)
    {
        // Each side is disconnected separately. The first call alone does not stand for a full
        // break.
        a.DisconnectFrom(b, null);
        b.DisconnectFrom(a, null);
    }

    [Fact]
    public void TitleWakesTheFirstDotAndTheLevelBegins()
    {
        Assert.Equal(-2, Find("TitleBall").transform.localPosition.y, 2);
        Assert.Equal(0, Alpha(Camera.main, "Title"));
        Assert.Equal(0, Alpha(_first, "CloseEye"));
        Assert.Equal(new[] { _first }, LevelMgr.Instance._dotList);
        Assert.True(SoundManager.Instance.musicSource.loop);
        Assert.Contains("play bgm", _log.ToString());
        Assert.Equal(3, Camera.main.transform.position.y, 1);
        Assert.Equal(0, Alpha(Camera.main, "Blocker"));
    }

    [Fact]
    public void DragFollowsThePointerAndALoneDotAtTheTopEdgeScrolls()
    {
        Drag(_first.gameObject, new Vector3(2, 2, 0));
        Assert.InRange((_first.transform.position - new Vector3(2, 2, 0)).magnitude, 0, 0.1f);
        Point(new Vector3(2, 7.9f, 0));
        Game.Frames(300);
        Assert.InRange(Camera.main.transform.position.y, 5, 7);
    }

    [Fact]
    public void TouchingASleepingDotBondsAndWakesIt()
    {
        var line = Bond(_dot).GetComponent<LineRenderer>();
        Assert.True(_dot._isActive);
        Assert.Equal(new[] { _first, _dot }, LevelMgr.Instance._dotList);
        // Comparing the sums of the endpoints passes whichever end is stored at index 0.
        Assert.Equal(_first.transform.position + _dot.transform.position, line.GetPosition(0) + line.GetPosition(1));
        Assert.Contains("play form", _log.ToString());
        Game.Frames(300);
        Assert.Equal(4, Camera.main.transform.position.y, 1);
    }

    [Fact]
    public void BondsKeepTheirLengthAndAYankBreaksAWeakOne()
    {
        var bond = Bond(_dot);
        Drag(_first.gameObject, _dot.transform.position + new Vector3(1.4f, 0, 0), 40);
        Release();
        Game.Frames(120);
        Assert.InRange((_first.transform.position - _dot.transform.position).magnitude, 0.5f, 1);
        _first.transform.position = _dot.transform.position + new Vector3(0.2f, 0, 0);
        Game.Frames(120);
        Assert.InRange((_first.transform.position - _dot.transform.position).magnitude, 0.5f, 1);

        Drag(_first.gameObject, _first.transform.position + new Vector3(5, 3, 0), 60);
        // Unity's overloaded == reports a destroyed object as null. Assert.Null would not see it
        // that way.
        Assert.True(bond == null);
        Assert.False(_dot._isActive);
        Assert.Equal(new[] { _first }, LevelMgr.Instance._dotList);
        Assert.Equal(1, Alpha(_dot, "CloseEye"));
        Assert.Contains("play break", _log.ToString());
        Release();
        Game.Frames(300);
        Assert.Equal(3, Camera.main.transform.position.y, 1);
    }

    [Fact]
    public void AYankThatBreaksABondFartherAlongTheChainDropsTheCutOffDots()
    {
        Bond(_dot);
        // Three strengthenings make the first-to-dot bond outlast the yank, so the weaker bond to
        // the vampire breaks instead.
        for (var i = 0; i < 3; i++)
            _first.AddEnergy();
        Drag(_dot.gameObject, _vampire.transform.position);
        Release();
        Drag(_first.gameObject, _first.transform.position + new Vector3(-6, 6, 0), 30);
        Assert.False(_vampire._isActive);
        Assert.Equal(new[] { _first, _dot }, LevelMgr.Instance._dotList);
    }

    [Fact]
    public void AnOrbReleasedOnABondedDotStrengthensItsBonds()
    {
        var bond = Bond(_dot);
        var orb = Feed(_dot);
        Assert.Equal(0.2f, Width(bond), 3);
        Assert.NotNull(Find("Bubble(Clone)"));
        Assert.Contains("play strengthen", _log.ToString());
        Game.Frames(6);
        Assert.True(orb == null);
    }

    [Fact]
    public void AnAwakeVampireWeakensTheBondsAroundIt()
    {
        var bond = Bond(_vampire);
        Feed(_vampire);
        Assert.Equal(0.2f, Width(bond), 3);
        Game.Frames(180);
        Assert.Equal(0.1f, Width(bond), 3);
    }

    [Fact]
    public void DotsAndOrbsSpawnAndHeadForTheMiddle()
    {
        Bond(_dot);
        for (var i = 0; i < 1200 && Find("Dot(Clone)") == null; i++)
            Game.Frames(1);
        var spawned = Find("Dot(Clone)");
        // Dots spawn at x ±9, the side chosen at random.
        Assert.Equal(9, System.Math.Abs(spawned.transform.position.x), 1);
        Game.Frames(120);
        Assert.InRange(System.Math.Abs(spawned.transform.position.x), 0, 6);

        var orb = Orb();
        Game.Frames(600);
        var there = orb.transform.position;
        Assert.InRange(there.x, -1, 1);
        Game.Frames(60);
        Assert.NotEqual(there, orb.transform.position);
    }

    [Fact]
    public void ADotAtTheTopAscendsAndTheScreenFadesOut()
    {
        Drag(_first.gameObject, new Vector3(0, 7.95f, 0), 7600);
        Assert.Equal(100, _first.transform.position.y);
        Assert.Equal(1, Alpha(_first, "WhiteFace"));
        Assert.Equal(1, Alpha(Camera.main, "Blocker"));
        Assert.InRange(Camera.main.transform.position.y, 70, 75.1f);
    }

    [Fact]
    public void RandomizeSfxPlaysOneOfTheClipsAtAPitchInRange()
    {
        var clips = new[] { new AudioClip { name = "a" }, new AudioClip { name = "b" } };
        var efx = SoundManager.Instance.efxSource;
        SoundManager.Instance.RandomizeSfx(clips);
        Assert.Contains(efx.clip, clips);
        Assert.InRange(efx.pitch, 0.95f, 1.05f);
        Assert.Contains("play " + efx.clip.name, _log.ToString());
    }

    [Fact]
    public void AnOrbPulsesWithoutEnd()
    {
        Bond(_dot);
        var orb = Orb();
        var scales = Enumerable.Range(0, 240).Select(_ =>
        {
            Game.Frames(1);
            return orb.transform.localScale.x;
        }).ToList();
        // The first 120 frames are skipped so the pulse has reached its full 0.8 to 1.2 range.
        Assert.Equal(0.8f, scales.Skip(120).Min(), 2);
        Assert.Equal(1.2f, scales.Skip(120).Max(), 2);
    }

    [Fact]
    public void BreakBondKeepsTheLargerSideAndTheFirstOnATie()
    {
        _first.TouchOthers(_dot);
        _first.TouchOthers(_vampire);
        // The vampire's side holds one dot against two, so the vampire drops and goes inactive.
        Unlink(_first, _vampire);
        Assert.False(_vampire._isActive);
        Assert.True(_first._isActive && _dot._isActive);

        Unlink(_first, _dot);
        Assert.False(_first._isActive);
        Assert.Equal(new[] { _dot }, LevelMgr.Instance._dotList);
    }

    [Fact]
    public void BreakBondChangesNothingWhileTheDotsAreStillConnected()
    {
        _first.TouchOthers(_dot);
        _first.TouchOthers(_vampire);
        _dot.TouchOthers(_vampire);
        Unlink(_first, _dot);
        Assert.Equal(new[] { _first, _dot, _vampire }, LevelMgr.Instance._dotList);
        Assert.All(LevelMgr.Instance._dotList, d => Assert.True(d._isActive));
    }

    [Fact]
    public void ABondsStrengthStaysBetweenOneAndFive()
    {
        var bond = Bond(_dot);
        // Weakening sets the strength to 1, and width is strength times 0.1.
        _first.WeakenYourBonds();
        Assert.Equal(0.1f, Width(bond), 3);
        for (var i = 0; i < 5; i++)
            _first.AddEnergy();
        Assert.Equal(0.5f, Width(bond), 3);
        // Going from 1 to the cap of 5 takes four steps. The fifth AddEnergy is capped and plays
        // no sound.
        Assert.Equal(4, _log.ToString().Split("play strengthen").Length - 1);

        Drag(_first.gameObject, _first.transform.position + new Vector3(5, 3, 0), 60);
        Release();
        // A strong bond survives the yank but loses one step, going from 0.5 to 0.4.
        Assert.Equal(0.4f, Width(bond), 3);
        Assert.True(_dot._isActive);
    }

    [Fact]
    public void IgnoredTouchesChangeNothing()
    {
        Drag(_dot.gameObject, new Vector3(0, 2, 0));
        Release();
        // A sleeping dot cannot be dragged, so it stays at its start position.
        Assert.Equal(new Vector3(-2.5f, -1, 0), _dot.transform.position);
        Assert.False(_dot._isActive);

        var bond = Bond(_dot);
        _dot.TouchOthers(_first);
        _first.TouchOthers(_dot);
        Assert.Single(Engine.Scene, g => g.name == "Bond(Clone)");

        var orb = Orb();
        // The orb is dropped away from any dot, so it strengthens nothing and keeps moving.
        Drag(orb, Camera.main.transform.position + new Vector3(6, 4, 10), 60);
        Release();
        Game.Frames(300);
        var there = orb.transform.position;
        Game.Frames(60);
        Assert.NotEqual(there, orb.transform.position);
        Assert.Equal(0.1f, Width(bond), 3);
    }

    [Fact]
    public void ASecondLevelMgrOrSoundManagerIsDestroyed()
    {
        var level = Object.Instantiate(LevelMgr.Instance.gameObject);
        var sound = Object.Instantiate(SoundManager.Instance.gameObject);
        // The duplicates are destroyed after one frame, and the original instances stay.
        Game.Frames(1);
        Assert.True(level == null && sound == null);
        Assert.True(LevelMgr.Instance != null && SoundManager.Instance != null);
    }
}
