/*
 * Drives the whole game through the static Engine, so test parallelization is switched off. Each
 * test calls Start, which resets the engine, seeds Random, points PlayerPrefs at a temporary file,
 * registers the scenes and loads scene 0. The test then feeds keys, mouse, focus and waits as
 * frames, and asserts on the active scene index, the Logic object's state and the objects alive.
 * Scene 0 is the title, 1 is the menu and 2 is a run. Tests that check saved records or unlocks
 * reuse the prefs file between two Start calls.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The game, driven as the example start drives it: scene builders, frames, input.</summary>
public class GameTests
{
    /// <summary>
    /// One prefs file is shared by every test. Start deletes it unless keepPrefs is set, so records
    /// and unlocks from an earlier test cannot leak in; keepPrefs lets a test reload with the saved
    /// data.
    /// </summary>
    static readonly string prefs = Path.Combine(Path.GetTempPath(), "train-tests.prefs");

    /// <summary>
    /// Achievements.instance is static and is cleared so that it does not hold the previous test's
    /// object. The fixed seed of 1 makes generated rails the same on every run. The prefs path is
    /// set before LoadScene so that the first scene reads this file.
    /// </summary>
    static void Start(bool keepPrefs = false)
    {
        if (!keepPrefs) File.Delete(prefs);
        Engine.Reset();
        UnityEngine.Random.rng = new System.Random(1);
        Achievements.instance = null;
        PlayerPrefs.path = prefs;
        Scenes.generator = "matrix";
        Scenes.Register();
        Engine.LoadScene(0);
    }

    /// <summary>
    /// The path is set before SetInt so that Save writes to the temporary file. Start then keeps
    /// the file, so the first scene already sees the key as unlocked.
    /// </summary>
    static void StartUnlocked(string key)
    {
        File.Delete(prefs);
        PlayerPrefs.path = prefs;
        PlayerPrefs.SetInt(key, 1); PlayerPrefs.Save();
        Start(keepPrefs: true);
    }

    /// <summary>
    /// Each press takes two frames, one held and one released, so a script checking for a key-down
    /// sees it on exactly one frame.
    /// </summary>
    static void Key(KeyCode k) { Engine.SetKey(k, true); Engine.Frame(); Engine.SetKey(k, false); Engine.Frame(); }
    static Logic L => GameObject.FindGameObjectWithTag("Logic").GetComponent<Logic>();
    static GameObject Named(string name) => Engine.Objects().FirstOrDefault(o => o.name == name);
    static int Scene => SceneManager.GetActiveScene().buildIndex;

    /// <summary>
    /// The title ignores Return during its first second (see the first test), so 1.2 s is waited
    /// first; one more frame lets the menu scene run.
    /// </summary>
    static void ToMenu() { Engine.Wait(1.2f); Key(KeyCode.Return); Engine.Frame(); }
    static void ToRun() { ToMenu(); Run(); }
    /// <summary>
    /// Up to 600 frames until scene 2 is active; it does not fail if that never happens, so callers
    /// assert on the scene themselves.
    /// </summary>
    static void Run() { Key(KeyCode.Return); for (int i = 0; i < 600 && Scene != 2; i++) Engine.Frame(); }

    [Fact]
    public void TitleGoesToTheMenuOnlyAfterTheFirstSecond()
    {
        Start();
        Key(KeyCode.Return);
        Assert.Equal(0, Scene);
        ToMenu();
        Assert.Equal(1, Scene);
    }

    [Fact]
    public void LockedTrainsAreRefusedInTheMenu()
    {
        Start();
        ToMenu();
        Key(KeyCode.S); Key(KeyCode.W);
        Assert.Equal(0, L.GetMode());
    }

    [Fact]
    public void ReturnInTheMenuStartsARunThatCountsTime()
    {
        Start();
        ToRun();
        Assert.Equal(2, Scene);
        Assert.Equal(Logic.GameState.Playing, L.GetState());
        float t = L.time;
        Engine.Wait(1);
        // The 0.9–1.1 range allows for frame steps that do not land exactly on one second.
        Assert.InRange(L.time - t, 0.9f, 1.1f);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void AfterItsTimeTheRunMovesToTheNextWorldAndUnlocksIt()
    {
        Start();
        ToRun();
        // Puts the clock just short of the end of the world's time, so waiting 0.5 s carries the
        // run past it.
        L.time = 59.9f;
        Engine.Wait(0.5f);
        Assert.Equal(1, L.world);
        Assert.True(L.unlocked[0, 1]);
        Assert.Equal("The town", Achievements.instance.title.text);
        Engine.Wait(5);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void AnUnsteeredRunCrashesKeepsItsRecordAndSpaceRetries()
    {
        Start();
        ToRun();
        // With no steering the train is left to crash; this waits in one-second steps, for at most
        // 600 simulated seconds.
        for (int i = 0; i < 600 && L.GetState() != Logic.GameState.Lost; i++) Engine.Wait(1);
        Assert.Equal(Logic.GameState.Lost, L.GetState());
        Assert.True(L.recordTime[0] > 0);
        Key(KeyCode.Space); Engine.Frame();
        Assert.Equal(Logic.GameState.Playing, L.GetState());
        Assert.True(L.time < 0.5f);
    }

    [Fact]
    public void EscapeTwiceQuitsToTheMenuAndTheRecordSurvivesARestart()
    {
        Start();
        ToRun();
        Engine.Wait(1);
        // Two presses are needed; one more frame lets the menu scene load.
        Key(KeyCode.Escape); Key(KeyCode.Escape);
        Engine.Frame();
        Assert.Equal(1, Scene);
        float record = L.recordTime[0];
        Assert.True(record > 0);
        Start(keepPrefs: true);
        // The record has gone through the prefs file, so it is compared to three decimal places.
        Assert.Equal(record, L.recordTime[0], 3);
    }

    [Fact]
    public void DraggingInTheMenuMovesTheCamera()
    {
        Start();
        ToMenu();
        Engine.Wait(1);
        float x = Camera.main.transform.position.x;
        // The mouse is pressed at x 900, then moved left by 20 pixels per frame for 20 frames (to
        // x 500) while held. NotEqual is checked at two decimal places.
        Engine.SetMouse(new Vector3(900, 360), true); Engine.Frame();
        for (int i = 1; i <= 20; i++) { Engine.SetMouse(new Vector3(900 - i * 20, 360), true); Engine.Frame(); }
        Assert.NotEqual(x, Camera.main.transform.position.x, 2);
        Engine.SetMouse(new Vector3(500, 360), false);
        Engine.Wait(5);
    }

    [Fact]
    public void ClickingTheLinkOpensItsAddress()
    {
        Start();
        ToMenu();
        GameObject url = Named("url");
        // The link is clicked at its own screen position: pressed on one frame and released on the
        // next at the same point.
        Vector3 p = Camera.main.WorldToScreenPoint(url.transform.position);
        Engine.SetMouse(p, true); Engine.Frame(); Engine.SetMouse(p, false); Engine.Frame();
        Assert.Contains("https://example.org/", Engine.urls);
    }

    [Fact]
    public void AnUnlockedWorldCanBeChosenInTheMenuAndALockedOneIsRefused()
    {
        // With only this unlock, the first UpArrow moves the menu to world 1 and the second is
        // refused, leaving world 1.
        StartUnlocked("unlocked01");
        ToMenu();
        MenuBackground menu = Engine.Objects().Select(o => o.GetComponent<MenuBackground>()).First(m => m != null);
        Key(KeyCode.UpArrow); Engine.Wait(1);
        Assert.Equal(1, menu.world);
        Key(KeyCode.UpArrow); Engine.Wait(1);
        Assert.Equal(1, menu.world);
    }

    [Fact]
    public void AnAchievementUnlocksOnlyOnce()
    {
        Start();
        Assert.True(Achievements.instance.Unlock(1));
        // The second Unlock(1) goes to a newly made Achievements, so false shows that the unlock
        // is remembered beyond the first instance.
        new GameObject().AddComponent<Achievements>().Init(L);
        Assert.False(Achievements.instance.Unlock(1));
    }

    [Fact]
    public void LosingFocusPausesTheRunAndSpaceResumesIt()
    {
        Start();
        ToRun();
        Engine.Wait(0.5f);
        // Focus is lost for a single frame. The clock must then stay frozen, even with focus back,
        // until Space is pressed.
        Engine.SetFocus(false); Engine.Frame(); Engine.SetFocus(true);
        float t = L.time;
        Engine.Wait(1);
        Assert.Equal(t, L.time);
        Key(KeyCode.Space); Engine.Wait(0.5f);
        Assert.True(L.time > t);
    }

    [Fact]
    public void TheRailChangeSoundRemovesItsObjectWhenItEnds()
    {
        Start();
        ToRun();
        L.PlayChangeRailSound();
        Engine.Frame();
        Assert.Contains(Engine.Objects(), o => o.name == "ChangeRailSound");
        Engine.Wait(1);
        Assert.DoesNotContain(Engine.Objects(), o => o.name == "ChangeRailSound");
    }

    /// <summary>
    /// Worked: -1 mod 4 gives 3 rather than -1, and 9 mod 4 gives 1.
    /// </summary>
    [Theory]
    [InlineData(-1, 4, 3)]
    [InlineData(9, 4, 1)]
    public void ModWrapsNegativeNumbers(int a, int n, int expected) => Assert.Equal(expected, MathUtils.mod(a, n));

    [Fact]
    public void LoopingModMirrorsAndClampModClamps()
    {
        // For n = 3, loopingMod counts up and back down: 0..5 map to 0,1,2,2,1,0. clampMod clamps
        // instead: -5 gives 0, 9 gives 2.
        Assert.Equal(new[] { 0, 1, 2, 2, 1, 0 }, Enumerable.Range(0, 6).Select(a => MathUtils.loopingMod(a, 3)));
        Assert.Equal(new[] { 0, 0, 2 }, new[] { -5, 0, 9 }.Select(a => MathUtils.clampMod(a, 3)));
    }

    [Fact]
    public void SteeringBothBogiesEndsTheHint()
    {
        Start();
        ToRun();
        Engine.Wait(0.5f);
        Assert.NotNull(Named("GUIHint"));
        // Both keys are held together for 0.2 s, one for each bogie, before the hint is checked
        // for.
        Engine.SetKey(KeyCode.UpArrow, true); Engine.SetKey(KeyCode.W, true);
        Engine.Wait(0.2f);
        Engine.SetKey(KeyCode.UpArrow, false); Engine.SetKey(KeyCode.W, false);
        Assert.Null(Named("GUIHint"));
    }

    [Fact]
    public void TheCameraKeepsTheTrainInView()
    {
        Start();
        ToRun();
        Engine.Wait(3);
        float train = Named("Train").transform.position.x, cam = Camera.main.transform.position.x;
        Assert.True(train > 10);
        // Half the view's width is orthographicSize times the aspect, taken here as 16/9; with a
        // size of 5 that is about 8.9 units. The train must be no further than that behind the
        // camera's x and not ahead of it.
        Assert.InRange(train, cam - Camera.main.orthographicSize * 16 / 9, cam);
    }

    [Fact]
    public void FarSpritesJoinTheirParallaxLayerAndWaterFollowsTheCamera()
    {
        Start();
        ToRun();
        Engine.Wait(0.5f);
        Assert.Equal("parallax2", Named("far").transform.parent.name);
        Vector4 c = Named("water").GetComponent<SpriteRenderer>().sharedMaterial.GetVector("cameraPosition");
        Assert.Equal(Camera.main.transform.position.x, c.x, 3);
    }

    [Fact]
    public void LeftBehindObjectsGoAndTheLogicIsMadeOnlyOnce()
    {
        Start();
        ToRun();
        Engine.Frame();
        // Takes the leftmost rail preset that will be destroyed by distance; after 10 s of running
        // it should be gone.
        GameObject first = Engine.Objects().Where(o => o.GetComponent<DestroyOnDistance>() != null).OrderBy(o => o.transform.position.x).First(o => o.GetComponent<RailPreset>() != null);
        Engine.Wait(10);
        Assert.DoesNotContain(first, Engine.Objects());
        Key(KeyCode.Escape); Key(KeyCode.Escape); Engine.Frame();
        // After quitting to the menu, exactly one Logic object must exist.
        Assert.Single(GameObject.FindGameObjectsWithTag("Logic"));
    }

    [Fact]
    public void BogieSparklesTakeTheirLayerAndTexture()
    {
        Start();
        ToRun();
        Engine.Frame();
        // GetComponent on the ParticleSystem looks on the same object, where the renderer is found
        // as a Renderer.
        Renderer r = Named("front").GetComponent<ParticleSystem>().GetComponent<Renderer>();
        Assert.Equal("Sparklez", r.sortingLayerName);
        Assert.NotNull(r.material.mainTexture);
    }

    [Fact]
    public void ATrainRollingBackwardsCrashesAndThrowsThePlayers()
    {
        Start();
        ToRun();
        Engine.Wait(0.5f);
        // Forcing a backward velocity needs only two frames to lose the run.
        Named("Train").GetComponent<Rigidbody2D>().velocity = new Vector2(-1, 0);
        Engine.Frame(); Engine.Frame();
        Assert.Equal(Logic.GameState.Lost, L.GetState());
        Assert.NotNull(Named("passenger"));
    }

    [Fact]
    public void BogiesPulledApartBreakTheTrainAndItExplodes()
    {
        Start();
        ToRun();
        Engine.Wait(0.5f);
        // Moving the back bogie 2 units away from the front is enough to break the train within
        // two frames.
        Named("back").transform.position += new Vector3(-2, 0, 0);
        Engine.Frame(); Engine.Frame();
        Assert.Equal(Logic.GameState.Lost, L.GetState());
        Assert.Contains(Engine.Objects(), o => o.name.StartsWith("explosion"));
    }

    [Fact]
    public void QueuedAchievementsShowOneAtATimeAndRepeatsShowNoTitle()
    {
        Start();
        ToMenu();
        Achievements a = Achievements.instance;
        // The repeated Unlock(1) must not add a title. Each title stays about 5 s, so after the
        // 10.2 s waited both have shown and the title is empty.
        a.Unlock(1); a.Unlock(2); a.Unlock(1);
        Engine.Frame();
        string first = a.title.text;
        Engine.Wait(5.1f);
        Assert.NotEqual(first, a.title.text);
        Assert.NotEqual("", a.title.text);
        Engine.Wait(5.1f);
        Assert.Equal("", a.title.text);
    }

    [Fact]
    public void SvgBoundsHoldTheTopEdgeAndEmptyPathsAreZero()
    {
        // For points (0,0) and (2,3) the Rect's y is 3, the top edge, rather than the lowest y,
        // with width 2 and height 3.
        Assert.Equal(new Rect(0, 3, 2, 3), new SVGPath(new[] { new Vector2(0, 0), new Vector2(2, 3) }).bounds);
        Assert.Equal(new Rect(0, 0, 0, 0), new SVGPath(new Vector2[0]).bounds);
    }

    /// <summary>
    /// Builds a lone rail at x with passState 1, which the one-pass case checks drops to 0 once the
    /// rail is taken.
    /// </summary>
    static Rail RailAt(float x, Rail.RailType type, bool onePass)
    {
        Rail r = new GameObject("rail").AddComponent<Rail>();
        r.type = type; r.onePass = onePass; r.fixedState = true; r.passState = 1;
        r.transform.position = new Vector3(x, 0, 0);
        return r;
    }

    [Fact]
    public void AThreeWaySwitchFollowsTheKeysAndAOnePassRailFlipsOnceTaken()
    {
        Start();
        ToRun();
        Engine.Wait(0.3f);
        Movement front = Named("front").GetComponent<Movement>();
        front.SetRail(RailAt(front.transform.position.x + 0.5f, Rail.RailType.three, false));
        Assert.Equal(0, front.slider.angle);
        Key(KeyCode.UpArrow);
        // UpArrow sets the slider to 25 degrees and DownArrow to -25.
        Assert.Equal(25, front.slider.angle);
        Assert.True(front.almostMissed);
        Key(KeyCode.DownArrow);
        Assert.Equal(-25, front.slider.angle);

        Rail onePass = RailAt(front.transform.position.x + 0.5f, Rail.RailType.up, true);
        front.SetRail(onePass);
        Assert.Equal(25, front.slider.angle);
        Assert.Equal(0, onePass.passState);
        // Once the one-pass rail has been taken, DownArrow no longer changes the angle.
        Key(KeyCode.DownArrow);
        Assert.Equal(25, front.slider.angle);
    }

    [Theory]
    [InlineData("progressive")]
    [InlineData("preset")]
    public void EveryGeneratorKeepsLayingRailsAhead(string generator)
    {
        Start();
        // The generator is set after Start but before ToRun, so it applies to the run that
        // follows.
        Scenes.generator = generator;
        ToRun();
        Engine.Wait(4);
        float train = Named("Train").transform.position.x;
        Assert.Contains(Engine.Objects(), o => o.GetComponent<Rail>() != null && o.transform.position.x > train + 15);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void AnUnlockedTrainCanBeChosenAndRuns()
    {
        StartUnlocked("unlocked10");
        ToMenu();
        // Two W presses in the menu select the unlocked train; the run then has steam and no cart.
        Key(KeyCode.W); Key(KeyCode.W);
        Run();
        Engine.Frame();
        Assert.NotNull(Named("steam"));
        Assert.Null(Named("cart"));
    }
}
