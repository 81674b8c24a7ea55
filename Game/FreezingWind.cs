/*
 * Fires a gust of wind across the play area when the player makes a quick, mostly horizontal
 * swipe. The input controller's begin event records the ground point under the cursor and restarts
 * a timer that Update advances. The end event calls Shoot, which checks the swipe's length, X/Y
 * ratio and duration, spends a magazine bullet and launches the gust. One projectile, created in
 * InitWind, is reused for every gust. It is stretched along the swipe line from one x bound to the
 * other, and a trigger detector hits each Hittable it meets until the projectile reports it has
 * crossed, which clears launching so a new gust may start.
 */
using UnityEngine;

public class FreezingWind : AbstractWeapon
{
    #region MonoBehaviour functions

	/// <summary>
	/// Set when a gust is launched and cleared only in WindHasCross; Shoot ignores swipes while it
	/// is set, so one gust at most is in flight.
	/// </summary>
	private bool		launching = false;

    // Use this for initialization
    private void InitWind()
    {
        this._windProjectile = Instantiate(this._windProjectilePrefab) as SimpleProjectile;

        this._windProjectile.transform.parent = this.transform;

        // Looked up before the projectile is deactivated below, because GetComponentInChildren
        // skips inactive objects by default.
        this._detector = GetComponentInChildren<ContinuousTriggerAreaDetection>();

        this._windProjectile.gameObject.SetActive(false);
        this._windProjectile.Speed = _windSpeed;
    }

    // Use this for initialization
    void Start()
    {
        this.InitWind();

        this._groundHitPool.Start(
		  this.gameObject, 
		  Pool.DeactivateBasicFunction, 
		  Pool.ActivateBasicFunction, 
		  Pool.DeactivateBasicFunction); 

        this._shotFxPool.Start(
		  this.gameObject,
		  Pool.DeactivateBasicFunction,
		  Pool.ActivateBasicFunction,
		  Pool.DeactivateBasicFunction);


        this._magazine.Start();

        InGameScene.StartExitInGameSceneEvent += this.OnStartExitScene;
    }

    // Update is called once per frame
    void Update()
    {
        // While paused, neither the magazine nor the swipe timer advances, so a pause in mid-swipe
        // does not count against the duration limit.
        if (InGameScene.Paused)
        {
            return;
        }

        this._magazine.Update();

        // Time since BeginEvent; TimeForSlideNotTooLong compares it with the allowed maximum when
        // the swipe ends.
        _durationSlide += Time.deltaTime;
    }

    /// <summary>
    /// Runs when the scene starts exiting: disposes the magazine, drops the input hooks and removes
    /// itself from the event it joined in Start.
    /// </summary>
    void OnStartExitScene()
    {
        this._magazine.Destroy();
        this.EnableInput(false);

        InGameScene.StartExitInGameSceneEvent -= this.OnStartExitScene;
    }

    #endregion

    private bool BeginEvent()
    {
		// The start is taken on the ground under the cursor, the same space as the end point read
		// by CheckSlideHorizontal.
		_positionOnBegan = InGameCursor.Instance.PositionOnClosestGround;

		_durationSlide = 0;

		return (true);
	}

    private bool _inputsEnabled = false;
    public override void EnableInput(bool enable)
    {
        InGameInputController input = InGameInputController.Instance;
        // _inputsEnabled turns a repeated call with the same value into a no-op, so the handlers
        // are never added twice or removed when absent.
        if (enable && !_inputsEnabled)
        {
			input.cameraEvents.begin += this.BeginEvent;
			input.cameraEvents.end += this.Shoot;
            _inputsEnabled = true;
        }
        else
            if (!enable && _inputsEnabled)
            {
				input.cameraEvents.begin -= this.BeginEvent;
				input.cameraEvents.end -= this.Shoot;
                _inputsEnabled = false;
            }
    }

    public override EWeapon Type
    {
        get
        {
            return (EWeapon.E_FLAMETHROWER);
        }
    }

