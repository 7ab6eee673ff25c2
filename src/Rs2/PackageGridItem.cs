/*
 * A grid cell for an attainment package that is either level-up or stage based. setItem shows the
 * package name, reward and icon, then updateButton picks one of four states: package not bought,
 * reward already received, target not reached, or claimable. Only the claimable state shows the
 * claim button. Clicking sends a reward request through SessionManager. On success the package
 * code is added to Account.attainmentList and the state is worked out again, which now lands on
 * the received case.
 */
using System;

using UnityEngine;

using Rs2.Protocol;
using Value = Rs2.DataCode.Value;

namespace Rs2
{
    public class PackageGridItem : MonoBehaviour
    {
        [SerializeField]
        private GUIPackageGridItem guiLinker;

        private AttainmentTemplate _template;

        [Serializable]
        public struct GUIPackageGridItem
        {
            public UISprite itemIcon;

            public UILabel title;

            public UILabel itemInfo;

            public GameObject button;

            /// <summary>
            /// The marker shown once the reward has been received.
            /// </summary>
            public GameObject complated;

            public UILabel stateLabel;
        }

        /// <summary>
        /// The checks run in a fixed order: not bought, then received, then target not reached,
        /// then claimable. Earlier states win. The not-bought and not-reached paths only change the
        /// label and leave the button and marker as they were.
        /// </summary>
        private void updateButton(bool buyPackage)
        {
            if (!buyPackage)
            {
                string str2 = L10n.getText("txt_ui_attainment_nothing_package");
                this.guiLinker.stateLabel.text = str2;
                return;
            }
            if (isReceivedReward())
            {
                string str = L10n.getText("txt_ui_get");
                this.guiLinker.stateLabel.text = str;
                this.guiLinker.button.SetActive(false);
                this.guiLinker.complated.SetActive(true);
                return;
            }
            if (!this.isAttainment())
            {
                if (this._template.packageType == AttainmentPackage.LevelUp)
                {
                    string str4 = L10n.getText("txt_ui_attainment_shortfall_level");
                    string str = str4;
                    this.guiLinker.stateLabel.text = str;
                    return;
                }
                else
                {
                    string str4 = L10n.getText("txt_ui_attainment_shortfall_stage");
                    string str = str4;
                    this.guiLinker.stateLabel.text = str;
                    return;
                }
            }
            this.guiLinker.button.SetActive(true);
        }

        private bool isAttainment()
        {
            // A level-up package counts as reached once any one of the account's avatars is at or
            // above targetValue, which is widened to long for the compare.
            if (this._template.packageType == AttainmentPackage.LevelUp)
            {
                for (int i = 0; i < Singleton<Account>.instance.avatars.Count; i++)
                {
                    if (Singleton<Account>.instance.avatars[i].currentLevel < (long)((ulong)this._template.targetValue))
                    {
                        continue;
                    }
                    return true;
                }
                return false;
            }

            // Other package types treat targetValue as a scene code and compare its nation and
            // region index with the account's cleared region.
            return Singleton<Account>.instance.clearedRegion >= this.getSceneClearRegion((Value)(int)this._template.targetValue);
        }

        private bool isReceivedReward()
        {
            // This is a linear search for the package code, so it gives the same result as
            // Contains.
            for (int i = 0; i < Singleton<Account>.instance.attainmentList.Count; i++)
            {
                if (this._template.packageCode != Singleton<Account>.instance.attainmentList[i])
                {
                    continue;
                }
                return true;
            }
            return false;
        }

        private int getSceneClearRegion(Value sceneCode)
        {
            StageNation nation = SceneCode.getNation(sceneCode);
            byte region = SceneCode.getRegion(sceneCode);
            // Nation sits in the high byte and region in the low byte, so nation decides the order
            // first. For example, nation 2 and region 5 give 2*256+5 = 517.
            return (byte)nation * 0x100 + region;
        }

        public void setItem(AttainmentTemplate template, bool isBuyPackage)
        {
            // The template must be stored before updateButton runs, because all of its checks read
            // _template.
            this._template = template;
            this.guiLinker.title.text = L10n.getDataCodeName(template.packageCode);
            string adventurePackage = string.Format("{0} {1}", L10n.getDataCodeName(template.rewardCode), template.rewardAmount);
            this.guiLinker.itemInfo.text = adventurePackage;
            this.updateButton(isBuyPackage);
            this.guiLinker.itemIcon.atlas = MonoSingleton<ResourceManager>.instance.loadAtlas(template.itemAtlas);
            this.guiLinker.itemIcon.spriteName = template.itemIcon;
        }

        public void gevClicked()
        {
            Value packageType;
            // The property code sent with the request depends on the package type.
            if (this._template.packageType == AttainmentPackage.LevelUp)
            {
                packageType = PropertyTable.levelupPackage;
            }
            else
            {
                packageType = PropertyTable.adventurePackage;
            }

            MonoSingleton<SessionManager>.instance.getAttainmentReward(Singleton<Account>.instance.id, this._template.packageCode, packageType, new Action<RequestResultCode, AttainmentResultData, Action>(this.onAttainmentReward));
        }

        private void onAttainmentReward(RequestResultCode requestResultCode, AttainmentResultData value, Action retryCallback)
        {
            // On failure the list is left unchanged and the error is passed on together with the
            // retry callback.
            if (!SessionManager.isOK(requestResultCode))
            {
                MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                return;
            }
            // A code that is already listed is not added twice, and the display is left as it is.
            if (Singleton<Account>.instance.attainmentList.Contains(this._template.packageCode))
            {
                return;
            }
            Singleton<Account>.instance.attainmentList.Add(this._template.packageCode);
            // Passing true is correct here, since a claimed package must have been bought. The
            // received check then hides the button and shows the completed marker.
            this.updateButton(true);
        }
    }
}
