/*
 * Drives a two-tab compose dialog. The supporter tab shows a compose stack per grade, swaps each
 * row's compose button for a summon button once that stack reaches its maximum, and lists essence
 * and summon stone amounts. The equipment tab hands its refresh to composeEquipment. Activation
 * sets the title, refreshes, and hooks the compose popup's update callback to open, so the current
 * tab redraws after the popup acts. The gev handlers either open the compose popup for a grade or
 * request a supporter compose through ContentManager, whose callback refreshes the supporter
 * widgets before showing the result.
 */
using UnityEngine;

namespace Rs2
{
    public class DialogCompose : DialogBase
    {
        [System.Serializable]
        public struct GUIComposeInfo
        {
            public UILabel gradeComposeLabel;
            public UIProgressBar progress;
            public UILabel stackLabel;
            public GameObject compseButton;
            public GameObject summonButton;
            public UILabel summonAmountLable;

            /// <summary>
            /// Exactly one of the two buttons is active: compose while the stack is below its
            /// maximum, summon once it is at or over it.
            /// </summary>
            public void isSummonButton(bool overStack)
            {
                compseButton.SetActive(overStack == false);
                summonButton.SetActive(overStack);
            }
        }

        [System.Serializable]
        public struct GUIMaterialInfo
        {
            public UISprite icon;
            public UILabel amount;
        }

        [System.Serializable]
        public struct GUICompose
        {
            /// <summary>
            /// Rows run from the highest grade downward. Row i labels grade value 5 - i, while its
            /// stack, maximum, stone cost and button state come from grade value 4 - i.
            /// </summary>
            public GUIComposeInfo[] composeInfo;
            /// <summary>
            /// Needs at least 7 entries, because updateMaterial indexes it by element 0 to 6.
            /// </summary>
            public GUIMaterialInfo[] essenceInfo;
            public GUIMaterialInfo summonStone;
        }

        private GameObject _summonSupporterObject = null;
        private DialogSummonSupporter _dialogSummonSupporter;

        /// <summary>
        /// Remembers the last tab chosen, so open and backFromOtherDialogMenu redraw that tab
        /// rather than always the supporter tab.
        /// </summary>
        private DialogCompose.ComposeType _currentComposeType = ComposeType.Supporter;

        [SerializeField] private GUICompose guiLinker;
        [SerializeField] private ComposePopup composePopup;
        [SerializeField] private UIComposeEquipment composeEquipment;
        [SerializeField] private UIComposeEquipmentPopup composeEquipPopup;


        public override void onActivateDialogMenu()
        {
            base.onActivateDialogMenu();

            init(L10n.getText("txt_ui_compose"), gameObject);

            uiUpdate();

            // Assigned only while empty, so repeated activations keep a single hookup.
            if (null == composePopup.updateCallBack)
            {
                composePopup.updateCallBack = this.open;
            }
        }

        public override void backFromOtherDialogMenu()
        {
            base.backFromOtherDialogMenu();
            // Redraws the current tab, since amounts may have changed while another dialog was on
            // top.
            open();
        }

        public override void onDeactivateDialogMenu()
        {
            base.onDeactivateDialogMenu();
        }

        public override void closeDialogMenu()
        {
            base.closeDialogMenu();
        }

        public void open()
        {
            changeTab(_currentComposeType);

            // The null check limits the back-button hookup and setGameInfoUI to the first call of
            // open.
            if (null == composeEquipPopup.onPreventBackButton)
            {
                composeEquipPopup.onPreventBackButton = this.preventBackButton;

                composeEquipPopup.setGameInfoUI(getDialogUI());
            }
        }

        /// <summary>
        /// Only refreshes the chosen tab's contents; nothing here hides or shows the other tab.
        /// </summary>
        private void changeTab(DialogCompose.ComposeType type)
        {
            _currentComposeType = type;

            if (DialogCompose.ComposeType.Supporter == type)
            {
                updateSupporterUI();
            }
            else if (type == ComposeType.Equipment)
            {
                updateEquipmentUI();
            }
        }

        /// <summary>
        /// Stacks, then buttons, then materials; each step reads Account on its own, so their order
        /// does not change the result.
        /// </summary>
        private void updateSupporterUI()
        {
            updateCardStack();
            updateComposeButton();
            updateMaterial();
        }

        private void updateEquipmentUI()
        {
            composeEquipment.updateContents();
        }

