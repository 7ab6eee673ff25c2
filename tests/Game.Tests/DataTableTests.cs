using Rs2;
using Xunit;

namespace Game.Tests
{
    // The title screen loads the data tables (DataTableLoader.reloadAllAsync) after the patch step; the
    // jobs read their rules through the tables' own methods.
    public class DataTableTests
    {
        [Fact]
        public void TablesLoadedAtTheTitleAnswerThroughTheirOwnMethods()
        {
            using (var game = new GameHost())
            {
                game.RunUntil(() => game.IsActive("Four33Terms"));

                // Names come from the l10n tables by code.
                DataCode.Value swordsman = AvatarJob.getPlayerDataCodeByJob(JobType.Value.Swordsman);
                Assert.Equal("Swordsman", L10n.getJobName(JobType.Value.Swordsman));

                // A weapon's attack grows with its level and enchant; its sell price with its level.
                EquipTemplate sword = EquipTable.instance.getTemplate(PlayerTable.instance.getTemplate(swordsman).mainWeaponCode);
                Assert.Equal(20, sword.getAttackPoint(0, 1, ItemGrade.Value.Normal));
                Assert.Equal(35, sword.getAttackPoint(2, 5, ItemGrade.Value.Normal));
                Assert.Equal(60, sword.getSellCost(3));

                // Levels by experience, and the prohibited words of names and chat.
                Assert.Equal(1, ExpTable.instance.getTemplateByExp(99).level);
                Assert.Equal(2, ExpTable.instance.getTemplateByExp(100).level);
                Assert.True(ProhibitedWordTable.isContainProhibitedWord("you cheater"));
                Assert.False(ProhibitedWordTable.isContainProhibitedWord("good game"));
            }
        }
    }
}
