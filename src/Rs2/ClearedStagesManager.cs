/*
 * Keeps the list of cleared stages for the active avatar. The list is filled from the server reply
 * to reqClearStateList or through setClearedStageList directly, and addClearedStage updates it
 * locally. Queries match either the exact scene code or only the nation, region and stage index
 * decoded from it. Each time a non-empty list is set, the furthest cleared stage is computed and
 * saved on the Account singleton.
 */
using System;
using System.Collections.Generic;

using Rs2.Protocol;

namespace Rs2
{
	public class ClearedStagesManager
	{
		#region member variable
        private List<ClearedStageInfo> _stageClearList;
		#endregion member variable

		#region properties
		public List<ClearedStageInfo> stageClearList
		{
			// Lazily creates an empty list, so readers never see null even after a null list was
			// assigned.
			get
			{
				if (this._stageClearList == null)
					this._stageClearList = new List<ClearedStageInfo>();
				return this._stageClearList;
			}
			private set
			{
				if (this._stageClearList == null)
					this._stageClearList = new List<ClearedStageInfo>();
				this._stageClearList = value;
			}
		}
		#endregion properties

		#region function
		public void setClearedStageList(List<ClearedStageInfo> clearList)
		{
			// The list is kept as passed, not copied; a null argument ends up as an empty list and
			// nothing is saved.
			this.stageClearList = clearList;

			if (this.stageClearList != null && this.stageClearList.Count > 0)
			{
                DataCode.Value largestStageCleared = getLargestStageCleared();
                Singleton<Account>.instance.saveClearStageSceneCode(largestStageCleared);
            }
        }

        public bool isClearedStageBySceneCode(DataCode.Value value)
        {
            ClearedStageInfo clearedInfo = this.stageClearList.Find((ClearedStageInfo info) =>
            {
                if (info.sceneCode == value)
                    return true;
                return false;
            });

            return clearedInfo != null;
        }

		public bool isAnyDifficultyCleared(DataCode.Value sceneCode)
        {
            StageNation stageNation = SceneCode.getNation(sceneCode);
            byte stageRegion = SceneCode.getRegion(sceneCode);
            byte stageIndex = SceneCode.getIndex(sceneCode);

            // Matches only nation, region and stage index, so entries whose scene codes differ in
            // any other part still count as cleared.
            int index = 0;
            while (true)
            {
                if (index >= this.stageClearList.Count)
                    return false;

                ClearedStageInfo clearedInfo = this.stageClearList[index];

                if (stageRegion == clearedInfo.getRegion())
                {
                    if (stageNation == clearedInfo.getNation())
                    {
                        if (stageIndex == clearedInfo.getStage())
                            return true;
                    }
                }
                index++;
            }
        }

        public void addClearedStage(DataCode.Value sceneCode, ClearRank clearRank)
        {
            if (false == DataCode.isValid(sceneCode)) return;

            for (int i = 0; i < this.stageClearList.Count; i++)
            {
                if (this.stageClearList[i].sceneCode == sceneCode)
                {
                    // A repeat clear keeps the higher of the stored and new rank, e.g. stored 2
                    // and new 1 leaves 2, and no duplicate entry is added.
                    this.stageClearList[i].clearRank = (byte)Math.Max((byte)clearRank, this.stageClearList[i].clearRank);
                    return;
                }
            }

            ClearedStageInfo newClearedInfo = new ClearedStageInfo();
            newClearedInfo.sceneCode = sceneCode;
            newClearedInfo.clearRank = (byte)clearRank;

            this.stageClearList.Add(newClearedInfo);
        }

		public void reqClearStateList()
        {
			Account account = Singleton<Account>.instance;

			// On failure the error handler gets the retry callback and the list is left unchanged;
			// on success the reply's list replaces the current one.
			SessionManager.instance.getStageClearList(
				account.id,
				account.activeAvatar.id,
				(RequestResultCode requestResultCode, StageClearListFromServer value, Action retryCallback)=>
				{
					if (!SessionManager.isOK(requestResultCode))
					{
						SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
						return;
					}

					this.setClearedStageList(value.list);
				});
        }

        /// <summary>
        /// Orders stages by nation, then region, then stage index, keeping the highest seen so far.
        /// </summary>
        private DataCode.Value getLargestStageCleared()
        {
            DataCode.Value value = DataCode.Value.Invalid;
            int count = stageClearList.Count;
            for (int i = 0; i < count; i++)
            {
                ClearedStageInfo clearedInfo = stageClearList[i];
                // The running best is decoded again on every pass because value changes whenever
                // an entry wins.
                StageNation nation = SceneCode.getNation(value);
                byte region = SceneCode.getRegion(value);
                byte index = SceneCode.getIndex(value);

                StageNation nationC = clearedInfo.getNation();
                if ((byte)nation < (byte)nationC)
                {
                    value = clearedInfo.sceneCode;
                    continue;
                }

                if (nation != nationC)
                    continue;

                byte regionC = clearedInfo.getRegion();
                if (region < regionC)
                {
                    value = clearedInfo.sceneCode;
                    continue;
                }

                if (region != regionC)
                    continue;

                // Equal indices still replace the best, so of two entries with the same nation,
                // region and index the later one in the list is returned.
                if (index > clearedInfo.getStage())
                    continue;

                value = clearedInfo.sceneCode;
            }
            return value;
        }
        #endregion function
    }
}
