using UnityEngine;

namespace Rs2 
{
	public class TeamMemberDragDropItem : UIDragDropItem 
	{
		[SerializeField] private Transform 		scaler 				= null;
		[SerializeField] private GameObject 	selected 			= null;
		[SerializeField] private string			prefabAvatarCardBundleName;		// 아바타카드 프리팹

		private GameObject								_avatarCardObject		= null;
		private AvatarCard                              _avatarCard				= null;
		private DataCode.Value							_supporterCode;
		private TeamMemberInfo							_targetMemberInfo;
		private TeamMemberInfo                          _teamMemberInfo 		= null;

		/// <summary>
		/// 아바타카드 생성.
		/// </summary>
		public void setAvatarCard(AvatarBase avatarBase, TeamMemberInfo teamMemberInfo, float scale, PartyType partyType)
		{
			openAvatarCard(scale);

			_avatarCard.setAvatarCard(avatarBase, true, partyType, true);

			// This code is what gets registered when the card is dropped on another slot.
			_supporterCode	 		= avatarBase.dataCode;

            _teamMemberInfo	= teamMemberInfo;
			
			if(avatarBase.isPlayer)
			{
				// The player's own card cannot be dragged; its button shows the portrait and
				// darkens it to half brightness on press.
				interactable			= false;

				UIButton button = base.gameObject.GetComponent<UIButton>();
			
				UITexture avatarPortrait = _avatarCard.getAvatarPortrait();
			
				button.tweenTarget = avatarPortrait.gameObject;

				button.normalSprite = (avatarBase as Avatar).portaitName;
				
				// NGUI 버튼 사용하려면 색 설정필요.
				button.pressed			= new Color(0.5f,0.5f,0.5f,1f);
				button.duration			= 0f;
			}
		}
		
		/// <summary>
		/// 아바타카드 레벨 갱신.
		/// </summary>
		public void updateAvatarLevel(AvatarBase avatarBase)
		{
			if(avatarBase == null || null == _avatarCard)
			{
				return;
			}
			
			_avatarCard.updateLevel(avatarBase.currentLevel);
		}

		/// <summary>
		/// 지원군 정보 갱신.
		/// </summary>
		public void updateSupporterState(AvatarBase avatarBase)
		{
			if(avatarBase == null || null == _avatarCard)
			{
				return;
			}
			_avatarCard.updateLevel(avatarBase.currentLevel);
			_avatarCard.updateSupporterState(avatarBase);
		}

        public void focusAvatar(bool state)
        {
            selected.SetActive(state);
        }
		
		/// <summary>
		/// 아바타 카드 스케일.
		/// </summary>
		void setScale(float scale)
		{
            // 이미지 크게 만들기.
			UIWidget widget 				= base.gameObject.GetComponent<UIWidget>();
			// Rounding up keeps the widget from shrinking, e.g. 75 wide at scale 1.5 becomes 113.
			widget.width 					= Mathf.CeilToInt(widget.width * scale);
			widget.height 					= Mathf.CeilToInt(widget.height * scale);

            // 프로필 카드 크게 만들기.
			scaler.localScale				= new Vector3(scale, scale, 1);
		}

		/// <summary>
		/// 아바타카드 열기.
		/// </summary>
		void openAvatarCard(float scale)
		{
			// The size is applied only when the card object is first created; reopening an
			// existing card would otherwise multiply the size again.
			bool isNewCard					= null == _avatarCardObject;

			_avatarCard						= GUIObject.activate<AvatarCard>(ref _avatarCardObject, prefabAvatarCardBundleName, scaler);

			if(isNewCard)
			{
                setScale(scale);
			}
		}

		////////////////////// NGUI callbacks //////////////////////

        /// <summary>
        /// 원래 위치로 복원.
        /// </summary>
        public void backToOriginPos()
		{
			// Only a card that is still being dragged is restored; a second call does nothing.
			if (!mDragging)
			{
				return;
			}

			mDragging = false;

			if (!cloneOnDrag)
			{
				if (mButton != null)
				{
					mButton.isEnabled = true;
				}
				else if (mCollider != null)
				{
					// Re-enable the collider
					mCollider.enabled = true;
				}
				else if (mCollider2D != null)
				{
					// Re-enable the collider
					mCollider2D.enabled = true;
				}
			}

			mTrans.parent = mParent;

			_avatarCardObject.SetActive(false);
			_avatarCardObject.SetActive(true);

			if (mGrid != null)
			{
				mGrid.repositionNow = true;
			}
        }

