/*
 * Binds a guild hall object in the scene to an area trigger and a floating head message, and opens
 * the right guild hall popup when the local player walks into the trigger. Entering stops the
 * player and opens a menu chosen by item type, level, guild master status and upgrade state.
 * Staying disables the trigger, and leaving enables it again. An upgrade completion is requested
 * from SessionManager; on success the result is applied locally when chat is disconnected, or
 * announced as a guild history message through ChatManager otherwise. Awake must run before
 * initialize, and setController must be called before any trigger event reaches the menu methods,
 * which use the controller and the account.
 */
using UnityEngine;
using Rs2;
using System;

namespace Rs2
{
    /// <summary>
    /// 길드 홀 아이템들의 공통부분.
    /// </summary>
    public class GuildHallItem : MonoBehaviour
    {
        /// <summary>
        /// Created once by addHeadMessage and reused on later initialize calls, which only refresh
        /// its offset, owner, info and target.
        /// </summary>
        public GuildHallItemHeadMessageHelper headMessage { get; private set; }

        /// <summary>
        /// 길드 홀 아이템 영역안에 캐릭터가 계속 존재하는지 여부.
        /// </summary>
        public bool isStayIn { get; private set; }

        /// <summary>
        /// Cached in Awake and handed to the head message as the transform it follows.
        /// </summary>
        private Transform _transform;
        /// <summary>
        /// 길드 홀 아이템 메뉴를 열수 있는 트리거.
        /// </summary>
        private AreaTrigger _areaTrigger;
        /// <summary>
        /// 메뉴가 열리고 있을땐 콜라이더를 비활성화 시켜 트리거가 작동하지 않도록 함.
        /// </summary>
        private Collider _triggerCollider;

        /// <summary>
        /// Receives every popup request and the level-up refresh; it stays null until setController
        /// is called.
        /// </summary>
        private GuildHallItemController _guildHallItemController;
        /// <summary>
        /// 길드홀 아이템 정보.
        /// </summary>
        private Rs2.Protocol.GuildObjectInfo _guildHallItemInfo;
        /// <summary>
        /// Taken from Account.instance in Awake; supplies the player id for master checks and the
        /// guild id for requests.
        /// </summary>
        private Account _account;

        void Awake()
        {
            _transform = base.transform;
            _account = Account.instance;
        }

        /// <summary>
        /// 길드홀 아이템 초기화.
        /// </summary>
        public void initialize(AreaTrigger areaTrigger, GameObject headMsgPrefab, Rs2.Protocol.GuildObjectInfo info, Vector2 offset)
        {
            // Handlers are subscribed only on the first call, so repeated initialize calls do not
            // stack duplicate enter, stay or leave handlers. The subscribed trigger stays the
            // first one, while _triggerCollider is read from whichever trigger is passed each
            // time.
            if (null == _areaTrigger)
            {
                _areaTrigger = areaTrigger;
                _areaTrigger.eventPlayerEnter += onEventEnter;
                _areaTrigger.eventPlayerStay += onEventStay;
                _areaTrigger.eventPlayerLeave += onEventLeave;
            }

            _triggerCollider = areaTrigger.GetComponent<Collider>();

            _guildHallItemInfo = info;

            // Runs after _guildHallItemInfo is assigned because addHeadMessage pushes that info
            // into the head message.
            addHeadMessage(headMsgPrefab, offset);

            // The item starts with its trigger off; onEventLeave or an outside
            // enableTriggerCollider(true) turns it on.
            enableTriggerCollider(false);
        }

        /// <summary>
        /// 길드 홀 아이템 컨트롤러 설정.
        /// </summary>
        /// <param name="controller"></param>
        public void setController(GuildHallItemController controller)
        {
            _guildHallItemController = controller;
        }

        /// <summary>
        /// 길드 홀 아이템 메뉴 열기.
        /// </summary>
        public void openGuildHallItemMenu()
        {
            // A GuildHall at level 0 goes to the employ popup, and a GuildHall at level 1 or
            // higher goes to the level-up path. Every other item type goes to the level-up path
            // regardless of level.
            switch (_guildHallItemInfo.itemType)
            {
                case GuildHallItemType.GuildHall:
                    if(0 == _guildHallItemInfo.lv)
                    {
                        openEmployPopup();
                    }
                    else
                    {
                        openLevelUpPopup();
                    }
                    break;
                default:
                    openLevelUpPopup();
                    break;
            }
        }

