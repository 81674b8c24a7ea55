/*
 * Price entry for the rescue team consumable. While enabled, it listens for the rescue team
 * finishing, then ends the HUD rescue team and hides itself. Buying uses the consumable and
 * continues the wave. Awake also subscribes to the in-game scene exit, whose handler drops both
 * subscriptions, and OnDestroy runs that handler if it never ran.
 */
using Valbezo;
using UnityEngine;

public class RescueTeamSerializedPriceItemBFF : SerializedPriceEntry
{
    /// <summary>
    /// Tracks the RescueTeamHasFinishedEvent subscription so that it is added and removed only
    /// once.
    /// </summary>
    private bool _listeningEvent = false;
    private bool _registeredOnExitScene = false;

    protected override void ExtraBuyButtonClick()
    {
        CallRescueTeam();
    }

    void OnDestroy()
    {
        if (_registeredOnExitScene)
        {
            OnStartExitScene();
        }
    }

    void Awake()
    {
        InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
        _registeredOnExitScene = true;
    }

    void OnEnable()
    {
        if(!_listeningEvent)
        {
            WaveManager.RescueTeamHasFinishedEvent += HandleRescueTeamHasFinishedEvent;
        }
        else
        {
            Debug.LogError("[RescueTeamSerializedPriceItem] already listening event! This should not happen!");
        }
        _listeningEvent = true;
    }

    void OnDisable()
    {
        if (_listeningEvent)
        {
            WaveManager.RescueTeamHasFinishedEvent -= HandleRescueTeamHasFinishedEvent;

        }
        _listeningEvent = false;
    }

    void OnStartExitScene()
    {
        if(_listeningEvent)
        {
            WaveManager.RescueTeamHasFinishedEvent -= HandleRescueTeamHasFinishedEvent;
            
        }
        _listeningEvent = false;

        InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
        _registeredOnExitScene = false;
    }

    /// <summary>
    /// Ignored while a popup is shown; otherwise sends OnBuyButtonClick to this object's
    /// components.
    /// </summary>
    void OnTryToBuyRescueTeam()
    {
        if (!NotificationsManager.DisplayingPopup)
        {
            SendMessage("OnBuyButtonClick");
        }
    }

    void HandleRescueTeamHasFinishedEvent(bool bVictory, WaveManager.MissionDescription missionDescription)
    {
        if (HUDInGameBFFControl.Instance != null)
        {
            HUDInGameBFFControl.Instance.EndRescueTeam();
        }

        gameObject.SetActive(false);
    }



    private void CallRescueTeam()
    {
        // Detached first, so this entry's finished handler no longer runs; the later removal in
        // OnDisable is then a no-op.
        WaveManager.RescueTeamHasFinishedEvent -= HandleRescueTeamHasFinishedEvent;

        //desactivate other rescue teams
        HUDInGameBFFControl.Instance.EndRescueTeam();
        
        //desactivate this one
        gameObject.SetActive(false);

        ShopItem rescueTeamConsumable = EntryAsItem;


        // WaveManager continues whether or not the consumable could be used; a failure is only
        // logged.
        if (rescueTeamConsumable != null && rescueTeamConsumable.UseConsumable())
        {
            Debug.Log("[RescueTeam] Calling rescue team.");
            WaveManager.Instance.Continue();
        }
        else
        {
            Debug.LogError("[RescueTeam] Not able to use rescue team consumable! Calling rescue team anyway! Is shop item null? " + (rescueTeamConsumable == null));
            WaveManager.Instance.Continue();
        }
    }
}
