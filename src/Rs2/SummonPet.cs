/*
 * Plays a pet summon effect and then shows the summoned pet with its grade, name, icon and skill
 * texts. Awake instantiates the effect once, fits it to the screen, and routes both the animation
 * event and skip to showSummonedPet. Each update call stores the pet data, loads the pet model,
 * fills the info labels and restarts the effect while the pet camera and result widgets stay
 * hidden. showSummonedPet then reveals them, and gevClose hides the result widgets and the whole
 * object until the next update.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

namespace Rs2 {
    public class SummonPet : MonoBehaviour {
        public delegate void CallbackEventEnded();

        // UI Member들이다.

        [System.Serializable]
        private struct GUISummonPet {
            public GameObject summonFx;
            public Transform animGachaParent;
            public UIButton closeButton;
            public ShowWindowAvatar showWindowAvatar;
            public UIWidget anchorBase;
            public Camera entityCamera;
        }

        [System.Serializable]
        private struct GUISummonPetInfo {
            public GameObject itemIcon;
            public GameObject itemIconParent;
            public UILabel activeSkill;
            public UILabel activeDesc;
            public UILabel[] passiveDesc;

            public UILabel petGrade;
            public UILabel petName;
        }

        [System.Serializable]
        private struct GUIPetSummonResult {
            public GameObject[] toggleUIs;
        }

        [SerializeField]
        private GUISummonPet guiLinker;
        [SerializeField]
        private GUISummonPetInfo guiPetInfo;
        [SerializeField]
        private GUIPetSummonResult guiResult;

        private CallbackEventEnded eventEnded;

        // 내부 멤버들이다.


        private PetData        _petData        = null;
        private PetTemplate    _petTemplate    = null;
        /// <summary>
        /// _petIcon is created on the first updatePetInfo call and kept across later calls, so
        /// repeat summons reuse the same icon.
        /// </summary>
        private InventoryItemIcon _petIcon      = null; // 공유되는 리소스로 Hide나서 파괴되면 안된다.
        private GameObject       _petIconObject = null;
        private PetGacha _petGacha              = null;
        private GameObject _summonFx            = null;
        private GuiAnimationEventHandler _animEventHandler = null;
        private Camera _fxCamera                = null;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Awake() {
            MonoSingleton<GameManager>.instance.forceUpdateCameraRatio();

            // prt is 1 when the screen has the same aspect as Common.uiWidth by Common.uiHeight,
            // and drops below 1 on relatively wider screens, shrinking the effect parent's
            // position and scale together.
            float prt = (float)Screen.height / (float)Screen.width * Common.uiWidth / Common.uiHeight;
            guiLinker.animGachaParent.localPosition *= prt;
            guiLinker.animGachaParent.localScale *= prt;

            GUIDepthObject gdo = this.gameObject.GetComponent<GUIDepthObject>();
            gdo.closeEvent = null;

            // Screen.height / Screen.width * Screen.width(1280) / 720
            // 16:9는 0.8888889f이다.
            guiLinker.anchorBase.height = Mathf.CeilToInt(guiLinker.anchorBase.width * ((float)Screen.height / (float)Screen.width));

            _summonFx = Unity.instantiate(guiLinker.summonFx, guiLinker.animGachaParent);

            _petGacha = _summonFx.GetComponent<PetGacha>();

            _animEventHandler = _summonFx.GetComponent<GuiAnimationEventHandler>();
            // The animation event and the skip path both call showSummonedPet, so the result
            // appears either way.
            _animEventHandler.animationEvent = showSummonedPet;
            _animEventHandler.doWhenSkip = showSummonedPet;

            UIButton bt = guiLinker.animGachaParent.GetComponent<UIButton>();
            _animEventHandler.setSkipButton(bt);

            _fxCamera = _summonFx.GetComponentInChildren<Camera>();

            // The result widgets start hidden and are shown only by showSummonedPet.
            toggleResult(false);

            if(MonoSingleton<GameManager>.instance.needForceCameraRatio) {
                guiLinker.entityCamera.clearFlags = CameraClearFlags.Nothing;
                // With a forced camera ratio this camera stops clearing and draws only the force
                // camera ratio layer, so it overlays the pet on what was already rendered.
                guiLinker.entityCamera.cullingMask = 1 << Layers.forceCameraRatioLayer;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void update(PetData petData) {
            _petData = petData;
            // On the object's first activation, SetActive(true) runs Awake, which creates
            // _summonFx, _petGacha and _animEventHandler used below.
            gameObject.SetActive(true);

            if(null != _animEventHandler) {
                _animEventHandler.enableSkipBtn();
            }

            // The pet camera stays off while the effect plays; showSummonedPet turns it back on
            // for the reveal.
            guiLinker.entityCamera.enabled = false;

            // loadPet must run first because updatePetInfo reads the _petTemplate it sets.
            loadPet(_petData.getDataCode());
            updatePetInfo();

            _summonFx.SetActive(true);
            _petGacha.play();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void loadPet(DataCode.Value petCode) {
            _petTemplate = BaseDataTable<PetTable, PetTemplate, DataCode.Value>.instance.getTemplate(petCode);

            guiLinker.showWindowAvatar.loadNpc(_petTemplate.npcCode, true, AllowEventType.None, true, -1000f, 30, 1);
            BaseCharacter character = guiLinker.showWindowAvatar.loadedCharacter;

            if(MonoSingleton<GameManager>.instance.needForceCameraRatio) {
                float screenWidth = Screen.width;
                float screenHeight = Screen.height;
                // The scale depends only on the width to height ratio, e.g. 1920 by 1080 gives
                // about 1.78, below 2.165, so the model gets 0.89.
                if( ( screenWidth / screenHeight ) >= 2.165f ) {
                    guiLinker.showWindowAvatar.loadedCharacter.transform.localScale = new Vector3(0.83f,0.83f,0.83f);
                } else {
                    guiLinker.showWindowAvatar.loadedCharacter.transform.localScale = new Vector3(0.89f,0.89f,0.89f);
                }
            } else {
                // Without a forced camera ratio the model is not rescaled but is moved under the
                // showWindowAvatar object's transform.
                character.gameObject.transform.parent = guiLinker.showWindowAvatar.gameObject.transform;
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void updatePetInfo() {
            // 아이콘 갱신
            if(null == _petIcon) {
                // activate receives _petIconObject by reference and fills it in alongside the
                // returned icon component.
                _petIcon = GUIObject.activate<InventoryItemIcon>(ref _petIconObject,"InventoryItemIcon",guiPetInfo.itemIconParent.transform);
            }
            _petIcon.setItemInfo(_petTemplate.petCode);

            DataCode.Value activeSkillCode = (DataCode.Value)_petTemplate.activeSkillGroup;
            DataCode.Value[] passiveSkillCodes;
            DataCode.Value passiveSkillCode;
            int passiveSkill_Index = 0;
            int passiveSkill_TotalNum = 0;

            EquipOptionTemplate equipOptionTemplate;
            // 액티브
            if( DataCode.isValid(activeSkillCode) ) { 
                guiPetInfo.activeSkill.text = L10n.getDataCodeName(activeSkillCode);
                guiPetInfo.activeDesc.text = L10n.parseSubDescText(activeSkillCode, 1, Colors.normalColor, 1, 4);
            } else {
                guiPetInfo.activeSkill.text = string.Empty;
                guiPetInfo.activeDesc.text = string.Empty;
            }

            // 패시브
            passiveSkillCodes = _petData.passiveSkill; // _petData.passiveSkill을 쓰는 이유는 grade가 적용된 상태이기때문에.. Templete의 passiveSKill는 grade에 무관한 값임.

            // The loop runs over the label slots, not the codes, so any slot without a valid code
            // is cleared; e.g. three labels and two codes leave the third label empty.
            for(passiveSkill_Index = 0, passiveSkill_TotalNum = guiPetInfo.passiveDesc.Length ; passiveSkill_Index < passiveSkill_TotalNum; ++passiveSkill_Index) {
                if( passiveSkill_Index < passiveSkillCodes.Length && DataCode.isValid(passiveSkillCodes[passiveSkill_Index]) ) {
                    equipOptionTemplate = BaseDataTable<EquipOptionTable, EquipOptionTemplate, DataCode.Value>.instance.getTemplate(passiveSkillCodes[passiveSkill_Index]);
                    // The text shown is the description of the option's buff code, colored by the
                    // option's own grade.
                    passiveSkillCode = equipOptionTemplate.getBuffCode();

                    guiPetInfo.passiveDesc[passiveSkill_Index].text = Colors.makeColorNGUIText(L10n.getDataCodeDesc(passiveSkillCode), Colors.getGradeColor((ItemGrade.Value)equipOptionTemplate.equipOptionGrade));
                } else {
                    guiPetInfo.passiveDesc[passiveSkill_Index].text = string.Empty;
                }
            }

            // 펫보관함
            guiPetInfo.petGrade.text = string.Format("{0} {1}", Colors.makeColorNGUIText(ItemGrade.getText((ItemGrade.Value)_petData.grade), Colors.getGradeColor((ItemGrade.Value)_petData.grade) ), L10n.getText("txt_ui_pet"));
            guiPetInfo.petName.text = L10n.getDataCodeName(_petTemplate.npcCode);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void toggleResult(bool on) {
            for(int GetObj_Index = 0, Obj_Tatal = guiResult.toggleUIs.Length ; GetObj_Index < Obj_Tatal; ++GetObj_Index) { // 확률계산성공보기 UI
                // Every entry in toggleUIs is switched to the same state, so the array must have
                // no null entries.
                guiResult.toggleUIs[GetObj_Index].SetActive(on);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void showSummonedPet() {
            // All four steps only set flags, so a second call leaves the same state.
            guiLinker.entityCamera.enabled = true;
            toggleResult(true);
            _animEventHandler.disableSkipBtn();
            guiLinker.closeButton.enabled = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void gevSkip() {
            // Beyond skipping the effect, this only enables the close button; it does not itself
            // turn on the pet camera or the result widgets.
            _petGacha.skip();

            guiLinker.closeButton.enabled = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void gevClose() {
            // Hiding the result widgets here means the next update starts with them hidden, as
            // after Awake.
            toggleResult(false);
            this.gameObject.SetActive(false);
        }
    }
}