        /// <summary>
        /// 트리거 콜라이더 사용여부.
        /// 길드홀 아이템 정보 팝업이 열린경우 아이템 메뉴를 다시 열지 못하도록 콜라이더를 비활성화 시켜줌.
        /// </summary>
        public void enableTriggerCollider(bool value)
        {
            // Both the collider and the AreaTrigger component are switched, so the trigger can be
            // neither hit nor processed while off.
            _triggerCollider.enabled = value;
            _areaTrigger.enabled = value;
        }

        /// <summary>
        /// 길드홀 아이템의 상태에 맞게 헤드메시지 정보 값을 갱신.
        /// </summary>
        public void refreshHeadMessage()
        {
            // Either guard makes this a no-op before initialize has supplied info and created the
            // head message.
            if(null == _guildHallItemInfo)
            {
                return;
            }

            if(null == headMessage)
            {
                return;
            }

            headMessage.setHeadMessageInfo(_guildHallItemInfo);
        }

        /// <summary>
        /// 길드 관리 팝업창 열기.
        /// </summary>
        private void openEmployPopup()
        {
            // A non-master always gets the employ popup. A master gets it only in Ready; Complete
            // requests completion, and LevelUp or any other state does nothing.
            if(false == _account.guild.guildInfo.isMaster(_account.id))
            {
                _guildHallItemController.openEmployGuildHallManagerPopup(_guildHallItemInfo);
            }
            else
            {
                switch (_account.guild.guildInfo.getUpgradeState(_guildHallItemInfo))
                {
                    case GuildHallIconState.Ready:
                        _guildHallItemController.openEmployGuildHallManagerPopup(_guildHallItemInfo);
                        break;
                    case GuildHallIconState.Complete:
                        reqUpgradeComplete();
                        break;
                    case GuildHallIconState.LevelUp:
                    default:
                        break;
                }
            }            
        }

        /// <summary>
        /// 길드 레벨업 팝업창 열기.
        /// </summary>
        private void openLevelUpPopup()
        {
            // A non-master always sees the info popup. For a master, Ready shows info, LevelUp
            // shows the level-up popup, Complete requests completion, and other states do nothing.
            if (false == _account.guild.guildInfo.isMaster(_account.id))
            {
                _guildHallItemController.openGuildHallItemInfoPopup(_guildHallItemInfo);
            }
            else
            {
                switch (_account.guild.guildInfo.getUpgradeState(_guildHallItemInfo))
                {
                    case GuildHallIconState.Ready:
                        _guildHallItemController.openGuildHallItemInfoPopup(_guildHallItemInfo);
                        break;
                    case GuildHallIconState.LevelUp:
                        _guildHallItemController.openGuildHallLevelUpPopup(_guildHallItemInfo);
                        break;
                    case GuildHallIconState.Complete:
                        reqUpgradeComplete();
                        break;
                    default:
                        break;
                }
            }
        }
        
        /// <summary>
        /// 길드 레벨업 완료 요청.
        /// </summary>
        private void reqUpgradeComplete()
        {
            // Only the account and guild ids are sent; the item type and level used afterwards
            // come back in the result passed to onUpgradeComplete.
            MonoSingleton<SessionManager>.instance.upgradeComplete(_account.id, _account.guild.guildId, onUpgradeComplete);
        }

