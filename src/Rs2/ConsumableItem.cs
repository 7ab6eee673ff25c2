using UnityEngine;
using System.Collections.Generic;
using Value = Rs2.DataCode.Value;

namespace Rs2 {
	public class ConsumableItem : InventoryItem {
		public ConsumableItemTemplate itemTemplate{get; private set;}

		/// <summary>
		/// amount items of itemTemplate owned under itemId.
		/// </summary>
		public ConsumableItem (ulong itemId, ConsumableItemTemplate itemTemplate, int amount) {
			this.itemId = itemId;
			this.itemTemplate = itemTemplate;
			setAmount (amount);
		}

		/// <summary>
		/// One item of code that is not owned, e.g. to show it in a tooltip.
		/// </summary>
		public ConsumableItem (Value code)
			: this (0, ConsumableItemTable.instance.getTemplate (code), 1) {
		}
		#region Properties.
		public override Value itemCode {
			get {
				return itemTemplate.consumableItemCode;
			}
		}
		#endregion Properties.

		#region Private Methods.
		#endregion Public Methods.

		#region Public Methods.
		public override bool use (int itemCount = 1) {
			if (!base.use (itemCount)) {
				return false;
			}

			// await to apply effect from server.
			// Skill id menaing it's all of consumable item effect are model on character skill.
			if (itemTemplate.isPotion) {
				Player player = MonoSingleton<PlayManager>.instance.localPlayer;

				// When synchronizing, the server applies the effect, and this call returns with no
				// local change.
				if (player.shouldSynchronize()) {
					player.cachedCharacterNetwork.reqSyncConsumableItemEffects (itemTemplate);
					return true;
				}

				player.cachedPlayerSkill.applyConsumableItemEffect (itemTemplate);

				// Outside guild total war the whole supporter formation gets the effect; in it
				// only live supporter summonees do.
				if (!MonoSingleton<SceneManager>.instance.isGuildTotalWar) {
					player.supporterFormation.applyConsumableItemEffect(itemTemplate);
					return true;
				}

				List<BaseEntity> summonees = player.summonees;
				if (null != summonees) {
					int count = summonees.Count;
					for (int i = 0; i < count; ++i) {
						BaseEntity entity = summonees [i];

						// Only supporters are buffed, and dead ones are skipped.
						if (!entity.isSupporter) {
							continue;
						}

						if (entity.isDead()) {
							continue;
						}

						// A supporter that is not a BaseCharacter gives null here and throws on
						// the next line.
						BaseCharacter bc = entity as BaseCharacter;
						bc.cachedCharacterSkill.applyConsumableItemEffect (itemTemplate);
					}
				}
			}

			// Non-potions still count as used once the base use succeeds.
			return true;
		}
		#endregion Public Methods.

	}
}
