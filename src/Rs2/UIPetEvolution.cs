/*
 * Drives a pet evolution panel in Unity. A shared base component holds optional callbacks, each
 * fired only when set, and plays a growth effect animation that reports when it finishes. The
 * evolution panel shows the chosen base pet and a preview of that pet one grade higher, plus the
 * owned light stones against the cost. The public gev methods only raise callbacks, and the panel
 * is updated when its owner calls setBasePet or removeBasePet.
 */
namespace Rs2
{
	using UnityEngine;
	using System.Collections;
	
	public class UIPetBase : MonoBehaviour
	{
		#region delegates
		
		public delegate void onSelectedPetToBasePet();
		public onSelectedPetToBasePet OnSelectedPetToBasePet;
		
		public delegate void onSelectedPetToMaterialPet();
		public onSelectedPetToMaterialPet OnSelectedPetToMaterialPet;

		public delegate void onSelectBasePetItem(PetData petData);  
		public onSelectBasePetItem OnSelectBasePetItem;

		public delegate void onSelectMaterialPetItem(PetData petData);  
		public onSelectMaterialPetItem OnSelectMaterialPetItem;
		
		public delegate void onRemoveBasePet();
		public onRemoveBasePet OnRemoveBasePet;

		public delegate void onRemoveMaterialPet();
		public onRemoveMaterialPet OnRemoveMaterialPet;

		public delegate void onCompleteEffectAnimation();
		public onCompleteEffectAnimation OnCompleteEffectAnimation;
		#endregion

		[System.Serializable]
		public struct GUIPetGrowthAnimation
		{
			public GameObject root;
			public Animation animation;
			public string animationName;
		}

		[SerializeField]
		protected GUIPetGrowthAnimation guiAnimation;

		protected PetData _basePet;
		protected PetData _materialPet;

		GameObject animRoot;
		Animation animation;
		string animName;
		float animTime = 0f;

		/// <summary>
		/// Copies the inspector animation settings into the cache on first enable, keeping any
		/// values already set. animTime comes from the clip length only while it is still zero, so
		/// animName must name a clip on the Animation component.
		/// </summary>
		void OnEnable()
		{
			if (null == animRoot)
			{
				animRoot = guiAnimation.root;
			}
			if (null == animation)
			{
				animation = guiAnimation.animation;
			}
			if (string.IsNullOrEmpty(animName))
			{
				animName = guiAnimation.animationName;
			}
			if (animTime == 0f)
			{
				animTime = animation[animName].length;
			}
		}

		public void playEffect()
		{
			StartCoroutine(playEffectCoroutine());
		}

		/// <summary>
		/// Shows the effect root and restarts the clip from its first frame. It waits the cached
		/// clip length, then stops the clip, hides the root and notifies OnCompleteEffectAnimation
		/// if set.
		/// </summary>
		IEnumerator playEffectCoroutine()
		{
			animRoot.SetActive(true);
			animation.Rewind(animName);
			animation.Play(animName);
			yield return new WaitForSeconds(animTime);
			animation.Stop(animName);
			animRoot.SetActive(false);
			if (null != OnCompleteEffectAnimation)
			{
				OnCompleteEffectAnimation();
			}
		}

		protected void showBasePetTooltip(PetData petData)
		{
			if (OnSelectBasePetItem != null)
			{
				OnSelectBasePetItem(petData);
			}
		}
		
		protected void selectToBase()
		{
			if(OnSelectedPetToBasePet != null)
			{
				OnSelectedPetToBasePet();
			}	
		}
		
		protected void showMaterialPetTooltip(PetData petData)
		{
			if (OnSelectMaterialPetItem != null)
			{
				OnSelectMaterialPetItem(petData);
			}
		}
		
		protected void selectToMaterial()
		{
			if(OnSelectedPetToMaterialPet != null)
			{
				OnSelectedPetToMaterialPet();
			}
		}
	}

