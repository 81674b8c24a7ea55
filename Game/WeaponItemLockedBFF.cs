/*
 * Fills a locked weapon card's overlay with the rank that unlocks the weapon and the number of
 * ranks the player still lacks. Init must run before SetShopItem, because it finds the two labels
 * by name.
 */
using UnityEngine;

public class WeaponItemLockedBFF : MonoBehaviour
{
    UILabel _rankLabel;
    UILabel _remainingRankNumberLabel;    

    /// <summary>
    /// Initializes Labels of the classic refrerences.
    /// </summary>
    public void Init()
    {
        UILabel[] labels = GetComponentsInChildren<UILabel>();
        foreach (UILabel label in labels)
        {
            if (label.name.Equals("Label_Rank"))
            {
                _rankLabel = label;
                continue;
            }

            if (label.name.Equals("Label_RemainingRankNumber"))
            {
                _remainingRankNumberLabel = label;
                continue;
            }
        }        
    }

    /// <summary>
    /// Displays the rank required to unlock an item and the number of ranks remaining.
    /// </summary>
    /// <param name="weaponShopItem"> The weapon shop item.</param> 
    public void SetShopItem(Valbezo.ShopItem weaponShopItem)
    {
        // These two items return early and leave both labels as they were.
        if (weaponShopItem.Name.Equals("PowerFlamethrower") || weaponShopItem.Name.Equals("PowerMachineGun"))
            return;

        // Matches only dependencies whose exact type is GameplayDependency with the
        // "playerLevelIndex" key, and takes the first one found.
        Valbezo.GameplayDependency levelDependency = (Valbezo.GameplayDependency)weaponShopItem.Dependencies.Find(d => d.GetType() == typeof(Valbezo.GameplayDependency) && ((Valbezo.GameplayDependency)d).SaveKey == "playerLevelIndex");
        int levelIndex = levelDependency.IntCompareValue;
        if (levelDependency.Operation != Valbezo.GameplayDependency.EOperation.E_OPERATION_INT_GREATER && levelDependency.Operation != Valbezo.GameplayDependency.EOperation.E_OPERATION_INT_GREATER_OR_EQUAL)
            Debug.LogError("[WeaponItemLocked] unexpected dependency operation, assuming E_OPERATION_INT_GREATER_OR_EQUAL.");
        // A strict comparison needs one more level. "Greater than 4" gives index 5, while "greater
        // or equal 4" stays 4, and any other operation is treated as greater or equal.
        levelIndex += levelDependency.Operation == Valbezo.GameplayDependency.EOperation.E_OPERATION_INT_GREATER ? 1 : 0;

        var currentLevelInfo = ScoreManager.GetCurrentLevelInfo();

        _rankLabel.KeyLoc = StaticGameData.levels[levelIndex].levelKeyLoc;
        // The remaining count is the required index minus the current one; required 5 with current
        // 2 shows "3".
        _remainingRankNumberLabel.text = (levelIndex - currentLevelInfo.levelIndex).ToString();
    }

}
