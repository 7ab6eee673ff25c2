/*
 * Fills one reward row, either a coop row with an item icon and name or a competition row with a
 * rank label. Both update methods show one or the other, call setRewarUI to pick a two- or
 * three-reward layout from the list-wide flag, then call the matching showRewards overload.
 * Rewards 1 and 2 always get an icon and amount, while reward 3 is shown only when the list uses
 * the wide layout and this row has a valid third type.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2
{
    public class GuildTotalWarRewardInfoItem : MonoBehaviour
    {
        [SerializeField]
        private UISprite _itemIconSprite;
        [SerializeField]
        private UILabel _itemIconLabel;
        [SerializeField]
        private UILabel _rankLabel;
        [SerializeField]
        private UISprite _reward1TypeSprite;
        [SerializeField]
        private UILabel _reward1AmountLabel;
        [SerializeField]
        private UISprite _reward2TypeSprite;
        [SerializeField]
        private UILabel _reward2AmountLabel;
        [SerializeField]
        private UISprite _reward3TypeSprite;
        [SerializeField]
        private UILabel _reward3AmountLabel;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void updateCoopReward(GuildTotalWarCoopRewardTemplate template, bool showExtraReward)
        {
            // Coop rows show the item icon and name and hide the rank label; competition rows do
            // the reverse.
            this._itemIconSprite.gameObject.SetActive(true);
            this._rankLabel.gameObject.SetActive(false);
            this._itemIconSprite.spriteName = template.idleIconName;
            this._itemIconLabel.text = L10n.getDataCodeName(template.rewardCode);
            this.setRewarUI(showExtraReward);
            this.showRewards(template, showExtraReward);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void updateCompeteReward(GuildTotalWarCompeteRewardTemplate template, bool showExtraReward)
        {
            this._itemIconSprite.gameObject.SetActive(false);
            this._rankLabel.gameObject.SetActive(true);
            string str1 = L10n.getText("txt_ui_guild_totalwar_rank_1");
            string str2 = L10n.getText("txt_ui_guild_totalwar_rank_to_rank_2");
            string str3 = L10n.getText("txt_ui_guild_totalwar_rank_to_end_1");
            string rankText = string.Empty;
            // Three cases: equal bounds use the single-rank text (min 1, max 1 gives rank 1); a
            // max below uint.MaxValue uses the range text (min 4, max 10); a max of uint.MaxValue
            // marks an open-ended bracket and uses the from-rank text with min only (min 11).
            if (template.rankMin == template.rankMax)
                rankText = string.Format(str1, (object)L10n.toIntString<uint>(template.rankMin));
            else if (template.rankMax != uint.MaxValue)
                rankText = string.Format(str2, (object)L10n.toIntString<uint>(template.rankMin), (object)L10n.toIntString<uint>(template.rankMax));
            else
                rankText = string.Format(str3, (object)L10n.toIntString<uint>(template.rankMin));
            this._rankLabel.text = rankText;
            // setRewarUI must run before showRewards, since it activates the third sprite in the
            // wide layout and showRewards may then deactivate it for this row.
            this.setRewarUI(showExtraReward);
            this.showRewards(template, showExtraReward);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void showRewards(GuildTotalWarCoopRewardTemplate template, bool showExtraReward)
        {
            this._reward1TypeSprite.spriteName = BaseDataTable<ConsumableItemTable, ConsumableItemTemplate, DataCode.Value>.instance.getTemplate(template.rewrd1Type).entry.icon_name;
            // Amounts are stored as strings and formatted through L10n.toIntString for display.
            this._reward1AmountLabel.text = L10n.toIntString<string>(template.reward1Amount);
            this._reward2TypeSprite.spriteName = BaseDataTable<ConsumableItemTable, ConsumableItemTemplate, DataCode.Value>.instance.getTemplate(template.rewrd2Type).entry.icon_name;
            this._reward2AmountLabel.text = L10n.toIntString<string>(template.reward2Amount);
            // Both conditions are needed: the list may use the wide layout while this row has no
            // valid third reward, leaving the slot hidden.
            if (showExtraReward && DataCode.isValid(template.rewrd3Type))
                this.shouldShowExtraReward(template.rewrd3Type, template.reward3Amount);
            else
                this._reward3TypeSprite.gameObject.SetActive(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void showRewards(GuildTotalWarCompeteRewardTemplate template, bool showExtraReward)
        {
            // Same steps as the coop overload, applied to the competition template's fields.
            this._reward1TypeSprite.spriteName = BaseDataTable<ConsumableItemTable, ConsumableItemTemplate, DataCode.Value>.instance.getTemplate(template.rewrd1Type).entry.icon_name;
            this._reward1AmountLabel.text = L10n.toIntString<string>(template.reward1Amount);
            this._reward2TypeSprite.spriteName = BaseDataTable<ConsumableItemTable, ConsumableItemTemplate, DataCode.Value>.instance.getTemplate(template.rewrd2Type).entry.icon_name;
            this._reward2AmountLabel.text = L10n.toIntString<string>(template.reward2Amount);
            if (showExtraReward && DataCode.isValid(template.rewrd3Type))
                this.shouldShowExtraReward(template.rewrd3Type, template.reward3Amount);
            else
                this._reward3TypeSprite.gameObject.SetActive(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void setRewarUI(bool showExtraReward)
        {
            // The wide layout moves rewards 1 and 2 left (x -148 and 23) to make room for the
            // third; the narrow one spreads them to x -128 and 114 and hides the third.
            if (showExtraReward)
            {
                this._reward1TypeSprite.gameObject.transform.localPosition = new Vector3(-148f, 0f, 0f);
                this._reward2TypeSprite.gameObject.transform.localPosition = new Vector3(23f, 0f, 0f);
                this._reward3TypeSprite.gameObject.SetActive(true);
            }
            else
            {
                this._reward1TypeSprite.gameObject.transform.localPosition = new Vector3(-128f, 0f, 0f);
                this._reward2TypeSprite.gameObject.transform.localPosition = new Vector3(114f, 0f, 0f);
                this._reward3TypeSprite.gameObject.SetActive(false);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void shouldShowExtraReward(DataCode.Value rewardCode, string amount)
        {
            this._reward3TypeSprite.gameObject.SetActive(true);
            ConsumableItemTemplate template = BaseDataTable<ConsumableItemTable, ConsumableItemTemplate, DataCode.Value>.instance.getTemplate(rewardCode);
            // Only the third sprite has its atlas loaded from the item template's atlasName;
            // rewards 1 and 2 keep whatever atlas their sprites already use.
            this._reward3TypeSprite.atlas = MonoSingleton<ResourceManager>.instance.loadAtlas(template.atlasName);
            this._reward3TypeSprite.spriteName = template.entry.icon_name;
            // Unlike rewards 1 and 2, the third amount is shown as given, without
            // L10n.toIntString.
            this._reward3AmountLabel.text = amount;
        }
    }
}
