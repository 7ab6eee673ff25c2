/*
 * Holds one slot's ordered queue of supporter infos and walks through it with a cursor. Callers
 * add infos, read the current and next entries, and call tag to advance. The Npc spawned for the
 * current entry is recorded by supporterSpawned and cleared by tag or supporterDespawned.
 */
using System.Collections.Generic;

namespace Rs2.Detail
{
    public class GuildTotalWarDeck
    {
        private List<Protocol.TeamSupporterInfo> _supporterInfos = new List<Protocol.TeamSupporterInfo>();
        /// <summary>
        /// Cursor into _supporterInfos; it starts at 0 and only increases, through tag.
        /// </summary>
        private int _currentIndex;
        
        public int slotIndex { get; private set; }

        public GuildTotalWarDeck(int slotIndex)
        {
            this.slotIndex = slotIndex;
        }

        public Npc currentSupporter { get; private set; }

        public bool isTaggedSupporter()
        {
            // True once tag has moved past the first supporter.
            return _currentIndex > 0;
        }

        public void addSupporterInfo(Protocol.TeamSupporterInfo supporterInfo)
        {
            _supporterInfos.Add(supporterInfo);
        }

        public Protocol.TeamSupporterInfo tag()
        {
            // The cursor may pass the end; getCurrentSupporterInfo then returns null.
            ++_currentIndex;
            currentSupporter = null;
            
            return getCurrentSupporterInfo();
        }

        public void supporterSpawned(Npc npc)
        {
            currentSupporter = npc;
            MonoSingleton<PlayManager>.instance.localPlayer.entitySummoned(currentSupporter);
        }

        public void supporterDespawned()
        {
            currentSupporter = null;
        }

        public Protocol.TeamSupporterInfo getCurrentSupporterInfo()
        {
            if (_currentIndex < _supporterInfos.Count)
                return _supporterInfos[_currentIndex];

            return null;
        }

        public Protocol.TeamSupporterInfo getNextSupporterInfo()
        {
            if (_currentIndex + 1 < _supporterInfos.Count)
                return _supporterInfos[_currentIndex + 1];

            return null;
        }
    }
}
