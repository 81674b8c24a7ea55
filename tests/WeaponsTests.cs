using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The weapons (issue 8) fired through their own code on the Player's mission scene: WaveManager
/// creates the equipped ones from the scene's weapon prefabs, the in-game input controller reads
/// the mouse, the cursor casts the camera's ray into the slope (y = 6 - z, where the weapons aim),
/// NoShootFeedback shows the no-ammo effects.
/// </summary>
public class WeaponsTests : GameTestBase
{
    public WeaponsTests() { EngineHost.DefaultAnimationClipLength = 1f; }

    // ---- The scene ----

    /// <summary>
    /// Map_02b with these weapons equipped, played from the yeti's menu; no enemy comes (one empty
    /// wave, the next on a timer that never ends): the tests place their own targets.
    /// </summary>
    static void Mission(params AbstractWeapon.EWeapon[] weapons)
    {
        foreach (AbstractWeapon.EWeapon w in weapons) MissionVariables.SetCurrentEquippedWeapon(AbstractWeapon.GetWeaponTypeByWeapon(w), w);
        LoadingSceneManager.StartLoadingLevel("Map_02b");
        Assert.True(EngineHost.RunUntil(() => WaveManager.Instance != null, 5));
        EngineHost.Step();
        Set(WaveManager.Instance, "_waves", new List<Wave> { new Wave { nextWaveCondition = Wave.ENextWaveCondition.E_NEXT_WAVE_CONDITION_TIMER, nextWaveDelay = float.MaxValue }, new Wave() });
        Click("UIRoot/MainMenuYetiScreen/Button_Launch");
        Assert.True(EngineHost.RunUntil(() => WaveManager.Instance.SceneIsReady, 100));
    }

    static T Weapon<T>() where T : AbstractWeapon { return UnityEngine.Object.FindObjectOfType<T>(); }

    static HittableTarget Enemy(Vector3 at, int hitPoints = 100)
    {
        GameObject go = new GameObject("Enemy");
        go.SetActive(false);
        go.transform.position = at;
        go.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
        HittableTarget enemy = go.AddComponent<HittableTarget>();
        enemy.hitPointProperties = new HittableProperties { maxHitPoint = hitPoints };
        go.SetActive(true);
        return enemy;
    }

    static Vector3 Slope(float x, float z) { return new Vector3(x, 6 - z, z); }
    static int Lost(Hittable h) { return h.hitPointProperties.maxHitPoint - h.hitPointProperties.hitPoint; }
    static int NoAmmoShown() { return GameObject.Find("NoShootFeedback").GetComponentsInChildren<SimpleFx>().Count(fx => fx.Playing); }
    static int Shells(AbstractWeapon w) { return w.Magazine.magazineProperties.currentNbShells; }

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

    static void PressGUI(string button) { EngineHost.PressGUIButton(button); EngineHost.Step(); }

    // ---- Jobs ----

