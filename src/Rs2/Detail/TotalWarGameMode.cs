/*
 * Runs a best-of-three team battle in which each side has a leader and five supporters per round,
 * and the round and match outcomes come from the supporters' remaining health. Each round,
 * spawnLocalEntities advances the round counter. spawnOtherEntities then loads that round's
 * rosters from the user infos given to setUserInfos, so setUserInfos must be called before the
 * first spawn. characterDied and decidePlayResult record each round's result in shared fields, and
 * isNextRoundRemained reads those fields to decide whether another round follows. timeElapsed
 * starts a one-time fever buff on each living supporter late in the round.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rs2.Protocol;
using UnityEngine;

namespace Rs2.Detail
{
    /// <summary>
    /// Holds per-match state across rounds, so a new instance is needed for each match.
    /// </summary>
    public class TotalWarGameMode : GameMode
    {
        //=========================================================================
        private TotalWarUserInfo _allyTotalWarUserInfo;
        /// <summary>
        /// Sources of each side's three rosters and nicknames, both set together by setUserInfos.
        /// </summary>
        private TotalWarUserInfo _enemyTotalWarUserInfo;

        /// <summary>
        /// Created once on the first round and reused, so summonees from earlier rounds are cleared
        /// in initializeSupporters.
        /// </summary>
        private Player _allyLeader;
        private Player _enemyLeader;

        /// <summary>
        /// Living supporters of each side, refilled every round and shrunk as they die; the win
        /// checks and health rates read these sets.
        /// </summary>
        private HashSet<BaseCharacter> _allies = new HashSet<BaseCharacter>();
        private HashSet<BaseCharacter> _enemies = new HashSet<BaseCharacter>();

        public HashSet<BaseCharacter> allies { get { return _allies; } }
        public HashSet<BaseCharacter> enemies { get { return _enemies; } }

        /// <summary>
        /// Starts at -1 so that the first spawnLocalEntities both spawns the leaders and moves the
        /// index to 0.
        /// </summary>
        private int _roundIndex = -1;
        private PlayResult _roundPlayResult;
        /// <summary>
        /// Two wins end the match early and decide the final result.
        /// </summary>
        private int _roundWonCount = 0;

        /// <summary>
        /// Guards timeElapsed so the fever buff is applied at most once per round.
        /// </summary>
        private bool _isFeverTime = false;
        
        //=========================================================================
        public override StageType.Value getType() { return StageType.Value.TotalWar; }

        public override int getPlayLimitTime() { return 90; }

        public override int getCurrentRoundIndex() { return _roundIndex; }
        
        public override float getAllyRemainedHpRate() { return getRemainedHpRate(_allies); }
        
        public override float getEnemyRemainedHpRate() { return getRemainedHpRate(_enemies); }
        
        //=========================================================================
        public override void spawnLocalEntities( TeamType teamType )
        {
            // Resets the fever HUD before the next round begins, even when no fever ran.
            stopFeverTime();

            // Only true before the first round, so the leaders and HUD entry are created once per
            // match.
            if( _roundIndex < 0 )
            {
                _allyLeader = spawnLeaderPlayer( TeamType.blue );

                _enemyLeader = spawnLeaderPlayer( TeamType.red );

                MonoSingleton<PlayManager>.instance.spawner.setLocalPlayer( _allyLeader );

                MonoSingleton<HudController>.instance.playerEntered( _allyLeader, TeamType.blue, string.Empty );
            }

            // Incremented before spawnOtherEntities runs, so spawnSupporters picks the roster of
            // the round now starting.
            _roundIndex++;

            _roundPlayResult = PlayResult.unknown;

            _isFeverTime = false;
        }

        public override void spawnOtherEntities( Action callback )
        {
            // Spawning takes several frames, so it runs as a coroutine on PlayManager and reports
            // completion through callback.
            MonoSingleton<PlayManager>.instance.StartCoroutine( spawnSupporters(callback) );
        }

        public override PlayResult decidePlayResult()
        {
            // A result set earlier by characterDied is kept; otherwise the result is decided here,
            // once per round.
            if( _roundPlayResult == PlayResult.unknown )
            {
                // Strictly greater is required, so equal health rates count as a loss; for
                // example, 0.4 against 0.4 gives lose.
                _roundPlayResult = ( getAllyRemainedHpRate() > getEnemyRemainedHpRate() ? PlayResult.win : PlayResult.lose );

                if( _roundPlayResult == PlayResult.win )
                {
                    _roundWonCount++;
                }
            }

            // Mid-match, the round's result is returned; on the last round, the match result from
            // the win count is returned instead.
            if( isNextRoundRemained() )
            {
                return _roundPlayResult;
            }

            return ( _roundWonCount >= 2 ? PlayResult.win : PlayResult.lose );
        }

        public override bool characterDied( BaseCharacter character )
        {
            // Leader deaths are ignored; only supporter deaths can end a round.
            if( !character.isSupporter )
            {
                return false;
            }

            // The character is removed from both sets, since only one of them holds it; the ally
            // check comes first, so the round is judged as soon as either side empties.
            _allies.Remove( character );

            if( _allies.Count <= 0 )
            {
                _roundPlayResult = PlayResult.lose;

                return true;
            }

            _enemies.Remove( character );

            if( _enemies.Count <= 0 )
            {
                _roundPlayResult = PlayResult.win;

                _roundWonCount++;

                return true;
            }

            return false;
        }

        /// <summary>
        /// For example, a win in round 0 and a loss in round 1 leave index 1 and one win, so a
        /// third round follows. Two losses by index 1 leave zero wins and end the match, as do two
        /// wins or reaching index 2.
        /// </summary>
        public override bool isNextRoundRemained()
        {
            if( _roundWonCount >= 2 )
            {
                return false;
            }

            if( _roundIndex == 1 )
            {
                return ( _roundWonCount > 0 );
            }

            return ( _roundIndex + 1 < 3 );
        }

        public override void timeElapsed( float time )
        {
            // Fires the first time the given time is 30 or less; the flag is cleared again in
            // spawnLocalEntities.
            if( time <= 30.0f && !_isFeverTime )
            {
                _isFeverTime = true;

                startFeverTime();
            }
        }
        
        //=========================================================================
        public void setUserInfos( TotalWarUserInfo allyTotalWarUserInfo, TotalWarUserInfo enemyTotalWarUserInfo )
        {
            _allyTotalWarUserInfo = allyTotalWarUserInfo;
            _enemyTotalWarUserInfo = enemyTotalWarUserInfo;

            // Both infos must be non-null here, since their nicknames are read right away.
            HudTotalWarController.instance.setAccountNames( _allyTotalWarUserInfo.nickname,
                                                            _enemyTotalWarUserInfo.nickname );
        }

        //=========================================================================
        private Player spawnLeaderPlayer( TeamType teamType )
        {
            // The spawn call takes a bool that is true for the blue team and false for red.
            return MonoSingleton<PlayManager>.instance.spawnTotalWarLeader( teamType == TeamType.blue );
        }

        private IEnumerator spawnSupporters( Action callback )
        {
            List<BaseSupporterInfo> allyTeamMembers = null;
            List<BaseSupporterInfo> enemyTeamMembers = null;

            // Round 0 uses the first roster, round 1 the second, and every later index the third.
            switch( _roundIndex )
            {
            case 0:
                allyTeamMembers = _allyTotalWarUserInfo.teamMembers1;
                enemyTeamMembers = _enemyTotalWarUserInfo.teamMembers1;
                break;

            case 1:
                allyTeamMembers = _allyTotalWarUserInfo.teamMembers2;
                enemyTeamMembers = _enemyTotalWarUserInfo.teamMembers2;
                break;

            default:
                allyTeamMembers = _allyTotalWarUserInfo.teamMembers3;
                enemyTeamMembers = _enemyTotalWarUserInfo.teamMembers3;
                break;
            }

            _allies.Clear();

            _enemies.Clear();

            PlayManager playManager = MonoSingleton<PlayManager>.instance;
            
            // Ally and enemy spawns alternate, each awaited in turn, so each roster must hold at
            // least five entries.
            for( int i = 0; i < 5; i++ )
            {
                yield return playManager.StartCoroutine( spawnSupporter( allyTeamMembers[i],
                                                                         TeamType.blue,
                                                                         _allyLeader,
                                                                         delegate( BaseCharacter npc )
                                                                         {
                                                                             _allies.Add( npc );
                                                                         } ) );

                yield return playManager.StartCoroutine( spawnSupporter( enemyTeamMembers[i],
                                                                         TeamType.red,
                                                                         _enemyLeader,
                                                                         delegate( BaseCharacter npc )
                                                                         {
                                                                             _enemies.Add( npc );
                                                                         } ) );

                yield return null;
            }

            // Runs only after all ten supporters exist, so passive skills see the full team.
            initializeSupporters( _allyLeader, _allies );

            initializeSupporters( _enemyLeader, _enemies );

            yield return null;

            callback();
        }

        private IEnumerator spawnSupporter( BaseSupporterInfo supporterInfo,
                                            TeamType teamType,
                                            Player leader,
                                            Action<BaseCharacter> loaded )
        {
            PlayManager playManager = MonoSingleton<PlayManager>.instance;

            // Passes -1 as the spawn point index for every supporter.
            SpawnPoint spawnPoint = playManager.getSpawnPoint( teamType, -1 );

            Supporter supporter = new Supporter( supporterInfo );

            Npc npc = playManager.spawnSupporter( supporter,
                                                  spawnPoint.getSpawnPosition(),
                                                  spawnPoint.getSpawnRotation(),
                                                  leader );

            // Blue supporters get base layer 9 and red supporters get layer 10.
            int layer = ( teamType == TeamType.blue ? 9 : 10 );

            npc.setBaseLayer( layer );

            // Waits one frame before notifying the HUD and handing the npc back to the caller's
            // set.
            yield return null;

            MonoSingleton<HudController>.instance.supporterSpawned( npc, -1 );

            loaded( npc );
        }

        //=========================================================================
        private void initializeSupporters( Player leader, HashSet<BaseCharacter> characters )
        {
            // Clears the leader's summonees from the previous round before registering the new
            // supporters.
            leader.clearSummonees();

            foreach( BaseCharacter character in characters )
            {
                leader.entitySummoned( character );
            }

            applyPassiveSkillsEachOther( characters );
        }

        /// <summary>
        /// Applies every ordered pair except self; with five characters, that gives 5 × 4 = 20
        /// calls.
        /// </summary>
        private void applyPassiveSkillsEachOther( HashSet<BaseCharacter> characters )
        {
            foreach( BaseCharacter characterA in characters )
            {
                foreach( BaseCharacter characterB in characters )
                {
                    if( characterB == characterA )
                    {
                        continue;
                    }

                    characterA.cachedCharacterSkill.activatePassiveSkillsTo( characterB );
                }
            }
        }

        //=========================================================================
        private void startFeverTime()
        {
            HudTotalWarController.instance.startFeverTime();

            // The buff template is looked up by label once and shared by every buff applied here.
            BuffTemplate feverBuffTemplate = BaseDataTable<BuffTable, BuffTemplate, DataCode.Value>.instance.getTemplateByLabel( "buff_totalwar_fever" );

            foreach( BaseCharacter character in _allies )
            {
                // Characters that are already dead are skipped; the sets can still hold them if
                // characterDied was not reached for them.
                if( character.isDead() )
                {
                    continue;
                }

                character.cachedCharacterSkill.buffController.applyExtraBuff( feverBuffTemplate );
            }

            foreach( BaseCharacter character in _enemies )
            {
                if( character.isDead() )
                {
                    continue;
                }

                character.cachedCharacterSkill.buffController.applyExtraBuff( feverBuffTemplate );
            }
        }

        private void stopFeverTime()
        {
            HudTotalWarController.instance.stopFeverTime();
        }

        //=========================================================================
        float getRemainedHpRate( HashSet<BaseCharacter> characters )
        {
            if( null == characters )
            {
                return 0.0f;
            }

            float remainedHpRate = 0.0f;

            foreach( BaseCharacter character in characters )
            {
                if( null != character &&
                    !character.isDead() )
                {
                    remainedHpRate += character.getHpRate();
                }
            }

            return ( remainedHpRate / 5.0f );
        }
    }
}
