/*
 * Displays a stage clear rank and clear time on a result screen. setRank turns on the icon for the
 * rank and writes the time as hours, minutes and seconds. It then picks bronze, silver or gold
 * sprite names for the C, B, A and every S sprite, by difficulty.
 */
using UnityEngine;

namespace Rs2 {
	public class RankIcon : MonoBehaviour {
        [SerializeField] UISprite rankSpriteC;
        [SerializeField] UISprite rankSpriteB;
        [SerializeField] UISprite rankSpriteA;
        [SerializeField] UISprite[] rankSpritesS;

        [SerializeField] GameObject[] rankIcons;

        [SerializeField] UILabel clearTime;

        public void setRank(StageDifficulty difficulty, ClearRank clearRank, int time) {
            // The rank's enum value minus one indexes rankIcons, and values of zero or below fall
            // back to the first icon. Icons turned on by earlier calls are not turned off here.
            int rankIndex = (int)clearRank - 1;
            if (rankIndex < 0)
                rankIndex = 0;

            rankIcons[rankIndex].SetActive(true);

            //print time
            int hour = time / (60 * 60);
            int min = time % (60 * 60) / 60;
            int sec = time % 60;

            clearTime.text = string.Format("{0:00}:{1:00}:{2:00}", hour, min, sec);

            setDiffidculty(difficulty);
        }

        private void setDiffidculty(StageDifficulty difficulty) {

            // A difficulty other than these three leaves all sprite names unchanged.
            switch (difficulty) {
                case StageDifficulty.Normal:
                    rankSpriteC.spriteName = "Result_C_Bronze";
                    rankSpriteB.spriteName = "Result_B_Bronze";
                    rankSpriteA.spriteName = "Result_A_Bronze";
                    setRankSpriteSName("Result_S_Bronze");
                    break;

                case StageDifficulty.Hard:
                    rankSpriteC.spriteName = "Result_C_Silver";
                    rankSpriteB.spriteName = "Result_B_Silver";
                    rankSpriteA.spriteName = "Result_A_Silver";
                    setRankSpriteSName("Result_S_Silver");
                    break;

                case StageDifficulty.VeryHard:
                    rankSpriteC.spriteName = "Result_C_Gold";
                    rankSpriteB.spriteName = "Result_B_Gold";
                    rankSpriteA.spriteName = "Result_A_Gold";
                    setRankSpriteSName("Result_S_Gold");
                    break;

            }
        }

        /// <summary>
        /// Writes the same sprite name to every entry of the S sprite array.
        /// </summary>
        private void setRankSpriteSName(string name) {
            int rankIndex = 0;
            while (rankIndex < rankSpritesS.Length) {
                rankSpritesS[rankIndex].spriteName = name;
                ++rankIndex;
            }
        }
	}

}
