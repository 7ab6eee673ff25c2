/*
 * Builds display text and asset names for world map stages: nation, region and difficulty names,
 * clear rank strings and nation icon names. Nation lookups index fixed arrays by the nation value
 * minus one. Region names are cut from a stage's localized name, and clear rank strings join a
 * difficulty prefix with a rank letter.
 */
using System;

namespace ContentHelper
{
public static class WorldMap
{
    public static string getNationName(Rs2.StageNation nation)
    {
        // Nation values start at 1, so value 1 reads index 0 (txt_ui_nation_dameld). A value of 9
        // or more gives index 8 or more and returns an empty string.
        var index = (byte)nation - 1;
        if (nationNames.Length <= index) {
            return string.Empty;
        }

        return Rs2.L10n.getText(nationNames[index]);
    }

    public static string getRegionName(Rs2.StageNation nation, byte region)
    {
        // The region's name is taken from the name of its stage 1 at normal difficulty.
        var code = Rs2.SceneCode.makeSceneCode(nation, region, 1, Rs2.StageDifficulty.Normal);
        var name = Rs2.L10n.getDataCodeName(code);
        if (string.IsNullOrEmpty(name)) {
            return name;
        }

        // Drops the last space-separated word and joins the rest with no spaces, so "A B C" gives
        // "AB" and a one-word name gives an empty string.
        var names = name.Split(' ');
        var n = names.Length - 1;
        var result = string.Empty;
        for (var i = 0; i < n; i++) {
			result = string.Format("{0}{1}", result, names[i]);
        }
        return result;
    }

    public static string getDifficultyName(Rs2.StageDifficulty difficulty)
    {
        switch (difficulty) {
        case Rs2.StageDifficulty.Normal:
            return Rs2.L10n.getText("txt_ui_complexity_normal");
        case Rs2.StageDifficulty.Hard:
            return Rs2.L10n.getText("txt_ui_complexity_hard");
        case Rs2.StageDifficulty.VeryHard:
            return Rs2.L10n.getText("txt_ui_complexity_very_hard");
        default:
            return string.Empty;
        }
    }

    public static string getClearRank(Rs2.StageDifficulty difficulty, byte clearRank)
    {
        // Only ranks 1 through 6 are accepted; 0 or 7 and above give an empty string.
        if (clearRank < 1 || 7 <= clearRank) {
            return string.Empty;
        }

		// Hard with rank S gives "Silver_Result_S". An unlisted difficulty leaves the prefix empty
		// and gives "_Result_S".
		return string.Format("{0}_Result_{1}", getClearRankDifficulty(difficulty), getClearRank(clearRank));
    }

    static string getClearRank(byte clearRank)
    {
        switch ((Rs2.ClearRank)clearRank) {
        case Rs2.ClearRank.C:
            return "C";
        case Rs2.ClearRank.B:
            return "B";
        case Rs2.ClearRank.A:
            return "A";
        case Rs2.ClearRank.S:
            return "S";
        case Rs2.ClearRank.SS:
            return "SS";
        case Rs2.ClearRank.SSS:
            return "SSS";
        default:
            return string.Empty;
        }
    }

    static string getClearRankDifficulty(Rs2.StageDifficulty difficulty)
    {
        switch (difficulty) {
        case Rs2.StageDifficulty.Normal:
            return "Bronze";
        case Rs2.StageDifficulty.Hard:
            return "Silver";
        case Rs2.StageDifficulty.VeryHard:
            return "Gold";
        default:
            return string.Empty;
        }
    }

    public static string getNationIconName(Rs2.StageNation nation, bool enable = true)
    {
        var index = (byte)nation - 1;
        // There are only five icon names, so nation values 6 to 8 have names but no icon and
        // return an empty string.
        if (nationIconNames.Length <= index) {
            return string.Empty;
        }

        // Passing enable as false appends "_Disable", so nation 2 gives "WM_Nacriema_Disable".
        return string.Format("{0}{1}", nationIconNames[index], enable ? string.Empty : "_Disable");
    }

    /// <summary>
    /// Ordered by nation value minus one; getNationName depends on this order.
    /// </summary>
    static string[] nationNames = new string[] {
        "txt_ui_nation_dameld",
        "txt_ui_nation_nacriema",
        "txt_ui_nation_godome",
        "txt_ui_nation_sorund",
        "txt_ui_nation_sorund_2",
        "txt_ui_nation_rerinope",
        "txt_ui_nation_augusta",
        "txt_ui_nation_eript",
    };

    static string[] nationIconNames = new string[] {
        "WM_Dameld",
        "WM_Nacriema",
        "WM_Godome",
        "WM_Sorund",
        "WM_Sorund2",
    };
}

}
