namespace Rs2
{
	using System;
	using UnityEngine;
	using System.Runtime.CompilerServices;

	/// <summary>
	/// 게임에 쓰이는 플레이어의 초상화를 관리한다.
	/// </summary>
	[ Serializable ]
	public class PlayerPortrait
	{
		#region Public Property Variables
		/// <summary>
		/// 플레이어 이름
		/// </summary>
		public UILabel playerName;
		/// <summary>
		/// 아이콘 스프라이트
		/// </summary>
		public UISprite iconSprite;
		/// <summary>
		/// 아이콘 텍스처
		/// </summary>
		public UITexture iconTexture;
		/// <summary>
		/// 체력 바
		/// </summary>
		public ProgressBar hpBar;
		/// <summary>
		/// CP 바
		/// </summary>
		public ProgressBar cpBar;
		/// <summary>
		/// 레벨 라벨
		/// </summary>
		public UILabel levelLabel;
		/// <summary>
		/// 생존 보너스 표시
		/// </summary>
		public UISprite survival;
		/// <summary>
		/// 버프 아이콘 그리드
		/// </summary>
		public BuffIconGrid buffGrid;
		/// <summary>
		/// 핑 스프라이트
		/// </summary>
		public UISprite pingSprite;
		/// <summary>
		/// 버프 이펙트 부모 오브젝트
		/// </summary>
		public GameObject buffFxParent;
		#endregion

		#region Public Property
		/// <summary>
		/// 초상화에 관한 플레이어.
		/// </summary>
		public Player player
		{
			[ MethodImpl( MethodImplOptions.NoInlining ) ]
			get;
			[ MethodImpl( MethodImplOptions.NoInlining ) ]
			private set;
		}

		/// <summary>
		/// 버프 이펙트
		/// </summary>
		public PortraitEffect buffFxEffect
		{
			[ MethodImpl( MethodImplOptions.NoInlining ) ]
			get;
			[ MethodImpl( MethodImplOptions.NoInlining ) ]
			private set;
		}
		#endregion

		#region Public Method
		/// <summary>
		/// 초상화를 초기화한다.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		public void initialize()
		{
			if ( null != this.playerName )
			{
				this.playerName.text = string.Empty;
			}
			if ( null != this.iconSprite )
			{
				this.iconSprite.spriteName = string.Empty;
			}
			if ( null != this.levelLabel )
			{
				this.levelLabel.text = string.Empty;
			}

			// Unlike the fields above, buffGrid has no null check and must be assigned.
			this.buffGrid.reset();
		}

		/// <summary>
		/// 초상화를 갱신한다.
		/// </summary>
		/// <param name="player">
		/// 플레이어
		/// </param>
		[MethodImpl( MethodImplOptions.NoInlining )]
		public virtual void updatePortrait( Player player )
		{
			PlayerTemplate playerTemplate;
			String playerTemplateIconSpriteName;
			string levelDescription;

			this.player = player;
			playerTemplate = player.playerTemplate;

			if ( this.playerName != null )
			{
				this.playerName.text = player.name;
			}

			// In the dual multiplay stage, the name turns white only while the PvP limited content
			// version is below the table value.
			if ( MonoSingleton<SceneManager>.instance.currentStageType == StageType.Value.MultiPlayDual )
			{
				if ( ( long ) PropertyTable.limitContentPvPNewVersion > MonoSingleton<GameManager>.instance.getLimitedContentsVersion( Rs2.Protocol.LimitedContentsType.PvP ) )
				{
					this.playerName.color = UnityEngine.Color.white;
				}
			}

			// A transformed player shows the transform portrait; the same name feeds both the
			// sprite and the card texture.
			if( player.isTransformed == true )
			{
				playerTemplateIconSpriteName = playerTemplate.transformPortraitName;
			}
			else
			{
				playerTemplateIconSpriteName = playerTemplate.portraitName;
			}

			if ( null != this.iconSprite )
			{
				this.iconSprite.spriteName = playerTemplateIconSpriteName;
			}

			if ( null != this.iconTexture )
			{
				this.iconTexture.mainTexture = MonoSingleton<ResourceManager>.instance.loadCardIconTexture( playerTemplateIconSpriteName );
			}

			// characterLevelColor is used as a format string wrapping the "Lv" text, e.g. "Lv12".
			levelDescription = string.Format( Colors.characterLevelColor, string.Format( "Lv{0}", player.currentLevel ) );

			// levelLabel is written without a null check, though initialize treats it as optional.
			this.levelLabel.text = string.Format( "{0} {1}", levelDescription, player.name );
			// Buffs from a previous player are cleared whenever the portrait is refreshed.
			this.buffGrid.reset();

			this.addBuffFxEffectObject();
		}

