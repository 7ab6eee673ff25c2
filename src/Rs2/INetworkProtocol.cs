/*
 * Declares the client's server requests: login and logout, accounts, avatars, inventory and
 * equipment, items, post, crafting, job change, skills, supporters and stages. Each method returns
 * a Unity Coroutine and reports back through an Action callback whose first two ints come before
 * any typed result. A caller can yield on the returned Coroutine to wait for that routine to end,
 * but the result itself only arrives inside the callback.
 */
using Rs2.Protocol;
using System;
using UnityEngine;

namespace Rs2
{
	/// <summary>
	/// Declared internal, so only code in the same assembly can name or implement it.
	/// </summary>
	internal interface INetworkProtocol
	{
		/// <summary>
		/// The input id and password are passed as the raw strings given, and the callback carries
		/// an RS2M_LoginResult.
		/// </summary>
		Coroutine login(string inputID, string inputPW, Action<int, int, RS2M_LoginResult> callbackFunction);

		/// <summary>
		/// Requests whose callback is Action&lt;int, int&gt;, such as logout, deleteAvatar,
		/// unequip, skillReset and retireStage, return only the two ints and no result object.
		/// </summary>
		Coroutine logout(Action<int, int> callbackFunction);

		Coroutine getAccountInfo(ulong accountId, Action<int, int, AccountInfo> callbackFunction);

		Coroutine selectAvatar(ulong charID, Action<int, int, AvatarInfo> callbackFunction);

		Coroutine createAvatar(string name, DataCode.Value job, Action<int, int> callbackFunction);

		Coroutine deleteAvatar(ulong charID, Action<int, int> callbackFunction);

		Coroutine getAvatarEquip(ulong charID, Action<int, int> callbackFunction);

		Coroutine getInventory(ulong accountId, Action<int, int, InventoryInfo> callbackFunction);

		/// <summary>
		/// slot is an sbyte, so it spans -128 to 127, while equipmentIndex is a uint.
		/// </summary>
		Coroutine equip(ulong avatarId, uint equipmentIndex, sbyte slot, Action<int, int, EquipResult> callbackFunction);

		Coroutine unequip(ulong avatarId, uint equipmentIndex, Action<int, int> callbackFunction);

		Coroutine useItem(ulong avatarId, DataCode.Value itemIndex, Action<int, int> callbackFunction);

		Coroutine recycleItem(ulong accountId, DataCode.Value itemIndex, Action<int, int, RecycleItemResult> callbackFunction);

		Coroutine recycleEquipment(ulong accountId, uint equipmentIndex, DataCode.Value resourceIndex, Action<int, int, RecycleItemResult> callbackFunction);

		Coroutine getPost(ulong accountId, Action<int, int, PostList> callbackFunction);

		/// <summary>
		/// This overload adds a ulong lastId to the account id; both overloads deliver a PostList.
		/// </summary>
		Coroutine getPost(ulong accountId, ulong lastId, Action<int, int, PostList> callbackFunction);

		Coroutine receivePostItem(ulong accountId, ulong postId, DataCode.Value itemIndex, Action<int, int, ReceivedPostItem> callbackFunction);

		/// <summary>
		/// createItem takes an int count, while createEquipment takes no count.
		/// </summary>
		Coroutine createItem(ulong accountId, DataCode.Value resourceIndex, int count, Action<int, int, CreateItemResult> callbackFunction);

		Coroutine createEquipment(ulong accountId, DataCode.Value resourceIndex, Action<int, int, CreateEquipmentResult> callbackFunction);

		Coroutine changeJob(ulong avatarId, int targetPlayerCode, Action<int, int, JobChangeResult> callbackFunction);

		/// <summary>
		/// The skill is named by category and slot index, and level is a byte, so levels above 255
		/// cannot be expressed.
		/// </summary>
		Coroutine skillLevelUp(ulong avatarId, SkillCategory.Value value, int slotIndex, byte level, Action<int, int, SkillLevelupResult> callbackFunction);

		Coroutine skillReset(ulong avatarId, Action<int, int> callbackFunction);

		Coroutine getSupporters(ulong accountId, Action<int, int, SupporterInfoList> callbackFunction);

		Coroutine setMainSupporter(ulong accountId, DataCode.Value supporterId, Action<int, int> callbackFunction);

		Coroutine upgradeSupporter(ulong accountId, DataCode.Value supporterId, int targetGrade, Action<int, int> callbackFunction);

		/// <summary>
		/// slot here is a byte from 0 to 255, unlike the sbyte slot of equip.
		/// </summary>
		Coroutine equipSupporter(ulong accountId, DataCode.Value supporterId, int unique_id, byte slot, Action<int, int> callbackFunction);

		Coroutine getStageClearListAccount(ulong accountId, Action<int, int, CreateEquipmentResult> callbackFunction);

		Coroutine getStageClearList(ulong avatarId, Action<int, int, StageClearListFromServer> callbackFunction);

		Coroutine startStage(ulong avatarId, DataCode.Value stageId, Action<int, int, StageStartResult> callbackFunction);

		/// <summary>
		/// grade, boxGold and playtime are all sent as ints together with the stage id.
		/// </summary>
		Coroutine clearStage(ulong avatarId, DataCode.Value stageId, int grade, int boxGold, int playtime, Action<int, int, StageClearResult> callbackFunction);

		Coroutine retireStage(ulong avatarId, DataCode.Value stageId, Action<int, int> callbackFunction);
	}
}
