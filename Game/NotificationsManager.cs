/*
 * Queues popups and floating texts so that only one of each shows at a time. AskForPopup shows a
 * popup at once when none is displayed. If one is displayed, a request forcing priority parks the
 * current popup off-screen, and any other request joins a waiting list. A popup's OnFinish reports
 * to OnPopupFinished, which restores a parked popup first, then shows the next waiting one, and
 * only when both lists are empty clears DisplayingPopup and raises AllPopupAreFinished. Floating
 * texts use the same queue without the priority path.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base for popups: plays its clip whenever it is enabled, and while active sends Escape to
/// OnBackActionCalled on each frame the key goes down.
/// </summary>
public abstract class AbstractValbezoPopup : MonoBehaviour
{
	public bool bDestroyOnFinish;
	public AudioClip clip;
	public object[] args;
	public AbstractValbezoPopup linkedPrefab;
	public Vector3 startPos;
	
	public abstract void ShowPopup(object[] args);
	public abstract void OnBackActionCalled ();
	
	private void OnEnable()
	{
		if( clip != null )
		{
			NGUITools.PlaySound( clip );	
		}
	}
	
	/// <summary>
	/// Destruction applies to clones that ShowPopup made under a parent; either way the manager is
	/// told so that the next popup can appear.
	/// </summary>
	public void OnFinish()
	{
		if (bDestroyOnFinish)
			Destroy(gameObject);
		
		NotificationsManager.OnPopupFinished();
	}
	
	protected void Update()
	{
		if( Input.GetKeyDown( KeyCode.Escape) )
		{
			OnBackActionCalled();
		}
		UpdateSpecific ();
	}

	// Spécifique aux fenêtres de magasin pour scroller les lignes des iap.
	public virtual void UpdateSpecific ()
	{
	}
}

public class NotificationsManager
{

	private static List<WaitingPopup> _waitingPopup = new List<WaitingPopup>();
	private static List<AbstractValbezoPopup> _activatedpopup = new List<AbstractValbezoPopup>();
	private static List<WaitingFloatingText> _waitingFloatingTexts = new List<WaitingFloatingText>();
	private static bool _bDisplayingPopup = false;
	private static bool _bDisplayingFloatingText = false;
	
	private struct WaitingPopup
	{
		public AbstractValbezoPopup popup;
		public Transform parent;
		public object[] args;
	}

	private struct WaitingFloatingText
	{
		public SkippableFloatingText floatingText;
		public Transform parent;
		public string text;
	}
	
	public static event System.Action AllPopupAreFinished;
	public static event System.Action AllFloatingTextAreFinished;
	public static bool DisplayingPopup{get{return _bDisplayingPopup;}}
	public static bool DisplayingFloatingText{get{return _bDisplayingFloatingText;}}
	
	private static AbstractValbezoPopup _CurrentPopup;
	private static List<Collider> _collidersListDisabled = null;
	
	public NotificationsManager()
	{
	}

	/// <summary>
	/// Overloads without a parent use the AnchorCenter found under UICamera.mainCamera, so the
	/// popup is cloned there.
	/// </summary>
	public static bool AskForPopup(AbstractValbezoPopup popup, object[] args, bool forcePriority)
	{
		Transform parent = UICamera.mainCamera.GetComponentInChildren<AnchorCenter>().transform;
		return AskForPopup(popup, parent, args, forcePriority);
	}
	
	public static bool AskForPopup(AbstractValbezoPopup popup)
	{
		Transform parent = UICamera.mainCamera.GetComponentInChildren<AnchorCenter>().transform; 
		return AskForPopup(popup, parent, null, false);
	}
	
	public static bool AskForPopup(AbstractValbezoPopup popup, Transform parent)
	{
		return AskForPopup(popup, parent, null);
	}

	public static bool AskForPopup(AbstractValbezoPopup popup, Transform parent, object[] args)
	{
		return AskForPopup(popup, parent, args, false);
	}
	
	/// <summary>
	/// Returns true only when the popup is shown at once. Example: with A on screen, B asked
	/// normally waits; C asked with priority moves A to x -2 × Screen.width, remembers A's position
	/// and shows C; C's finish restores A, A's finish shows B, and B's finish raises
	/// AllPopupAreFinished.
	/// </summary>
	public static bool AskForPopup(AbstractValbezoPopup popup, Transform parent, object[] args, bool forcePriority)
	{
		if (!_bDisplayingPopup)
		{
			_bDisplayingPopup = true;
			ShowPopup(popup, parent, args);
			return true;
		}
		
		if (forcePriority)
		{
			_CurrentPopup.startPos = _CurrentPopup.transform.localPosition;
			_CurrentPopup.transform.localPosition = new Vector3(-Screen.width * 2, 0, 0);
			_activatedpopup.Add(_CurrentPopup);
			ShowPopup(popup, parent, args);
			return false;
		}

		WaitingPopup newPopup;
		newPopup.parent = parent;
		newPopup.popup = popup;
		newPopup.args = args;
		
		_waitingPopup.Add(newPopup);
		
		return false;
	}
	
	/// <summary>
	/// With a parent, a clone is shown and marked to destroy itself on finish, leaving the passed
	/// popup unchanged; without one, the given object itself is shown.
	/// </summary>
	private static void ShowPopup(AbstractValbezoPopup popup, Transform parent, object[] args)
	{
		AbstractValbezoPopup realpopup;
		// If an anchor was specified, instanciate not as a prefab
		if ( parent != null )
		{
			// To make sure no cache modif touch the prefab
			_CurrentPopup = Object.Instantiate(popup) as AbstractValbezoPopup;
			_CurrentPopup.transform.parent = parent;
            _CurrentPopup.transform.localPosition = new Vector3(0, 0, -50);
			_CurrentPopup.args = args;
			_CurrentPopup.linkedPrefab = popup;
			
			if (_CurrentPopup)
			{
				realpopup = _CurrentPopup.GetComponent<AbstractValbezoPopup>();				
				
				realpopup.bDestroyOnFinish = true;
				
				UIPanel realpanel = _CurrentPopup.GetComponent<UIPanel>();				
				if (realpanel) realpanel.transform.localScale = Vector3.one;
				
				// creating a box collider on top of popups to prevent propagation of clicks on the hall of glory letters spawn
				BoxCollider col = _CurrentPopup.gameObject.AddComponent<BoxCollider>();
				// Falls back to an existing BoxCollider; the 4000 by 2000 trigger box centred on
				// the popup catches clicks around it.
				if (col == null)
					col = _CurrentPopup.gameObject.GetComponent<BoxCollider>();
				col.size = new Vector3(4000,2000,0);
				col.center = new Vector3(0,0,.2f);
				col.isTrigger = true;
			}
			else 
			{
				Debug.LogError ("[Popup] Error when instantiating popup");
				return;
			}
		}
		else
		{
			_CurrentPopup = popup;
			realpopup = popup;
		}
		
		// Popups kept inactive in the scene are activated with their whole hierarchy before
		// ShowPopup receives the args.
		if (!realpopup.gameObject.activeInHierarchy)
		{
			NavigationManager.SetActiveState(realpopup.transform, true);
		}
			
		realpopup.ShowPopup(args);
		
		Valbezo.Ads.Instance.HideBanner();
	}
	
	
	/// <summary>
	/// Disables and records every collider under the current screen, if it is active, and under the
	/// two banners; RestoreColliders re-enables exactly those, so it must follow a DisableColliders
	/// call, which is what creates the list.
	/// </summary>
	private static void DisableColliders()
	{
		_collidersListDisabled = new List<Collider>();
		
		if ((NavigationManager.CurrentScreen != null) && (NavigationManager.CurrentScreen.gameObject.activeSelf))
		{
			Collider[] GUI_colliders = NavigationManager.CurrentScreen.GetComponentsInChildren<Collider>();
			
			
			foreach(Collider col in GUI_colliders)
			{
				col.enabled = false;
				_collidersListDisabled.Add(col);
			}
		}
		
		TopBannerScreenEvents topBanner = (TopBannerScreenEvents) Object.FindObjectOfType(typeof(TopBannerScreenEvents));
		if (topBanner)
		{
			Collider[] topBanner_colliders = topBanner.GetComponentsInChildren<Collider>();
			
			
			foreach(Collider col in topBanner_colliders)
			{
				col.enabled = false;
				_collidersListDisabled.Add(col);
			}	
		}

		NavigationBarBFF bottomBanner = (NavigationBarBFF) Object.FindObjectOfType(typeof(NavigationBarBFF));
		if ( bottomBanner )
		{
			Collider[] bottomBanner_colliders = bottomBanner.GetComponentsInChildren<Collider>();
			
			
			foreach(Collider col in bottomBanner_colliders)
			{
				col.enabled = false;
				_collidersListDisabled.Add(col);
			}			
		}
	}
	
	private static void RestoreColliders()
	{
		foreach(Collider col in _collidersListDisabled)
		{
			col.enabled = true;
		}
		_collidersListDisabled.Clear();
	}
	
	public static void OnPopupFinished()
	{
		// Parked priority popups come back before waiting ones, oldest first; they are only moved
		// back into place, so ShowPopup is not run again for them.
		if (_activatedpopup.Count > 0)
		{
			_activatedpopup[0].transform.localPosition = _activatedpopup[0].startPos;
			_CurrentPopup = _activatedpopup[0];
			_activatedpopup.RemoveAt(0);
		}
		else if (_waitingPopup.Count > 0)
		{
			ShowPopup(_waitingPopup[0].popup, _waitingPopup[0].parent, _waitingPopup[0].args);
			_waitingPopup.RemoveAt(0);
		}
		else
		{
			_bDisplayingPopup = false;
			if (AllPopupAreFinished != null) AllPopupAreFinished();
		}
	}

	/// <summary>
	/// Unlike popups there is no priority path: the first request shows at once and returns true,
	/// and later ones wait in order until OnFloatingTextFinished pulls them.
	/// </summary>
	public static bool AskForFloatingText(SkippableFloatingText floatingText, Transform parent, string text)
	{
		if (!_bDisplayingFloatingText)
		{
			ShowFloatingText(floatingText, parent, text);
			_bDisplayingFloatingText = true;
			return true;
		}

		WaitingFloatingText newFloatingText;
		newFloatingText.parent = parent;
		newFloatingText.floatingText = floatingText;
		newFloatingText.text = text;
		
		_waitingFloatingTexts.Add(newFloatingText);
		
		return false;
	}

	/// <summary>
	/// Mirrors ShowPopup: a parent means a clone under it, no parent means the given object is
	/// used, and the text is passed to MoveIn after activation.
	/// </summary>
	private static void ShowFloatingText(SkippableFloatingText floatingText, Transform parent, string text)
	{
		SkippableFloatingText realFloatingText;
		// If an anchor was specified, instanciate not as a prefab
		if ( parent != null )
		{
			// To make sure no cache modif touch the prefab
			SkippableFloatingText newFloatingText = Object.Instantiate(floatingText) as SkippableFloatingText;
			newFloatingText.transform.parent = parent;
			
			if (newFloatingText)
			{
				UIPanel realpanel = newFloatingText.GetComponent<UIPanel>();				
				if (realpanel) realpanel.transform.localScale = Vector3.one;

				realFloatingText = newFloatingText;
			}
			else 
			{
				Debug.LogError ("[FloatingText] Error when instantiating floatingText");
				return;
			}
		}
		else
		{
			realFloatingText = floatingText;
		}

		if (!realFloatingText.gameObject.activeInHierarchy)
		{
			NavigationManager.SetActiveState(realFloatingText.transform, true);
		}
			
		realFloatingText.MoveIn(text);
		
		Valbezo.Ads.Instance.HideBanner();
	}

	/// <summary>
	/// Must be called when a floating text ends; otherwise waiting texts are never shown and
	/// DisplayingFloatingText stays true.
	/// </summary>
	public static void OnFloatingTextFinished()
	{
		if (_waitingFloatingTexts.Count > 0)
		{
			ShowFloatingText(_waitingFloatingTexts[0].floatingText, _waitingFloatingTexts[0].parent, _waitingFloatingTexts[0].text);
			_waitingFloatingTexts.RemoveAt(0);
		}
		else
		{
			_bDisplayingFloatingText = false;
			if (AllFloatingTextAreFinished != null) AllFloatingTextAreFinished();
		}
	}
}