		/// <summary>
		/// 사망했을 때.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		public virtual void died()
		{
		}

		/// <summary>
		/// 부활했을 때.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		public virtual void revived()
		{
		}

		/// <summary>
		/// 스킬을 쓸 때.
		/// </summary>
		/// <param name="skillGroupCode">스킬 그룹 코드</param>
		[MethodImpl( MethodImplOptions.NoInlining )]
		public virtual void showSkillName( DataCode.Value skillGroupCode )
		{
		}

		/// <summary>
		/// 생존 보너스 여부를 갱신한다.
		/// </summary>
		/// <param name="isEmergency">
		/// 생존 보너스 표시 유무
		/// </param>
		[MethodImpl( MethodImplOptions.NoInlining )]
		public void updateSurvival( bool isEmergency )
		{
			if ( this.survival != null )
			{
				// The whole marker object is toggled, not just the sprite component.
				this.survival.gameObject.SetActive( isEmergency );
			}
		}

		/// <summary>
		/// 핑을 적용한다.
		/// </summary>
		/// <param name="pingTime">
		/// 핑 타임
		/// </param>
		[MethodImpl( MethodImplOptions.NoInlining )]
		public void pong( uint pingTime )
		{
			if ( this.pingSprite != null )
			{
				// The sprite is activated on each reply, so it stays hidden until the first ping
				// arrives.
				this.pingSprite.gameObject.SetActive( true );
				this.pingSprite.spriteName = Ping.getPingSpriteName( pingTime );
			}
		}

		/// <summary>
		/// 이름 표시 텍스트를 변경한다. Only Used For PVP StageType Team Changes
		/// </summary>
		/// <param name="name">
		/// 이름 텍스트 값
		/// </param>
		[MethodImpl( MethodImplOptions.NoInlining )]
		public void changeName( string name )
		{
			// Null or empty names are ignored, keeping the current text.
			if ( this.playerName != null && !string.IsNullOrEmpty( name ) )
			{
				this.playerName.text = name;
			}
		}

		/// <summary>
		/// 초상화에 붙어있는 버프 효과를 정의한다.
		/// </summary>
		/// <param name="type">
		/// 부착할 포트레잇 이펙트 타입
		/// </param>
		/// <param name="isOn">
		/// 이펙트 적용 상태
		/// </param>
		[MethodImpl( MethodImplOptions.NoInlining )]
		public void setBuffEffect( PortraitFxType type, bool isOn )
		{
			// Does nothing when the effect object was never created, such as when the setting is
			// off.
			if ( null == this.buffFxEffect ) return;

			this.buffFxEffect.setFx( type, isOn );
		}

		/// <summary>
		/// 초상화에 붙는 버프 효과 오브젝트를 추가한다.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		private void addBuffFxEffectObject()
		{
			GameObject buffFxObject;

			// With the setting off no effect object is created, and setBuffEffect becomes a no-op.
			if ( !Settings.isPortraitBuffFxOn() )
				return;

			if ( null == this.buffFxParent )
				return;

			// The effect is loaded only once per portrait and reused on later refreshes; only its
			// state is reset.
			if ( null == this.buffFxEffect )
			{
				buffFxObject = MonoSingleton<ResourceManager>.instance.loadGui( "PortraitEffect", this.buffFxParent.transform );

				buffFxObject.transform.localPosition = Vector.zero3;
				// Copies the parent's scale so the effect matches the portrait size when loaded
				// under it.
				buffFxObject.transform.localScale = this.buffFxParent.transform.localScale;

				this.buffFxEffect = buffFxObject.GetComponent<PortraitEffect>();
			}

			this.initializeBuffFxEffect();
		}

		/// <summary>
		/// 초상화에 붙은 버프 이펙트를 초기화할 때.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		private void initializeBuffFxEffect()
		{
			if ( null == this.buffFxEffect ) return;

			this.buffFxEffect.initialize();
		}
		#endregion
	}
}
