/*
 * Tutorial popup that pauses the in-game scene while open, shows the child for the current input
 * device, follows input changes, and shows OK after a delay. Closing unsubscribes from input
 * changes and resumes the scene only if it was running before. It then tells TutoManager and,
 * optionally, messages a target.
 */
using Valbezo;
using UnityEngine;


public class PopupTutoBFF : AbstractValbezoPopup
{
    /// <summary>
    /// Recorded before ShowPopup pauses, so closing does not resume a game that something else had
    /// already paused.
    /// </summary>
    private bool   _wasPausedBeforeShowPopup = false;

    [SerializeField] private UIButton                 _buttonOk;

    [SerializeField] private GameObject                 _specificMouseInputChild;
    [SerializeField] private GameObject                 _specificTouchInputChild;
    [SerializeField] private GameObject                 _specificPadInputChild;
    
    [SerializeField] private float                      _timeBeforeAllowOk = 1.0f;

    /// <summary>
    /// Inspector values, replaced when ShowPopup gets exactly two arguments: a GameObject name and
    /// a method name.
    /// </summary>
    [SerializeField] private GameObject                 _target;
    [SerializeField] private string				        _targetFunctionName;

    private float		_timeAccu;
    /// <summary>
    /// Set on close so that UpdateSpecific stops re-showing the OK button.
    /// </summary>
    private bool	_bClosePopupCalled;

    private void OnClickOK()
    {
        // Unsubscribed first so that input changes after closing no longer touch this popup.
        InputStateMachine.inputHasChanged -= RefreshInputs;
        _bClosePopupCalled = true;

        OnFinish();
        if(InGameScene.IsInGame && !_wasPausedBeforeShowPopup)
        {
            InGameScene.Resume();
        }

        if ( TutoManager.Instance != null )
        {
            TutoManager.Instance.PopupHasDisapeared();
        }

        if ( _target != null )
        {
            _target.gameObject.SendMessage( _targetFunctionName, gameObject, SendMessageOptions.DontRequireReceiver );
        }
    }

    public override void UpdateSpecific()
    {
        if ( !_bClosePopupCalled )
        {
            _timeAccu += Time.deltaTime;
            if( _timeAccu >= _timeBeforeAllowOk )
            {
                _buttonOk.gameObject.SetActive( true );
            }
        }
    }

    public override void ShowPopup( object[] args )
    {
        // We should have two params ; the gameobject's name and the name of the function's we want to call when button ok is pressed.
        if ( args != null && args.Length == 2 )
        {
            _target = GameObject.Find( args[0] as string );
            _targetFunctionName = args[1] as string;            
        }

        _bClosePopupCalled = false;
        _wasPausedBeforeShowPopup = InGameScene.IsInGame && InGameScene.Paused;
        if(InGameScene.IsInGame)
        {
            InGameScene.Pause();
        }

        if ( _buttonOk != null )
        {
            _buttonOk.gameObject.SetActive( false );
            _timeAccu = 0.0f;
        }

        // We only consider a transition pad to mouse possible. Others transition between inputs are impossible.
        RefreshInputs( InputStateMachine.EInputType.PAD, InputStateMachine.CurrentInputType );
        // Subscribed after the first refresh; OnClickOK removes it again.
        InputStateMachine.inputHasChanged += RefreshInputs;

    }

    /// <summary>
    /// Switches on InputStateMachine.CurrentInputType, not on the newInput argument, which is only
    /// logged. So the PAD old input passed by the initial call has no effect on what is shown.
    /// </summary>
    private void RefreshInputs( InputStateMachine.EInputType oldInput, InputStateMachine.EInputType newInput )
    {
        // DESACTIVATION
        SetActiveIfNotNull( _specificMouseInputChild , false );
        SetActiveIfNotNull( _specificTouchInputChild , false );
        SetActiveIfNotNull( _specificPadInputChild  ,  false );
        
        // ACTIVATION
        Debug.Log("[PopupTutoBFF] Openening tuto popup with input type " + newInput + ".");
        switch (InputStateMachine.CurrentInputType)
        {
            case InputStateMachine.EInputType.MOUSE :
            {
                SetActiveIfNotNull( _specificMouseInputChild , true );
                break;
            }
            case InputStateMachine.EInputType.TOUCH :
            {
                SetActiveIfNotNull( _specificTouchInputChild , true );
                break;
            }
            case InputStateMachine.EInputType.PAD :
            {
                SetActiveIfNotNull( _specificPadInputChild  ,  true );
                break;
            }
            default:
            {
                Debug.LogError("[PopupTuto] Unknown Input type in Popup tuto : " + newInput);
                break;
            }
        }

        // Re-Init to synchronize other inputs depending system.
        foreach (InputDependantElement element in GetComponentsInChildren<InputDependantElement>())
        {
            // GetComponentsInChildren without includeInactive returns only active children, so
            // elements under hidden input children are not re-initialised.
            element.Init();
        }

    }

    private void SetActiveIfNotNull( GameObject go, bool active)
    {
        if( go != null)
        {
            go.SetActive( active );
        }
    }

    /// <summary>
    /// Back closes immediately, without waiting for the OK delay.
    /// </summary>
    public override void OnBackActionCalled()
    {
        this.OnClickOK();
    }
}//-- class
