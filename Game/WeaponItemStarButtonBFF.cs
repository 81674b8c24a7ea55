/*
 * Shows a weapon's bought upgrades as gold star sprites, found by name in Init, which must run
 * before SetWeaponLevel.
 */
using UnityEngine;

public class WeaponItemStarButtonBFF : MonoBehaviour {

    UISprite[] _starUpgradeArray;
    UISprite[] _emptyStarUpgradeArray;

    /// <summary>
    /// Finds the star and empty star UISprites of the item.
    /// </summary>
    public void Init()
    {
        // Four slots match the four upgrades Refresh counts; a sprite name that is not found
        // leaves its slot null.
        _starUpgradeArray = new UISprite[4];
        _emptyStarUpgradeArray = new UISprite[4];
        UISprite[] sprites = GetComponentsInChildren<UISprite>();
        foreach (UISprite sprite in sprites)
        {
            if (sprite.name.Equals("Sprite_Weapon1"))
            {
                _starUpgradeArray[0] = sprite;
                continue;
            }
            if (sprite.name.Equals("Sprite_Weapon2"))
            {
                _starUpgradeArray[1] = sprite;
                continue;
            }
            if (sprite.name.Equals("Sprite_Weapon3"))
            {
                _starUpgradeArray[2] = sprite;
                continue;
            }
            if (sprite.name.Equals("Sprite_Weapon4"))
            {
                _starUpgradeArray[3] = sprite;
                continue;
            }

            if (sprite.name.Equals("Sprite_EmptyStar1"))
            {
                _emptyStarUpgradeArray[0] = sprite;
                continue;
            }
            if (sprite.name.Equals("Sprite_EmptyStar2"))
            {
                _emptyStarUpgradeArray[1] = sprite;
                continue;
            }
            if (sprite.name.Equals("Sprite_EmptyStar3"))
            {
                _emptyStarUpgradeArray[2] = sprite;
                continue;
            }
            if (sprite.name.Equals("Sprite_EmptyStar4"))
            {
                _emptyStarUpgradeArray[3] = sprite;
                continue;
            }
        }        
    }

    /// <summary>
    /// Displays one golden star per upgrade and hides the rest for one weapon.
    /// </summary>
    /// <param name="level"> Number of upgrades bought.</param>
    public void SetWeaponLevel(int level)
    {
        // The first loop enables stars below level and the second disables the rest. Level 2
        // enables slots 0 and 1 and disables 2 and 3, level 0 disables all four, and a level above
        // 4 enables all four.
        for (int i = 0; i < level && i < _starUpgradeArray.Length; i++)
        {
            _starUpgradeArray[i].enabled = true;
        }
		for (int i = level; i < _starUpgradeArray.Length; i++) {
			_starUpgradeArray[i].enabled = false;
		}
    }
}
