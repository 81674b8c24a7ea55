/*
 * Drives screen-to-screen navigation for UIPanel screens. LaunchSwitch picks a source and
 * destination, taking them from a static history stack when going back, and blocks input. It then
 * either swaps the screens at once or slides both panels with TweenPosition components, and
 * FinishTransition deactivates the source, records the current screen and unblocks input. Screens
 * hear of each stage through SendMessage calls to onSwitchStartExit, onSwitchStart, onSwitchMiddle
 * and onSwitchFinished. Update turns Escape into a back handler call, an exit-button click or an
 * exit confirmation popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NavigationManager : MonoBehaviour
{
	public AbstractValbezoPopup popupConfirm;
	public GameObject refAnchorForPopup;
	
	/// <summary>
	/// The history stack is static but created here, so it exists only once an instance has been
	/// constructed, and each construction replaces it with an empty one.
	/// </summary>
	private NavigationManager()
	{
		_NavigationHistoric = new Stack<UIPanel>();
	}

	public static bool IsSwitching
	{
		get { return _bTransitionStarted; }
	}

	public static UIPanel CurrentScreen
	{
		get { return _currentScreen; }
	}

	/// <summary>
	/// Searches the scene on every call; logs an error and returns null unless exactly one
	/// NavigationManager exists and it is active in the hierarchy.
	/// </summary>
	public static NavigationManager Instance
	{
		get
		{
			NavigationManager[] instances = (NavigationManager[]) FindObjectsOfType(typeof(NavigationManager));

			if (instances.Length == 1
			    && instances[0].gameObject.activeInHierarchy)
			{
				return instances[0];
			}

			Debug.LogError("[HUD] Navigation Manager must be unique and activated!");
			return null;
		}
	}

	public static void LaunchSwitchStatic(UIPanel Src, UIPanel Dest, ETransitionType type = ETransitionType.None)
	{
		Instance.LaunchSwitch(Src, Dest, type);
	}

	/// <summary>
	/// The first view stacked ! Use this to init first view but AVOID using it for navigation / back 
	/// </summary>
	/// <param name="Panel"></param>
	public static void SetInitialScreen(UIPanel Panel)
	{
		if (_NavigationHistoric.Count == 0)
		{
			_NavigationHistoric.Push(Panel);
		}
	}
	
	public void LaunchSwitch(UIPanel Src, UIPanel Dest, ETransitionType type)
	{
		// While a transition runs, any further request is dropped rather than queued.
		if (_bTransitionStarted)
			return;
		
		// We are pressing the back button -> Dest is null
		if (Dest == null && !ValbezoGame.IsInGame())
		{
			// Going back needs the current screen plus one below it: with history [Home, Shop],
			// Pop removes Shop and Peek makes Home the destination, which stays stacked as the new
			// top.
			if ( _NavigationHistoric.Count < 2 )
			{
				Debug.LogError("[Navigation] ERROR trying to go back without historic");
				return;
			}
			
			_NavigationHistoric.Pop();
			_Destination = _NavigationHistoric.Peek();
			_Source = Src;
		}
		else
		{
			// With no source given, the previous destination becomes the source unless it is
			// already the requested screen; in game a null Dest also lands here, so the last
			// destination becomes the source and leaves with nothing replacing it.
			if ( Src == null && _Destination != Dest)
			{
				_Source = _Destination;
				_Destination = Dest;
			}
			else
			{
				_Source = Src;
				_Destination = Dest;
			}
			
			_NavigationHistoric.Push(_Destination);
		}
		
		if (_Source)
		{
			_Source.SendMessage ("onSwitchStartExit",null, SendMessageOptions.DontRequireReceiver);
		}
		if (_Destination)
		{
			_Destination.SendMessage("onSwitchStart", null, SendMessageOptions.DontRequireReceiver);
		}

		_TransitionType = type;
		_bTransitionStarted = true;
		// Input stays blocked until FinishTransition clears it, so a transition that never
		// finishes leaves UICamera input disabled.
		UICamera.DisableAllInputs = true;
		
		if ( Src != null && !_Source.gameObject.activeInHierarchy )
		{
			Debug.LogError("[HUD] source panel is already disabled ! ");
		}
		
		// Must activate UIFader before call manual function since it need to set alpha to 0 first
		if(_Destination)
		{
			// Resets alpha to 1 and position to the origin so a destination left faded or shifted
			// by an earlier transition starts visible and centred.
			_Destination.GetComponent<UIPanelAlpha>().alpha = 1.0f;
			_Destination.cachedTransform.localPosition = new Vector3(0, 0, 0);
		}

		switch (_TransitionType)
		{
			case ETransitionType.FromTop:
			case ETransitionType.FromBottom:
			case ETransitionType.FromRight:
			case ETransitionType.FromLeft:
				ComputeMovement();
				if(_Destination)
				{
					// The destination is activated before sliding in; its onSwitchMiddle is sent
					// from the next Update instead of here.
					SetActiveState(_Destination.transform, true);
					// call OnMidle
					_bInformMiddleTransition = true;
				}
				break;
			case ETransitionType.None:
				// Without animation the whole switch runs synchronously in this call: activate,
				// onSwitchMiddle, then FinishTransition.
				if(_Destination != null)
				{
					SetActiveState(_Destination.transform, true);
					_Destination.SendMessage("onSwitchMiddle",null, SendMessageOptions.DontRequireReceiver);
				}
				FinishTransition (null);
				break;
		}
	}
	
	/// <summary>
	/// Slide_Panel
	///  Computes the movement that should be done when switch screen
	/// </summary>
	private void ComputeMovement()
	{
		UIRoot root = (UIRoot) FindObjectOfType(typeof(UIRoot));
		if(!root)
		{
			Debug.LogError("[HUD] no root defined !");
		}
		// Slide distance is the UIRoot active height vertically, or that height times the first
		// camera's aspect horizontally; with height 768 and aspect 1.5, FromRight starts the
		// destination at x 1152 and sends the source to x -1152.
		_iCamHeight = root.activeHeight;
		
		Vector3 spos = new Vector3 (0,0,0);
		Vector3 dpos = new Vector3 (0,0,0);
		Vector3 sdest = new Vector3 (0,0,0);
		Vector3 ddest = new Vector3 (0,0,0);

		float aspectRatio = Camera.allCameras[0].aspect;

		// spos is where the destination starts and sdest is where the source ends; the destination
		// ends at the origin and the source leaves from it.
		switch (_TransitionType)
		{
			case ETransitionType.FromBottom:
				spos.Set(0, -_iCamHeight, 0);
				sdest.Set(0, _iCamHeight, 0);
				break;
			case ETransitionType.FromTop:
				spos.Set(0, _iCamHeight, 0);
				sdest.Set(0, -_iCamHeight, 0);
				break;
			case ETransitionType.FromLeft:
				spos.Set(-_iCamHeight*aspectRatio, 0, 0);
				sdest.Set(_iCamHeight*aspectRatio, 0, 0);
				break;
			case ETransitionType.FromRight:
				spos.Set(_iCamHeight*aspectRatio, 0, 0);
				sdest.Set(-_iCamHeight*aspectRatio, 0, 0);
				break;
		}
		
		float duration = 0.5f;
		UITweener.Method method = UITweener.Method.EaseOut;
		
		// Tween Position for Destination
		if(_Destination)
		{
			_Destination.transform.localPosition.Set(0, -_iCamHeight, 0);
			_DestTween = _Destination.gameObject.AddComponent<TweenPosition>();
			_DestTween.duration = duration;
			// Set spos instead of dpos
			((TweenPosition) _DestTween).from = spos;
			((TweenPosition) _DestTween).to = ddest;
			// When a destination exists, its tween alone calls FinishTransition, since both tweens
			// share the 0.5 second duration; the source tween takes that role only when there is
			// no destination.
			_DestTween.eventReceiver = this.gameObject;
			_DestTween.callWhenFinished = "FinishTransition";
			_DestTween.Play(true);
			_DestTween.method = method;
		}
		
		// Tween Position for Source
		if(_Source)
		{
			_SrcTween = _Source.gameObject.AddComponent<TweenPosition>();
			_SrcTween.duration = duration;

			((TweenPosition) _SrcTween).from = dpos;
			((TweenPosition) _SrcTween).to = sdest;
			
			_SrcTween.Play(true);
			_SrcTween.method = method;
			if (_Destination == null)
			{
				_SrcTween.eventReceiver = this.gameObject;
				_SrcTween.callWhenFinished = "FinishTransition";	
			}
		}
	}

	/// <summary>
	/// Fade variant in two phases: the source fades from alpha 1 to 0 over 0.5 seconds and its
	/// tween then calls SecondFadePhase; with no source the second phase starts at once.
	/// </summary>
	private void ComputeFade()
	{
		float duration = 0.5f;
		UITweener.Method method = UITweener.Method.Linear;
		
		if (_Source)
		{
			_SrcTween = _Source.gameObject.AddComponent<TweenAlpha>();
			_SrcTween.duration = duration;
			_SrcTween.method = method;
			((TweenAlpha)_SrcTween).from = 1.0f;
			((TweenAlpha)_SrcTween).to = 0.0f;
			
			_SrcTween.eventReceiver = this.gameObject;
			_SrcTween.callWhenFinished = "SecondFadePhase";
			_SrcTween.Play(true);
		}
		else
		{
			SecondFadePhase(null);
		}
	}

	/// <summary>
	/// Parks the faded source far above the view, then activates the destination at alpha 0 and
	/// fades it to 1, with its tween calling FinishTransition; with no destination the transition
	/// ends here.
	/// </summary>
	private void SecondFadePhase(object val)
	{
		if (_Source)
		{
			//make sure only transitions are visible
			_Source.cachedTransform.localPosition = new Vector3(0, 10000, 0);
		}

		if(_Destination)
		{

			SetActiveState(_Destination.transform, true);
			_Destination.GetComponent<UIPanelAlpha>().alpha = 0.0f;
			
			float duration = 0.5f;
			UITweener.Method method = UITweener.Method.Linear;
			
			_DestTween = _Destination.gameObject.AddComponent<TweenAlpha>();
			_DestTween.duration = duration;
			_DestTween.eventReceiver = this.gameObject;
			_DestTween.callWhenFinished = "FinishTransition";
			_DestTween.method = method;
			((TweenAlpha)_DestTween).from = 0.0f;
			((TweenAlpha)_DestTween).to = 1.0f;
			_DestTween.Play(true);

		}
		else
		{
			FinishTransition(null);
		}
	}

	
	/// <summary>
	/// Sets every descendant explicitly, so children that were switched off on their own are
	/// switched back on too, unlike a plain SetActive on the root.
	/// </summary>
	public static void SetActiveState(Transform t, bool state)
	{
		t.gameObject.SetActive(state);
		for (int i = 0; i < t.childCount; i++)
		{
			Transform child = t.GetChild(i);
			child.gameObject.SetActive(state);
			SetActiveState(child, state);
		}
	}
	
	/// <summary>
	/// Tweens are destroyed here because each transition adds fresh components; onSwitchFinished is
	/// sent last, after input is restored and IsSwitching reads false.
	/// </summary>
	private void FinishTransition(object val)
	{
		_currentScreen = _Destination;
		Object.Destroy(_DestTween);
		Object.Destroy(_SrcTween);


		if(_Source)
		{
			SetActiveState(_Source.transform, false);
		}
		
		_bTransitionStarted = false;
		UICamera.DisableAllInputs = false;

		if (_Destination)
		{
			_Destination.SendMessage("onSwitchFinished",null, SendMessageOptions.DontRequireReceiver);
		}
	}

	public enum EBanner
	{
		TopBanner,
		BottomBanner
	};

	
	private enum EFadePhase
	{
		None,
		FadeOut,
		FadeIn
	}
	
	/// <summary>
	/// Each banner panel is looked up by component type only while its field is empty; later calls
	/// reuse the found panel.
	/// </summary>
	public void AskForBannerChangeState(EBanner banner, bool newstate)
	{
		switch (banner)
		{
		case EBanner.BottomBanner:
			
			// Find the banner, never keep references
			if ( _botBanner == null )
			{
				NavigationBarBFF curBanner = (NavigationBarBFF) FindObjectOfType(typeof(NavigationBarBFF));
				if (curBanner != null)
					_botBanner = curBanner.GetComponent<UIPanel>();
			}
			
			if (_botBanner != null)
			{
				SetActiveState(_botBanner.transform, newstate);
				_botBanner.SendMessage("OnStateChanged", SendMessageOptions.DontRequireReceiver);
			}
			break;
		case EBanner.TopBanner:
			if ( _topBanner == null )
			{	
				TopBannerScreenEvents curBanner = (TopBannerScreenEvents) FindObjectOfType(typeof(TopBannerScreenEvents));
				_topBanner = curBanner.GetComponent<UIPanel>();
			}	
			
			SetActiveState(_topBanner.transform, newstate);
			break;
		}
	}

    private System.Action _backNavigationAndroidHandler;

    /// <summary>
    /// When set, Escape goes only to this handler and the default back behaviour in Update is
    /// skipped.
    /// </summary>
    public System.Action BackNavigationAndroidHandler
    {
        get
        {
            return _backNavigationAndroidHandler;
        }
        set
        {
            _backNavigationAndroidHandler = value;
        }
    }
	
	private void Update()
	{	
		// Order: a registered handler first; otherwise, while the quit popup is not open and no
		// popup is displayed, the first UINavigation marked as an exit button with an enabled
		// collider gets OnClick; if there is none, the exit confirmation is requested, but only
		// outside the game.
		if ( Input.GetKeyDown(KeyCode.Escape) )
		{
			if(_backNavigationAndroidHandler != null)
			{
				Debug.Log("[NavigationManager] BackNavigationAndroidHandler not null - passing it the event");
				_backNavigationAndroidHandler();
			}
			else if (!_inQuitPopup)
			{
				if (!NotificationsManager.DisplayingPopup)
				{
					UINavigation[] navs = (UINavigation[])FindObjectsOfType(typeof(UINavigation));

					// Call the exit script on the exit button before calling the exit game confirm
					foreach(UINavigation nav in navs)
					{	
						if(nav._isExitButton && nav.GetComponent<Collider>().enabled)
						{
							nav.SendMessage("OnClick");
							return;
						}
					}
				}
				
				if (!NotificationsManager.DisplayingPopup
					&& !ValbezoGame.IsInGame())
				{
					_inQuitPopup = true;
					// Two text keys, this object's name and the name of NotExitGame, which clears
					// _inQuitPopup so that Escape can ask again.
					string[] args = {"ExitGameConfirmPopup_Title", "ExitGameConfirmPopup_Desc", this.name, "NotExitGame"};
					NotificationsManager.AskForPopup(popupConfirm, refAnchorForPopup.transform, args);
				}
			}
		}
		
		// Deferred onSwitchMiddle for sliding transitions, sent once on the first Update after the
		// slide starts.
		if(_bInformMiddleTransition && _Destination)
		{
			_bInformMiddleTransition = false;
			_Destination.SendMessage("onSwitchMiddle",null, SendMessageOptions.DontRequireReceiver);
		}
	}
    [SerializeField] private UIPanel _topBanner;
    [SerializeField] private UIPanel _botBanner;
	
	private int _iCamHeight;
	private float _factor;
	
	private UIPanel _Destination;
	private UIPanel _Source;
	private ETransitionType _TransitionType;
	private UITweener _DestTween;
	private UITweener _SrcTween;
	
	private bool _inQuitPopup;

	private bool _bInformMiddleTransition;
	
	private static bool _bTransitionStarted = false;
	private static UIPanel _currentScreen;
	private static Stack<UIPanel> _NavigationHistoric;
	
	private void NotExitGame()
	{
		_inQuitPopup = false;
	}
}
