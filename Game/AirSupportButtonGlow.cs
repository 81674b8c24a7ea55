/*
 * Shows or hides the UISprite on this object from bunker damage and the wave's enemy ratio, with
 * separate on and off thresholds so ratios between 0.25 and 0.75 keep the current state.
 */
using UnityEngine;

public class AirSupportButtonGlow : MonoBehaviour {
	
	private bool 			_glowing 		= false;
	private UISprite 		_glowingSprite 	= null;
	
	void Start ( ) 
	{
		_glowingSprite = GetComponent<UISprite>( );
	}

	void Update ( )
	{
		if ( _glowing == true )
		{
			// Turning off needs both a full bunker (ratio above 0.999, or no bunker) and
			// RatioOfEnemies at most 0.25 (or no wave manager).
			if ( Bunker.Instance == null || Bunker.Instance.hitPointProperties.HitPointRatio > 0.999f )  
			{
				if ( WaveManager.Instance == null || WaveManager.Instance.RatioOfEnemies <= 0.25f ) 
				{
					_glowing = false;
					if ( _glowingSprite != null )
					{
						_glowingSprite.enabled = _glowing;
					}
				}
			}
		}
		else if ( ( Bunker.Instance != null && Bunker.Instance.hitPointProperties.HitPointRatio <= 0.999f ) ||
				  ( WaveManager.Instance != null && WaveManager.Instance.RatioOfEnemies >= 0.75f ) ) 
		{
			// Either trigger alone turns the glow on.
			_glowing = true;
			if ( _glowingSprite != null )
			{
				_glowingSprite.enabled = _glowing;
			}	
		}

		// Puts the sprite back in line with _glowing every frame if anything else toggled it.
		if ( _glowingSprite != null )
		{
			if ( ( _glowingSprite.enabled == true && _glowing == false ) ||
				 ( _glowingSprite.enabled == false && _glowing == true ) )
			{
				_glowingSprite.enabled = _glowing;
			}
		}
	}

	void OnEnable ()
	{
		// The first OnEnable runs before Start, so the sprite is still null then; later re-enables
		// restore the last state.
		if ( _glowingSprite != null )
		{
			_glowingSprite.enabled = _glowing;
		}
	}
}
