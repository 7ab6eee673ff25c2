/*
 * Drives a horizontal reward roulette by building a row of icons sized to the scroll panel view
 * and filling them from a shuffled copy of the account's roulette reward list. A play call starts
 * the start animation and a self-restarting per-frame coroutine that turns the runner's x position
 * into whole icon steps and reassigns the icons. Animation events chain the start, loop and end
 * handlers by swapping the single callback on animationEvent. The sum of startIndex and step,
 * taken modulo the list length, tracks which reward the row is on. Stopping waits for a computed
 * index before playing the end animation, while skipping jumps straight to the final frame and
 * reports the result.
 */
using UnityEngine;
using System.Collections;
using Rs2.Protocol;

namespace Rs2
{
    public class RouletteController : MonoBehaviour
    {
        /// <summary>
        /// Receives the reward stored in rewardInfo by stopRoulette or skipRoulette once the
        /// roulette ends.
        /// </summary>
        public delegate void dShowResult(ItemInfo reward);

        [SerializeField]
        private UIPanel scrollPanel;
        [SerializeField]
        private GameObject prefabRouletteItem;
        [SerializeField]
        private Animation rouletteAnimation;
        [SerializeField]
        private GuiAnimationEventHandler animationEvent;
        [SerializeField]
        private Transform runner;
        [SerializeField]
        private Transform treadmill;
        public RouletteController.dShowResult showResult;

        private ItemInfo[] rewardList = null;
        /// <summary>
        /// Icon components in left-to-right order; getMaxItemCount makes their count odd so a
        /// centre slot exists.
        /// </summary>
        private RouletteItem[] rouletteItems;

        /// <summary>
        /// Accumulated offset into rewardList, updated when a spin starts and when it stops.
        /// </summary>
        private int startIndex;
        /// <summary>
        /// Whole icon widths moved; syncIndex derives it from the runner's x position, and the
        /// play-end and loop-end handlers add one per event.
        /// </summary>
        private int step;
        private int prevStep;
        private int iconCount;
        private int rewardListCount;

        private int iconWidth;

        private bool isLooping = false;
        private bool isSkip = false;

        /// <summary>
        /// Holds the current syncIndex iterator; each instance replaces it with its successor so
        /// that StopCoroutine reaches the running one.
        /// </summary>
        private IEnumerator syncIndexCoroutine;
        private Coroutine waitStopCoroutine;

        private ItemInfo rewardInfo;

        #region Monobehaviour Function
        void Awake()
        {
            // Icons must exist before setRewardList calls updateItems.
            createIcons();
            syncIndexCoroutine = syncIndex();
            // Without a reward list, rewardList stays null until setRewardList is called.
            if (Account.instance.rouletteRewardList() == null)
            {
                return;
            }
            setRewardList();
        }
        
        public void OnEnable()
        {
            treadmill.transform.localPosition = Vector.zero3;
            runner.transform.localPosition = Vector.zero3;
        }
        #endregion

        /// <summary>
        /// 보상 리스트 설정.
        /// </summary>
        public void setRewardList()
        {
            rewardListCount = Account.instance.rouletteRewardList().Count;
            rewardList = new ItemInfo[rewardListCount];

            Account.instance.rouletteRewardList().CopyTo(rewardList);

            // The shuffle reorders the rewardList array.
            shuffleList();

            updateItems(0);
        }

        /// <summary>
        /// 보상 리스트 섞기.
        /// </summary>
        public void shuffleList()
        {
            int countA;
            int countB;
            int countC;
            ItemInfo temp;

            countB = rewardList.Length;

            for (countA = 0; countA < countB; countA++)
            {
                // Range with int arguments excludes the maximum, so countC is any valid index;
                // each position swaps with a random one.
                countC = UnityEngine.Random.Range(0, countB);
                temp = rewardList[countC];
                rewardList[countC] = rewardList[countA];
                rewardList[countA] = temp;
            }
        }

        /// <summary>
        /// 아이콘 생성.
        /// </summary>
        private void createIcons()
        {
            GameObject iconDummy;
            int countA;
            int countB;
            GameObject iconObject;
            float posX;

            // The first instance is measured for its width and later reused as the last slot.
            iconDummy = Unity.instantiate(prefabRouletteItem, runner);

            iconWidth = iconDummy.GetComponent<RouletteItem>().getWidth();
            iconCount = getMaxItemCount(iconWidth);

            rouletteItems = new RouletteItem[iconCount];

            for (countA = 0; countA < iconCount - 1; countA++)
            {
                iconObject = Unity.instantiate(prefabRouletteItem, runner);
                rouletteItems[countA] = iconObject.GetComponent<RouletteItem>();
            }

            rouletteItems[iconCount - 1] = iconDummy.GetComponent<RouletteItem>();

            for (countB = 0; countB < iconCount; countB++)
            {
                // Centres the row on the runner: with 7 icons of width 100, slot 0 is at (0 - 3.5
                // + 0.5) * 100 = -300 and slot 6 at 300.
                posX = (countB - iconCount * 0.5f + 0.5f) * iconWidth;
                rouletteItems[countB].gameObject.transform.localPosition = new Vector3(posX, 0, 0);
            }
        }

