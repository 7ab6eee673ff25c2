/*
 * A skill button driven by an NPC supporter rather than the local player. init stores the NPC,
 * loads the icon with an empty atlas name, and creates or reuses a single drag-attack controller.
 * Targets dropped on that controller go to the NPC's AI as a reserved active skill, with no radar
 * targeting. Serialized fields set the side and team passed to the controller.
 */
namespace Rs2
{
    using UnityEngine;

    public class SupporterSkillButton : SkillButton
    {
        [SerializeField] 
        private bool isRightSide;

        [SerializeField]
        private TeamType _teamType;

        public TeamType teamType => _teamType;

        [SerializeField]
        private NormalPartySlot _supporterSlot;

        public NormalPartySlot supporterSlot => _supporterSlot;

        [SerializeField]
        private TotalWarPartySlot _totalWarPartySlot;

        public TotalWarPartySlot totalWarPartySlot => _totalWarPartySlot;

        private Npc _owner;

        public void init(Npc owner, int skillNumber, string spriteName)
        {
            _owner = owner;

            // An empty atlas name gives initSprite a null atlas, so the sprite icon is left alone
            // and only the texture icon can be set.
            init( skillNumber, string.Empty, spriteName );
            // Whether the summoner is the local player decides whether the controller can be
            // dragged.
            addDragAttacker( owner.summoner.isLocalPlayer() );
        }

        protected override void reserveAttack(BaseEntity entity)
        {
            if( null == _owner )
            {
                return;
            }

            // Fully replaces the base behaviour, so no radar target is set and no Invoke runs.
            _owner.cachedNpcAI.reserveActiveSkill( entity, skillNumber );
        }

        public void displaySkillBalloon( DataCode.Value skillGroupCode )
        {
            // No balloon can be shown until the drag controller exists.
            if( null == _dragAttackCtrl )
            {
                return;
            }

            _dragAttackCtrl.setBalloon( L10n.getDataCodeName( skillGroupCode ) );
        }

        private void addDragAttacker( bool isDraggable )
        {
            Transform    transform;
            GameObject   prefab, prefabInstance;

            // The controller is created once; a later init reuses it and only refreshes its init
            // values, so the event is not subscribed twice.
            if( null == _dragAttackCtrl )
            {
                transform               = base.transform;

                prefab                  = HudController.instance.supporterDragAttackPrefab;
                prefabInstance          = Unity.instantiate( prefab, transform );
                _dragAttackCtrl         = prefabInstance.GetComponentInChildren<DragAttackController>();

                _dragAttackCtrl.eventReservedAction += this.reserveAttack;

                // The right-side layout is applied only when the controller is created.
                if (isRightSide)
                {
                    _dragAttackCtrl.setRightSide();
                }
            }

            // Non-local summoners get Supporter_NoDrag instead of Supporter.
            _dragAttackCtrl.setInitValues( _owner, _teamType, (isDraggable == false ? DragAttackerType.Supporter_NoDrag : DragAttackerType.Supporter) );
        }
    }
}