    public override void Upgrade(EUpgradeType eUpgrade)
    {
        //DoNothing
    }

	private void Freeze( Vector3 start, Vector3 end )
    {
        _detector = this.GetComponentInChildren<ContinuousTriggerAreaDetection>();
        _detector.StartDetection(this.HitHittable);

    }

    private void HitHittable(Hittable character)
	{
		character.Hit( this._damage );
	}

    private Vector3 _positionOnBegan = new Vector3(0,0,0);
	private Vector3 _positionOnEnd = new Vector3(0,0,0);
	[SerializeField] private float _ratioGapAuthorisedOnY = 2.0f ;
	[SerializeField] private float _minimalLengthOnSlide = 10.0f;

	private float _durationSlide = 0.0f;
	[SerializeField] private float _durationMaxAuthorisedForSlide = 1.0f;

	private bool _slideRight = false;

	private bool CheckSlideHorizontal()
	{
		_positionOnEnd = InGameCursor.Instance.PositionOnClosestGround;
		float deltaMouseXFullSlide = System.Math.Abs(_positionOnBegan.x - _positionOnEnd.x);

		_slideRight = false;
		// Set when the swipe ends at a smaller x than it began; GustOfWind uses it to choose which
		// x bound the gust starts from.
		if (_positionOnBegan.x > _positionOnEnd.x ) _slideRight = true;

		// The swipe must exceed the minimum X length and X/Y ratio; with no Y movement the ratio is
		// infinite. E.g. dx 20, dy 5 gives ratio 4, which passes a ratio of 2.
		if (deltaMouseXFullSlide > _minimalLengthOnSlide )
			{
				float deltaMouseYFullSlide = System.Math.Abs(_positionOnBegan.y - _positionOnEnd.y);
				float ratioXY = float.PositiveInfinity;
				if ( deltaMouseYFullSlide != 0.0f )
					{
					ratioXY = deltaMouseXFullSlide/deltaMouseYFullSlide;
					}
				if (ratioXY >= _ratioGapAuthorisedOnY) 
					{
						return true;
					}
			}
		return false;
	}

	private bool TimeForSlideNotTooLong()
	{
		// Inclusive: a swipe lasting exactly the maximum still passes.
		return ( _durationSlide <= _durationMaxAuthorisedForSlide ); 
	}

    public void Shoot()
    {
        // The checks run left to right, so the magazine is touched only after a valid swipe, and a
        // rejected swipe costs no bullet.
        if( launching == false && CheckSlideHorizontal() && TimeForSlideNotTooLong() )
		{
			if (this._magazine.CanShoot())
	        {
	            this._magazine.UseABullet();
				launching = true;
				GustOfWind();
	        }
			else
				if (this._magazine.magazineProperties.Empty)
				{
					DisplayNoAmmoFeedback( _positionDisplayNoAmmo);
				}
		}
    }

	/// <summary>
	/// Returns the point at x = minOrMax on the straight line through start and end, 2 units beyond
	/// start in z. Example: start (0,0), end (10,5) gives slope 0.5 and intercept 0, so minOrMax 32
	/// yields (32, 16, start.z + 2). With no x difference, the slope stays 0 and y equals start.y.
	/// </summary>
	private Vector3 ComputeProlongationYLeftOrRight(Vector3 start, Vector3 end, float minOrMax )
	{
		Vector3 retPosition = new Vector3 ( minOrMax , 0.0f , start.z + 2.0f );
		Vector2 deltaMouse2D = new Vector2( start.x - end.x , start.y - end.y);
		
		float ratioSlideYX = 0.0f;
		if (deltaMouse2D.x != 0.0f )
		{
			ratioSlideYX = deltaMouse2D.y / deltaMouse2D.x;
		}
				
		float slideOrdinateAtOriginXZero = start.y - ratioSlideYX * start.x;
		
		retPosition.y = ratioSlideYX * retPosition.x + slideOrdinateAtOriginXZero;
		
		return retPosition;
	}