        /// <summary>
        /// 스크롤에 들어갈수 있는 아이템의 갯수 구하기
        /// </summary>
        private int getMaxItemCount(int itemWidth)
        {
            int width;
            Vector2 size;
            int count = 0;

            size = scrollPanel.GetViewSize();
            width = (int)size.x;

            if (itemWidth == 0) return count;

            // Extra icons cover partially visible ones at both edges: a 500 view with width 100
            // gives 5 + 2 = 7, and 450 gives 4 + 3 = 7.
            if (width % itemWidth == 0) count = width / itemWidth + 2;
            else count = width / itemWidth + 3;

            // A view of 400 gives 6, raised to 7 so the row is odd.
            if (count % 2 == 0) count++;

            return count;
        }

        /// <summary>
        /// 주어진 스텝만큼 아이템을 옮긴다.
        /// </summary>
        /// <param name="currentStep">목표 위치</param>
        private void updateItems(int currentStep)
        {
            for (int countA = 0; countA < iconCount; countA++)
            {
                // Callers pass a negated index, so with 10 rewards and finalStep 3, slot 0 shows
                // reward 7 and slot 3 shows reward 0.
                rouletteItems[countA].update(rewardList[rewindIndex(currentStep + countA)]);
            }
        }

        /// <summary>
        /// 리스트 범위 밖으로 나가면 되감기
        /// </summary>
        private int rewindIndex(int index)
        {
            // Wraps by whole list lengths: with 10 rewards, -13 becomes -3 and then 7.
            while (true)
            {
                if (index > rewardListCount - 1)
                {
                    index -= rewardListCount;
                }
                else if (index < 0)
                {
                    index += rewardListCount;
                }
                else
                {
                    return index;
                }
            }
        }

        /// <summary>
        /// 이펙트 스텝 계산하여 인덱스에 보정하기.
        /// </summary>
        private IEnumerator syncIndex()
        {
            int finalStep;
            int positionX;

            // Waits one frame so the runner position reflects the running animation.
            yield return null;

            positionX = (int)runner.localPosition.x;
            // Integer division truncates toward zero, so partial steps don't count.
            step = positionX / iconWidth;

            if (step != prevStep)
            {
                finalStep = (step + startIndex) % rewardListCount;

                updateItems(-finalStep);

                // Sets the treadmill to the negative of the whole-step distance whenever the
                // contents are reassigned.
                treadmill.transform.localPosition = new Vector3(step * -iconWidth, 0, 0);
            }

            prevStep = step;

            syncIndexCoroutine = syncIndex();
            StartCoroutine(syncIndexCoroutine);
        }

        #region Roulette Animation
        /// <summary>
        /// 룰렛 플레이.
        /// </summary>
        public void playRoulette()
        {
            // Folds the previous spin's step into startIndex so indices continue from where the
            // last spin stopped.
            startIndex = step + startIndex;
            treadmill.transform.localPosition = Vector.zero3;
            isSkip = false;
            isLooping = false;

            StartCoroutine(syncIndexCoroutine);
            // The first animation event only advances the handler to eventPlayRouletteEnd.
            animationEvent.animationEvent = eventPlayRouletteStart;

            rouletteAnimation.Play("Roulette_Start");
        }

        /// <summary>
        /// 루렛 플레이 스타트 이벤트 핸들러.
        /// </summary>
        private void eventPlayRouletteStart()
        {
            animationEvent.animationEvent = eventPlayRouletteEnd;
        }

        /// <summary>
        /// 루렛 플레이 엔드 초기화 및 루프 시작.
        /// </summary>
        private void eventPlayRouletteEnd()
        {
            int finishIndex;

            if (isSkip)
            {
                return;
            }

            // From here on the loop events, not the runner position, advance step.
            StopCoroutine(syncIndexCoroutine);

            step++;
            finishIndex = (step + startIndex) % rewardListCount;
            updateItems(-finishIndex);
            treadmill.transform.localPosition = Vector.zero3;

            // This handler stays registered, so every later loop event advances one step.
            animationEvent.animationEvent = eventLoopRouletteEnd;
            rouletteAnimation.Play("Roulette_Loop");
        }

