using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Rs2
{
	/// <summary>
	/// Hands out the account's avatars by list.
	/// </summary>
	public class AvatarManager
	{
		/// <summary>
		/// A new list on every call. Party holds the active avatar, then the main and the sub
		/// supporter, leaving out any that is not set.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<AvatarBase> getAvatarList(AvatarList list)
		{
			List<AvatarBase> avatars = new List<AvatarBase>();
			Account account = Singleton<Account>.instance;

			switch (list)
			{
				case AvatarList.Party:
					if (account.activeAvatar != null)
						avatars.Add(account.activeAvatar);
					if (account.mainSupporter != null)
						avatars.Add(account.mainSupporter);
					if (account.subSupporter != null)
						avatars.Add(account.subSupporter);
					break;
			}

			return avatars;
		}
	}
}
