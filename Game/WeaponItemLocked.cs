/*
 * Fills a locked weapon tile's rank label and its count of levels still needed, both taken from
 * the player-level dependency on the weapon's shop item.
 */
using UnityEngine;
using System;
using Valbezo;

public class WeaponItemLocked : MonoBehaviour 
{
    #region Init Functions
    public void Init()
    {
        // Call once before SetShopItem; an absent label name leaves its field null.
        UILabel[] labelArray = this.GetComponentsInChildren<UILabel>();
        for (int i = 0; i < labelArray.Length; ++i)
        {
            if (labelArray[i].name.Equals("Label_Rank"))
            {
                this.rankLabel = labelArray[i];
            }
            else if (labelArray[i].name.Equals("Label_RemainingRankNumber"))
            {
                this.remainingRankNumberLabel = labelArray[i];
            }
        }
    }
#endregion

    public void SetShopItem(Valbezo.ShopItem weaponShopItem)
    {
        if (weaponShopItem.Name.Equals("PowerFlamethrower"))
        {
            // Not appropriate for flamethrower power mode
            return ;
        }

        // Retreive level dependency
        GameplayDependency aLevelDependency = (GameplayDependency)weaponShopItem.Dependencies.Find(
            d => d.GetType() == typeof(GameplayDependency) && ((GameplayDependency)d).SaveKey == "playerLevelIndex" );
        
		// The other types of operations are no longer relevant
		Int32 levelKeyValue = aLevelDependency.IntCompareValue;

		if ( aLevelDependency.Operation != GameplayDependency.EOperation.E_OPERATION_INT_GREATER
		     && aLevelDependency.Operation != GameplayDependency.EOperation.E_OPERATION_INT_GREATER_OR_EQUAL)
		{
			Debug.LogError( "[WeaponItemLocked] unexpected dependency operation, assuming E_OPERATION_INT_GREATER_OR_EQUAL." );
		}
		// A strict greater-than makes the first qualifying level one above the compare value.
		// Example: GREATER with 4 requires level 5, and a player at level 2 sees 3 remaining.
		levelKeyValue += aLevelDependency.Operation == GameplayDependency.EOperation.E_OPERATION_INT_GREATER ? 1 : 0;
		
		
		ScoreManager.LevelInfo aLevelInfo = ScoreManager.GetCurrentLevelInfo() ;
		
		// levelKeyValue indexes StaticGameData.levels directly.
		rankLabel.KeyLoc  = StaticGameData.levels[ levelKeyValue ].levelKeyLoc;
		remainingRankNumberLabel.text  =  ( levelKeyValue - aLevelInfo.levelIndex ).ToString();
    }

    private UILabel rankLabel;
    private UILabel remainingRankNumberLabel;
}