    [Fact]
    public void Snowball_TapOnAnEnemyOrTheGroundFiresAndExplodes_EmptyMagazineShowsNoAmmo()
    {
        Mission(AbstractWeapon.EWeapon.E_SIMPLERIFLE);
        Snowball snowball = Weapon<Snowball>();
        HittableTarget a = Enemy(Slope(0, -20) + Vector3.up), b = Enemy(Slope(3, -20) + Vector3.up);
        var causes = new List<Snowball.ENoShootCause>();
        snowball.tapShoot += causes.Add;

        Tap(a.transform.position);
        Assert.Equal(4, Shells(snowball));
        SimpleProjectile flying = snowball.GetComponentsInChildren<SimpleProjectile>().Single();
        Assert.True(flying.transform.position.y > a.transform.position.y + 5); // dropping from above the screen
        Assert.Equal(0, Lost(a));
        Assert.True(EngineHost.RunUntil(() => Lost(a) > 0, 30));
        EngineHost.RunFrames(3);
        Assert.Equal(40, Lost(a)); // the direct hit, then the explosion's nearest
        Assert.Equal(0, Lost(b)); // in the blast, but only the nearest one is hit

        // On the ground 2.5 from a the tap aims at a; 6 from it the explosion reaches nobody.
        EngineHost.RunSeconds(0.3f);
        Tap(Slope(-2.5f, -20));
        EngineHost.RunSeconds(0.3f);
        Tap(Slope(-6, -20));
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(80, Lost(a));
        Assert.Equal(0, Lost(b));

        snowball.Magazine.magazineProperties.currentNbShells = 0;
        EngineHost.RunSeconds(0.3f);
        Tap(a.transform.position);
        Assert.Equal(1, NoAmmoShown());
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(80, Lost(a));
        Assert.Equal(new[] { Snowball.ENoShootCause.E_NONE, Snowball.ENoShootCause.E_NONE, Snowball.ENoShootCause.E_NONE, Snowball.ENoShootCause.E_NO_AMMO }, causes);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void HugeSnowball_LongPressLoadsReleaseRolls_EarlyReleaseOrCancelSpendsNothing()
    {
        Mission(AbstractWeapon.EWeapon.E_MORTAR);
        HugeSnowball weapon = Weapon<HugeSnowball>();
        HittableTarget near = Enemy(Slope(0, -20) + Vector3.up), away = Enemy(Slope(45, -20) + Vector3.up);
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
        Assert.Equal(20, Lost(near));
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

    [Fact]
    public void FreezingWind_SidewaysSwipeCrossesTheField_ShortSlowOrSteepSwipesDoNothing()
    {
        Mission(AbstractWeapon.EWeapon.E_FLAMETHROWER);
        FreezingWind weapon = Weapon<FreezingWind>();
        HittableTarget onLine = Enemy(Slope(-25, -18) + Vector3.up), away = Enemy(Slope(0, -36) + Vector3.up); // the gust runs at the swipe's z + 2, from x -32 to 32
        int used = 0;
        weapon.Magazine.bulletHasBeenUsed += () => used++;

        Swipe(OnScreen(Slope(10, -20)), OnScreen(Slope(-10, -22)), 3);
        Assert.Equal(1, used);
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(20, Lost(onLine));
        Assert.Equal(0, Lost(away));

        Swipe(OnScreen(Slope(-3, -20)), OnScreen(Slope(3, -21)), 3); // 6 units: too short
        Swipe(OnScreen(Slope(-10, -20)), OnScreen(Slope(10, -22)), 40); // 1.3 s: too slow
        Swipe(OnScreen(Slope(-6, -14)), OnScreen(Slope(6, -26)), 3); // as much down as across
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(1, used);
        Assert.Equal(20, Lost(onLine));
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>Records where a pooled stalactite stood when it went back to its pool.</summary>
    public class LandingRecorder : MonoBehaviour
    {
        public List<Vector3> landings;
        void OnDisable() { landings.Add(transform.position); }
    }

    [Fact]
    public void StalactiteRain_DownwardSwipeSpendsOneShellForABurstEachHittingWhereItLands()
    {
        Mission(AbstractWeapon.EWeapon.E_BOMBTRAIL);
        StalactiteRain weapon = Weapon<StalactiteRain>();
        int used = 0;
        weapon.Magazine.bulletHasBeenUsed += () => used++;
        var landings = new List<Vector3>();
        foreach (SimpleProjectile s in weapon.GetComponentsInChildren<SimpleProjectile>(true))
            s.gameObject.AddComponent<LandingRecorder>().landings = landings;
        foreach (TriggersAreaDetection blast in weapon.GetComponentsInChildren<TriggersAreaDetection>(true))
            blast.GetComponent<SphereCollider>().radius = 200f; // every landing point reaches an enemy
        HittableTarget left = Enemy(Slope(-16, -24) + Vector3.up, 1000), right = Enemy(Slope(16, -24) + Vector3.up, 1000);

        Swipe(new Vector3(600, 500, 0), new Vector3(620, 300, 0), 3);
        Assert.Equal(1, used);
        EngineHost.RunSeconds(3f);
        Assert.Equal(10, landings.Count);
        Assert.All(landings, p => { Assert.InRange(p.x, -32f, 32f); Assert.InRange(p.z, -48f, 0f); Assert.Equal(6 - p.z, p.y, 3); });
        int toLeft = landings.Count(p => (p - left.transform.position).sqrMagnitude < (p - right.transform.position).sqrMagnitude);
        Assert.Equal(20 * toLeft, Lost(left)); // each one hits the enemy nearest to where it landed
        Assert.Equal(20 * (10 - toLeft), Lost(right));

        // Sideways, short or upward swipes do nothing.
        Swipe(new Vector3(500, 500, 0), new Vector3(700, 450, 0), 3);
        Swipe(new Vector3(600, 500, 0), new Vector3(600, 480, 0), 3);
        Swipe(new Vector3(600, 300, 0), new Vector3(600, 500, 0), 3);
        EngineHost.RunSeconds(1f);
        Assert.Equal(1, used);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void SneezeAndTriangle_ButtonPlaysTheYetiThenTheWaveGrowsAndHitsByItsPercentage()
    {
        Mission(AbstractWeapon.EWeapon.E_MACHINEGUN, AbstractWeapon.EWeapon.E_NAPALM);
        Sneeze sneeze = Weapon<Sneeze>();
        Triangle triangle = Weapon<Triangle>();
        HittableTarget near = Enemy(new Vector3(0, 48, -35)), beyond = Enemy(new Vector3(0, 48, -9));
        Animation yeti = GameObject.Find("Yeti").GetComponent<Animation>();
        Assert.Contains("sneeze", EngineHost.LastGUIButtons);

        PressGUI("sneeze");
        Assert.True(yeti.IsPlaying("Sneeze"));
        Assert.True(Logged("cutscene Sneeze"));
        Assert.Equal(0f, SpeedProperties.SpeedRatioFromSuperPowerAnimation); // the enemies stop while the yeti sneezes
        EngineHost.RunSeconds(6.3f);
        Assert.Equal(5, Shells(sneeze));
        EngineHost.RunSeconds(0.3f); // 6.5 s after the button
        Assert.Equal(4, Shells(sneeze));
        Assert.Equal(1f, SpeedProperties.SpeedRatioFromSuperPowerAnimation);
        Assert.Equal(0, Lost(near)); // 9 away: not reached yet
        EngineHost.RunSeconds(3f);
        Assert.Equal(20, Lost(near));
        Assert.Equal(0, Lost(beyond)); // the wave stops at radius 30
        Assert.False(sneeze.GetComponentInChildren<SneezeWave>(true).gameObject.activeSelf);

        Set(triangle, "_percentCharacterHit", 0f);
        PressGUI("triangle");
        Assert.True(yeti.IsPlaying("Triangle"));
        Assert.True(GameObject.Find("Yeti/TriangleProp").activeSelf);
        Assert.True(Logged("cutscene TriangleCam"));
        EngineHost.RunSeconds(4.5f);
        Assert.Equal(4, Shells(triangle));
        EngineHost.RunSeconds(3.5f);
        Assert.Equal(20, Lost(near)); // reached, but its percentage is 0
        Set(triangle, "_percentCharacterHit", 100f);
        PressGUI("triangle");
        EngineHost.RunSeconds(8f);
        Assert.Equal(40, Lost(near)); // Triangle.cs:202: its detector grows with the wave
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void Magazines_CooldownReloadOneByOneHudEventsCrateRefillUntilSceneExit_TimeMagazineReloadsInProportion()
    {
        Mission(AbstractWeapon.EWeapon.E_SIMPLERIFLE);
        Snowball snowball = Weapon<Snowball>();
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
        Assert.Equal(3, Shells(snowball));
        progress.Clear();
        EngineHost.RunSeconds(1.5f); // 2 s after the first shot
        Assert.Equal(3, Shells(snowball));
        Assert.True(progress.Last() > 0.85f && progress.SequenceEqual(progress.OrderBy(r => r)));
        EngineHost.RunSeconds(0.2f);
        Assert.Equal(4, Shells(snowball)); // one by one
        EngineHost.RunSeconds(2f);
        Assert.Equal(5, Shells(snowball));
        Assert.Equal(0f, progress.Last()); // full: the loop has stopped
        ((SimpleMagazineController)magazine).Reload(); // full: nothing to reload
        EngineHost.RunSeconds(2.1f);
        Assert.Equal(5, Shells(snowball));

        Tap(Slope(0, -20));
        snowball.Magazine.magazineProperties.currentNbShells = 1;
        AirSupportManager.Instance.LaunchAirSupport(AirSupportManager.EDropType.E_DROP_TYPE_CRATE_AMMO);
        EngineHost.RunSeconds(0.9f);
        Assert.Equal(1, Shells(snowball));
        Assert.True(EngineHost.RunUntil(() => Shells(snowball) == 5, 60)); // landed: the magazine is refilled before its reload
        Assert.False(((SimpleMagazineController)magazine).IsInMagazineCooldown());
        Assert.Equal(0f, progress.Last());

        // Once the scene is left the weapons let go of the input and the crates.
        InGameScene.ExitInGameScene();
        Tap(Slope(0, -20));
        Assert.Equal(5, Shells(snowball));
        snowball.Magazine.magazineProperties.currentNbShells = 2;
        new GameObject("Crate").AddComponent<Crate>().patterns = new[] { new CratePattern() };
        EngineHost.RunSeconds(1.1f);
        Assert.Equal(2, Shells(snowball));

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
    public void Pause_FreezesShotsReloadAndTheRollingBall_AndDropsALongPress_LongPressRefusedWhileRollingOrEmpty()
    {
        Mission(AbstractWeapon.EWeapon.E_SIMPLERIFLE, AbstractWeapon.EWeapon.E_MORTAR);
        Snowball snowball = Weapon<Snowball>();
        HugeSnowball huge = Weapon<HugeSnowball>();
        HittableTarget a = Enemy(Slope(-20, -30) + Vector3.up), onPath = Enemy(Slope(10, -20) + Vector3.up);
        var events = new List<string>();
        huge.longPressLoaded += () => events.Add("loaded");
        huge.longPressCanceled += () => events.Add("canceled");
        huge.longPressHit += () => events.Add("hit");

        Tap(a.transform.position);
        InGameScene.Pause();
        EngineHost.RunSeconds(2.5f);
        Assert.Equal(0, Lost(a));
        Assert.Equal(4, Shells(snowball)); // no reload while paused
        InGameScene.Resume();
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(40, Lost(a));

        Press(OnScreen(Slope(10, -20)), 1.5f);
        Release();
        Press(OnScreen(Slope(10, -20)), 0.5f); // while the ball rolls: refused, and it is not the magazine's fault
        Assert.Equal(0, NoAmmoShown());
        Release();
        InGameScene.Paused = true;
        EngineHost.RunSeconds(3f);
        Assert.Equal(new[] { "loaded" }, events); // the roll waits
        InGameScene.Paused = false;
        EngineHost.RunSeconds(2f);
        Assert.Equal(new[] { "loaded", "hit" }, events);
        Assert.Equal(20, Lost(onPath));

        huge.Magazine.magazineProperties.currentNbShells = 0;
        Press(OnScreen(Slope(0, -20)), 0);
        Assert.True(EngineHost.RunUntil(() => NoAmmoShown() == 1, 20));
        Assert.False(huge.GetComponentInChildren<HugeSnowballProjectile>(true).gameObject.activeSelf);
        Release();

        huge.Magazine.magazineProperties.currentNbShells = 1;
        Press(OnScreen(Slope(10, -20)), 0.6f);
        InGameScene.Pause();
        EngineHost.Step();
        Assert.Equal(new[] { "loaded", "hit", "canceled" }, events);
        Assert.False(huge.GetComponentInChildren<HugeSnowballProjectile>(true).gameObject.activeSelf);
        Release();
        Assert.Empty(EngineHost.Exceptions);
    }

    // ---- Slips mended this session ----

    [Fact]
    public void MendedSlips_EmptySuperPowerTriesOnce_YetiReplay()
    {
        Mission(AbstractWeapon.EWeapon.E_MACHINEGUN, AbstractWeapon.EWeapon.E_NAPALM);
        Sneeze sneeze = Weapon<Sneeze>();
        Triangle triangle = Weapon<Triangle>();
        foreach (AbstractWeapon w in new AbstractWeapon[] { sneeze, triangle })
        {
            Set(w, "_waitBeforeBegin", 0.5f);
            Set(w, "_radiusDetectionIncrease", 20f);
            w.Magazine.magazineProperties.maxShells = w.Magazine.magazineProperties.currentNbShells = 1;
            ((SimpleMagazineController)w.Magazine).ReloadTime = 3f;
            ((SimpleMagazineController)w.Magazine).ResetForUpgrade();
        }

        // Sneeze.cs:87-88, Triangle.cs:93-97: an empty magazine shows no-ammo once and the wave does not fire by itself later.
        PressGUI("sneeze");
        PressGUI("triangle");
        EngineHost.RunSeconds(2f); // both waves fired and gone; their shells come back 3 s after the shot
        PressGUI("sneeze");
        PressGUI("triangle");
        Assert.True(EngineHost.RunUntil(() => NoAmmoShown() == 2, 30));
        EngineHost.RunFrames(5);
        Assert.Equal(2, NoAmmoShown());
        EngineHost.RunSeconds(1.5f); // the shells are back
        Assert.Equal(1, Shells(sneeze));
        Assert.Equal(1, Shells(triangle));

        // YetiAnimator.cs:101-105: a special clip started while an idle waits to replay itself is played whole.
        YetiAnimator animator = YetiAnimator.Instance;
        Assert.True(EngineHost.RunUntil(() => (bool)typeof(YetiAnimator).GetField("_playingSameAnim", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(animator), 900));
        animator.PlaySpecificAnimation(YetiAnimator.EYetiAnimation.FLAG);
        Animation yeti = GameObject.Find("Yeti").GetComponent<Animation>();
        EngineHost.RunSeconds(2.2f);
        Assert.False(yeti.IsPlaying("Flag"));
        Assert.True(yeti.IsPlaying("Idle01") || yeti.IsPlaying("Idle02"));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void MendedSlips_StraightSwipesFire_VolumeReachesPlayingSounds()
    {
        // FreezingWind.cs:159-166, StalactiteRain.cs:222-231: a perfectly straight swipe fires.
        Mission(AbstractWeapon.EWeapon.E_FLAMETHROWER, AbstractWeapon.EWeapon.E_BOMBTRAIL);
        int used = 0;
        Weapon<FreezingWind>().Magazine.bulletHasBeenUsed += () => used++;
        Weapon<StalactiteRain>().Magazine.bulletHasBeenUsed += () => used += 10;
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
        Pool pool = new Pool();
        Set(pool, "_prefab", EngineHost.BuildPrefab("Source", g => g.AddComponent<AudioSource>()));
        Set(pool, "_size", 2);
        Set(audio, "audioSourcePool", pool);
        Set(audio, "_audioConfig", new List<AudioConfiguration>());
        EngineHost.Step();
        AudioSource loop = audio.PlaySoundAtPos(new AudioClip(), Vector3.zero, true);
        AudioManager.SetVolume(0f);
        Assert.Equal(0f, loop.volume);
        Assert.Empty(EngineHost.Exceptions);
    }
}
