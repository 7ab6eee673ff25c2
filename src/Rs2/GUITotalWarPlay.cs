/*
 * Drives the in-match HUD for a two-side battle: account names, HP bars, supporter portraits,
 * per-round win/lose markers and a fever indicator. The class is a serializable plain object that
 * holds scene references and cannot start coroutines itself, so its timed animations run as
 * coroutines on a MonoBehaviour that the caller passes in. Round markers are picked by the current
 * round index from PlayManager.
 */
using UnityEngine;
using System.Collections;

namespace Rs2
{
	[System.Serializable]
	public class GUITotalWarPlay
	{
		public UILabel playTime;
		[SerializeField]
		private GUITotalWarPlayer allyInfo;		//自陣営割り当て
		[SerializeField]
		private GUITotalWarPlayer enemyInfo;		//相手陣営割り当て
		public SupporterPortrait[] allies;
		public SupporterPortrait[] enemies;
		[SerializeField]
		private Animation	roundResultAnimation;
		[SerializeField]
		private UISprite[]	roundResultSprites;
		[SerializeField]
		private GameObject	fever;
		[SerializeField]
		private Animation	feverAnimation;
		[System.Serializable]
		public class GUITotalWarPlayer{
			public UILabel accountName;
			public UIProgressBar hpBar;
			public GameObject[] winFlash;
			public UISprite[] winSprite;

		}

		public void showGUI(bool on){
			for( int i = 0, max = allies.Length; i < max; i++ ) {
				SupporterPortrait c = allies[i];
				c.setActive(on);
			}
			
			for( int i = 0, max = enemies.Length; i < max; i++ ) {
				SupporterPortrait c = enemies[i];
				c.setActive(on);
			}
		}

		public void setAccountNames(string allyName, string enemyName){
			allyInfo.accountName.text = allyName;
			enemyInfo.accountName.text = enemyName;
		}

		public void updateState(float hpRateAlly, float hpRateEnemy){
			// NGUI progress bars read value as a fraction, so a rate of 0.25 fills a quarter of
			// the bar.
			allyInfo.hpBar.value = hpRateAlly;
			enemyInfo.hpBar.value = hpRateEnemy;
		}

		/// <summary>
		/// ラウンド結果を描画する
		/// </summary>
		/// <param name="result">Result.</param>
		public void updateRoundResult(PlayResult result, MonoBehaviour mb)
		{
			//何ラウンド目か
			int round = MonoSingleton<PlayManager>.instance.currentGameMode.getCurrentRoundIndex();
			bool isWin = result == PlayResult.win;//ユーザーが勝利していたらtrue
			// Round index 0 fills the first marker pair; an index at or past the array length
			// throws before anything is shown.
			UISprite allyResult = allyInfo.winSprite[round];
			UISprite enemyResult = enemyInfo.winSprite[round];

			allyResult.spriteName = isWin ? "HUD_BattleResult_Win" : "HUD_BattleResult_Lose";
			// The two sides always get opposite sprites, so any result other than PlayResult.win
			// is drawn as an ally loss.
			enemyResult.spriteName = isWin ? "HUD_BattleResult_Lose" : "HUD_BattleResult_Win";

			allyResult.gameObject.SetActive(true);
			enemyResult.gameObject.SetActive(true);

			//結果を表示
			if (isWin)
				allyInfo.winFlash[round].SetActive(true);
			else
				enemyInfo.winFlash[round].SetActive(true);

			//リザルトアニメーション
			mb.StartCoroutine(doPlayRoundResult(isWin));
		}

		/// <summary>
		/// フィーバー状態表示/非表示
		/// </summary>
		/// <param name="on">If set to <c>true</c> on.</param>
		public void showFever(bool on, MonoBehaviour mb)
		{
			// When turning on, the fever object appears only after the intro animation ends,
			// through the callback; turning off hides it at once.
			if (on)
				mb.StartCoroutine(doPlayFeverEffect(() => {fateverActivate();}));
			else
				fever.SetActive(false);
		}

		/// <summary>
		/// ラウンド結果アニメを描画する
		/// </summary>
		/// <returns>The play round result.</returns>
		/// <param name="isWin">If set to <c>true</c> is win.</param>
		IEnumerator doPlayRoundResult(bool isWin)
		{
			//テクスチャを入れ替える
			for (int i = 0; i < roundResultSprites.Length; i++)
			{
				roundResultSprites [i].spriteName = isWin ? "HUD_Win" : "HUD_Lose";
			}

			// Activating the object lets its Animation play; the loop below checks isPlaying once
			// per frame and hides the object as soon as it stops.
			roundResultAnimation.gameObject.SetActive(true);
			//アニメを待つ
			while (true)
			{
				//スキップ処理
				if (roundResultAnimation.isPlaying == false)
				{
					roundResultAnimation.gameObject.SetActive(false);
					break;	
				}
				yield return null;
			}

			yield break;
		}

		/// <summary>
		/// フィーバーエフェクト描画
		/// </summary>
		/// <returns>The play fever effect.</returns>
		/// <param name="callback">Callback.</param>
		IEnumerator doPlayFeverEffect(System.Action callback)
		{
			feverAnimation.gameObject.SetActive(true);
			
			while (true) {
				//スキップ処理
				if (feverAnimation.isPlaying == false) {
					feverAnimation.gameObject.SetActive(false);
					break;	
				}
				
				yield return null;
			}
			// Runs only after the effect object is hidden, so whatever the callback shows follows
			// the animation.
			callback();
			yield break;
		}

		void fateverActivate()
		{
			fever.SetActive (true);
		}
	}
}
