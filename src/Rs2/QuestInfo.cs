/*
 * Tracks a player's progress on one quest template and derives its display state from the accepted
 * and cleared flags, a progress count and an end time. questState builds on isRewardable, which
 * for two target-type codes checks the account's gold instead of currentCount, so the state can
 * change without this object changing. QuestUpdateInfo is a small value that carries a target
 * type, a count and a flag for a progress change.
 */
namespace Rs2 {
    public class QuestInfo : QuestTemplate {
        public byte questType;

        public uint currentCount;

        public bool isAccepted;

        public bool isCleared;

        public System.DateTime endTime;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public QuestInfo(Schemas.quest_t entry, byte questType, uint currentCount, bool isAccepted, bool isCleared, System.DateTime endTime) : base(entry) {
            this.questType = questType;
            this.currentCount = currentCount;
            this.isAccepted = isAccepted;
            this.isCleared = isCleared;
            this.endTime = endTime;
        }

        public bool isRewardable {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                // A quest that is not accepted, or is already cleared, is never rewardable,
                // whatever its count.
                if (!this.isAccepted || this.isCleared) {
                    return false;
                }
                // For target types 250 and 99, progress is read live from the Account singleton's
                // gold and currentCount is ignored. For example, a target of 500 is met once gold
                // reaches 500.
                if (this.targetType == 250 || this.targetType == 99) {
                    return this.entry.target_value <= Singleton<Account>.instance.gold;
                }
                return this.entry.target_value <= this.currentCount;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool isThisType(QuestType type) {
            return this.questType == ((byte)type);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool isThisTargetType(QuestTargetType type) {
            return this.entry.target_type == ((short)type);
        }

        public QuestState questState {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                // Order matters here. An unaccepted quest is Default even if isCleared is set, and
                // HasReward is only reachable for accepted, uncleared quests.
                if (!this.isAccepted) {
                    return QuestState.Default;
                }
                if (this.isCleared) {
                    return QuestState.Cleared;
                }
                if (this.isRewardable) {
                    return QuestState.HasReward;
                }
                return QuestState.Accepted;
            }
        }

        public bool isExpired {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                // True only for town quests whose accepted and cleared flags match, both set or
                // both unset, and whose end time in UTC lies before the server clock.
                // ToUniversalTime treats an Unspecified-kind time as local.
                return this.isAccepted == this.isCleared && this.isThisType(QuestType.TownQuest) && this.endTime.ToUniversalTime() < TimeManager.serverTimeUTC;
            }
        }
    }

    public struct QuestUpdateInfo {
        public QuestTargetType type;

        public uint count;

        public bool isAddType;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public QuestUpdateInfo(QuestTargetType type, bool isAddType, uint count) {
            this.type = type;
            this.count = count;
            this.isAddType = isAddType;
        }
    }
}
