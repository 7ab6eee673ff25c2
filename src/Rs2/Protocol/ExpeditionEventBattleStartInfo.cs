/*
 * Serializable data for starting an expedition event battle: the avatar, scene, expedition code
 * and key, the event type and number, and the pets taking part.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Rs2.Protocol
{
    [Serializable]
    public class ExpeditionEventBattleStartInfo
    {
        public UInt64 avatarId;
        public int sceneCode;
        public int expeditionCode;
        public int expeditionKey;
        public ExpeditionEventType eventType;
        public sbyte eventNumber;
        public List<PetInfo> pet;

        /// <summary>
        /// The raw int code is cast to DataCode.Value without any validity check.
        /// </summary>
        public DataCode.Value sceneDataCode
        {
            get { return (DataCode.Value)sceneCode; }
        }

        public DataCode.Value expeditionDataCode
        {
            get { return (DataCode.Value)expeditionCode; }
        }
    }
}
