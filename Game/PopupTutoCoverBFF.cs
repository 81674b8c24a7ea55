/*
 * Tutorial popup for cover. After the base setup, it shows a piercing bullets button only when the
 * piercing upgrade for the equipped tap weapon is not owned, and makes that button close the popup
 * and open the armory.
 */
using Valbezo;
using UnityEngine;


public class PopupTutoCoverBFF : PopupTutoBFF
{
    [SerializeField] private UIButton _buttonPiercing;

    public override void ShowPopup(object[] args)
    {
        base.ShowPopup(args);

        // Starts true, so with no tap weapon, or a weapon type other than shotgun or rifle, the
        // button stays hidden.
        bool isPiercingBulletsOwned = true;

        AbstractWeapon tapWeapon = AbstractWeapon.GetInstanceByType(AbstractWeapon.EWeaponType.E_TAP);
        AbstractWeapon.EWeapon tapWeaponType = tapWeapon != null ? tapWeapon.Type : AbstractWeapon.EWeapon.E_NONE;
        if(tapWeaponType == AbstractWeapon.EWeapon.E_SHOTGUN)
        {
            isPiercingBulletsOwned = Shop.Instance.GetShopItem("PowerShotgunPiercingBullets").IsOwned;
        }
        else if(tapWeaponType == AbstractWeapon.EWeapon.E_SIMPLERIFLE)
        {
            isPiercingBulletsOwned = Shop.Instance.GetShopItem("PowerRiflePiercingBullets").IsOwned;
        }
        else
        {
            Debug.LogError("[PopupTutoCoverBFF] No tap weapon equipped!");
        }
        _buttonPiercing.gameObject.SetActive(!isPiercingBulletsOwned);
        if(!isPiercingBulletsOwned)
        {
            UIButtonMessage buttonMessage = _buttonPiercing.GetComponent<UIButtonMessage>();
            if(buttonMessage != null)
            {
                buttonMessage.target = gameObject;
                buttonMessage.functionName = "OnArmoryButton";
            }
            else
            {
                Debug.LogError("[PopupTutoCoverBFF] No tap weapon equipped!");
            }
        }
    }

    /// <summary>
    /// Closes through the back path first, which resumes the game and notifies TutoManager, then
    /// asks the HUD to open the armory.
    /// </summary>
    private void OnArmoryButton()
    {
        OnBackActionCalled();

        HUDInGameBFFControl.Instance.OnCoverTutoArmory();
    }
}//-- class
