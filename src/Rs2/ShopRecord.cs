using System.Collections.Generic;
using Rs2.Protocol;

namespace Rs2
{
	/// <summary>
	/// What the shop reply says of the account: its buys per shop item and the shop items open
	/// to it.
	/// </summary>
	public class ShopRecord
	{
		public ShopBuyInfoList buyInfoList = new ShopBuyInfoList();
		public List<int> enableList;
	}

	/// <summary>
	/// The account's buys keyed by shop item code.
	/// </summary>
	public class ShopBuyInfoList
	{
		Dictionary<DataCode.Value, ShopBuyItemInfo> _infos = new Dictionary<DataCode.Value, ShopBuyItemInfo>();

		/// <summary>
		/// Rebuilt from scratch; when the reply repeats a shop code, the first entry is kept.
		/// </summary>
		public void refreshInfoList(ShopBuyInfo buyInfo)
		{
			_infos.Clear();

			if (buyInfo == null || buyInfo.list == null)
				return;

			for (int i = 0; i < buyInfo.list.Count; ++i)
			{
				if (_infos.ContainsKey(buyInfo.list[i].shopItemDataCode))
					continue;

				_infos.Add(buyInfo.list[i].shopItemDataCode, buyInfo.list[i]);
			}
		}
	}
}
