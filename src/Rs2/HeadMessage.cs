/*
 * Attaches a floating head-up display to a character and feeds it HP, name, nickname, guild and
 * speech-balloon data. On the first show it clones a HUD text prefab under a root taken from the
 * HudController or, failing that, the SquareManager, and keeps the clone's HeadMessageHelper.
 * Combat events such as damage, healing, mana, dodges, counters and pause states become floating
 * text through two addMessage overloads, which set the HUDText gradient before adding the text.
 * show must run first because _character and _helper are only filled in initialize, and several
 * public methods use _helper without a null check. Nickname, guild, name and balloon updates take
 * effect only while a SquareManager exists, and OnDestroy removes the cloned HUD object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Rs2
{
    /// <summary>
    /// Expects to sit on a child of a GameObject carrying a BaseCharacter, since initialize reads
    /// that component from the parent transform.
    /// </summary>
    public class HeadMessage : MonoBehaviour
    {
        #region Public

        // 닉네임 반환
        public string accountNickname
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Holds whatever setAccountNickname last stored, and stays null until then.
                return _accountNickname;
            }
        }

        // 라이프 사이클 //

        // HUD 활성화
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void show()
        {
            // initialize creates the HUD clone only once, but on every show it recomputes
            // hostility and reactivates the clone.
            initialize();

            // Needs the _character that initialize has just resolved.
            updateHpBar();
            // The balloon takes the status message from the Account singleton, only for the local
            // player's own character.
            if (_character != null && _character.isLocalPlayer())
                updateMessageBalloon(Singleton<Account>.instance.statusMessage);
            // Nickname and guild values stored before the HUD existed were skipped because _helper
            // was null, so they are pushed again here.
            updateAccoutNickname();
            updateGuildInfo();
        }

        // HUD 비활성화
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void hide()
        {
            // Before the first show there is no HUD clone to hide.
            if (_helper == null)
                return;

            // While the grab alarm is shown the HUD stays active, so a hide during a grab keeps
            // the alarm visible.
            if (_helper.isGrabAlaramVisible())
                return;

            _hudTextParent.SetActive(false);
        }

        // HP바 숨김
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void hideHpBar()
        {
            if (_helper != null)
                _helper.showHpBar(false);
        }

        // 되살아남
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void revived()
        {
            Player localPlayer = MonoSingleton<PlayManager>.instance.localPlayer;
            // The local player's own character does not get its HP bar shown again here; every
            // other character does.
            if (_character == localPlayer)
                return;

            updateHpBar();
            _helper.showHpBar(true);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void showGrabAlaram(bool on)
        {
            // Returns silently before initialize has created the HUD clone.
            if (this._hudTextParent == null)
                return;

            // Only switches the HUD on; turning the alarm off leaves the HUD's active state for
            // hide to decide.
            if (on)
                this._hudTextParent.SetActive(true);

            this._helper.showGrabAlaram(on);
        }

        // 업기 비활성화
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void grabDisabled()
        {
            // isInitialized is true once _transform is set, which happens in the same block that
            // creates _helper.
            if (!isInitialized)
                return;

            _helper.showGrabAlaram(false);
            _helper.showHpBar(false);
        }

        // SetDamage  //

        // HP 변경됨
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void hpChanged(int value, bool isBlocked = false, bool isBlow = false, bool isCritical = false, string messagePrefixTxtId = null, ElementType type = ElementType.neutral, ElementBonus bonus = ElementBonus.none)
        {
            if (_character == null)
                return;

            // A negative value means damage and zero or above means recovery; the sign is dropped
            // so the texts show a magnitude, e.g. -120 is shown as damage of 120.
            bool isDamage = value < 0;
            if (isDamage)
                value = -value;

            string str = string.Empty;
            Color color = default(Color);
            Color gradienBottom = default(Color);
            float fontSizeRate = 1f;

            // 캐릭 별로 색상 다르게
            if (_character.isPlayer)
            {
                // Player characters and all others get different damage gradients; these are
                // defaults that the critical branch below may replace.
                color = Colors.playerDamageColorTop;
                gradienBottom = Colors.playerDamageColorBottom;
            }
            else
            {
                color = Colors.enemyDamageColorTop;
                gradienBottom = Colors.enemyDamageColorBottom;
            }

            // A prefix text id wins over isBlocked, which wins over blow and critical, e.g.
            // isBlocked and isCritical both true give the blocked text at 0.8 size with the
            // non-critical colours.
            if (!string.IsNullOrEmpty(messagePrefixTxtId))
            {
                str = string.Format(L10n.getText(messagePrefixTxtId), value);
                fontSizeRate = 0.8f;
            }
            else if (isBlocked)
            {
                str = string.Format(L10n.getText("txt_effect_blocked_1"), value);
                fontSizeRate = 0.8f;
            }
            else if (isBlow || isCritical)
            {
                // Blow wins when both flags are set, and both use the critical gradient whether or
                // not the target is a player.
                string format = isBlow ? L10n.getText("txt_effect_blow_1") : L10n.getText("txt_effect_critical_1");
                str = string.Format(format, value);
                fontSizeRate = 1f;
                color = Colors.crtDamageColorTop;
                gradienBottom = Colors.crtDamageColorBottom;
            }
            else
            {
                // Ordinary hits show only the number.
                str = L10n.toIntString(value);
            }

            // Only damage carries an element icon and bonus; neutral damage and every recovery go
            // through the same overload without them.
            if (isDamage)
            {
                if (type != ElementType.neutral)
                    addMessage(str, color, gradienBottom, 0f, fontSizeRate, Elements.getIconName(type), bonus);
                else
                    addMessage(str, color, gradienBottom, 0f, fontSizeRate);
            }
            else
            {
                // Recovery keeps the text chosen above but ignores the player or enemy colours.
                addMessage(str, Colors.recoveryColorTop, Colors.recoveryColorBottom, 0f, fontSizeRate);
            }

            // The bar is refreshed after every HP change, whether damage or healing.
            updateHpBar();
        }

        // MP 변경됨
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void cpChanged(int value)
        {
            // The value is formatted as given, sign included, with no damage or recovery split.
            string str = L10n.toIntString(value);

            addMessage(str, Colors.manaColor, 0f, 1f);
        }


        // 피함
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void dodged()
        {
            string str = L10n.getText("txt_effect_dodged");
            addMessage(str, Colors.dodgeColor, 0f, 0.8f);
        }

        // 방어
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void countered()
        {
            string str = L10n.getText("txt_effect_counter");

            addMessage(str, Colors.counterColor, 0f, 0.8f);
        }

        // Paused //

        // 일시정지
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void paused(PauseType pauseType)
        {
            // Holds a text id; pause types not listed leave it null, and nothing is shown.
            string str = null;
            Color color = Color.white;
            switch (pauseType)
            {
                case PauseType.Freeze:
                    str = "txt_effect_freeze";
                    color = Colors.freezeColor;
                    break;
                case PauseType.Stone:
                    str = "txt_effect_stone";
                    color = Colors.stoneColor;
                    break;
                case PauseType.Stun:
                    str = "txt_effect_stun";
                    color = Colors.stunColor;
                    break;
                case PauseType.Capture:
                    str = "txt_effect_capture";
                    color = Colors.captureColor;
                    break;
            }

            if (str == null)
                return;

            string text = L10n.getText(str);
            addMessage(text, color, 0f, 0.8f);
        }

        // 스킬을 사용할 수 없음
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void skillDisabled()
        {
            string str = L10n.getText("txt_effect_skill_disabled");
            addMessage(str, Colors.skillDisabledColor, 0f, 0.8f);
        }

        // 이름 먼저 설정해야됨
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void updateName(bool isDead)
        {
            if (_character == null)
                return;

            // Names are set only in the square scene, when a SquareManager exists, and only for
            // player characters.
            if (!MonoSingleton<SquareManager>.hasInstance())
                return;

            if (!_character.isPlayer)
                return;

            Color color = getNameColor(isDead);
            string name = string.Empty;

            // Level 0 shows the name alone; otherwise a level prefix comes first, e.g. level 12
            // gives a level-coloured "Lv12" tag before the name-coloured name, using NGUI's
            // bracketed hex colour tags.
            int lv = _character.getLevel();
            if (lv == 0)
                name = string.Format("[{0}]{1}", ColorUtility.ToHtmlStringRGB(color), _character.name);
            else
                name = string.Format("[{0}]Lv{1} [{2}]{3}", ColorUtility.ToHtmlStringRGB(Colors.level), lv.ToString(), ColorUtility.ToHtmlStringRGB(color), _character.name);

            // Uses _helper directly, so show must have run before.
            _helper.setName(name);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void setAccountNickname(string name)
        {
            // Outside the square nothing is stored, so a later show will not apply it either.
            if (!MonoSingleton<SquareManager>.hasInstance())
                return;

            // Stored even when the HUD does not exist yet; show pushes it once the helper is
            // created.
            _accountNickname = name;
            updateAccoutNickname();
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void setGuildInfo(string name, string markName)
        {
            if (!MonoSingleton<SquareManager>.hasInstance())
                return;

            // Kept in fields so show can reapply them after the HUD is created.
            _guildName = name;
            _guildMarkName = markName;

            updateGuildInfo();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void updateMessageBalloon(string message)
        {
            if (this._character == null)
                return;

            if (!MonoSingleton<SquareManager>.hasInstance())
                return;

            if (!_character.isPlayer)
                return;

            // Stopping the running countdown first keeps an earlier balloon's timer from clearing
            // the new message early.
            if (this._headMessageCoroutine != null)
            {
                StopCoroutine(_headMessageCoroutine);
            }
            this._headMessageCoroutine = StartCoroutine(setMessageBalloon(message));
        }

        // 제단
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void chargeBonfire(float bonfireValue)
        {
            // Uses _helper directly, so show must have run before.
            _helper.chargeBonfire(bonfireValue);
        }

        // 제단 취소
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void cancelBonfire()
        {
            // Uses _helper directly, so show must have run before.
            _helper.showBonfireBar(false);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private IEnumerator setMessageBalloon(string message)
        {
            // Each new balloon restarts the accumulated time from zero.
            this._headMessageTime = 0f;
            this._helper.setMessageBalloon(message);

            // One wait object is reused for every step of the loop.
            WaitForSeconds waitForSeconds = new WaitForSeconds(this._headMessageInterval);
            // The time is advanced before waiting, so with life 3 and interval 1 the balloon is
            // cleared after two one-second waits: 1 and 2 wait, and 3 clears at once.
            while (this._headMessageTime < this._headMessageLife)
            {
                this._headMessageTime += this._headMessageInterval;
                if (this._headMessageTime >= this._headMessageLife)
                {
                    this._helper.setMessageBalloon(string.Empty);
                    yield break;
                }

                yield return waitForSeconds;
            }
        }

        // 아이템 획득 메시지
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void dropItemTaken(DropItemTemplate dropItemTemplate, int amount)
        {
            // Only coin drops show text, e.g. amount 50 shows "+50" in the gold coin colour; other
            // items show nothing.
            if (dropItemTemplate.isCoin)
                addMessage("+" + amount, Colors.goldCoinColor, 0, 1);
        }


        // 번역 텍스트를 추가하는 용도
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void addLocalizedText(string textId)
        {
            string text = L10n.getText(textId);
            // Shown in white with the default gradient of the single-colour overload.
            addMessage(text, UnityEngine.Color.white, 0f, 1);
        }

        // 텍스트를 추가하는 용도
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void addText(string text, UnityEngine.Color color)
        {
            addMessage(text, color, 0f, 1);
        }

        #endregion

        #region Private

        // 초기화 여부
        private bool isInitialized
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // ReferenceEquals bypasses Unity's overloaded null check, so a destroyed Transform
                // still counts as initialized.
                return !ReferenceEquals(_transform, null);
            }
        }

        // HUD HP 정보 UI 초기화
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void initialize()
        {
            if (!isInitialized)
            {
                // The parent transform must exist and carry a BaseCharacter, or later calls find
                // _character null.
                _transform = base.transform;
                _character = _transform.parent.GetComponent<BaseCharacter>();

                GameObject gameObject = null;
                GameObject hudTextPrefab = null;
                // The HudController's root and prefab take precedence; the SquareManager's are
                // used only when no HudController exists.
                if (MonoSingleton<HudController>.hasInstance())
                {
                    HudController hudController = MonoSingleton<HudController>.instance;
                    gameObject = hudController.hudRoot;
                    hudTextPrefab = hudController.hudTextPrefab;
                }
                else if (MonoSingleton<SquareManager>.hasInstance())
                {
                    SquareManager squareManager = MonoSingleton<SquareManager>.instance;
                    gameObject = squareManager.hudRoot;
                    hudTextPrefab = squareManager.hudTextPrefab;
                }

                // The clone is parented to the HUD root, not to this object, which is why
                // OnDestroy destroys it explicitly.
                _hudTextParent = NGUITools.AddChild(gameObject, hudTextPrefab);
                _helper = _hudTextParent.GetComponent<HeadMessageHelper>();
                _helper.setFixedMessageDepth(-1);
            }

            // Without a PlayManager both flags stay false.
            bool isHostile = false;
            bool isFriendly = false;
            if (MonoSingleton<PlayManager>.hasInstance())
            {
                Player localPlayer = MonoSingleton<PlayManager>.instance.localPlayer;
                isHostile = localPlayer.isHostileTo(_character);
                // Friendly means not hostile and not the local player itself, so the local
                // player's own HUD is neither hostile nor friendly.
                isFriendly = !isHostile && _character != localPlayer;
            }

            _helper.setTarget(this._transform, isHostile, isFriendly);
            _hudTextParent.SetActive(true);
        }

        // HP바 갱신
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void updateHpBar()
        {
            // The HP rate is only read while a PlayManager exists.
            if (MonoSingleton<PlayManager>.hasInstance())
            {
                float hp = _character.getHpRate();
                _helper.setHp(hp, _character.isLocalPlayer());
            }
        }

        // HUD에 닉네임 적용
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void updateAccoutNickname()
        {
            if (_helper != null)
                _helper.setAccountNickname(_accountNickname);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void updateGuildInfo()
        {
            if (_helper != null)
                _helper.setGuildInfo(_guildName, _guildMarkName);
        }

        /// <summary>
        /// Used where both gradient colours vary; the base colour passed to Add is white, and the
        /// chosen colours go into gradientTop and gradienBottom instead.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void addMessage(object obj, UnityEngine.Color gradientTop, UnityEngine.Color gradientBottom, float duration, float fontSizeRate = 1, string elementalIcon = null, ElementBonus bonus = ElementBonus.none)
        {
            if (_helper == null)
                return;

            HUDText hudText = _helper.hudText;
            // Both overloads set the shared HUDText's gradient on every call, so one message's
            // colours do not carry over into the next call's settings.
            hudText.gradientTop = gradientTop;
            hudText.gradienBottom = gradientBottom;
            hudText.Add(obj, Color.white, duration, fontSizeRate, elementalIcon, bonus);
        }

        /// <summary>
        /// Single-colour overload: the gradient is reset to white over the default bottom colour,
        /// and the element bonus is always none.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void addMessage(object obj, UnityEngine.Color color, float duration, float fontSizeRate = 1, string elementalIcon = null)
        {
            if (_helper == null)
                return;

            HUDText hudText = _helper.hudText;
            hudText.gradientTop = Color.white;
            hudText.gradienBottom = Colors.defaultGradientBottom;
            hudText.Add(obj, color, duration, fontSizeRate, elementalIcon, ElementBonus.none);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Color getNameColor(bool isDead)
        {
            // Outside play names are white; a dead character's colour overrides hostility, and a
            // missing character counts as friendly.
            if (!MonoSingleton<PlayManager>.hasInstance())
                return Color.white;

            if (isDead)
                return Colors.deathColor;

            if (_character == null)
                return Colors.friendlyNameColor;

            Player localPlayer = MonoSingleton<PlayManager>.instance.localPlayer;
            return localPlayer.isHostileTo(_character) ? Colors.hostileNameColor : Colors.friendlyNameColor;
        }

        void OnDestroy()
        {
            // The HUD clone lives under the HUD root, not under this object, so it would otherwise
            // outlive the character.
            Destroy(_hudTextParent);
            _hudTextParent = null;
        }

        #endregion

        #region Field

        // Transform
        private Transform _transform;

        // 캐릭터
        private BaseCharacter _character;

        // 부모
        private GameObject _hudTextParent;

        // 캐시 작업
        private HeadMessageHelper _helper;

        // 말풍선 지속시간
        private float _headMessageLife;
        // 누적 시간
        private float _headMessageTime;
        // 인터발
        private float _headMessageInterval;

        /// <summary>
        /// Handle of the running balloon countdown, kept so updateMessageBalloon can stop it before
        /// starting another.
        /// </summary>
        private Coroutine _headMessageCoroutine;

        /// <summary>
        /// Cached so show can reapply it after the HUD clone exists.
        /// </summary>
        private string _accountNickname;

        /// <summary>
        /// Guild name and mark are cached together and always passed to the helper as a pair.
        /// </summary>
        private string _guildName;
        private string _guildMarkName;

        #endregion
    }
}