        /// <summary>
        /// 선택한 아바타 정보 로딩.
        /// </summary>
        public void gevLoadSelectedAvatar()
        {
            _teamMemberInfo.loadSelectedAvatar();
        }
		
		/// <summary>
		/// 포커스, 드레그 엔 드롭 시작.
		/// </summary>
		override protected void OnDragStart ()
		{
			// Multi-touch does not start a drag, so a pinch never picks up a card.
			if (UnityEngine.Input.touchCount > 1)
			{
				return;
			}
			

			base.OnDragStart();

		}
		
		/// <summary>
		/// 드레그 엔 드롭 이동.
		/// </summary>
		override protected void OnDragDropMove (Vector2 delta)
		{
			base.OnDragDropMove (delta);

			GameObject go								= UICamera.hoveredObject;
			
			UIDragDropContainer container				= go ? NGUITools.FindInParents<UIDragDropContainer>(go) : null;

			if(null != container)
			{
				_targetMemberInfo						= NGUITools.FindInParents<TeamMemberInfo>(go);

				// Every hovered slot is highlighted, but only the last target is remembered, so
				// moving straight from one slot to another leaves the earlier one highlighted.
				if(null != _targetMemberInfo)
				{
					_targetMemberInfo.setToggle(true);
				}
			}
			else if(null != _targetMemberInfo)
			{
                _targetMemberInfo.setToggle(false);
            }
		}
		
		/// <summary>
		/// 드레그 엔 드롭 끝.
		/// </summary>
		override protected void OnDragDropRelease (GameObject surface)
		{
			if (!cloneOnDrag)
			{
				if (mButton != null)
				{
					// Enable the button
					mButton.isEnabled = true;
				}
				else if (mCollider != null)
				{
					// Enable the collider
					mCollider.enabled = true;
				}
				else if (mCollider2D != null)
				{
					// Enable the collider
					mCollider2D.enabled = true;
				}
			}
			
			UIDragDropContainer container = surface ? NGUITools.FindInParents<UIDragDropContainer>(surface) : null;
			
			TeamMemberDragDropItem item = surface ? NGUITools.FindInParents<TeamMemberDragDropItem>(surface) : null;
			
			// A drop on empty space, or on a surface with neither a container nor a card above it,
			// removes this member from its slot and destroys the card.
			if (null == container && null == item)
			{
				_teamMemberInfo.registMember(DataCode.Value.Invalid);

				NGUITools.Destroy(gameObject);
            }
			else if(null != item)
			{
				TeamMemberInfo targetMemberInfo = NGUITools.FindInParents<TeamMemberInfo>(surface);

				// Dropping onto the player's own card clears this slot instead of overwriting the
				// player; the player card is never replaced.
				if(DataCode.getCodeType(targetMemberInfo.avatarCode) == CodeType.Value.Player)		// 본인이 쓴 아바타.
				{
					_teamMemberInfo.registMember(DataCode.Value.Invalid);
				}
				else
				{
					targetMemberInfo.registMember(_supporterCode);
				}

				NGUITools.Destroy(gameObject);
			}

			///////////////////// 다이렉트 드롭.
			else if(surface.gameObject != _teamMemberInfo.gameObject && null != NGUITools.FindInParents<TeamMemberInfo>(surface))
			{
				TeamMemberInfo targetMemberInfo = NGUITools.FindInParents<TeamMemberInfo>(surface);

				targetMemberInfo.registMember(_supporterCode);

				NGUITools.Destroy(gameObject);
			}
			
			//////////////////////////////////////// 체인지
			else
			{
				// A drop back on the own slot, or on a container with no slot, returns the card to
				// its parent, so the grid can lay it out again.
				mTrans.parent = mParent;

				// Toggling the card object off and on makes its widgets refresh after the
				// reparenting.
				_avatarCardObject.SetActive(false);
				_avatarCardObject.SetActive(true);

				if (mGrid != null)
				{
					// If there is a table or a grid, let it handle the positioning instead
					mGrid.repositionNow = true;
				}
            }
        }
	}
}