    /// <summary>
    /// Horizontal bounds that the gust line is extended to; every shot uses both.
    /// </summary>
    [SerializeField] private float xMin = -32;
	[SerializeField] private float xMax = 32;

    private void GustOfWind()
    {
		Vector3 lineRightPosition;
		Vector3 lineLeftPosition;

		// Both branches build the same two points with their roles swapped, so the gust always
		// spans xMin to xMax in the swipe's direction. With _slideRight (end x smaller), it starts
		// at xMax and heads toward xMin.
		if (_slideRight)
		{
			lineRightPosition = ComputeProlongationYLeftOrRight ( _positionOnBegan, _positionOnEnd , xMax );
			lineLeftPosition = ComputeProlongationYLeftOrRight ( _positionOnBegan, _positionOnEnd , xMin );
		}
		else
		{
			lineRightPosition = ComputeProlongationYLeftOrRight ( _positionOnBegan, _positionOnEnd , xMin );
			lineLeftPosition = ComputeProlongationYLeftOrRight ( _positionOnBegan, _positionOnEnd , xMax );
		}

		// Faces the projectile from its source to its target before it is enabled.
		_windProjectile.transform.forward = lineLeftPosition - lineRightPosition;
		_windProjectile.SetSource(lineRightPosition);
		_windProjectile.SetTarget(lineLeftPosition);
		_windProjectile.gameObject.SetActive(true);

		MoveGustOfWind(lineRightPosition, lineLeftPosition);

    }

    private void MoveGustOfWind(Vector3 start, Vector3 end)
    {
        // Each gust takes one shot effect from the pool, which goes back to the pool through
        // DisposeInstance when the effect ends; if the pool gives none, the effect is skipped.
        GameObject shot = this._shotFxPool.GetInstance();
        if (shot != null)
        {
            shot.transform.position = start;
            shot.GetComponent<SimpleFx>().StartFx(  _shotFxPool.DisposeInstance );
        }
        
        if (this._detector != null)
        {
            this._detector.StartDetection(this.HitHittable);
        }

        // WindHasCross is the projectile's completion callback and is what ends the shot.
        _windProjectile.StartFx(this.WindHasCross);
    }

    /// <summary>
    /// Undoes MoveGustOfWind: it hides the projectile, stops hit detection and clears launching so
    /// that Shoot accepts the next swipe.
    /// </summary>
    protected void WindHasCross(GameObject sender)
    {
        this._windProjectile.gameObject.SetActive(false);
        if (this._detector != null)
        {
            this._detector.StopDetection();
        }

		launching = false;
    }

    private void DisplayNoAmmoFeedback(	Vector3 position)
	{
		GameObject noAmmoObj = NoShootFeedback.Instance.GetNoAmmoInstance();
		if (noAmmoObj != null)
		{
			noAmmoObj.transform.position = position;
			// The no-ammo marker disposes itself when its effect ends.
			noAmmoObj.GetComponent<SimpleFx>().StartFx(delegate (GameObject fx)
			{
				fx.GetComponent<AutoDisposablePooledObject>().AutoDispose();
			});
		}
	}

    #region Magazine Events

    [SerializeField]
    protected SimpleMagazineController _magazine = new SimpleMagazineController();
    public override AbstractMagazine Magazine
    {
        get
        {
            return (this._magazine);
        }
    }

    #endregion

    [SerializeField]
    protected DamageProperties _damage = new DamageProperties();

    [SerializeField]
    private Vector3 _positionDisplayNoAmmo = new Vector3(23,75, -30);

    [SerializeField]
    private float _windSpeed = 200;

    [SerializeField]
    private SimpleProjectile _windProjectilePrefab;
    private SimpleProjectile _windProjectile;

    private ContinuousTriggerAreaDetection _detector;

    [SerializeField]
    private Pool _shotFxPool = new Pool();

    [SerializeField]
    private Pool _groundHitPool = new Pool();

    private GameplayTimer _timerBetweenBullet = new GameplayTimer();
}