        private void updateCardStack()
        {
            for (int i = 0; i < guiLinker.composeInfo.Length; i++)
            {
                // For i = 0 the label shows grade value 5, and the stack below is read for grade
                // value 4.
                ItemGrade.Value grade = (ItemGrade.Value)(5 - i);
                string gradeText = Colors.makeColorNGUIText(ItemGrade.getText(grade), Colors.getGradeColor(grade));
                guiLinker.composeInfo[i].gradeComposeLabel.text = string.Format(L10n.getText("txt_ui_compose_supportergrade"), gradeText);

                int stack = Singleton<Account>.instance.getComposeStack((ItemGrade.Value)((int)(grade) - 1));
                int maxStack = ContentHelper.Compose.getGradeMaxStack((ItemGrade.Value)((int)(grade) - 1));

                guiLinker.composeInfo[i].stackLabel.text = string.Format("{0}/{1}", stack, maxStack);
                float progressValue;
                // A stack of 3 with a maximum of 10 gives 0.3; a stack of zero or less always
                // shows an empty bar.
                if (0 < stack)
                {
                    progressValue = (float)stack / (float)maxStack;
                }
                else
                {
                    progressValue = 0;
                }

                guiLinker.composeInfo[i].progress.value = progressValue;
            }
        }

        private void updateComposeButton()
        {
            Account account = Singleton<Account>.instance;

            for (int i = 0; i < guiLinker.composeInfo.Length; i++)
            {
                SupporterComposeTemplate template = BaseDataTable<SupporterComposeTable, SupporterComposeTemplate, ItemGrade.Value>.instance.getTemplate((ItemGrade.Value)(4 - i));
                guiLinker.composeInfo[i].summonAmountLable.text = L10n.toIntString(template.needStone);

                // A stack of 10 against a maximum of 10 counts as over, which shows the summon
                // button.
                bool overStack = (account.getComposeStack((ItemGrade.Value)(4 - i)) >= ContentHelper.Compose.getGradeMaxStack((ItemGrade.Value)(4 - i)));

                guiLinker.composeInfo[i].isSummonButton(overStack);
            }
        }

        private void updateMaterial()
        {
            Account account = Singleton<Account>.instance;

            // The count of 7 is fixed. i serves both as the essence index passed to getDataCode
            // and as the ElementType used for the icon.
            for (int i = 0; i < 7; i++)
            {
                DataCode.Value essenceCode = ConsumableItemCode.getDataCode(5, i);

                guiLinker.essenceInfo[i].icon.spriteName = ContentHelper.Essence.getEssenceIconName((ElementType)i);
                guiLinker.essenceInfo[i].amount.text = L10n.toIntString(account.inventory.getConsumeItemAmount(essenceCode));

            }

            // The stone amount comes from getItemAmount, while essences use getConsumeItemAmount.
            DataCode.Value stoneCode = ConsumableItemCode.getDataCode(5, 201);

            int stoneAmount = account.inventory.getItemAmount(stoneCode);
            guiLinker.summonStone.amount.text = L10n.toIntString(stoneAmount);
        }

        private void showSummonSupporter(DataCode.Value supporterCode)
        {
            // The cached object is passed by ref, so GUIObject.activate can store the object it
            // uses there for later calls.
            _dialogSummonSupporter = GUIObject.activate<DialogSummonSupporter>(ref _summonSupporterObject, "SummonSupporter", transform);
            _dialogSummonSupporter.update(supporterCode, false, false, false);
        }
        
        private void summonCompose(ItemGrade.Value grade)
        {
            // The callback receives the code of the summoned supporter. It redraws stacks,
            // materials and buttons first, so the summon button state is current under the summon
            // view.
            MonoSingleton<ContentManager>.instance.reqSupporterCompose(grade, (DataCode.Value dataCode) =>
                {
                    updateCardStack();
                    updateMaterial();
                    updateComposeButton();

                    showSummonSupporter(dataCode);
                });
        }

        /// <summary>
        /// These four handlers open the compose popup for one grade; the popup calls open back
        /// through updateCallBack.
        /// </summary>
        public void gevLegendCompose()
        {
            composePopup.open(ItemGrade.Value.Legend);
        }

        public void gevArtifactCompose()
        {
            composePopup.open(ItemGrade.Value.Artifact);
        }

        public void gevMasterpieceCompose()
        {
            composePopup.open(ItemGrade.Value.Masterpiece);
        }

        public void gevNormalCompose()
        {
            composePopup.open(ItemGrade.Value.Normal);
        }

        public void gevSupporterTab()
        {
            changeTab(DialogCompose.ComposeType.Supporter);
        }

        public void gevEquipmentTab()
        {
            changeTab(DialogCompose.ComposeType.Equipment);
        }

        /// <summary>
        /// These four handlers summon directly for one grade through summonCompose, without the
        /// popup.
        /// </summary>
        public void gevSummonLegend()
        {
            summonCompose(ItemGrade.Value.Legend);
        }

        public void gevSummonArtifact()
        {
            summonCompose(ItemGrade.Value.Artifact);
        }

        public void gevSummonMasterpiece()
        {
            summonCompose(ItemGrade.Value.Masterpiece);
        }

        public void gevSummonNormal()
        {
            summonCompose(ItemGrade.Value.Normal);
        }

        /// <summary>
        /// Two tabs; changeTab handles exactly these two values.
        /// </summary>
        private enum ComposeType
        {
            Supporter,
            Equipment
        }
    }
}
