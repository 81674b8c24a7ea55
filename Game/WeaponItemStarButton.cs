/*
 * Shows a weapon's upgrade level as up to four stars found by child name. Init must run before
 * SetWeaponLevel, which enables the first level stars and disables the rest.
 */
using UnityEngine;

public class WeaponItemStarButton : MonoBehaviour 
{
    #region Init functions
    public void Init()
    {
        // Four fixed slots, one per upgrade; a missing child leaves its slot null.
        this.starUpgradeArray = new UISprite[4];
        this.emptyStarUpgradeArray = new UISprite[4];
        UISprite[] spriteArray = this.GetComponentsInChildren<UISprite>();
        for (int i = 0; i < spriteArray.Length; ++i)
        {
            if (spriteArray[i].name.Equals("Sprite_Weapon1"))
            {
                this.starUpgradeArray[0] = spriteArray[i];
            }
            else if (spriteArray[i].name.Equals("Sprite_Weapon2"))
            {
                this.starUpgradeArray[1] = spriteArray[i];
            }
            else if (spriteArray[i].name.Equals("Sprite_Weapon3"))
            {
                this.starUpgradeArray[2] = spriteArray[i];
            }
            else if (spriteArray[i].name.Equals("Sprite_Weapon4"))
            {
                this.starUpgradeArray[3] = spriteArray[i];
            }
            else if (spriteArray[i].name.Equals("Sprite_EmptyStar1"))
            {
                this.emptyStarUpgradeArray[0] = spriteArray[i];
            }
            else if (spriteArray[i].name.Equals("Sprite_EmptyStar2"))
            {
                this.emptyStarUpgradeArray[1] = spriteArray[i];
            }
            else if (spriteArray[i].name.Equals("Sprite_EmptyStar3"))
            {
                this.emptyStarUpgradeArray[2] = spriteArray[i];
            }
            else if (spriteArray[i].name.Equals("Sprite_EmptyStar4"))
            {
                this.emptyStarUpgradeArray[3] = spriteArray[i];
            }
        }
    }

    #endregion

    /// <summary>
    /// Example: level 2 enables stars 0 and 1 and disables 2 and 3; any level above 4 enables all
    /// four, because the first loop also stops at the array length.
    /// </summary>
    public void SetWeaponLevel(int level)
    {
        // Filling star for upgrades
        for (int i = 0; i < level && i < this.starUpgradeArray.Length; i++)
        {
            starUpgradeArray[i].enabled = true;
        }
        for (int i = level; i < this.starUpgradeArray.Length; i++)
        {
            starUpgradeArray[i].enabled = false;
        }
    }

    private UISprite[] starUpgradeArray;
    private UISprite[] emptyStarUpgradeArray;

}
