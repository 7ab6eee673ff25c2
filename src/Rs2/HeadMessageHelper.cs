namespace Rs2
{
	using System.Runtime.CompilerServices;
	using UnityEngine;

	/// <summary>
	/// 게임에서 사용하는 말풍선을 제어하는 기능을 제공한다.
	/// </summary>
	public class HeadMessageHelper : MonoBehaviour
	{
		#region Public Property Variables
		/// <summary>
		/// 머리 위 텍스트
		/// </summary>
		public HUDText hudText;
		#endregion

		#region Private Variables
		/// <summary>
		/// 체력바
		/// </summary>
		[SerializeField]
		private UISprite hpBar;

		/// <summary>
		/// 위험 신호 표시
		/// </summary>
		[SerializeField]
		private UISprite grabAlarm;

		/// <summary>
		/// 이름표
		/// </summary>
		[SerializeField]
		private UILabel characterName;

		/// <summary>
		/// 계정 별명
		/// </summary>
		[SerializeField]
		private UILabel accountNickname;

		/// <summary>
		/// 말풍선
		/// </summary>
		[SerializeField]
		private MessageBalloon messageBalloon;

		/// <summary>
		/// 발화 바
		/// </summary>
		[SerializeField]
		private UIProgressBar bonfireBar;

		/// <summary>
		/// 길드 이름
		/// </summary>
		[SerializeField]
		private UILabel guildName;

		/// <summary>
		/// 길드 마크
		/// </summary>
		[SerializeField]
		private UISprite guildMark;

		/// <summary>
		/// 대상 추적 컴포넌트
		/// </summary>
		private UIFollowTarget _followTarget;
		#endregion

		#region Private Method
		/// <summary>
		/// Awake 이벤트가 발생하면 호출된다.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		private void Awake()
		{
			// Everything starts hidden so a fresh object shows no bar, alarm, name, balloon or
			// bonfire bar until a caller sets them.
			this.showHpBar( false );
			this.showGrabAlaram( false );
			this.setName( string.Empty );
			this.setMessageBalloon( string.Empty );
			this.showBonfireBar( false );
			// Cached once here; setTarget depends on this UIFollowTarget being on the same object
			// and would fail on null without it.
			this._followTarget = this.GetComponent<UIFollowTarget>();
		}
		#endregion

		#region Public Method
		/// <summary>
		/// 고정 UI 깊이 값을 초기화한다.
		/// </summary>
		/// <param name="depth">
		/// UI의 바닥 깊이 값
		/// </param>
		[MethodImpl( MethodImplOptions.NoInlining )]
		public void setFixedMessageDepth( int depth )
		{
			this.hudText.setFixedDepth( depth );
		}

		/// <summary>
		/// 따라갈 대상을 설정한다.
		/// </summary>
		/// <param name="target">
		/// 타겟
		/// </param>
		/// <param name="isEnemy">
		/// 적인지 여부
		/// </param>
		/// <param name="shouldAlwaysShowHpBar">
		/// hp 바를 항상 표시하는지 여부
		/// </param>
		[MethodImpl( MethodImplOptions.NoInlining )]
		public void setTarget( Transform target, bool isEnemy, bool shouldAlwaysShowHpBar )
		{
			this._followTarget.target = target;

			// Without a main play camera the follow target keeps whatever camera it already had.
			if ( MonoSingleton<MainPlayCamera>.hasInstance() == true )
			{
				this._followTarget.gameCamera = MonoSingleton<MainPlayCamera>.instance.mainCamera;
			}
			// 본인이거나 항상 보일 때.
			if ( shouldAlwaysShowHpBar == true )
			{
				// This only ever turns the bar on; when the flag is false the bar stays as it was,
				// and setHp decides later.
				this.showHpBar( true );
			}

			// Color is set every call, so retargeting from enemy to friend recolors the bar even
			// if it is hidden.
			this.hpBar.color = ( ( isEnemy == false ) ? Colors.friendlyHpColor : Colors.hostileHpColor );
		}

		/// <summary>
		/// 체력바를 조정한다.
		/// </summary>
		/// <param name="amount">
		/// 량
		/// </param>
		/// <param name="isLocalPlayer">
		/// 로컬 플레이어 여부
		/// </param>
		[MethodImpl( MethodImplOptions.NoInlining )]
		public void setHp( float amount, bool isLocalPlayer )
		{
			this.hpBar.fillAmount = amount;

			// At zero or below the bar hides for everyone, including the local player.
			if ( amount <= 0.0f )
			{
				this.showHpBar( false );
			}
			else if ( amount < 1.0f )
			{
				// Below full health the bar appears only for other characters; the local player's
				// bar shows only if setTarget forced it on. At exactly 1.0 nothing changes, so a
				// bar once shown stays up at full health.
				if ( isLocalPlayer == false )
				{
					this.showHpBar( true );
				}
			}
		}

		/// <summary>
		/// 체력바를 보인다.;
		/// </summary>
		/// <param name="on">
		/// 켜고 끄고 유무
		/// </param>
		[MethodImpl( MethodImplOptions.NoInlining )]
		public void showHpBar( bool on )
		{
			if ( this.hpBar == null )
			{
				return;
			}
			else if ( this.hpBar.enabled == on )
			{
				return;
			}
			else
			{
				// Toggles every UISprite under the bar, so background and fill sprites switch
				// together.
				this.enableBehaviours<UISprite>( this.hpBar, on );
			}
		}

		/// <summary>
		/// 발화 바를 보인다.
		/// </summary>
		/// <param name="on">
		/// 켜고 끄고 유무
		/// </param>
		[MethodImpl( MethodImplOptions.NoInlining )]
		public void showBonfireBar( bool on )
		{
			// The progress bar's own enabled flag stands for the whole group; the three toggles
			// below must stay in step or this check goes stale.
			if ( this.bonfireBar.enabled == on )
			{
				return;
			}

			this.enableBehaviours<UIProgressBar>( this.bonfireBar, on );
			this.enableBehaviours<UISprite>( this.bonfireBar, on );
			this.enableBehaviours<TweenAlpha>( this.bonfireBar, on );
		}

		/// <summary>
		/// 발화 바를 충전시킨다.
		/// </summary>
		/// <param name="bonfireValue">
		/// 발화 게이지 값
		/// </param>
		[MethodImpl( MethodImplOptions.NoInlining )]
		public void chargeBonfire( float bonfireValue )
		{
			// Values above 1.0 hide the bar and leave its stored value as it was; 0 to 1.0 shows
			// it, e.g. 0.4 fills it to 40 percent.
			if ( bonfireValue <= 1.0f )
				this.showBonfireBar( true );
			else
			{
				this.showBonfireBar( false );
				return;
			}

			this.bonfireBar.value = bonfireValue;
		}

		/// <summary>
		/// 위험 신호 표시를 보인다.
		/// </summary>
		/// <param name="on">
		/// 켜고 끄고 유무
		/// </param>
		[MethodImpl( MethodImplOptions.NoInlining )]
		public void showGrabAlaram( bool on )
		{
			// The alarm sprite's enabled flag is the visible state that isGrabAlaramVisible
			// reports.
			if ( this.grabAlarm.enabled == on )
			{
				return;
			}

			this.enableBehaviours<UISprite>( this.grabAlarm, on );
			// Its tweeners are toggled too, so the animation stops while the alarm is hidden.
			this.enableBehaviours<UITweener>( this.grabAlarm, on );
		}

		/// <summary>
		/// 이름표의 이름을 정한다.
		/// </summary>
		/// <param name="name">
		/// 이름
		/// </param>
		[MethodImpl( MethodImplOptions.NoInlining )]
		public void setName( string name )
		{
			bool isNameTagEnabled;

			this.characterName.text = name;
			// A null or empty name hides the label, which is how Awake clears it.
			isNameTagEnabled = !string.IsNullOrEmpty( name );

			if ( this.characterName.enabled != isNameTagEnabled )
			{
				this.enableBehaviours<UILabel>( this.characterName, isNameTagEnabled );
			}
		}

		/// <summary>
		/// 말풍선의 계정 별명을 정한다.
		/// </summary>
		/// <param name="name">
		/// 계정 별명
		/// </param>
		[MethodImpl( MethodImplOptions.NoInlining )]
		public void setAccountNickname( string name )
		{
			bool isNameTagEnabled;

			this.accountNickname.text = name;
			isNameTagEnabled = !string.IsNullOrEmpty( name );

			if ( this.accountNickname.enabled != isNameTagEnabled )
			{
				this.enableBehaviours<UILabel>( this.accountNickname, isNameTagEnabled );
			}
		}

		/// <summary>
		/// 길드 이름 정보를 입력한다.
		/// </summary>
		/// <param name="name">
		/// 길드 이름
		/// </param>
		/// <param name="markName">
		/// 길드 마크 이름
		/// </param>
		[MethodImpl( MethodImplOptions.NoInlining )]
		public void setGuildInfo( string name, string markName )
		{
			bool isEnabled;

			this.guildName.text = name;
			// Name and mark are shown or hidden independently; a guild with a name but no mark
			// shows only the text.
			isEnabled = !string.IsNullOrEmpty( name );

			if ( this.guildName.enabled != isEnabled )
			{
				this.enableBehaviours<UILabel>( this.guildName, isEnabled );
			}

			this.guildMark.spriteName = markName;
			isEnabled = !string.IsNullOrEmpty( markName );

			if ( this.guildMark.enabled != isEnabled )
			{
				this.enableBehaviours<UISprite>( this.guildMark, isEnabled );
			}
		}

		/// <summary>
		/// 말풍선을 정한다.
		/// </summary>
		/// <param name="message">
		/// 메세지
		/// </param>
		[MethodImpl( MethodImplOptions.NoInlining )]
		public void setMessageBalloon( string message )
		{
			bool isMessageEnabled;

			isMessageEnabled = !string.IsNullOrEmpty( message );

			// The inner balloon sprite's enabled flag is the reference state for the whole
			// balloon.
			if ( this.messageBalloon.messageBalloon.enabled != isMessageEnabled )
			{
				this.enableBehaviours<UISprite>( this.messageBalloon, isMessageEnabled );
				this.enableBehaviours<UILabel>( this.messageBalloon, isMessageEnabled );
			}

			// An empty message hides the balloon without overwriting the previous text.
			if ( isMessageEnabled == true )
			{
				this.messageBalloon.setMessage( message );
			}
		}

		/// <summary>
		/// 위험 신호 표시가 되었는지에 대한 여부를 반환한다.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		public bool isGrabAlaramVisible()
		{
			return this.grabAlarm.enabled;
		}
		#endregion

		#region Private Method
		/// <summary>
		/// 컴파일된 위젯 동작을 관리하는 게임 오브젝트의 활성 상태를 처리한다.
		/// </summary>
		/// <param name="parent">
		/// 토대 게임오브젝트
		/// </param>
		/// <param name="on">
		/// 켜고 끄고 유무
		/// </param>
		[MethodImpl( MethodImplOptions.NoInlining )]
		private void enableBehaviours<T>( Component parent, bool on ) where T : Behaviour
		{
			// Includes the parent itself and only active children, since GetComponentsInChildren
			// skips inactive objects by default.
			T[] behaviour = parent.GetComponentsInChildren<T>();
			for ( int i = 0 ; i < behaviour.Length ; ++i )
				behaviour[i].enabled = on;
		}
		#endregion
	}
}