	public class UIPetEvolution : UIPetBase
	{
		[System.Serializable]
		public struct GUIEvolution
		{
			public GameObject basePetRoot;
			public PetCardGridItem basePetIcon;
			public GameObject releaseButton;
			public GameObject lightStoneRoot;
			public UILabel lightStoneAmount;
			public GameObject resultPetRoot;
			public InventoryItemIcon resultPetIcon;
		}

		[SerializeField]
		private GUIEvolution guiLink;

		#region delegates
		public delegate void onEvolution();
		public onEvolution OnEvolution;
		#endregion

		void Awake()
		{
			// Pressing the base card raises OnSelectBasePetItem with that card's pet.
			guiLink.basePetIcon.OnCardPressed = showBasePetTooltip;
		}

		/// <summary>
		/// With a null pet or a pet of grade 5 or higher, only the result preview is hidden. The
		/// base card, release button and stone row keep their current state.
		/// </summary>
		public void setBasePet(PetData petData, bool isEquiped)
		{
			if (null == petData)
			{
				guiLink.resultPetRoot.SetActive(false);
				return;
			}
			int petGrade = petData.grade;
			if (5 <= petGrade)
			{
				guiLink.resultPetRoot.SetActive(false);
				return;
			}

			ulong currLightStoneAmount = Singleton<Account>.instance.lightStoneAmount;
			// The cost is looked up by the pet's current grade, not by the next grade.
			ulong reqLightStoneAmount = PropertyTable.getRequiredLightStone((ItemGrade.Value)petData.grade);
			int nextPetGrade = petGrade + 1;
			// Builds the next-grade code from the base pet's group code and grade plus one, so a
			// grade 3 pet previews the grade 4 code of the same group.
			DataCode.Value dc = PetCode.getDataCode((uint)PetCode.getPetGroupCode(petData.getDataCode()), nextPetGrade);
			Rs2.Protocol.PetInfo tempInfo = new Rs2.Protocol.PetInfo();
			tempInfo.petDataCode = dc;
			tempInfo.petGroupCode = (DataCode.Value)PetCode.getPetGroupCode(dc);
			tempInfo.grade = (byte)nextPetGrade;

			// The preview PetData is built from a PetInfo that holds only the data code, group
			// code and grade.
			guiLink.resultPetIcon.setPetInfo(new PetData(tempInfo), false);

			tempInfo.petId = petData.petId;
			tempInfo.skillLevel = petData.skillLevel;
			tempInfo.activeSkill = petData.activeSkill;
			tempInfo.lockState = petData.lockState;
			guiLink.basePetIcon.setPetData(petData, isEquiped);
			guiLink.resultPetRoot.SetActive(true);
			guiLink.releaseButton.SetActive(true);

			// When the cost is zero, the stone row is hidden. For example, 12 owned and 20
			// required shows "12/20" in red, and 20 owned shows "20/20" in white.
			if (0 < reqLightStoneAmount)
			{
				guiLink.lightStoneRoot.SetActive(true);
				guiLink.lightStoneAmount.text = Colors.makeColorNGUIText(string.Format("{0}/{1}", currLightStoneAmount, reqLightStoneAmount),
					(reqLightStoneAmount > currLightStoneAmount) ? Color.red : Color.white);
			}
			else
			{
				guiLink.lightStoneRoot.SetActive(false);
			}
		}

		/// <summary>
		/// Clears the base card and hides the release button, the stone row and the preview. It
		/// does not raise OnRemoveBasePet.
		/// </summary>
		public void removeBasePet()
		{
			guiLink.basePetIcon.reset();
			guiLink.releaseButton.SetActive(false);
			guiLink.lightStoneRoot.SetActive(false);
			guiLink.resultPetRoot.SetActive(false);
		}

		/// <summary>
		/// Only raises OnRemoveBasePet. Clearing the widgets is left to removeBasePet.
		/// </summary>
		public void gevRemoveBasePet()
		{
			if (null != OnRemoveBasePet)
			{
				OnRemoveBasePet();
			}
		}

		public void gevEvolution()
		{
			if (null != OnEvolution)
			{
				OnEvolution();
			}
		}
	}
}
