/*
 * Models a magazine that refills one shell at a time. Each shot removes a shell, starts a short
 * shell cooldown and starts a looping reload timer; every time that timer ends it adds one shell,
 * until the magazine is full. Start must run before Update: it sets up both timers and subscribes
 * to ammo-crate rewards, which refill the magazine at once, and to scene exit, which unsubscribes.
 * Update advances both timers unless the game is paused and reports reload progress, or 0 when
 * idle.
 */
using System;
using Valbezo;
using UnityEngine;
using Random = System.Random;

[Serializable]
public class SimpleMagazineController : AbstractMagazine
{
    /// <summary>
    /// Tracks whether the subscriptions made in Start are still held, so OnDestroy unsubscribes
    /// only once.
    /// </summary>
    private bool                                _registeredOnExitScene;
    [SerializeField]
    private float reloadTime = 2.000f;           public float ReloadTime { get { return reloadTime; } set { reloadTime = value; } }
    [SerializeField]
    private float cooldownBetweenTwoShells = .2f; public float CooldownBetweenTwoShells { get { return cooldownBetweenTwoShells; } set { shellCooldown.TimerDuration = value; cooldownBetweenTwoShells = value; } }
    GameplayTimer shellCooldown = new GameplayTimer();
    GameplayLoopTimer magazineReloadCooldown = new GameplayLoopTimer();

    void OnDestroy()
    {
        if (_registeredOnExitScene)
        {
            Destroy();
        }
    }

    /// <summary>
    /// Recompute magazine reload time according to the new reloadTime, to apply an upgrade when the weapon is being used.
    /// </summary>
	public void ResetForUpgrade()
    {
        float timerRatio = magazineReloadCooldown.timerRatio;
        // Progress is kept as a ratio. Halfway through a 2 s reload, with reloadTime upgraded to 3
        // s, the timer resumes at 1.5 s of 3 s.
        magazineReloadCooldown.timerTime = timerRatio * reloadTime;
        magazineReloadCooldown.TimerDuration = reloadTime;
    }

    /// <summary>
    /// Recompute bullet use cooldown time according to the new cooldownBetweenTwoShells, to apply an upgrade when the weapon is being used.
    /// </summary>
    public void ResetShellForUpgrade()
    {
        float timerRatio = shellCooldown.timerRatio;
        shellCooldown.timerTime = timerRatio * cooldownBetweenTwoShells;
        shellCooldown.TimerDuration = cooldownBetweenTwoShells;
    }

    // Use this for initialization
    public void Start()
    {
        magazineReloadCooldown.TimerDuration = reloadTime;
        magazineReloadCooldown.Init();
        magazineReloadCooldown.timerEndedEvent += Tick;

        shellCooldown.TimerDuration = cooldownBetweenTwoShells;
        shellCooldown.Init();

        magazineProperties.Reload();
        Crate.RewardHasBeenEarnedEvent += RewardHasBeenEarned;
        InGameScene.StartExitInGameSceneEvent += Destroy;
        _registeredOnExitScene = true;
    }

    public void Destroy()
    {
        Crate.RewardHasBeenEarnedEvent -= RewardHasBeenEarned;
        InGameScene.StartExitInGameSceneEvent -= Destroy;
        _registeredOnExitScene = false;
    }

    public void Tick()
    {     
        // With maxShells 5, the tick at 4 shells fills the magazine and stops the loop; earlier
        // ticks let it keep running.
        magazineProperties.currentNbShells++;
        if(magazineProperties.currentNbShells == magazineProperties.maxShells)
        {
            magazineReloadCooldown.Stop();
        }
    }

    void RewardHasBeenEarned(Crate sender, CratePattern.ERewardType eRewardType, int amount)
    {
        if (eRewardType == CratePattern.ERewardType.REWARD_TYPE_AMMO)
        {
            magazineReloadCooldown.Stop();
            magazineProperties.Reload();
        }
    }

    public void Update()
    {
        // Returning before the timers update freezes both cooldowns while the game is paused.
        if(InGameScene.Paused)
        {
            return;
        }
        shellCooldown.Update();
        magazineReloadCooldown.Update();
        if(magazineReloadCooldown.inTimer)
        {
            CooldownProgressEvent(magazineReloadCooldown.timerRatio);
        }
        else
        {
            CooldownProgressEvent(0);
        }
    }

    /// <summary>
    /// Advances only the shell cooldown, leaving reload progress frozen and reporting no progress.
    /// </summary>
    public void UpdateShellCooldownOnly()
    {
        if (InGameScene.Paused)
        {
            return;
        }
        shellCooldown.Update();
    }

    private void StartShellCooldown()
    {
        shellCooldown.StartTimer();
    }

    private void StartMagazineCooldown()
    {
        magazineReloadCooldown.StartTimer();
    }

    // Returns false if the shot can't be done (shell or magazine cooldown)
    public bool UseABullet()
    {
        if(!CanShoot())
        {
            return false;
        }
        if(magazineProperties.Empty)
        {
            return false;
        }
        // Each shot starts the reload loop and the shell cooldown, and the shell cooldown keeps
        // CanShoot false until it ends.
        magazineProperties.currentNbShells -= 1;
        BulletHasBeenUsedEvent();
        magazineReloadCooldown.StartTimer();
        StartShellCooldown();
        return true;
    }

    public void Reload()
    {
        // A reload starts only when CanShoot holds, so not during the shell cooldown and not on an
        // empty magazine, nor on a full one.
        if(!CanShoot() || magazineProperties.currentNbShells == magazineProperties.maxShells)
        {
            return;
        }
        StartMagazineCooldown();
    }

    public bool CanShoot()
    {
        // Shooting needs an idle shell cooldown and at least one shell; a running reload loop
        // doesn't block it.
        return !shellCooldown.inTimer && !magazineProperties.Empty;
    }

    public bool IsInMagazineCooldown()
    {
        return magazineReloadCooldown.inTimer;
    }

    public bool IsInShellCooldown()
    {
        return shellCooldown.inTimer;
    }
}
