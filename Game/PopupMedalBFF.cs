/*
 * Shows a medal popup with a title, a description with the objective filled in, and either the
 * earned medal or its background for the medal named in the arguments. The OK button is hidden on
 * show, and UpdateSpecific re-enables it once _timeBeforeAllowOk seconds have passed. OK or back
 * closes the popup and, if a target object was named, sends it the given message.
 */
using System;
using Valbezo;
using UnityEngine;


public class PopupMedalBFF : AbstractValbezoPopup
{
    [SerializeField] private UILabel titleLabel;
	[SerializeField] private UILabel descLabel;
    
    [SerializeField] private UISprite _serviceCross;
    [SerializeField] private UISprite _serviceCrossBackground;
    [SerializeField] private UISprite _serviceStar;
    [SerializeField] private UISprite _serviceStarBackground;
    [SerializeField] private UISprite _soldierMedal;
    [SerializeField] private UISprite _soldierMedalBackground;

    [SerializeField] private UISprite _victoryAura;

	[SerializeField] private GameObject _buttonOkGameObject;
	/// <summary>
	/// Delay in seconds before UpdateSpecific shows the OK button.
	/// </summary>
	[SerializeField] private float _timeBeforeAllowOk = 1.0f;
    
    private float		_timeAccu;
    private GameObject	_target;
	private string		_targetFunctionName = string.Empty;

	/// <summary>
	/// Closes first, then sends _targetFunctionName to the target with this popup's GameObject as
	/// the argument. DontRequireReceiver keeps a missing method silent.
	/// </summary>
	private void OnClickOK()
	{
        OnFinish();
        if ( _target != null )
        {
            _target.gameObject.SendMessage( _targetFunctionName, gameObject, SendMessageOptions.DontRequireReceiver );
        }
	}

    public override void UpdateSpecific()
    {
        _timeAccu += Time.deltaTime;
        if (_timeAccu >= _timeBeforeAllowOk)
        {
            _buttonOkGameObject.SetActive(true);
        }
    }
    
    public override void ShowPopup( object[] args )
    {      
        // We should have five or seven params that correspond to the title, the description the medal name and its status (earned or not) and the string to replace in the description and at last the gameobject's name and the name of the function's we want to call when button ok is pressed.        
        if ( args == null || ( args.Length != 5 && args.Length != 7 ) )
        {
            Debug.Log("[PopupMedal] I need a title key loc, a description key loc, a medal, a medal status (earned or not) and a string to replace in the description. You can optionally pass a target and a function name.");
        }
        else
        {
            if ( titleLabel != null)
            {
                titleLabel.KeyLoc = args[0] as string;
            }
            if ( descLabel != null)
            {
                descLabel.KeyLoc = string.Empty;
                string description = LocManager.GetLocalisation(args[1] as string);
                description = description.Replace("@Objective@", args[4] as string);
                descLabel.text = description;
            }

            // bool.Parse throws on anything but true or false text, and Enum.Parse in
            // HideAndDisplayMedals throws on a name that is not in ScoreManager.EMedal.
            HideAndDisplayMedals( args[2] as string, bool.Parse(args[3] as string) );

            if ( args.Length == 7 )
            {
                _target = GameObject.Find( args[5] as string );
                _targetFunctionName = args[6] as string;
            }
            else
            {
                // Cleared so that a target from an earlier showing is not messaged.
                _target = null;
            }
        }
		if( _buttonOkGameObject != null){
			_buttonOkGameObject.SetActive(false);
			_timeAccu = 0.0f;
		}

    }

    /// <summary>
    /// Hides all medal sprites and shows the aura only when won. It then shows the medal when won,
    /// or its background when not; for example, E_MEDAL_SERVICE_STAR with won false leaves only
    /// _serviceStarBackground active.
    /// </summary>
    private void HideAndDisplayMedals( string medal, bool won)
    {
        //Hide
        SetActiveIfNotNull(false, _serviceCross);
        SetActiveIfNotNull(false, _serviceCrossBackground);
        SetActiveIfNotNull(false, _serviceStar);
        SetActiveIfNotNull(false, _serviceStarBackground);
        SetActiveIfNotNull(false, _soldierMedal);
        SetActiveIfNotNull(false, _soldierMedalBackground);
        SetActiveIfNotNull(won, _victoryAura);

        ScoreManager.EMedal achievedMedal = (ScoreManager.EMedal)Enum.Parse(typeof(ScoreManager.EMedal), medal);

        switch (achievedMedal)
        {
            case ScoreManager.EMedal.E_MEDAL_SERVICE_CROSS:
                SetActiveIfNotNull(won, _serviceCross);
                SetActiveIfNotNull(!won, _serviceCrossBackground);
                break;
            case ScoreManager.EMedal.E_MEDAL_SERVICE_STAR:
                SetActiveIfNotNull(won, _serviceStar);
                SetActiveIfNotNull(!won, _serviceStarBackground);
                break;
            case ScoreManager.EMedal.E_MEDAL_SOLDIER_MEDAL:
                SetActiveIfNotNull(won, _soldierMedal);
                SetActiveIfNotNull(!won, _soldierMedalBackground);
                break;
        }

    }

    private void SetActiveIfNotNull( bool active, UISprite sprite )
    {
        if ( sprite != null )
        {
            sprite.gameObject.SetActive(active);
        }
    }

    public override void OnBackActionCalled()
    {
        this.OnClickOK();
    }
}//-- class
