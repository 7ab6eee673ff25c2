/*
 * Shows a popup for swapping one item for another. setExchanges stores the title, both item codes
 * and counts, and the label texts. It then activates the object, copies the stored values into the
 * serialized widgets, and rewinds the effect tweens so they play again. Each item slot takes its
 * background, atlas and icon from its item code. Confirming only hides the object again.
 */
using UnityEngine;

namespace Rs2
{
	public class ExchangeResultPopup : MonoBehaviour {

		/// <summary>
		/// Widget references assigned in the inspector; updateContents and resetFx read all of them
		/// except contentsBG.
		/// </summary>
		[SerializeField] private GUIExchangeResultPopup		guiLinker;

		string 			_title;
		DataCode.Value 	_inputCode;
		DataCode.Value	_outputCode;
		int 			_inputCount;
		int 			_outputCount;
		
		string 			_buttonLabel;
		string 			_contentsLabel;
		string 			_noticeLabel;

		#region Public Methods

		/// <summary>
		/// Counts default to 0, which leaves the amount labels blank; the three label texts default
		/// to empty.
		/// </summary>
		public void setExchanges(string title, DataCode.Value input, DataCode.Value output, int inputCount=0, int outputCount=0, string buttonLabel="", string contents="", string notice=""){
			_title = title;
			_inputCode		= input;
			_outputCode 	= output;
			_inputCount 	= inputCount;
			_outputCount 	= outputCount;
			_buttonLabel 	= buttonLabel;
			_contentsLabel 	= contents;
			_noticeLabel 	= notice;
			gameObject.SetActive(true);
			updateContents();
			resetFx();
		}

		/// <summary>
		/// Enables and rewinds every tweener on each effect object, so the effects restart on each
		/// show even if they finished or were disabled.
		/// </summary>
		void resetFx()
		{
			GameObject[] fxGobj = guiLinker.fxObjects;
			for(int i = 0; i < fxGobj.Length; i++)
			{
				UITweener[] tweens = fxGobj[i].GetComponents<UITweener>();
				if(null != tweens)
				{
					for(int j = 0; j < tweens.Length; j++)
					{
						tweens[j].enabled = true;
						tweens[j].ResetToBeginning();
					}
				}
			}
		}
		#endregion

		#region Private Methods
		void updateContents()
		{
			guiLinker.titleLabel.text 		= _title;
			guiLinker.inputItem.setItem(_inputCode, _inputCount);
			guiLinker.outputItem.setItem(_outputCode, _outputCount);
			guiLinker.confirmLabel.text 	= _buttonLabel;
			guiLinker.contentsLabel.text 	= _contentsLabel;
			guiLinker.noticeLabel.text 		= _noticeLabel;
		}
		#endregion

		#region UI Callback Methods
		/// <summary>
		/// Hides the popup; the stored values stay until the next setExchanges call.
		/// </summary>
		public void gevConfirm(){
			gameObject.SetActive(false);
		}
		#endregion

		#region Gui Linker Structs

		[System.Serializable]
		private struct GUIItem{
			public UISprite itemBG;
			public UISprite itemIcon;
			public UILabel itemAmount;

			public void setItem(DataCode.Value itemCode, int itemCount=0)
			{
				itemBG.spriteName 	= ContentHelper.Item.getGradeSpriteName(itemCode);
				itemIcon.atlas 		= ContentHelper.Item.getAtlas(itemCode);
				itemIcon.spriteName = ContentHelper.Item.getIconName(itemCode);
				// A count of 0 or less clears the amount text: 0 shows nothing, while 1500 shows x
				// followed by L10n's rendering of 1500.
				if(0 < itemCount)
				{
					itemAmount.text 	= string.Format("x{0:N0}",L10n.toIntString(itemCount));
				}else{
					itemAmount.text 	= string.Empty;
				}
			}
		}

		[System.Serializable]
		private struct GUIExchangeResultPopup{
			public UILabel			titleLabel;
			public GameObject 		contentsBG;
			public UILabel 			contentsLabel;
			public GUIItem			inputItem;
			public GUIItem			outputItem;
			public UILabel 			confirmLabel;
			public UILabel 			noticeLabel;
			public GameObject[] 	fxObjects;
		}
		#endregion

	}
}
