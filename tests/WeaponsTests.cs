using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The weapons (issue 8) fired through their own code in a mission scene built as the game's is:
/// the in-game input controller reads the mouse, the cursor casts the camera's ray into the slope
/// (y = 6 - z, where the weapons aim), NoShootFeedback shows the no-ammo effects.
/// </summary>
public class WeaponsTests : GameTestBase
{
    public WeaponsTests()
    {
        ForgetWeaponStatics();
        EngineHost.DefaultAnimationClipLength = 1f;
    }

    public override void Dispose()
    {
        ForgetWeaponStatics(); // the reset sends no OnDisable: the weapons would stay registered
        base.Dispose();
    }

    /// <summary>Statics a new process would not have: the live weapons and the scene's static events.</summary>
    static void ForgetWeaponStatics()
    {
        ((IList)typeof(AbstractWeapon).GetField("_instances", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
        foreach (string e in new[] { "PauseEvent", "ResumeEvent", "StartExitInGameSceneEvent" }) SetStatic(typeof(InGameScene), e, null);
        SetStatic(typeof(InGameScene), "_paused", false);
        SetStatic(typeof(InGameScene), "_isInGame", false);
        SetStatic(typeof(InGameScene), "_accessorCount", 0);
        SetStatic(typeof(YetiAnimator), "_accessor", null);
        SetStatic(typeof(AudioManager), "_accessor", null);
        SetStatic(typeof(Crate), "RewardHasBeenEarnedEvent", null);
        SpeedProperties.SpeedRatioFromSuperPowerAnimation = 1f;
    }

    // ---- The scene ----

    static Pool PoolOf(GameObject prefab, int size = 10)
    {
        Pool pool = new Pool();
        Set(pool, "_prefab", prefab);
        Set(pool, "_size", size);
        return pool;
    }

    static GameObject Fx(string name, float duration = 1f)
    {
        return EngineHost.BuildPrefab(name, g => { Set(g.AddComponent<SimpleFx>(), "_duration", duration); g.AddComponent<AutoDisposablePooledObject>(); });
    }

    static Vector3 Slope(float x, float z) { return new Vector3(x, 6 - z, z); }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    /// <summary>InGameScene, the camera facing the slope, the ground, cursor and input controller, NoShootFeedback, then the
    /// weapon's objects; the weapons' inputs are enabled as WaveManager does when a wave starts.</summary>
    static void Mission(Action build)
    {
        EngineHost.RegisterScene("Mission", () =>
        {
            new GameObject("InGameScene").AddComponent<InGameScene>();
            GameObject cam = new GameObject("Camera");
            cam.AddComponent<Camera>();
            cam.AddComponent<CameraController>();
            cam.transform.position = new Vector3(0, 70, 40);
            cam.transform.LookAt(Slope(0, -24));
            GameObject ground = new GameObject("Slope");
            ground.transform.rotation = Quaternion.Euler(45, 0, 0);
            ground.transform.position = Slope(0, -24) - ground.transform.up * 0.5f;
            ground.AddComponent<BoxCollider>().size = new Vector3(100, 1, 140);
            GameObject input = new GameObject("Input");
            input.AddComponent<InGameCursor>();
            input.AddComponent<InGameInputController>();
            Set(new GameObject("NoShootFeedback").AddComponent<NoShootFeedback>(), "_noAmmoPool", PoolOf(Fx("NoAmmo"), 3));
            build();
        });
        EngineHost.LoadScene("Mission");
        EngineHost.Step();
        AbstractWeapon.EnableInputs(true);
    }

    static HittableTarget Enemy(Vector3 at, int hitPoints = 100)
    {
        GameObject go = new GameObject("Enemy");
        go.transform.position = at;
        go.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
        HittableTarget enemy = go.AddComponent<HittableTarget>();
        enemy.hitPointProperties = new HittableProperties { maxHitPoint = hitPoints };
        return enemy;
    }

    static int Lost(Hittable h) { return h.hitPointProperties.maxHitPoint - h.hitPointProperties.hitPoint; }

    static int NoAmmoShown() { return GameObject.Find("NoShootFeedback").GetComponentsInChildren<SimpleFx>().Count(fx => fx.Playing); }

    static SimpleMagazineController Mag(AbstractWeapon w) { return (SimpleMagazineController)w.Magazine; }

    // ---- Input, as the player's finger (mouse) gives it ----

    static Vector3 OnScreen(Vector3 world) { return CameraController.Instance.camera.WorldToScreenPoint(world); }

    static void Tap(Vector3 world) { EngineHost.ClickMouse(0, OnScreen(world)); EngineHost.RunFrames(2); }

    /// <summary>Presses on from, moves to to, holds for heldFrames and releases.</summary>
    static void Swipe(Vector3 from, Vector3 to, int heldFrames)
    {
        Press(from, 0);
        EngineHost.Step();
        EngineHost.SetMousePosition(to);
        EngineHost.RunFrames(heldFrames);
        Release();
    }

    static void Press(Vector3 screen, float seconds)
    {
        EngineHost.SetMousePosition(screen);
        EngineHost.SetMouseButton(0, true);
        EngineHost.RunSeconds(seconds);
    }

    static void Release() { EngineHost.SetMouseButton(0, false); EngineHost.Step(); }

    // ---- Jobs ----

    [Fact]
    public void Snowball_TapOnAnEnemyOrTheGroundFiresAndExplodes_EmptyMagazineShowsNoAmmo()
    {
        Snowball snowball = null;
        HittableTarget a = null, b = null;
        Mission(() =>
        {
            a = Enemy(Slope(0, -20) + Vector3.up);
            b = Enemy(Slope(3, -20) + Vector3.up);
            snowball = SnowballScene();
            Set(snowball, "_explosionDetectionRadius", 5f);
        });
        var causes = new List<Snowball.ENoShootCause>();
        snowball.tapShoot += causes.Add;

        Tap(a.transform.position);
        Assert.Equal(4, snowball.Magazine.magazineProperties.currentNbShells);
        SimpleProjectile flying = snowball.GetComponentsInChildren<SimpleProjectile>().Single();
        Assert.True(flying.transform.position.y > a.transform.position.y + 5); // dropping from above the screen
        Assert.Equal(0, Lost(a));
        Assert.True(EngineHost.RunUntil(() => Lost(a) > 0, 30));
        EngineHost.RunFrames(3);
        Assert.Equal(20, Lost(a)); // the direct hit, then the explosion's nearest
        Assert.Equal(0, Lost(b)); // in the blast, but only the nearest one is hit

        // On bare ground 3.5 from a: no direct hit, the explosion hits a.
        EngineHost.RunSeconds(0.3f);
        Tap(Slope(-4.5f, -20));
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(30, Lost(a));
        Assert.Equal(0, Lost(b));

        snowball.Magazine.magazineProperties.currentNbShells = 0;
        EngineHost.RunSeconds(0.3f);
        Tap(a.transform.position);
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(30, Lost(a));
        Assert.Equal(1, NoAmmoShown());
        Assert.Equal(new[] { Snowball.ENoShootCause.E_NONE, Snowball.ENoShootCause.E_NONE, Snowball.ENoShootCause.E_NO_AMMO }, causes);
        Assert.Empty(EngineHost.Exceptions);
    }

    static Snowball SnowballScene()
    {
        Snowball snowball = new GameObject("Snowball").AddComponent<Snowball>();
        Set(snowball, "_bulletPool", PoolOf(EngineHost.BuildPrefab("Bullet", g =>
        {
            g.AddComponent<SimpleProjectile>();
            Set(g.AddComponent<SnowballElement>(), "_snowball", Child(g, "Ball"));
        })));
        Set(snowball, "_explosionDetectionPool", PoolOf(EngineHost.BuildPrefab("Explosion", g => g.AddComponent<TriggersAreaDetection>())));
        foreach (string fx in new[] { "_tapFeedbackPool", "_groundHitPool", "_shotFxPool" }) Set(snowball, fx, PoolOf(Fx(fx)));
        return snowball;
    }

    static HugeSnowball HugeSnowballScene()
    {
        GameObject prefab = EngineHost.BuildPrefab("HugeSnowballProjectile", g =>
        {
            Animation roll = g.AddComponent<Animation>();
            roll.AddClip(new AnimationClip { name = "Take 001", length = 1.5f }, "Take 001");
            HugeSnowballProjectile p = g.AddComponent<HugeSnowballProjectile>();
            Set(p, "_animation", roll);
            Set(p, "_bounceTimes", new[] { 0.5f, 1f });
            foreach (string fx in new[] { "_loadingFx", "_loadedFx", "_pathFeedback", "_continuousFx", "_onBounceFx" })
            {
                SimpleFx simpleFx = Child(g, fx).AddComponent<SimpleFx>();
                Set(simpleFx, "_duration", fx == "_continuousFx" ? 0f : 0.2f);
                Set(p, fx, simpleFx);
            }
            Child(g, "Detector").AddComponent<ContinuousTriggerAreaDetection>().GetComponent<SphereCollider>().radius = 3;
        });
        HugeSnowball weapon = new GameObject("HugeSnowball").AddComponent<HugeSnowball>();
        Set(weapon, "_hugeSnowballProjectilePrefab", prefab.GetComponent<HugeSnowballProjectile>());
        return weapon;
    }

    [Fact]
    public void HugeSnowball_LongPressLoadsReleaseRolls_EarlyReleaseOrCancelSpendsNothing()
    {
        HugeSnowball weapon = null;
        HittableTarget near = null, away = null;
        Mission(() =>
        {
            weapon = HugeSnowballScene();
            near = Enemy(new Vector3(0, 51, -45)); // on the ball's path: it starts at (aim x, 53, -46)
            away = Enemy(new Vector3(20, 51, -45));
        });
        // The tutorial's mortar is this weapon, found by its type.
        WeaponParabolicExplosive mortar = (WeaponParabolicExplosive)AbstractWeapon.GetInstance(AbstractWeapon.EWeapon.E_MORTAR);
        Assert.Same(weapon, mortar);
        var events = new List<string>();
        mortar.longPressLoaded += () => events.Add("loaded");
        mortar.longPressShoot += shot => events.Add("shoot " + shot);
        mortar.longPressCanceled += () => events.Add("canceled");
        mortar.longPressHit += () => events.Add("hit");
        int used = 0;
        weapon.Magazine.bulletHasBeenUsed += () => used++;
        HugeSnowballProjectile ball = weapon.GetComponentInChildren<HugeSnowballProjectile>(true);

        Press(OnScreen(Slope(0, -20)), 0.8f); // 0.3 s to become a long press, then half the 1 s load
        Assert.True(ball.gameObject.activeSelf);
        Assert.InRange(ball.transform.localScale.x, 0.3f, 0.7f);
        Assert.Equal(0f, ball.transform.position.x, 1);
        EngineHost.RunSeconds(0.6f);
        Assert.InRange(ball.transform.localScale.x, 0.95f, 1f);
        Assert.Equal(new[] { "loaded" }, events);
        Release();
        Assert.Equal(1, used);
        EngineHost.RunSeconds(2f);
        Assert.Equal(new[] { "loaded", "shoot True", "hit" }, events);
        Assert.Equal(10, Lost(near));
        Assert.Equal(0, Lost(away));
        Assert.False(ball.gameObject.activeSelf);

        // Released while loading: the ball goes away and stops growing, nothing is spent.
        events.Clear();
        Press(OnScreen(Slope(0, -20)), 0.6f);
        Release();
        float scale = ball.transform.localScale.x;
        EngineHost.RunSeconds(0.5f);
        Assert.False(ball.gameObject.activeSelf);
        Assert.Equal(scale, ball.transform.localScale.x);
        // Leaving the ground cancels.
        Press(OnScreen(Slope(0, -20)), 1.5f);
        EngineHost.SetMousePosition(new Vector3(0, 719, 0)); // off the field
        EngineHost.Step();
        Release();
        Assert.Equal(new[] { "canceled", "loaded", "canceled" }, events);
        Assert.False(ball.gameObject.activeSelf);
        Assert.Equal(1, used);
        Assert.Empty(EngineHost.Exceptions);
    }

    static FreezingWind FreezingWindScene()
    {
        GameObject wind = EngineHost.BuildPrefab("Wind", g =>
        {
            g.AddComponent<SimpleProjectile>();
            Child(g, "Detector").AddComponent<ContinuousTriggerAreaDetection>().GetComponent<SphereCollider>().radius = 5;
        });
        FreezingWind weapon = new GameObject("FreezingWind").AddComponent<FreezingWind>();
        Set(weapon, "_windProjectilePrefab", wind.GetComponent<SimpleProjectile>());
        Set(weapon, "_shotFxPool", PoolOf(Fx("WindShot")));
        Set(weapon, "_groundHitPool", PoolOf(Fx("WindGround")));
        return weapon;
    }

    [Fact]
    public void FreezingWind_SidewaysSwipeCrossesTheField_ShortSlowOrSteepSwipesDoNothing()
    {
        FreezingWind weapon = null;
        HittableTarget onLine = null, away = null;
        Mission(() =>
        {
            weapon = FreezingWindScene();
            onLine = Enemy(Slope(-25, -18) + Vector3.up); // the gust runs at the swipe's z + 2, from x -32 to 32
            away = Enemy(Slope(0, -36) + Vector3.up);
        });
        int used = 0;
        weapon.Magazine.bulletHasBeenUsed += () => used++;

        Swipe(OnScreen(Slope(10, -20)), OnScreen(Slope(-10, -22)), 3);
        Assert.Equal(1, used);
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(10, Lost(onLine));
        Assert.Equal(0, Lost(away));

        Swipe(OnScreen(Slope(-3, -20)), OnScreen(Slope(3, -21)), 3); // 6 units: too short
        Swipe(OnScreen(Slope(-10, -20)), OnScreen(Slope(10, -22)), 40); // 1.3 s: too slow
        Swipe(OnScreen(Slope(-6, -14)), OnScreen(Slope(6, -26)), 3); // as much down as across
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(1, used);
        Assert.Equal(10, Lost(onLine));
        Assert.Empty(EngineHost.Exceptions);
    }

    static StalactiteRain StalactiteRainScene(float blastRadius)
    {
        StalactiteRain weapon = new GameObject("StalactiteRain").AddComponent<StalactiteRain>();
        Set(weapon, "_bulletPool", PoolOf(EngineHost.BuildPrefab("Stalactite", g => g.AddComponent<SimpleProjectile>())));
        Set(weapon, "_explosionDetectionPool", PoolOf(EngineHost.BuildPrefab("Explosion", g => g.AddComponent<TriggersAreaDetection>())));
        Set(weapon, "_groundHitPool", PoolOf(Fx("GroundHit", 0.5f)));
        Set(weapon, "_shotFxPool", PoolOf(Fx("RainShot")));
        Set(weapon, "_explosionDetectionRadius", blastRadius);
        return weapon;
    }

    [Fact]
    public void StalactiteRain_DownwardSwipeSpendsOneShellForABurstEachHittingWhereItLands()
    {
        StalactiteRain weapon = null;
        HittableTarget left = null, right = null;
        Mission(() =>
        {
            weapon = StalactiteRainScene(200f); // every landing point reaches an enemy
            left = Enemy(Slope(-16, -24) + Vector3.up, 1000);
            right = Enemy(Slope(16, -24) + Vector3.up, 1000);
        });
        int used = 0;
        weapon.Magazine.bulletHasBeenUsed += () => used++;
        var landings = new List<Vector3>();
        foreach (SimpleProjectile s in weapon.GetComponentsInChildren<SimpleProjectile>(true))
            s.gameObject.AddComponent<LandingRecorder>().landings = landings;

        Swipe(new Vector3(600, 500, 0), new Vector3(620, 300, 0), 3);
        Assert.Equal(1, used);
        EngineHost.RunSeconds(3f);
        Assert.Equal(10, landings.Count);
        Assert.All(landings, p => { Assert.InRange(p.x, -32f, 32f); Assert.InRange(p.z, -48f, 0f); Assert.Equal(6 - p.z, p.y, 3); });
        int toLeft = landings.Count(p => (p - left.transform.position).sqrMagnitude < (p - right.transform.position).sqrMagnitude);
        Assert.Equal(10 * toLeft, Lost(left)); // each one hits the enemy nearest to where it landed
        Assert.Equal(10 * (10 - toLeft), Lost(right));

        // Sideways, short or upward swipes do nothing.
        Swipe(new Vector3(500, 500, 0), new Vector3(700, 450, 0), 3);
        Swipe(new Vector3(600, 500, 0), new Vector3(600, 480, 0), 3);
        Swipe(new Vector3(600, 300, 0), new Vector3(600, 500, 0), 3);
        EngineHost.RunSeconds(1f);
        Assert.Equal(1, used);
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>Records where a pooled stalactite stood when it went back to its pool.</summary>
    public class LandingRecorder : MonoBehaviour
    {
        public List<Vector3> landings;
        void OnDisable() { landings.Add(transform.position); }
    }

    /// <summary>Sneeze and Triangle with their waves, effects and detectors at the wave's start, and the yeti.</summary>
    static void SuperPowersScene(Action<Sneeze, Triangle> configure)
    {
        Vector3 start = new Vector3(17, 36, -67);
        GameObject yeti = new GameObject("Yeti");
        yeti.AddComponent<Animation>();
        GameObject prop = Child(yeti, "TriangleProp");
        YetiAnimator animator = yeti.AddComponent<YetiAnimator>();
        Set(animator, "_triangleAnimation", prop.AddComponent<Animation>());
        Set(animator, "_idleAnimationNames", new List<string> { "Idle01" });

        Sneeze sneeze = Weapon<Sneeze>(start);
        Set(sneeze, "_sneezePrefab", Wave<SneezeWave>("SneezeWave"));
        Set(sneeze, "_sneezeAnimationPrefab", Fx("SneezeFx"));
        Triangle triangle = Weapon<Triangle>(start);
        Set(triangle, "_wavePrefab", Wave<TriangleSoundWave>("TriangleWave"));
        Set(triangle, "_triangleAnimationPrefab", Fx("TriangleFx"));
        configure(sneeze, triangle);
    }

    static T Weapon<T>(Vector3 detectorAt) where T : AbstractWeapon
    {
        T weapon = new GameObject(typeof(T).Name).AddComponent<T>();
        GameObject detector = Child(weapon.gameObject, "Detector");
        detector.transform.position = detectorAt;
        detector.AddComponent<ContinuousTriggerAreaDetection>();
        return weapon;
    }

    static GameObject Wave<T>(string name) where T : MonoBehaviour
    {
        return EngineHost.BuildPrefab(name, g =>
        {
            GameObject sphere = Child(g, "Sphere");
            sphere.AddComponent<MeshRenderer>();
            Set(g.AddComponent<T>(), "_sphere", sphere);
        });
    }

    [Fact]
    public void SneezeAndTriangle_ButtonPlaysTheYetiThenTheWaveGrowsAndHitsByItsPercentage()
    {
        Sneeze sneeze = null;
        Triangle triangle = null;
        HittableTarget near = null, beyond20 = null;
        Mission(() =>
        {
            SuperPowersScene((s, t) => { sneeze = s; triangle = t; });
            Set(sneeze, "_radiusDetectionIncrease", 10f);
            Set(triangle, "_radiusDetectionIncrease", 10f);
            Set(triangle, "_percentCharacterHit", 0f);
            near = Enemy(new Vector3(17, 36, -58));
            beyond20 = Enemy(new Vector3(17, 36, -42));
        });
        Animation yeti = GameObject.Find("Yeti").GetComponent<Animation>();
        Assert.Contains("sneeze", EngineHost.LastGUIButtons);

        EngineHost.PressGUIButton("sneeze");
        EngineHost.Step();
        Assert.True(yeti.IsPlaying("Sneeze"));
        Assert.True(Logged("cutscene Sneeze"));
        Assert.Equal(0f, SpeedProperties.SpeedRatioFromSuperPowerAnimation); // the enemies stop while the yeti sneezes
        EngineHost.RunSeconds(6.3f);
        Assert.Equal(5, sneeze.Magazine.magazineProperties.currentNbShells);
        EngineHost.RunSeconds(0.3f); // 6.5 s after the button
        Assert.Equal(4, sneeze.Magazine.magazineProperties.currentNbShells);
        Assert.Equal(1f, SpeedProperties.SpeedRatioFromSuperPowerAnimation);
        EngineHost.RunSeconds(0.3f);
        Assert.Equal(0, Lost(near)); // 9 away: not reached yet
        EngineHost.RunSeconds(2f);
        Assert.Equal(10, Lost(near));
        Assert.Equal(0, Lost(beyond20)); // the wave stops at radius 20
        Assert.False(sneeze.GetComponentInChildren<SneezeWave>(true).gameObject.activeSelf);

        EngineHost.PressGUIButton("triangle");
        EngineHost.Step();
        Assert.True(yeti.IsPlaying("Triangle"));
        Assert.True(GameObject.Find("TriangleProp").activeSelf);
        Assert.True(Logged("cutscene TriangleCam"));
        EngineHost.RunSeconds(4.5f);
        Assert.Equal(4, triangle.Magazine.magazineProperties.currentNbShells);
        EngineHost.RunSeconds(3.5f);
        Assert.Equal(10, Lost(near)); // reached, but its percentage is 0
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void Magazines_CooldownReloadOneByOneHudEventsCrateRefill_TimeMagazineReloadsInProportion()
    {
        Snowball snowball = null;
        Mission(() => snowball = SnowballScene());
        AbstractMagazine magazine = snowball.Magazine;
        int used = 0;
        var progress = new List<float>();
        magazine.bulletHasBeenUsed += () => used++;
        magazine.cooldownProgress += progress.Add;

        Tap(Slope(0, -20));
        Tap(Slope(0, -20)); // 0.07 s later: still in the 0.2 s cooldown
        Assert.Equal(1, used);
        EngineHost.RunSeconds(0.2f);
        Tap(Slope(0, -20));
        Assert.Equal(2, used);
        Assert.Equal(3, magazine.magazineProperties.currentNbShells);
        progress.Clear();
        EngineHost.RunSeconds(1.5f); // 2 s after the first shot
        Assert.Equal(3, magazine.magazineProperties.currentNbShells);
        Assert.True(progress.Last() > 0.85f && progress.SequenceEqual(progress.OrderBy(r => r)));
        EngineHost.RunSeconds(0.2f);
        Assert.Equal(4, magazine.magazineProperties.currentNbShells); // one by one
        EngineHost.RunSeconds(2f);
        Assert.Equal(5, magazine.magazineProperties.currentNbShells);
        Assert.Equal(0f, progress.Last()); // full: the loop has stopped

        Tap(Slope(0, -20));
        Crate crate = new GameObject("Crate").AddComponent<Crate>();
        crate.patterns = new[] { new CratePattern(CratePattern.ERewardType.REWARD_TYPE_AMMO, 1) };
        EngineHost.RunSeconds(0.9f);
        Assert.Equal(4, magazine.magazineProperties.currentNbShells);
        EngineHost.RunSeconds(0.2f); // landed: the magazine is refilled before its reload
        Assert.Equal(5, magazine.magazineProperties.currentNbShells);
        Assert.False(Mag(snowball).IsInMagazineCooldown());
        Assert.Equal(0f, progress.Last());

        // The time magazine: fire at will, then one reload as long as the share missing.
        TimeMagazineController time = new TimeMagazineController();
        time.magazineProperties.maxShells = 10;
        time.Start();
        var timeProgress = new List<float>();
        time.cooldownProgress += timeProgress.Add;
        for (int i = 0; i < 4; i++) Assert.True(time.UseABullet());
        time.Reload(); // 4 of 10 missing: 0.8 s of the 2 s
        Assert.False(time.CanShoot());
        Assert.False(time.UseABullet());
        for (int i = 0; i < 23; i++) { EngineHost.Step(); time.Update(); }
        Assert.Equal(6, time.magazineProperties.currentNbShells);
        Assert.InRange(timeProgress.First(), 0.6f, 0.62f);
        for (int i = 0; i < 2; i++) { EngineHost.Step(); time.Update(); }
        Assert.Equal(10, time.magazineProperties.currentNbShells);
        Assert.True(time.CanShoot());
        Assert.Equal(1, timeProgress.Count(r => r == 1f));
        // Emptied, it reloads by itself, the whole 2 s; each reload ends once (TimeMagazineController.cs:74).
        for (int i = 0; i < 10; i++) time.UseABullet();
        Assert.True(time.Reloading());
        for (int i = 0; i < 61; i++) { EngineHost.Step(); time.Update(); }
        Assert.Equal(10, time.magazineProperties.currentNbShells);
        Assert.Equal(2, timeProgress.Count(r => r == 1f));
        Assert.Empty(EngineHost.Exceptions);
    }

    // ---- Rules and branches ----

    [Fact]
    public void Pause_FreezesShotsReloadAndTheRollingBall_AndDropsALongPress()
    {
        Snowball snowball = null;
        HugeSnowball huge = null;
        HittableTarget a = null, onPath = null;
        Mission(() =>
        {
            snowball = SnowballScene();
            huge = HugeSnowballScene();
            a = Enemy(Slope(0, -20) + Vector3.up);
            onPath = Enemy(new Vector3(10, 51, -45));
        });
        var events = new List<string>();
        huge.longPressCanceled += () => events.Add("canceled");
        huge.longPressHit += () => events.Add("hit");

        Tap(a.transform.position);
        InGameScene.Pause();
        EngineHost.RunSeconds(2.5f);
        Assert.Equal(0, Lost(a));
        Assert.Equal(4, snowball.Magazine.magazineProperties.currentNbShells); // no reload while paused
        InGameScene.Resume();
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(20, Lost(a));

        Press(OnScreen(Slope(10, -20)), 1.5f);
        Release();
        EngineHost.RunSeconds(0.3f);
        InGameScene.Paused = true;
        EngineHost.RunSeconds(3f);
        Assert.Empty(events); // the roll waits
        InGameScene.Paused = false;
        EngineHost.RunSeconds(2f);
        Assert.Equal(new[] { "hit" }, events);
        Assert.Equal(10, Lost(onPath));

        Press(OnScreen(Slope(10, -20)), 0.6f);
        InGameScene.Pause();
        EngineHost.Step();
        Assert.Equal(new[] { "hit", "canceled" }, events);
        Assert.False(huge.GetComponentInChildren<HugeSnowballProjectile>(true).gameObject.activeSelf);
        Release();
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void LongPressRefusedWhileRollingOrEmpty_WeaponsLetGoOfInputsAndCratesOnSceneExit()
    {
        Snowball snowball = null;
        HugeSnowball huge = null;
        Mission(() => { snowball = SnowballScene(); huge = HugeSnowballScene(); });
        HugeSnowballProjectile ball = huge.GetComponentInChildren<HugeSnowballProjectile>(true);
        int loads = 0;
        huge.longPressLoaded += () => loads++;

        Press(OnScreen(Slope(0, -20)), 1.5f);
        Release();
        Press(OnScreen(Slope(0, -20)), 1.5f); // while the ball rolls: refused, and it is not the magazine's fault
        Assert.Equal(1, loads);
        Assert.Equal(0, NoAmmoShown());
        Release();
        EngineHost.RunSeconds(2f);
        huge.Magazine.magazineProperties.currentNbShells = 0;
        Press(OnScreen(Slope(0, -20)), 0.5f);
        Assert.Equal(1, NoAmmoShown());
        Assert.False(ball.gameObject.activeSelf);
        Release();

        InGameScene.ExitInGameScene();
        Tap(Slope(0, -20));
        Assert.Equal(5, snowball.Magazine.magazineProperties.currentNbShells);
        snowball.Magazine.magazineProperties.currentNbShells = 2;
        new GameObject("Crate").AddComponent<Crate>().patterns = new[] { new CratePattern() };
        EngineHost.RunSeconds(1.1f);
        Assert.Equal(2, snowball.Magazine.magazineProperties.currentNbShells); // the old mission's magazines take nothing
        Assert.Empty(EngineHost.Exceptions);
    }

    // ---- Slips mended this session ----

    [Fact]
    public void MendedSlips_EmptySuperPowerTriesOnce_StraightSwipesFire_VolumeAndYetiReplay()
    {
        Sneeze sneeze = null;
        Triangle triangle = null;
        FreezingWind wind = null;
        StalactiteRain rain = null;
        Mission(() =>
        {
            SuperPowersScene((s, t) => { sneeze = s; triangle = t; });
            foreach (AbstractWeapon w in new AbstractWeapon[] { sneeze, triangle })
            {
                Set(w, "_waitBeforeBegin", 0.5f);
                Set(w, "_radiusDetectionIncrease", 20f);
                Mag(w).magazineProperties.maxShells = 1;
                Set(Mag(w), "reloadTime", 3f);
            }
            wind = FreezingWindScene();
            rain = StalactiteRainScene(1f);
        });

        // Sneeze.cs:87-88, Triangle.cs:93-97: an empty magazine shows no-ammo once and the wave does not fire by itself later.
        EngineHost.PressGUIButton("sneeze");
        EngineHost.Step();
        EngineHost.PressGUIButton("triangle");
        EngineHost.Step();
        EngineHost.RunSeconds(2f); // both waves fired and gone; their shells come back 3 s after the shot
        EngineHost.PressGUIButton("sneeze");
        EngineHost.Step();
        EngineHost.PressGUIButton("triangle");
        EngineHost.Step();
        EngineHost.RunSeconds(0.5f + 0.3f);
        Assert.Equal(2, NoAmmoShown());
        EngineHost.RunSeconds(0.8f); // the shells are back
        Assert.Equal(1, sneeze.Magazine.magazineProperties.currentNbShells);
        Assert.Equal(1, triangle.Magazine.magazineProperties.currentNbShells);

        // FreezingWind.cs:159-166, StalactiteRain.cs:222-231: a perfectly straight swipe fires.
        int used = 0;
        wind.Magazine.bulletHasBeenUsed += () => used++;
        rain.Magazine.bulletHasBeenUsed += () => used += 10;
        Vector3 from = new Vector3(440, 200, 0), to = new Vector3(840, 200, 0); // mirror points: the same height on the slope
        InGameCursor.Instance.SetScreenPosition(from);
        float y = InGameCursor.Instance.PositionOnClosestGround.y;
        InGameCursor.Instance.SetScreenPosition(to);
        Assert.Equal(y, InGameCursor.Instance.PositionOnClosestGround.y);
        Swipe(from, to, 3);
        Assert.Equal(1, used);
        Swipe(new Vector3(640, 500, 0), new Vector3(640, 300, 0), 3);
        Assert.Equal(11, used);

        // AudioManager.cs:172-177: a new volume reaches the sounds already playing.
        AudioManager audio = new GameObject("Audio").AddComponent<AudioManager>();
        Set(audio, "audioSourcePool", PoolOf(EngineHost.BuildPrefab("Source", g => g.AddComponent<AudioSource>()), 2));
        Set(audio, "_audioConfig", new List<AudioConfiguration>());
        EngineHost.Step();
        AudioSource loop = audio.PlaySoundAtPos(new AudioClip(), Vector3.zero, true);
        AudioManager.SetVolume(0f);
        Assert.Equal(0f, loop.volume);

        // YetiAnimator.cs:101-105: a special clip started while an idle waits to replay itself is played once.
        Animation yeti = GameObject.Find("Yeti").GetComponent<Animation>();
        Assert.True(EngineHost.RunUntil(() => yeti["Idle01"].time > 0.75f, 60)); // the same idle picked again: it waits for the end
        YetiAnimator.Instance.PlaySpecificAnimation(YetiAnimator.EYetiAnimation.FLAG);
        EngineHost.RunSeconds(1.2f);
        Assert.False(yeti.IsPlaying("Flag"));
        Assert.True(yeti.IsPlaying("Idle01"));
        Assert.Empty(EngineHost.Exceptions);
    }
}
