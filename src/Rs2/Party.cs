namespace Rs2
{
	/// <summary>
	/// パーティー情報に直接アクセスすることができます。
	/// </summary>
	public class Party
	{
		/// <summary>
		/// The size comes only from NormalParty (two) or RaidParty (five), whose getMemberCodes
		/// makes the slots.
		/// </summary>
		public Party(){
			getMemberCodes();
		}
		/// <summary>
		/// サポーター情報の Value を得ます。
		/// </summary>
		/// <returns>The member codes.</returns>
		public virtual DataCode.Value[] getMemberCodes(){ return _members; }

		/// <summary>
		/// 他の Party クラスと比較します。
		/// </summary>
		/// <returns><c>true</c> if otherParty is equars the specified otherParty; otherwise, <c>false</c>.</returns>
		public bool equars( Party otherParty ){
			if( otherParty == null ){
				return false;
			}
			// Compares only this party's length; the other party's getMemberCode must reach at
			// least that many slots, or it throws.
			for( int i=0 ; i<_members.Length ; ++i ){
				// Unlike isMember, this compares exact codes, so two evolutions of one group in
				// the same slot count as different.
				if( _members[i] != otherParty.getMemberCode( i ) ) return false;
			}
			return true;
		}

		/// <summary>
		/// 他の Party を元にパーティー情報を再構築します。
		/// </summary>
		/// <param name="otherParty">Other party.</param>
		public void copyFrom( Party otherParty ){
			// Copies up to the other party's length; a raid party of five into a normal party of
			// two overruns this array.
			DataCode.Value[] members = otherParty.getMemberCodes();
			int memberLen = members.Length;
			for( int i=0 ; i<memberLen ; ++i ){
				_members[i] = members[i];
			}
		}

		/// <summary>
		/// パーティー情報を削除します。
		/// </summary>
		public void clearParty(){
			for( int slot=0 ; slot<_members.Length ; ++slot ){
				_members[slot] = DataCode.Value.Invalid;
			}
		}

		/// <summary>
		/// 指定の Value で、指定の slot に登録を行います。
		/// </summary>
		/// <param name="slot">Slot.</param>
		/// <param name="supporterCode">Supporter code.</param>
		public void setMember( int slot, DataCode.Value supporterCode ){
			// Clearing any slot already held by the same NPC group first keeps each group in at
			// most one slot, so moving a member leaves its old slot Invalid.
			removeMember( supporterCode );
			_members[slot] = supporterCode;
		}

		/// <summary>
		/// 指定の Value を削除します。
		/// </summary>
		/// <param name="supporterCode">Supporter code.</param>
		public void removeMember( DataCode.Value supporterCode ){
			int memberLen = _members.Length;
			for( int i=0 ; i<memberLen ; ++i ){
				DataCode.Value memberCode = _members[i];
				if( !DataCode.isValid( memberCode ) ) continue;
				if( !isSameNpcGroup( memberCode, supporterCode ) ) continue;
				_members[i] = DataCode.Value.Invalid;
				// Stops at the first match, relying on the one-slot-per-group rule that setMember
				// keeps.
				break;
			}
		}

		/// <summary>
		/// 指定位置のサポーターの Value を返します。
		/// </summary>
		/// <returns>The member code.</returns>
		/// <param name="slot">Slot.</param>
		public DataCode.Value getMemberCode( int slot ){
			return _members[slot];
		}

		/// <summary>
		/// 指定位置のサポーターの情報を返します。
		/// </summary>
		/// <returns>The member.</returns>
		/// <param name="slot">Slot.</param>
		public Supporter getMember( int slot ){
			// An Invalid slot gives null without asking Account, so callers must handle empty
			// slots.
			if( !DataCode.isValid( _members[slot] ) ){
				return null;
			}
			Supporter member = Account.instance.getSupporter( _members[slot] );
			return member;
		}

		/// <summary>
		/// パーティーの情報を配列で返します。
		/// </summary>
		/// <returns>The members.</returns>
		public Supporter[] getMembers(){
			Supporter[] members = new Supporter[_members.Length];
			int memberLen = _members.Length;
			for( int i=0 ; i<memberLen ; ++i ){
				Supporter supporter;
				if( !DataCode.isValid( _members[i] ) ){
					supporter = null;
				}else{
					supporter = Account.instance.getSupporter( _members[i] );
				}
				members[i] = supporter;
			}
			return members;
		}

		/// <summary>
		/// 指定のキャラが登録されているか返します。
		/// </summary>
		/// <returns><c>true</c>, if member was ised, <c>false</c> otherwise.</returns>
		/// <param name="supporterCode">Supporter code.</param>
		public bool isMember( DataCode.Value supporterCode ){
			int memberLen = _members.Length;
			for( int i=0 ; i<memberLen ; ++i ){
				DataCode.Value memberCode = _members[i];
				if( !DataCode.isValid( memberCode ) ) continue;
				if( !isSameNpcGroup( memberCode, supporterCode ) ) continue;
				return true;
			}
			return false;
		}

		/// <summary>
		/// 指定のキャラが設定されている場所を得ます。
		/// </summary>
		/// <returns>The of.</returns>
		/// <param name="supporterCode">Supporter code.</param>
		public int indexOf( DataCode.Value supporterCode ){
			int memberLen = _members.Length;
			for( int i=0 ; i<memberLen ; ++i ){
				DataCode.Value memberCode = _members[i];
				if( !DataCode.isValid( memberCode ) ) continue;
				if( !isSameNpcGroup( memberCode, supporterCode ) ) continue;
				return i;
			}
			return -1;
		}

		public void evolveMember(DataCode.Value evolutionDataCode, DataCode.Value prevDataCode)
		{
			int idx;
			int len = _members.Length;

			// Replaces every slot holding the exact previous code, with no group match and no
			// early exit.
			for (idx = 0; idx < len; ++idx)
			{
				if (prevDataCode != _members[idx])
				{
					continue;
				}
				_members[idx] = evolutionDataCode;
			}
		}

		/// <summary>
		/// Made by the subclass's getMemberCodes, which the constructor calls.
		/// </summary>
		protected DataCode.Value[] _members;

		/// <summary>
		/// 同じ NPC グループかどうかを判定します。
		/// </summary>
		/// <returns><c>true</c>, if both codes belong to the same NPC group, <c>false</c> otherwise.</returns>
		/// <param name="memberCode">Member code.</param>
		/// <param name="supporterCode">Supporter code.</param>
		private bool isSameNpcGroup( DataCode.Value memberCode, DataCode.Value supporterCode ){
			// Matching is by NPC group, so any form of a character counts as the same member.
			int memberGroup    = NpcCode.getNpcGroupCode( memberCode );
			int supporterGroup = NpcCode.getNpcGroupCode( supporterCode );
			return supporterGroup == memberGroup;
		}

	}

	/// <summary>
	/// ノーマルパーティーのパーティー情報に直接アクセスすることができます。
	/// </summary>
	public class NormalParty : Party {
		/// <summary>
		/// サポーター情報の Value を得ます。
		/// </summary>
		/// <returns>The member codes.</returns>
		public override DataCode.Value[] getMemberCodes(){
			if( _members == null ){
				_members = new DataCode.Value[ 2 ];
			}
			return _members;
		}
	}

	/// <summary>
	/// レイドパーティーのパーティー情報に直接アクセスすることができます。
	/// </summary>
	public class RaidParty : Party {
		/// <summary>
		/// サポーター情報の Value を得ます。
		/// </summary>
		/// <returns>The member codes.</returns>
		public override DataCode.Value[] getMemberCodes(){
			if( _members == null ){
				_members = new DataCode.Value[ 5 ];
			}
			return _members;
		}
	}
}
