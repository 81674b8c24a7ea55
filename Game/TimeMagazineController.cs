/*
 * Models a magazine that refills all at once after a wait proportional to the missing shells, and
 * blocks shots during that wait. Start sets up the timer and the event subscriptions, and Update
 * reports progress unless the game is paused. An ammo reward ends any running wait and refills the
 * magazine at once.
 */
using System;
using Valbezo;
using UnityEngine;

[Serializable]
public class TimeMagazineController : AbstractMagazine
{
    private float _localTimer = 0;
    [SerializeField]
    private float reloadTime = 2.000f; public float ReloadTime { get { return reloadTime; } set { reloadTime = value; } }
    [SerializeField]
    private bool autoReload = true;
    GameplayTimer magazineReloadCooldown = new GameplayTimer();

    // Use this for initialization
    public void Start()
    {
        magazineReloadCooldown.Init();
        magazineProperties.Reload();
        Crate.RewardHasBeenEarnedEvent += RewardHasBeenEarned;
        InGameScene.StartExitInGameSceneEvent += Destroy;
    }

    public void Destroy()
    {
        Crate.RewardHasBeenEarnedEvent -= RewardHasBeenEarned;
        InGameScene.StartExitInGameSceneEvent -= Destroy;
    }

  public void Update()
    {
        if (InGameScene.Paused)
        {
            return;
        }
        magazineReloadCooldown.Update();
        if (magazineReloadCooldown.inTimer)
        {
            // Progress starts at the share of the magazine still loaded. With 6 of 10 shells
            // missing and reloadTime 2, _localTimer is 1.2, so progress runs from 0.4 up to 1.
            float magazineUsedRatio = _localTimer / reloadTime;
            float usedPartMagazine = 1f - magazineUsedRatio;
            float timerRatio = usedPartMagazine + magazineUsedRatio * magazineReloadCooldown.timerRatio;
            CooldownProgressEvent(timerRatio);
        }
    }

    void RewardHasBeenEarned(Crate sender, CratePattern.ERewardType eRewardType, int amount)
    {
        if (eRewardType == CratePattern.ERewardType.REWARD_TYPE_AMMO)
        {
            if(magazineReloadCooldown.inTimer)
            {
                magazineReloadCooldown.Stop();
                endMagazineCooldown();
            }
            magazineProperties.Reload();
        }
    }

    protected void StartMagazineCooldown()
    {
        float missingShells = magazineProperties.maxShells - magazineProperties.currentNbShells;
        // The wait scales with the missing shells: max 10, current 4 and reloadTime 2 give 6 * 2 /
        // 10 = 1.2 s, and a full magazine gives zero.
        _localTimer = missingShells * reloadTime / magazineProperties.maxShells;
        magazineReloadCooldown.TimerDuration = _localTimer;
        magazineReloadCooldown.Init();
        magazineReloadCooldown.StartTimer();
        // Removing the handler before adding it keeps exactly one end handler across repeated
        // reloads.
        magazineReloadCooldown.timerEndedEvent -= endMagazineCooldown;
        magazineReloadCooldown.timerEndedEvent += endMagazineCooldown;
    }

    private void endMagazineCooldown()
    {
        CooldownProgressEvent(1f);
        magazineProperties.Reload();
    }

    // Returns false if the shot can't be done (magazine empty)
    public bool UseABullet()
    {
        if (!CanShoot())
        {
            return false;
        }
        if (magazineProperties.Empty)
        {
            return false;
        }
        magazineProperties.currentNbShells -= 1;
        BulletHasBeenUsedEvent();
        // With autoReload on, the shot that empties the magazine starts the refill at once.
        if (magazineProperties.Empty && autoReload)
        {
            Reload();
        }
        return true;
    }

    public void Reload()
    {
        // A running reload makes CanShoot false, so a second request is ignored rather than
        // restarting the wait.
        if (!CanShoot())
        {
            return;
        }
        StartMagazineCooldown();
    }

    public bool CanShoot()
    {
        return !magazineReloadCooldown.inTimer;
    }

    public bool Reloading()
    {
        return magazineReloadCooldown.inTimer;
    }
}
