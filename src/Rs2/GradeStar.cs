/*
 * Lays out up to five grade stars for an NPC group index. It enables as many stars as the index
 * implies, gives them the sprite for that index's grade, and positions the visible stars using
 * offsets computed for the given width.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Rs2
{
    public class GradeStar : MonoBehaviour
    {
        [SerializeField] private UISprite[] stars = null;

        public void setGrade(int width, int groupIndex, bool isAlignCenter = true)
        {
            float[] poses = ContentHelper.Supporter.getGradeOffsetForGUI(width, (int) stars[0].width, groupIndex, isAlignCenter, -5);
            ItemGrade.Value grade = NpcCode.getNpcGrade(groupIndex);
            // The star count cycles from 1 to 5: index 7 gives 2 stars and index 10 gives 5. The
            // stars array needs at least five entries.
            int numStar = groupIndex % 5 == 0 ? 5 : groupIndex % 5;
            for (int i = 0; i < 5; ++i)
            {
                bool isEnabled = i < numStar;
                this.stars[i].enabled = isEnabled;
                this.stars[i].spriteName = getGradeStar(grade);
                // Hidden stars keep their old position; only the enabled stars are moved.
                if (isEnabled == true)
                {
                    this.stars[i].transform.localPosition = new Vector3(poses[i], this.stars[i].transform.localPosition.y, 0);
                }
            }
        }

        static public string getGradeStar(ItemGrade.Value grade)
        {
            switch (grade)
            {
                case ItemGrade.Value.Normal: return "CD_Star_1";
                case ItemGrade.Value.Masterpiece: return "CD_Star_2";
                case ItemGrade.Value.Artifact: return "CD_Star_3";
                case ItemGrade.Value.Legend: return "CD_Star_4";
                case ItemGrade.Value.Mythic: return "CD_Star_5";
            }

            // Grades not listed fall back to the Normal sprite.
            return "CD_Star_1";
        }
    }
}
