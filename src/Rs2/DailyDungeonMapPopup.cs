/*
 * Shows the daily dungeon map for the account's current element. It switches the background and
 * element effects, then sets up one stage button per stage root, one per frame. Buttons are made
 * once, kept in a list by stage index, and on a rebuild are moved under the new element's roots.
 * Picking a stage fills a stage info panel that is created on first use, and pressing a boss shows
 * a tooltip that is also created once. setStageInfoPopup supplies the panel's root and prefab
 * name, and after a play it can open the retry or next stage directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
	//==================================================================================
	// 일일던전 맵 팝업
	//==================================================================================
	public class DailyDungeonMapPopup : MonoBehaviour
	{
		/// <summary>
		/// One element's map: root is shown only while that element is current, and dungeons holds
		/// the parent object for each stage in stage order.
		/// </summary>
		[System.Serializable]
		private struct GUIDailyDungeon
		{
			public GameObject root;
			public GameObject[] dungeons;
		}

		[System.Serializable]
		private class GUIDailyDungeonInfo
		{
			public GameObject root;
			public UITexture bgTextures;
			/// <summary>
			/// Indexed by the element's integer value, as are elementalFx and elementalDungeons;
			/// updateContents reads indices 0 to 6 of the last two, so each needs at least seven
			/// entries.
			/// </summary>
			public string[] elemeltalBGNames;
			public GameObject[] elementalFx;

			public GUIDailyDungeon[] elementalDungeons;
			public GameObject prefabStageButton;
			public GameObject infoTooltipPrefab;
			public Vector3 tooltipOffset;
		}
		#region field
		//Field
		[SerializeField]	private GUIDailyDungeonInfo			guiLinker		= null;

				//속성립
		private ElementType currElementalType;

		/// <summary>
		/// The list position equals the stage index, and the same buttons are reused across
		/// elements.
		/// </summary>
		private List<WorldMapStageButton> stageButtons		= new List<WorldMapStageButton>();

		//스테이지 정보
		private string stageInfoPrefabName;						// 등록됭 프리펩 파일명
		private GameObject addStageInfoRoot;					//		등록된 루트
		private StageInfoController stageInfo;

		/// <summary>
		/// Created on the first boss press that has a boss, then reused.
		/// </summary>
		private MonsterInfoTooltip monsterInfo	= null;
		#endregion

		#region method	// OnEnable
		//OnEnable	-------------------------------------------------
		private void OnEnable()
		{
			// The map is rebuilt when nothing has been built yet or the account's element differs
			// from the last one shown, so re-enabling on the same element keeps the existing buttons.
			if( stageButtons.Count == 0 || currElementalType != Singleton<Account>.instance.dailyDungeonData.elementType )
			{
				currElementalType = Singleton<Account>.instance.dailyDungeonData.elementType;
				updateContents();
			}
		}
		#endregion
		
		#region method	// setStageInfoPopup
		//setStageInfoPopup	-------------------------------------------------
		public void setStageInfoPopup( GameObject addRoot, string prefabName )
		{
			addStageInfoRoot			= addRoot;
			stageInfoPrefabName			= prefabName;

			// The last cleared stage counts from 1, and zero means nothing is cleared, so there is
			// nothing to reopen.
			int topClearStage = ContentHelper.Etc.loadDailyDungeonLastClearInfo();
			if( topClearStage == 0 )
				return;

			// With topClearStage 3, a retry opens index 2, the third stage, and a next-stage play
			// opens index 3, the fourth; playTryType is reset so it is acted on only once. Both
			// use the element stored by the last OnEnable.
			if( MonoSingleton<GameManager>.instance.playTryType == PlayTryType.RetryStage )
			{
				//이전 스테이지 재시도
				showStageUI( currElementalType, topClearStage - 1 );
				MonoSingleton<GameManager>.instance.playTryType = PlayTryType.None;
			}
			else if( MonoSingleton<GameManager>.instance.playTryType == PlayTryType.NextStage )
			{
				//바로 다음 스테이지 입장
				showStageUI( currElementalType, topClearStage );
				MonoSingleton<GameManager>.instance.playTryType = PlayTryType.None;
			}
		}

		public StageInfoController dailyStageInfo
		{
			get{ return stageInfo; }
		}

		#endregion

		//--------------------------------------------------------
		private void updateContents()
		{
			// The background name is chosen by the element's integer value.
			guiLinker.bgTextures.mainTexture = MonoSingleton<ResourceManager>.instance.loadWorldMapBG( guiLinker.elemeltalBGNames[(int)currElementalType] );

			// Of the seven element slots, only the one matching the current element keeps its
			// effect and map root active.
			for( int i = 0; i < 7; ++i )
			{
				bool isActive = (int)currElementalType == i;
				guiLinker.elementalFx[i].SetActive( isActive );
				guiLinker.elementalDungeons[i].root.SetActive( isActive );
			}

			StartCoroutine( setStageButtons() );
		}

		#region method	// Stage Button
		//setStageButton	-------------------------------------------------
		private IEnumerator setStageButtons()
		{
			//스테이지 셋팅
			GameObject[] stageRoots					= guiLinker.elementalDungeons[(int)currElementalType].dungeons;
			int maxStage							= (int)PropertyTable.maxDailyDungeonStageCount;

			// Setup stops at whichever is smaller, the table's stage count or the number of roots
			// for this element.
			for( int i = 0; i < maxStage; ++i )
			{
				if( stageRoots.Length <= i )
				{
					break;
				}

				setStageButton( i, stageRoots[i] );

				// Waiting a frame after each button spreads instantiation cost over several
				// frames.
				yield return null;	
			}

			int topClearStage				= ContentHelper.Etc.loadDailyDungeonLastClearInfo();
			// The player avatar goes on the last cleared stage, at index topClearStage - 1, after
			// setStageButton has cleared every avatar.
			if( topClearStage > 0 && topClearStage <= stageRoots.Length )
			{
				stageButtons[topClearStage - 1].activateAvatar( true );
			}
		}

		//--------------------------------------------------------
		private WorldMapStageButton instantiateStageButton( GameObject parent )
		{
			GameObject newObject					= NGUITools.AddChild( parent, guiLinker.prefabStageButton );
			if( null == newObject )					return null;

			return newObject.GetComponent<WorldMapStageButton>();
		}

		//--------------------------------------------------------
		private void setParent( Transform sTS, Transform tTS )
		{
			sTS.parent								= tTS.transform;
			sTS.localPosition						= Vector.zero3;
			sTS.localRotation						= Rotation.identity;
			// The child takes the parent's local scale rather than a unit scale.
			sTS.localScale							= tTS.localScale;
		}

		//--------------------------------------------------------
		private void setStageButton( int index, GameObject tParent )
		{
			WorldMapStageButton newButton			= null;

			// 버튼이 이미 추가 되었는지 검사해야된다.
			if( stageButtons.Count <= index )
			{
				// Handlers are subscribed only when a button is first created, so reusing it for
				// another element does not subscribe them twice.
				newButton = instantiateStageButton( tParent );
				newButton.setDailyDungeonButton( currElementalType, index );

				newButton.eventSelectStage_daily	+= showStageUI;
				newButton.eventSelectBoss_daily		+= showBossTooltip;
				newButton.eventReleaseBoss			+= hideBossTooltip;

				stageButtons.Add( newButton );
			}
			else
			{
				// An existing button is moved under this element's root and set up again for the
				// new element.
				newButton = stageButtons[index];
				setParent( newButton.gameObject.transform, tParent.transform );
				newButton.setDailyDungeonButton( currElementalType, index );
			}

			// Boss and avatar markers are cleared on every setup; setStageButtons sets the avatar
			// again afterwards.
			newButton.activateBoss( false );
			newButton.activateAvatar( false );
		}

		//--------------------------------------------------------
		private DailyDungeonTemplate getDungeonTemplate( ElementType elementType, int stageIndex )
		{
			// Stage indices here start at 0 but the data code uses stage numbers from 1, so index
			// 0 looks up stage 1.
			DataCode.Value dailyDungeonCode			= DailyDungeonCode.make( (int)elementType, stageIndex + 1 );
			return BaseDataTable<DailyDungeonTable, DailyDungeonTemplate, DataCode.Value>.instance.getTemplate( dailyDungeonCode );
		}

		//--------------------------------------------------------
		private void showBossTooltip( ElementType elementType, int stageIndex )
		{
			DailyDungeonTemplate template			= getDungeonTemplate( elementType, stageIndex );
			DataCode.Value sceneCode					= template.sceneCode;
			SceneTemplate sceneTemplate				= BaseDataTable<SceneTable, SceneTemplate, DataCode.Value>.instance.getTemplate( sceneCode );
			if( null == sceneTemplate )				return;
			if( stageButtons.Count < stageIndex )	return;

			// A boss code of zero means the stage has no boss, so no tooltip is shown.
			if( (int)sceneTemplate.bossNpcCode == 0 )
			{
				return;
			}

			if( null == monsterInfo )
			{
				monsterInfo							= NGUITools.AddChild( gameObject, guiLinker.infoTooltipPrefab ).GetComponent<MonsterInfoTooltip>();
			}

			// The tooltip is placed at the pressed stage's button, shifted by tooltipOffset.
			monsterInfo.setAndShow( sceneTemplate.bossNpcCode, sceneTemplate.levelBossMonster, stageButtons[stageIndex].gameObject.transform, guiLinker.tooltipOffset );
		}

		//--------------------------------------------------------
		private void hideBossTooltip()
		{
			if( null == monsterInfo )	return;

			monsterInfo.setShow(false);
		}
		#endregion
		
		#region method	// StageInfo
		//--------------------------------------------------------
		private void showStageUI( ElementType elementType, int stageIndex )
		{
			// The panel is loaded from the prefab name given to setStageInfoPopup and added under
			// its root, only the first time it is needed.
			if( null == stageInfo )
			{
				GameObject orgObject	= MonoSingleton<ResourceManager>.instance.loadGuiPrefab(stageInfoPrefabName);
				GameObject newObject	= NGUITools.AddChild( addStageInfoRoot, orgObject );
				stageInfo				= newObject.GetComponent<StageInfoController>();
			}

			DailyDungeonTemplate template			= getDungeonTemplate( elementType, stageIndex );
			// The panel is activated each time before it is filled, so a hidden panel reappears.
			stageInfo.gameObject.SetActive(true);
			stageInfo.showStageInfo( template );
		}
		#endregion
	}
}
