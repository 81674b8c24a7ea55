/*
 * Stacks the social bar's buttons vertically once at start: each service button is shown or hidden
 * by whether its service reports itself enabled, and the visible ones take consecutive slots
 * starting at firstYPosition, spaced by spaceBetweenButtons. Hidden buttons get no slot and are
 * pushed far off-screen, so the remaining buttons close the gap. The order is options, Facebook,
 * PocketChange, GetMoreGames, Google+ share, then PlayPhone. The click handlers forward to the
 * matching service.
 */
using UnityEngine;
using System.Collections.Generic;
using Valbezo;


/**
 * @brief The Social Bar
 */
public class SocialBarBFF : MonoBehaviour
{
	[SerializeField] private UIButton		 		optionsButton;
	[SerializeField] private UIButton				facebookButton;
	[SerializeField] private UIButton				gmgButton;
	[SerializeField] private UIButton				pocketChangeButton;
	[SerializeField] private UIButton				googleShareButton;
	[SerializeField] private UIButton				playPhoneButton;
	[SerializeField] private float					firstYPosition;
	[SerializeField] private float					spaceBetweenButtons;
	
	
	///////////////////////////////////////////////////////
	// PRIVATE
	Vector3 getPosition(Vector3 current, int i)
	{
		// Only Y is replaced: slot 0 sits at firstYPosition and slot 2 at firstYPosition + 2 *
		// spaceBetweenButtons, while X and Z are kept.
		return new Vector3(current.x, firstYPosition + spaceBetweenButtons * i, current.z);
	}
	
	void Start()
	{
		PlaceButtons();
	}
	
	void PlaceButtons()
	{
		Debug.Log("[SocialBar]Placing Buttons");
		
		// Starts at -1 because each placement pre-increments, so the first visible button gets
		// slot 0; for example, with options hidden and Facebook and GetMoreGames shown, Facebook
		// takes slot 0 and GetMoreGames slot 1.
		int i = -1;
		
		// The options button's active state is not changed here; it is only slotted when it is
		// already active.
		if(optionsButton.gameObject.activeInHierarchy)
		{
			optionsButton.gameObject.transform.localPosition = getPosition(optionsButton.gameObject.transform.localPosition, ++i);
		}
		
		// activeInHierarchy also depends on the parents, so under an inactive parent a button gets
		// no slot even when its service is enabled.
		facebookButton.gameObject.SetActive(Facebook.Instance.IsEnabled());
		if(facebookButton.gameObject.activeInHierarchy)
		{
			facebookButton.gameObject.transform.localPosition = getPosition(facebookButton.gameObject.transform.localPosition, ++i);
		}
		else
		{
			// We need to hide it because the Facebook.Instance.IsEnabled() 
			// method can return false AFTER the normal launch of the game
			// for example : a "chain" access from a trusted application...
			// BECAUSE WE DON'T WANT TO KILL ALL THE GAME AT EACH LAUNCH...
			facebookButton.gameObject.transform.localPosition += new Vector3(0.0f, 10000.0f, 0.0f);
		}
		
		
		pocketChangeButton.gameObject.SetActive(Valbezo.PocketChange.instance.enabled);
		if(pocketChangeButton.gameObject.activeInHierarchy)
		{
			pocketChangeButton.transform.localPosition = getPosition(pocketChangeButton.transform.localPosition, ++i);
		}
		else
		{
			// As with Facebook, a hidden button is moved 10000 units up rather than left where it
			// was.
			pocketChangeButton.gameObject.transform.localPosition += new Vector3(0.0f, 10000.0f, 0.0f);
		}
		
		
		gmgButton.gameObject.SetActive(Valbezo.GetMoreGames.instance.IsEnabled());
		if(gmgButton.gameObject.activeInHierarchy)
		{
			gmgButton.transform.localPosition = getPosition(gmgButton.transform.localPosition, ++i);
		}
		else
		{
			gmgButton.gameObject.transform.localPosition += new Vector3(0.0f, 10000.0f, 0.0f);
		}
		
		
		googleShareButton.gameObject.SetActive(Valbezo.GooglePlus.instance.IsEnabled());
		
		if(googleShareButton.gameObject.activeInHierarchy)
		{
			googleShareButton.transform.localPosition = getPosition(googleShareButton.transform.localPosition, ++i);
		}
		else
		{
			googleShareButton.gameObject.transform.localPosition += new Vector3(0.0f, 10000.0f, 0.0f);
		}
		
		playPhoneButton.gameObject.SetActive(Valbezo.PlayPhone.instance.IsEnabled());
		
		if(playPhoneButton.gameObject.activeInHierarchy)
		{
			playPhoneButton.transform.localPosition = getPosition(playPhoneButton.transform.localPosition, ++i);
		}
		else
		{
			playPhoneButton.gameObject.transform.localPosition += new Vector3(0.0f, 10000.0f, 0.0f);
		}
	}
	
	void OnGetMoreGameClick()
	{
		Debug.Log("[SocialBar] OnGetMoreGameClick");
		
		GetMoreGames.instance.DisplayGMG();
		
		// The event carries no parameters, so an empty dictionary is passed.
		Analytics.instance.LogEvent("GetMoreGamesClick", new Dictionary<string, string>());
	}
	
	void OnPocketChangeClick()
	{
		Debug.Log("[SocialBar] OnPocketChangeClick");
		
		PocketChange.instance.OpenShop();
	}
	
	void OnGoogleShareClick()
	{
		Debug.Log("[SocialBar] OnGoogleShareClick");
		
		GooglePlus.instance.DisplayShare();
	}
	
	void OnPlayPhoneClick()
	{
		Debug.Log("[SocialBar] OnPlayPhoneClick");
		
		PlayPhone.instance.DisplayPGN();
	}
}