        /// <summary>
        /// 루렛 루프
        /// </summary>
        private void eventLoopRouletteEnd()
        {
            int finishIndex;

            if (isSkip)
            {
                return;
            }

            step++;

            finishIndex = (step + startIndex) % rewardListCount;
            updateItems(-finishIndex);

            // waitAndStopRoulette only stops once this is set by a loop event.
            isLooping = true;
        }

        /// <summary>
        /// 룰렛 멈추기.
        /// </summary>
        public void stopRoulette(ItemInfo target)
        {
            int targetIndex;
            int centerOffset;
            int loopCount;

            // Also stores target in rewardInfo for eventStopRouletteEnd.
            targetIndex = FindRewardItem(target);
            targetIndex = -targetIndex;

            centerOffset = Mathf.FloorToInt(rouletteItems.Length * 0.5f);
            targetIndex += centerOffset;

            // With 10 rewards, width 100 and the target at index 4 among 7 icons: -4 + 3 + (10 -
            // 30) = -21, wrapped to 9.
            loopCount = rewardListCount - 3000 / iconWidth;

            targetIndex += loopCount;
            targetIndex = rewindIndex(targetIndex);

            // The handle is kept so skipRoulette can cancel the wait.
            waitStopCoroutine = StartCoroutine(waitAndStopRoulette(targetIndex));
        }

        /// <summary>
        /// 룰렛 멈추기 스킵.
        /// </summary>
        public void skipRoulette(ItemInfo target)
        {
            int countA;
            int countB;

            isLooping = false;
            // Stops both pending coroutines before forcing the end animation onto its last frame.
            StopCoroutine(syncIndexCoroutine);
            if (waitStopCoroutine != null)
            {
                StopCoroutine(waitStopCoroutine);
                waitStopCoroutine = null;
            }
            rouletteAnimation.Play("Roulette_End");
            rouletteAnimation["Roulette_End"].normalizedTime = 1.0f;

            // The target goes in slot 3 and the other slots get random rewards.
            countA = 3;

            for (countB = 0; countB < rouletteItems.Length; countB++)
            {
                if (countA == countB)
                {
                    continue;
                }
                rouletteItems[countB].update(rewardList[UnityEngine.Random.Range(0, rewardListCount)]);
            }

            rouletteItems[countA].update(target);

            // Uses the same 3000 distance as the loop count in stopRoulette.
            treadmill.transform.localPosition = new Vector3(-3000, 0, 0);
            runner.transform.localPosition = new Vector3(3000, 0, 0);
            rewardInfo = target;
            // Makes any pending start or loop events return early.
            isSkip = true;

            eventStopRouletteEnd();
        }

        /// <summary>
        /// 룰렛이 목표 인덱스에 도달할 때까지 매 프레임 확인한 뒤 룰렛을 멈추도록 이벤트를 준다.
        /// </summary>
        /// <param name="targetIndex">목표 인덱스</param>
        private IEnumerator waitAndStopRoulette(int targetIndex)
        {
            yield return null;

            // Rechecks once per frame by starting a new instance and storing its handle so a skip
            // can still stop it.
            if ((step + startIndex) % rewardListCount != targetIndex || isLooping == false)
            {
                waitStopCoroutine = StartCoroutine(waitAndStopRoulette(targetIndex));
                yield break;
            }

            // Normalises startIndex so the end animation's steps count from the stopping reward.
            startIndex = (step + startIndex) % rewardListCount;

            animationEvent.animationEvent = eventStopRouletteStart;
            rouletteAnimation.Play("Roulette_End");

            isLooping = false;
        }

        /// <summary>
        /// 루렛 엔드 시작 핸들러.
        /// </summary>
        private void eventStopRouletteStart()
        {
            // Restarts frame sync so the icons follow the runner during the end animation.
            StartCoroutine(syncIndex());
            animationEvent.animationEvent = eventStopRouletteEnd;
        }

        /// <summary>
        /// 루렛이 멈추고 핸들러 호출.
        /// </summary>
        private void eventStopRouletteEnd()
        {
            // showResult must be assigned before the roulette ends.
            showResult(rewardInfo);
        }

        /// <summary>
        /// 보상 아이템 리스트에서 보상의 인덱스를 찾습니다.
        /// </summary>
        private int FindRewardItem(ItemInfo info)
        {
            rewardInfo = info;

            for (int count = 0; count < rewardListCount; count++)
            {
                // A match needs both itemCode and itemCount to be equal; the first match wins.
                if (rewardList[count].itemCode != info.itemCode)
                {
                    continue;
                }

                if (rewardList[count].itemCount != info.itemCount)
                {
                    continue;
                }

                return count;
            }

            // Returns -1 when no reward matches.
            return -1;
        }
        #endregion
    }
}
