/*
 * Shows which achievements are unlocked on a grid of 4 rows of 3 cells. Each time the screen
 * switches in, it hides both banners and switches each cell between its unlocked and locked
 * sprite.
 */
using Valbezo;
using UnityEngine;
using UnityEngine.Assertions;

public class AchievementsScreenBFF : MonoBehaviour
{
    [SerializeField]
    private UIGrid _UIGrid;

    void onSwitchMiddle()
    {
        NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.BottomBanner, false);
        NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.TopBanner, false);

        for (int i = 0; i < 4; i++ )
        {
            GameObject row = _UIGrid.transform.GetChild(i).gameObject;
            for (int j = 0; j < 3; j++)
            {
                Transform cell = row.transform.GetChild(j);

                GameObject spriteUnlocked = cell.Find("Sprite_AchievementUnlocked").gameObject;
                GameObject spriteLocked = cell.Find("SlicedSprite_AchievementLocked").gameObject;

                // Cells map row by row to achievement indices, so row 2, cell 1 reads achievement
                // 2*3+1 = 7. Every cell needs both named sprite children.
                bool isUnlock = UserGameCenter.Instance.IsAchievementUnlocked(i * 3 + j);

                spriteUnlocked.SetActive(isUnlock);
                spriteLocked.SetActive(!isUnlock);
            }
        }
    }

    void Start()
    {

    }

    void Update()
    {

    }
}
