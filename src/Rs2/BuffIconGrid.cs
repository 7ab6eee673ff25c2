/*
 * Shows one icon per displayed buff in a grid and lays a pressable background over each icon that
 * opens a name/description tooltip. Icons come from a static pool shared by every grid and are
 * refilled in batches of five. Icons are stored by buff group code, so each group has at most one
 * entry in the map. After every add or remove, updateBuffTooltipBG moves the background
 * controllers onto their icons' positions and tags each one with its group code. Hold events use
 * that code to fill and show one tooltip, which is loaded on first use; release and disable hide
 * it, and destroy removes it.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// Basic UI tool for making a grid of buff icons
/// </summary>
namespace Rs2
{
    [RequireComponent(typeof(UIWidget))]
    [RequireComponent(typeof(UIGrid))]
    public class BuffIconGrid : MonoBehaviour
    {
        /// <summary>
        /// When true, holdCtrl_OnHoldEx negates the tooltip offset's x, so an offset x of 40
        /// becomes -40.
        /// </summary>
        [SerializeField]
        private bool isRightSide = false;

        /// <summary>
        /// Instantiated once for each extra icon as its pressable background; an instance is added
        /// to holdCtrls only if it has a UI_HoldController.
        /// </summary>
        [SerializeField]
        private GameObject prefabTooltipBG = null;  // 배경 - UI_HoldController

        /// <summary>
        /// Resource path given to ResourceManager.loadGui the first time a tooltip is needed.
        /// </summary>
        [SerializeField]
        private string prefabTooltip = null;
        [SerializeField]
        private Vector3 tooltipOffset;


        #region Variable-Buff Icon

        /// <summary>
        /// Cloned five at a time by populateBuffIcons; each clone needs a BuffIcon component.
        /// </summary>
        public GameObject buffIconPrefab;

        /// <summary>
        /// Static, so icons released by one grid can be acquired by another; idle icons wait here,
        /// inactive and parented under buffIconParent.
        /// </summary>
        static private List<BuffIcon> buffIconPool = new List<BuffIcon>(10);
        /// <summary>
        /// Created with the name "Buffs" on the first refill; released icons are reparented to it.
        /// </summary>
        static private Transform buffIconParent;

        private Transform _transform;
        private UIGrid _grid;
        private UIWidget _widget;

        /// <summary>
        /// Icons currently shown, keyed by buff group code.
        /// </summary>
        private Dictionary<int, BuffIcon> _buffIcons = new Dictionary<int, BuffIcon>();
        /// <summary>
        /// Backgrounds matched by position to the entries of _buffIcons; the list only grows, and
        /// surplus entries get index 0.
        /// </summary>
        private List<UI_HoldController> holdCtrls = new List<UI_HoldController>();
        /// <summary>
        /// One tooltip shared by all icons of this grid.
        /// </summary>
        private NameDescTooltip tooltip;
        #endregion


        #region Unity Function

        /// <summary>
        /// Caches the transform, grid and widget that addBuff and the layout code read on every
        /// call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Awake()
        {
            // Transform of the gameobject this component is attached to
            _transform = transform;

            // Layout grid
            _grid = GetComponent<UIGrid>();

            // Background widget
            _widget = GetComponent<UIWidget>();

            _transform.setHierarchyCapacity(64);
        }

        /// <summary>
        /// Realigns the backgrounds with the current icons when the grid becomes active again.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnEnable()
        {
            updateBuffTooltipBG();
        }

        /// <summary>
        /// Hides the tooltip so it does not stay on screen after the grid is disabled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDisable()
        {
            holdCtrl_OnRelease();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDestroy()
        {
            // The pool is static, so clearing it drops the pooled icons for every grid; the next
            // acquire from any grid creates a new "Buffs" holder and a new batch.
            buffIconPool.Clear();
            buffIconParent = null;
            clearForTooltips();
        }

        #endregion


        // 버프 버튼 셋팅
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void initialize(BuffController buffController)
        {
            var activeBuffs = buffController.activeBuffs;
            // Each active buff goes through addBuff, which skips server-only buffs.
            foreach (var item in activeBuffs)
            {
                var buff = item.Value;
                addBuff(buff);
            }
        }



        /// <summary>
        /// Add a single buff.
        /// </summary>
        /// <param name="buff">Buff.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void addBuff(Buff buff)
        {
            // Unity's overloaded == reports a destroyed object as null, so a call on a destroyed
            // grid returns early.
            if (this.gameObject == null)
            {
                return;
            }

            if (buff == null)
            {
                return;
            }

            // Some methods doesn't display buff icon.
            // 서버쪽에서만 동작하는 버프들은 아이콘을 표시하지 않는다.
            if (this.isServerBuff(buff))
            {
                return;
            }

            var buffIcon = this.acquireBuffIcon();
            if (buffIcon == null)
            {
                return;
            }

            if (_grid == null)
            {
                return;
            }

            // Sizes the icon to one grid cell, draws it at the widget's depth and aligns it with
            // the grid's pivot.
            buffIcon.initialize(buff, (int)_grid.cellWidth, (int)_grid.cellHeight, _widget.depth, _grid.pivot);
            _grid.AddChild(buffIcon.cachedTransform);

            // Turning the object off and on makes Unity run OnDisable and then OnEnable on the
            // icon's components, after initialize has run.
            buffIcon.gameObject.SetActive(false);
            buffIcon.gameObject.SetActive(true);

            buffIcon.cachedTransform.localScale = Vector3.one;

            // The map must be updated before updateBuffTooltipBG, which walks it to place the
            // backgrounds.
            addBuffIcon(buffIcon);
            updateBuffTooltipBG();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool isServerBuff(Buff buff)
        {
            // Returns true as soon as one effect code names a server-only template, and skips
            // codes that are not in the table; for example, with codes "a" (unknown) and "b"
            // (server-only) the result is true, and a null or empty list gives false.
            List<string> buffScriptCodes = buff.buffTemplate.effectScriptCodes;
            if (buffScriptCodes == null)
            {
                return false;
            }

            if (buffScriptCodes.Count <= 0)
            {
                return false;
            }

            int length = buffScriptCodes.Count;
            for (int i = 0 ; i < length ; i++)
            {
                if (BaseDataTable<EffectScriptTable, EffectScriptTemplate, string>.instance.hasTemplate(buffScriptCodes[i]) == false)
                {
                    continue;
                }

                EffectScriptTemplate effectTemplate = BaseDataTable<EffectScriptTable, EffectScriptTemplate, string>.instance.getTemplate(buffScriptCodes[i]);
                if (effectTemplate.isServerOnly)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Remove a  single buff.
        /// </summary>
        /// <param name="buff">Buff.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void removeBuff(Buff buff)
        {
            // The lookup is by group code, so any buff of the same group finds the icon. The steps
            // are: detach the icon from the grid, return it to the pool, drop it from the map,
            // then realign the backgrounds.
            var buffIcon = this.getBuffIcon(buff);
            if (buffIcon == null)
            {
                return;
            }

            _grid.RemoveChild(buffIcon.cachedTransform);
            releaseBuffIcon(buffIcon);
            removeBuffIcon(buff);
            updateBuffTooltipBG();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void overapBuff(Buff buff)
        {
            // Rebuilds the icon when a buff's state changes: the icon is removed and then added
            // again only while hasIcon is still true, so addBuff initializes it with the new data.
            removeBuff(buff);

            if (buff.hasIcon)
            {
                addBuff(buff);
            }
        }

        /// <summary>
        /// Reset this instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void reset()
        {
            // Returns every shown icon to the pool, then empties the map and the grid's child
            // list; the backgrounds and the tooltip are left as they are.
            foreach (var item in _buffIcons)
            {
                var buffIcon = item.Value;
                releaseBuffIcon(buffIcon);
            }

            _buffIcons.Clear();
            if (_grid != null)
            {
                _grid.GetChildList().Clear();
            }
        }

        #region Function - BuffIcon

        [MethodImpl(MethodImplOptions.NoInlining)]
        private BuffIcon acquireBuffIcon()
        {
            // An empty pool is refilled with five new icons, and the first one in the list is
            // handed out.
            if (buffIconPool.Count <= 0)
            {
                this.populateBuffIcons();
            }

            var buffIcon = buffIconPool[0];
            buffIcon.gameObject.SetActive(true);

            buffIconPool.RemoveAt(0);
            return buffIcon;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void releaseBuffIcon(BuffIcon buffIcon)
        {
            // Reparenting moves the icon out of the grid hierarchy and under the shared holder.
            buffIcon.cachedTransform.parent = buffIconParent;
            buffIcon.gameObject.SetActive(false);
            buffIconPool.Add(buffIcon);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void populateBuffIcons()
        {
            if (buffIconParent == null)
            {
                GameObject go = new GameObject("Buffs");
                buffIconParent = go.transform;
            }

            for (int i = 0 ; i < 5 ; i++)
            {
                var go = buffIconPrefab.instantiate(buffIconParent);
                go.SetActive(false);

                var buffIcon = go.GetComponent<BuffIcon>();
                buffIconPool.Add(buffIcon);
            }
        }

        #endregion
        
        #region Function - BuffIconList

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void addBuffIcon(BuffIcon buffIcon)
        {
            // A second icon for a group already in the map replaces the map entry.
            if (_buffIcons.ContainsKey(buffIcon.buff.buffGroupCode))
            {
                this.removeBuffIcon(buffIcon.buff);
            }

            _buffIcons.Add(buffIcon.buff.buffGroupCode, buffIcon);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void removeBuffIcon(Buff buff)
        {
            if (_buffIcons.ContainsKey(buff.buffGroupCode) == false)
            {
                return;
            }

            _buffIcons.Remove(buff.buffGroupCode);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private BuffIcon getBuffIcon(Buff buff)
        {
            int buffGroupCode = buff.buffGroupCode;
            BuffIcon result = null;
            _buffIcons.TryGetValue(buffGroupCode, out result);
            return result;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void clearForTooltips()
        {
            int i = 0;
            while (i < holdCtrls.Count)
            {
                // Destroys each hold-controller component and then the tooltip component, and
                // empties the list so no references stay behind.
                Object.Destroy(holdCtrls[i]);

                i++;
            }

            holdCtrls.Clear();

            if (null != tooltip)
            {
                Object.Destroy(tooltip);
                tooltip = null;
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void updateBuffTooltipBG()
        {
            // Uses the number of shown icons to decide whether more backgrounds are needed before
            // matching them one to one.
            int totalIconCount = _buffIcons.Count;        // 아이콘 수

            int index = 0;
            int holdCount = holdCtrls.Count;

            if (totalIconCount > holdCount)
            {
                // New backgrounds have their hold and release events wired to this grid's
                // handlers.
                for (int count_dif = 0 ; count_dif < totalIconCount - holdCtrls.Count ; count_dif++)
                {
                    UI_HoldController hold = Object.Instantiate<GameObject>(this.prefabTooltipBG).GetComponent<UI_HoldController>();
                    if (null != hold)
                    {
                        holdCtrls.Add(hold);
                        hold.OnHoldEx = new UI_HoldController.onHoldEx(this.holdCtrl_OnHoldEx);
                        hold.OnRelease = new UI_HoldController.onRelease(this.holdCtrl_OnRelease);
                    }
                }
            }

            // The n-th map entry takes the n-th controller: it gets the icon's group code, is
            // given the icon's size and is placed at the icon's position.
            foreach (var item in _buffIcons)
            {
                var buffIcon = item.Value;

                // 버튼 매칭
                var holdCtrl = holdCtrls[index++];
                if (null == holdCtrl)
                {
                    continue;
                }

                if (null == buffIcon)
                {
                    continue;
                }

                holdCtrl.index = buffIcon.buff.buffGroupCode;

                // 백판 이미지 사이즈 조정
                var sprite = holdCtrl.GetComponent<UISprite>();
                if (null != sprite)
                {
                    sprite.width = buffIcon.width;
                    sprite.height = buffIcon.height;
                }
                
                // Transform 조정
                var tran = holdCtrl.gameObject.transform;
                // With the background parented to the grid, the icon's local position can be
                // copied directly. Moving it to the grid's parent afterwards keeps its world
                // position, because Unity's parent setter preserves it, so the background ends up
                // as a sibling of the grid over the icon.
                tran.parent = this.transform;
                tran.localPosition = buffIcon.gameObject.transform.localPosition;
                tran.localRotation = Quaternion.identity;
                tran.localScale = Vector3.one;
                tran.parent = _transform.parent;
            }

            // Leftover controllers are set to 0, which holdCtrl_OnHoldEx treats as "no buff".
            for (int i = index ; i < holdCtrls.Count ; i++)
            {
                holdCtrls[i].index = 0;
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void holdCtrl_OnHoldEx(int bufferGroupCode, UI_HoldController tooltipBG)
        {
            // Index 0 marks a background with no icon.
            if (bufferGroupCode == 0)
            {
                return;
            }
            
            if (_buffIcons.ContainsKey(bufferGroupCode) == false)
            {
                return;
            }
            
            Buff buff = _buffIcons[bufferGroupCode].buff;
            if (buff.hasIcon == false)
            {
                return;
            }

            if (null == tooltipBG)
            {
                UnityEngine.Debug.LogError("holdCtrl_OnHold() - tooltipBG is blank..!!");
            }

            // The tooltip is loaded on the first hold and then reused.
            if (null == tooltip)
            {
                GameObject gameObject = MonoSingleton<ResourceManager>.instance.loadGui(prefabTooltip);
                tooltip = gameObject.GetComponent<NameDescTooltip>();
            }

            if (null == tooltip)
            {
                return;
            }

            var newTooltipOffset = tooltipOffset;
            // With tooltipOffset (30, 10, 0) and isRightSide true, the tooltip is placed at (-30,
            // 10, 0) from the background.
            newTooltipOffset.x = ((!isRightSide) ? newTooltipOffset.x : (newTooltipOffset.x * -1f));
            tooltip.setData(tooltipBG.transform, _transform.parent, newTooltipOffset, buff);
            tooltip.setActive(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void holdCtrl_OnRelease()
        {
            // The tooltip is only hidden here, so the next hold can show it again without loading
            // it.
            if (null != tooltip)
            {
                tooltip.setActive(false);
            }
        }
        #endregion

    }
}
