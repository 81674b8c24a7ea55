/*
 * Scene-wide single gift manager that, when the player comes back from a game, raises
 * ShowBrandBoostItem once the upgrade tutorial has been finished and no interstitial ad is about
 * to show.
 */
using UnityEngine;

public class GiftItemManager : MonoBehaviour
{
#region Singleton Instance  
    static GiftItemManager _instance = null;
    public static GiftItemManager Instance
    {
        get { return _instance; }
    }
    #endregion

    private bool _shouldDisplayOffer = false;
    /// <summary>
    /// Read-once: each get returns the pending value and clears it, so only the first reader after
    /// it is set sees true.
    /// </summary>
    public bool ShouldDisplayOffer 
    {
        get
        {
            bool result = _shouldDisplayOffer;
            _shouldDisplayOffer = false;
            return result;
        }
    }

    private void Awake()
    {
        // A second instance logs an error and replaces the first.
        if (_instance != null) Debug.LogError("There is multiple instance of the GiftItem Manager!!!!");
        _instance = this;
        HasFinishTuto();
    }

    private bool _tutoHasEnded = false;

    /// <summary>
    /// Checks storage until the flag is found true, then stops checking.
    /// </summary>
    private void CheckEndedTuto()
    {
        if (!_tutoHasEnded)
        {
            HasFinishTuto();
        }
    }

    private bool HasFinishTuto()
    {
        bool seenTuto;

        if (Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.USER, "hasFinishTutoUpgrade", out seenTuto))
        {
            if (seenTuto){
                _tutoHasEnded = true;
                return true;
            }
        }
        return false;
    }

    public System.Action ShowBrandBoostItem;
    public void BackFromInGame()
    {
        Debug.Log("[GiftItem] Back from in game");
        
        CheckEndedTuto();
        
        // Reads InterstitialManager's flag as set by its last ShowInterstitial, so for a given
        // return InterstitialManager.BackFromInGame has to run before this one.
        if (_tutoHasEnded && !InterstitialManager.Instance.WillDisplayInterstitial)
        {
            if (ShowBrandBoostItem != null)
                ShowBrandBoostItem();
        }
    }
}
