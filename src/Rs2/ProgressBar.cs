namespace Rs2
{
	using System;
	using System.Runtime.CompilerServices;
	using UnityEngine;

	/// <summary>
	/// 진행바
	/// </summary>
	[ Serializable ]
	public class ProgressBar
	{
		#region Public Property Variables
		/// <summary>
		/// 진행바
		/// </summary>
		public UIProgressBar bar;

		/// <summary>
		/// 수치 표시 라벨
		/// </summary>
		public UILabel label;
		#endregion

		#region Private Variables
		/// <summary>
		/// 게임오브젝트
		/// </summary>
		private GameObject _parent;
		#endregion

		#region Public Method
		/// <summary>
		/// 값을 정의한다.
		/// </summary>
		/// <param name="currentValue">
		/// 현 수치
		/// </param>
		/// <param name="maxValue">
		/// 최대 수치
		/// </param>
		[MethodImpl( MethodImplOptions.NoInlining )]
		public float setValue( int currentValue, int maxValue )
		{
			// With maxValue 0 the float division gives infinity or NaN rather than throwing; e.g.
			// 30 / 120 gives 0.25.
			float newValue = ( float ) currentValue / ( float ) maxValue;

			this.bar.value = newValue;
			if ( this.label != null )
			{
				// N0 adds group separators with no decimals, e.g. "1,200 / 3,000".
				this.label.text = string.Format( "{0:N0} / {1:N0}", currentValue, maxValue );
			}

			return newValue;
		}

		/// <summary>
		/// 유무를 정의한다.
		/// </summary>
		/// <param name="on">
		/// 켜고 끄고 유무
		/// </param>
		[MethodImpl( MethodImplOptions.NoInlining )]
		public void setActive( bool on )
		{
			// The parent object is found lazily on first call and cached; it is the bar's direct
			// transform parent, so the bar must not be a scene root.
			if ( this._parent == null && this.bar != null )
			{
				this._parent = this.bar.transform.parent.gameObject;
			}

			if ( this._parent != null )
			{
				// Hiding the parent also hides the label if it sits under that same parent.
				this._parent.SetActive( on );
			}
		}

		#endregion
	}
}
