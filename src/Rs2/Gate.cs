using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Rs2
{
    // 정해진 구역을 이동하면서 구역 내에서 적들을 처리하여 다음 구역으로 이동하는 컨텐츠에 사용하는 구역과
    // 구역을 연결하는 통로의 문 역할을 하는 게임 오브젝트.
    // 구역 내에서 적을 모두 처리하면 Gate가 열린다.
    // 또한 Gate를 닫음으로써 구역 내에서 나가지 못하도록 하는 역할을 하기도 한다.
    // - trigger
    //   * on : 모든 적을 처리하면 'Gate Open' 기믹을 발동한다.
    // - Gimmick
    //   * Gate Close : 들어온 Gate를 닫아서 플레이어들이 돌아가지 못하도록 한다.
    public class Gate : MonoBehaviour
    {
        public Wave waveToOpen = null;
        public float openDelay = 0;
        public AreaTrigger areaTriggerToClose = null;

        private BoxCollider _collider = null;
        private UnityEngine.AI.NavMeshObstacle _navMeshObstracle = null;

        void Start()
        {
            // Collider and obstacle are added at runtime, both as unit boxes, so the gate needs
            // neither in its prefab.
            _collider = gameObject.AddComponent< BoxCollider >();
					// Gate를 NavMesh에 carving 하는 역할을 합니다.
					_navMeshObstracle = gameObject.AddComponent< UnityEngine.AI.NavMeshObstacle >();
					_navMeshObstracle.shape = UnityEngine.AI.NavMeshObstacleShape.Box;
					// Carving cuts the gate out of the NavMesh so agents path around it instead of
					// only avoiding it locally.
					_navMeshObstracle.carving = true;
					_navMeshObstracle.size = Vector.one3;
					_collider.size = Vector.one3;

					if ( areaTriggerToClose != null )
					{
						areaTriggerToClose.eventPlayerEnter += onAreaTriggerByPlayEnter;
					}

					if ( waveToOpen != null )
					{
						waveToOpen.eventAllKilled += onAllKilled;
					}
				}

        public void openForce()
        {
					open();
        }

        public void enableEffect(bool on)
        {
            UnityEngine.Renderer[] renderers = GetComponentsInChildren< UnityEngine.Renderer >();
            for ( int i = 0, icount = renderers.Length; i < icount; ++i )
            {
                UnityEngine.Renderer r = renderers[i];
                r.enabled = on;
            }
        }

        void onAllKilled()
        {
			// A delay of zero or less opens at once; otherwise a coroutine waits first.
			if ( openDelay > 0f )
				StartCoroutine( doOpenLater() );
			else
				open();
        }

		void onAreaTriggerByPlayEnter( BaseCharacter target, AreaTrigger trigger )
        {
            {
				// The cast result is used without a null check, so only Player characters are
				// expected to enter the area.
				Player player = target as Player;

				// Only the local player's entry teleports and closes the gate; remote players'
				// entries change nothing here.
				if ( player.isLocalPlayer() == false )
					return;

				player.teleportSummonees( true );

				PlayManager playManager = MonoSingleton< PlayManager >.instance;
				if ( playManager.isMultiPlaying )
				{
					// Under multiplay only the player for whom shouldDecide is true pulls the AI
					// players to the local player.
					if ( player.shouldDecide() )
					{
						// 안움직이는 AI를 텔레포트 시킨다.
						playManager.teleportAiPlayersToLocalPlayer();
					}
				}
            }

            close();
        }

        void open()
        {
            {
                // Opening deactivates the object, which also stops the collider and obstacle
                // carving.
                gameObject.SetActive( false );

                WayPoint wp = GetComponent< WayPoint >();
                if ( wp != null )
                {
                    // If the gate has a WayPoint, the way point manager moves on to the next way
                    // point.
                    MonoSingleton< WayPointManager >.instance.setNextWayPoint();
                }
            }
        }

        void close()
        {
            gameObject.SetActive( true );
            // Remote players and their summonees pass through the closed gate; only the local side
            // is blocked.
            ignoreCollisionToRemotePlayers();
        }

        void ignoreCollisionToRemotePlayers()
        {
            foreach ( var item in MonoSingleton< PlayManager >.instance.players )
            {
                Player player = item.Value;

                if ( player.isLocalPlayer() )
                    continue;

                ignoreCollision( player.cachedCollider );

                List < BaseEntity > summonees = player.summonees;

				if ( null != summonees )
				{
					for ( int i = 0, icount = summonees.Count; i < icount;++i )
					{
						ignoreCollision( summonees[i].cachedCollider );
					}
				}
			}
		}

		void ignoreCollision( Collider collider )
		{
			if ( collider != null )
				Physics.IgnoreCollision( collider, _collider );
		}

		IEnumerator doOpenLater()
		{
			yield return new UnityEngine.WaitForSeconds( openDelay );

			open();
		}
	}
}