        /// <summary>
        /// 길드 홀 아이템 레벨업, 완료 이력 보내주기.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="level"></param>
        private void sendGuildGUIMessage(GuildHallItemType type, byte level)
        {
            // Types without a case below leave this as None, which is still sent.
            Rs2.Protocol.GuildHistory.HistoryType historyType = Rs2.Protocol.GuildHistory.HistoryType.None;
            switch (type)
            {
                case GuildHallItemType.GuildHall:
                    historyType = Rs2.Protocol.GuildHistory.HistoryType.upgradeGuildHallComplete;
                    break;
                case GuildHallItemType.BonFire:
                    historyType = Rs2.Protocol.GuildHistory.HistoryType.upgradeCampfireComplete;
                    break;
                case GuildHallItemType.WeaponHolder:
                    historyType = Rs2.Protocol.GuildHistory.HistoryType.upgradeWeaponHolderComplete;
                    break;
                case GuildHallItemType.FireWood:
                    historyType = Rs2.Protocol.GuildHistory.HistoryType.upgradeFirewoodComplete;
                    break;
                case GuildHallItemType.Flag:
                    historyType = Rs2.Protocol.GuildHistory.HistoryType.upgradeFlagComplete;
                    break;
                case GuildHallItemType.GuildShop:
                    historyType = Rs2.Protocol.GuildHistory.HistoryType.upgradeShopComplete;
                    break;
                case GuildHallItemType.Orb:
                    historyType = Rs2.Protocol.GuildHistory.HistoryType.upgradeOrbComplete;
                    break;
                default:
                    break;
            }

            // The level travels as text, so level 3 is sent as "3".
            MonoSingleton<ChatManager>.instance.sendGuildGUIMessage(historyType, _account.guild.guildId, level.ToString());
        }

        /// <summary>
        /// 길드홀 아이템 헤드메시지 프리팹을 생성한 뒤 설정.
        /// </summary>
        private void addHeadMessage(GameObject headMsgPrefab, Vector2 offset)
        {
            if (null == headMessage)
            {
                // The prefab is instantiated under SquareManager's HUD root, not under this
                // object, so it is not a child of the item's transform.
                GameObject headMsg = NGUITools.AddChild(MonoSingleton<SquareManager>.instance.hudRoot, headMsgPrefab);
                headMessage = headMsg.GetComponent<GuildHallItemHeadMessageHelper>();
            }

            headMessage.setOffsetPosition(offset);
            headMessage.setGuildHallItem(this);
            headMessage.setHeadMessageInfo(_guildHallItemInfo);
            headMessage.setTarget(_transform);
        }

        /// <summary>
        /// 트리거 영역 안으로 플레이어가 들어옴.
        /// </summary>
        private void onEventEnter(BaseCharacter character, AreaTrigger trigger)
        {
            if (false == character.isLocalPlayer())
            {
                return;
            }

            // Enter clears the stay flag, halts the player's movement so it stops inside the area,
            // and opens the menu once.
            isStayIn = false;
            character.cachedCharacterMovement.stop();
            openGuildHallItemMenu();
        }

        /// <summary>
        /// 트리거 영역 안에서 플레이어가 계속 있음.
        /// </summary>
        private void onEventStay(BaseCharacter character, AreaTrigger trigger)
        {
            if (false == character.isLocalPlayer())
            {
                return;
            }
            
            // Once the player is confirmed as still inside, the trigger is turned off so the menu
            // is not reopened while the player remains.
            isStayIn = true;
            enableTriggerCollider(false);
        }

        /// <summary>
        /// 트리거 영역 밖으로 플레이어가 나감.
        /// </summary>
        private void onEventLeave(BaseCharacter character, AreaTrigger trigger)
        {
            if (false == character.isLocalPlayer())
            {
                return;
            }

            isStayIn = false;
            // Re-arming on exit lets the next entry open the menu again.
            enableTriggerCollider(true);
        }

        private void onUpgradeComplete(RequestResultCode requestResultCode, Rs2.Protocol.GuildUpgradeCompleteResult value, System.Action retryCallback)
        {
            // On failure, handling passes to requestErrorAction with the retry callback, and
            // nothing is applied.
            if (false == SessionManager.isOK(requestResultCode))
            {
                MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                return;
            }

            // Without a chat connection the completion is written into the local guild info and
            // the controller refreshes the item. This branch sends no history message.
            if(false == MonoSingleton<ChatManager>.instance.isConnected)
            {
                _account.guild.guildInfo.upgradeCompleteGuildObject(value.itemType, value.lv);
                // guildObjectInfo is indexed by item type, so the controller gets the entry just
                // updated by upgradeCompleteGuildObject.
                _guildHallItemController.levelUpGuildItem(_account.guild.guildInfo.guildObjectInfo[value.itemType]);
                return;
            }

            // With chat connected, only the history message is sent here, and no local guild info
            // update happens in this branch.
            sendGuildGUIMessage(value.itemType, value.lv);
        }
    }
}
