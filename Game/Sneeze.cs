/*
 * Runs a weapon that takes no player input. An on-screen button plays the yeti's sneeze animation,
 * sets the speed ratio to 0 and starts a timer. When the timer reaches _waitBeforeBegin, Update
 * calls Shoot, which restores the speed ratio, spends a bullet, resets the wave and its trigger
 * sphere to the starting radius, and starts detection. After that the wave grows and fades each
 * frame until its diameter passes twice _maximumRadius, when it is hidden and detection stops.
 * With no ammo left, Shoot shows a no-ammo effect instead.
 */
using UnityEngine;
using System;

public class Sneeze : AbstractWeapon
{
    /// <summary>
    /// Seconds counted since the sneeze button was pressed; compared against _waitBeforeBegin.
    /// </summary>
    private float _durationAnimation;
    private bool _waitingEndOfAnimation;
    /// <summary>
    /// True while a wave is expanding; Shoot does nothing during that time.
    /// </summary>
    private bool launching = false;

    #region field

    [SerializeField]
    private float _maximumRadius = 20f;
    /// <summary>
    /// Radius units added per second of game time.
    /// </summary>
    [SerializeField]
    private float _radiusDetectionIncrease = 0.4f;
    [SerializeField]
    private float _radiusDetectionBegin = 3f;
    /// <summary>
    /// Chance, in percent, that a detected character takes damage.
    /// </summary>
    [SerializeField]
    private float _percentCharacterHit = 100f;

    [SerializeField]
    GameObject _sneezePrefab;
    GameObject _sneeze;
    GameObject _sphere;
    private ContinuousTriggerAreaDetection _detector;
    [SerializeField]
    GameObject _sneezeAnimationPrefab;
    private GameObject _sneezeAnimation;

    [SerializeField]
    protected SimpleMagazineController _magazine = new SimpleMagazineController();

    [SerializeField]
    protected DamageProperties _damage = new DamageProperties();

    [SerializeField]
    private float _waitBeforeBegin = 6.5f;

    public override AbstractMagazine Magazine { get { return _magazine; } }

    #endregion

    [SerializeField]
    private Vector3 _positionDisplayNoAmmo = new Vector3(23f, 75f, -30f);

    [SerializeField]
    private Vector3 _startPositionOfSneeze = new Vector3(17f, 36f, -67f);

    #region init & monobehaviour

    private void InitSneeze()
    {
        _sneezeAnimation = Instantiate(_sneezeAnimationPrefab) as GameObject;
        _sneezeAnimation.transform.parent = transform;
        _sneeze = Instantiate(_sneezePrefab) as GameObject;
        _sneeze.transform.parent = transform;
        _sneeze.transform.position = _startPositionOfSneeze;
        // Looked up after the sneeze instance is parented, so a detector inside that instance can
        // be found too.
        _detector = GetComponentInChildren<ContinuousTriggerAreaDetection>();
        _detector.GetComponent<SphereCollider>().radius = _radiusDetectionBegin;
        // Local scale is a diameter, so it is kept at twice the collider radius, here and in
        // IncreaseWave.
        _sneeze.transform.localScale = new Vector3(_radiusDetectionBegin * 2f, _radiusDetectionBegin * 2f, _radiusDetectionBegin * 2f);
        _sphere = _sneeze.GetComponent<SneezeWave>().GetSphere();
        _sphere.renderer.material.SetFloat("_Coefficient", 1f);
        _sneeze.SetActive(false);
    }

    private void Awake()
    {
        InitSneeze();
        _magazine.Start();
        InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
    }

    private void Update()
    {
        if (InGameScene.Paused)
            return;
        _magazine.Update();
        if (_waitingEndOfAnimation)
            _durationAnimation += Time.deltaTime;
        // Shoot resets _durationAnimation when it fires or finds the magazine empty.
        if (_durationAnimation >= _waitBeforeBegin)
            Shoot();
        if (launching)
            IncreaseWave();
        // Scale is a diameter, so this ends the wave once its radius passes _maximumRadius.
        if (_sneeze.transform.localScale.x > _maximumRadius * 2f)
            WaveHasKilled();
    }

    #endregion
    
    private void OnStartExitScene()
    {
        _magazine.Destroy();
        EnableInput(false);
        InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
    }

    public override void EnableInput(bool enable)
    {
        // Does not need any input. :D
    }

    public override AbstractWeapon.EWeapon Type
    {
        get
        {
            return EWeapon.E_MACHINEGUN;
        }
    }

    public override void Upgrade (EUpgradeType eUpgrade)
    {
    }

    private void KillerWave()
    {
        _detector.StartDetection(HitHittable);
    }

    private void HitHittable(Hittable character)
    {
        // The integer Range excludes 100 and yields 1 to 99. At the default of 100 every hit
        // lands; at 50, hits land for 49 of the 99 values.
        if (UnityEngine.Random.Range(1, 100) < _percentCharacterHit)
            character.Hit(_damage);
    }

    private void OnGUI()
    {
        if (GUI.Button(new Rect(Screen.width * 0.1f, 0f, Screen.width * 0.1f, Screen.height * 0.05f), "sneeze"))
        {
            SpeedProperties.SpeedRatioFromSuperPowerAnimation = 0f;
            _waitingEndOfAnimation = true;
            YetiAnimator.Instance.PlaySpecificAnimation(YetiAnimator.EYetiAnimation.SNEEZE);
        }
    }

    public void Shoot()
    {
        // Undoes the 0 set when the sneeze button was pressed, even when no wave is launched.
        SpeedProperties.SpeedRatioFromSuperPowerAnimation = 1f;
        if (!launching)
        {
            if (_magazine.CanShoot())
            {
                _magazine.UseABullet();
                _durationAnimation = 0f;
                _detector.GetComponent<SphereCollider>().radius = _radiusDetectionBegin;
                _sneeze.transform.localScale = new Vector3(_radiusDetectionBegin * 2f, _radiusDetectionBegin * 2f, _radiusDetectionBegin * 2f);
                _sphere.renderer.material.SetFloat("_Coefficient", 1f);
                launching = true;
                _waitingEndOfAnimation = false;
                LaunchWave();
            }
            else if (_magazine.magazineProperties.Empty)
            {
                _durationAnimation = 0f;
                _waitingEndOfAnimation = false;
                DisplayNoAmmoFeedback(_positionDisplayNoAmmo);
            }
        }
    }

    private void LaunchWave()
    {
        _sneeze.SetActive(true);
        _sneezeAnimation.GetComponent<SimpleFx>().StartFx();
        KillerWave();
    }

    private void WaveHasKilled()
    {
        _sneeze.gameObject.SetActive(false);
        _detector.StopDetection();
        launching = false;
    }

    private void IncreaseWave()
    {
        float radiusIncrease = _radiusDetectionIncrease * Time.deltaTime;
        _sneeze.transform.localScale += Vector3.one * radiusIncrease * 2f;
        _detector.GetComponent<SphereCollider>().radius += radiusIncrease;
        float coefficient = _sphere.renderer.material.GetFloat("_Coefficient");
        // Each step removes radiusIncrease divided by the radius span, so the coefficient falls
        // from 1 to 0 as the radius goes from _radiusDetectionBegin to _maximumRadius. With 3 and
        // 20 and 0.4 per second, that takes 42.5 seconds.
        _sphere.renderer.material.SetFloat("_Coefficient", coefficient - 1f / ((_maximumRadius - _radiusDetectionBegin) / radiusIncrease));
    }

    private void DisplayNoAmmoFeedback(Vector3 position)
    {
        GameObject noAmmoInstance = NoShootFeedback.Instance.GetNoAmmoInstance();
        if (noAmmoInstance != null)
        {
            noAmmoInstance.transform.position = position;
            noAmmoInstance.GetComponent<SimpleFx>().StartFx(delegate(GameObject fx)
            {
                fx.GetComponent<AutoDisposablePooledObject>().AutoDispose();
            });
        }
    }
}
