/*
 * Sends equip and unequip requests for an avatar or a supporter to the session manager, then
 * applies the server's answer to the local avatar and the account inventory. Each public method
 * builds a list of item-and-slot entries and calls the session manager with the account id. It
 * also passes a callback that runs when the answer arrives. On a success code with a reply, the
 * callback updates the avatar from the reply's equips. On a failure code, it hands the code and a
 * retry callback to the session manager's error handling, and the caller's completion action is
 * not run.
 */
using System.Collections.Generic;
using Rs2;
using Rs2.Protocol;

namespace Rs2
{

public class EquipController : Singleton<EquipController>
{
	/// <summary>
	/// 장비교환을 요청한다.
	/// </summary>
	//진공상태를 만들어 avatar, item을 공유하지 않도록 람다식 적용
	public void reqEquip( AvatarBase avatar, EquipmentItem item, EquipSlot.Value equipSlot, System.Action doAfterEquip = null )
	{
		// An invalid slot returns at once, so no request is sent and doAfterEquip never runs.
		if ( !EquipSlot.isValid(equipSlot) ) return ;
		
		var equipInfos = new List<EquipInfo>();
		
		var equipInfo = new EquipInfo();
		equipInfo.itemId = item.itemId;
		equipInfo.equipSlot = equipSlot;
		equipInfos.Add( equipInfo );

		// The list always holds the single entry built above, so this check always passes here.
		if ( equipInfos.Count > 0 )
			MonoSingleton<SessionManager>.instance.equip( Singleton<Account>.instance.id, avatar.id, equipInfos, (requestResultCode, value, retryCallback)=>
		{
			if ( SessionManager.isOK( requestResultCode ) )
			{
				if ( value != null )
				{
	                // The avatar is updated from the equips the server returns, not from the
	                // requested item, so the server's reply decides the final layout.
	                avatar.equip( value.equips, Singleton<Account>.instance.inventory );

					// The tutorial advances only after a successful equip with a reply, and only
					// if the tutorial manager exists and is playing the equip-equipment tutorial.
					if ( MonoSingleton<TutorialManager>.hasInstance() && MonoSingleton<TutorialManager>.instance.isPlaying( TutorialCategory.equipEquipment ) )
						MonoSingleton<TutorialManager>.instance.tryNextStep();

					if ( doAfterEquip != null ) doAfterEquip();
				}
				else
				{
					// A success code without a reply still runs the completion action, but the
					// avatar is left unchanged.
					if ( doAfterEquip != null ) doAfterEquip();
				}
			}
			else
			{
				// On failure the avatar is left as it was, and retryCallback lets the error
				// handling send the same request again.
				MonoSingleton<SessionManager>.instance.requestErrorAction( requestResultCode, retryCallback );
			}
		});
	}


	/// <summary>
	/// 서포터 장비교환을 요청한다.
	/// </summary>
	public void reqEquipSupporter( AvatarBase avatar, EquipmentItem item, EquipSlot.Value equipSlot, System.Action doAfterEquip = null )
	{
		if ( !EquipSlot.isValid(equipSlot) ) return ;
		
		var equipInfos = new List<EquipInfo>();
		
		var equipInfo = new EquipInfo();
		equipInfo.itemId = item.itemId;
		equipInfo.equipSlot = equipSlot;
		equipInfos.Add( equipInfo );

        // Supporters are addressed by their data code cast to int instead of an avatar id, and
        // this path never advances the tutorial.
        if (equipInfos.Count > 0)
            MonoSingleton<SessionManager>.instance.equipSupporter(Singleton<Account>.instance.id, (int)avatar.dataCode, equipInfos, (requestResultCode, value, retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    if (value != null)
                    {
                        avatar.equip(value.equips, Singleton<Account>.instance.inventory);

                        if (doAfterEquip != null) doAfterEquip();
                    }
                    else
                    {
                        if (doAfterEquip != null) doAfterEquip();
                    }
                }
                else
                {
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
	}


	/// <summary>
	/// 장비교환을 취소한다.
	/// </summary>
	public void reqUnEquip( AvatarBase avatar, EquipmentItem item, EquipSlot.Value equipSlot, System.Action doAfterUnequip = null )
	{
		// This method does no slot check. The server is told which item to remove by its id, while
		// the slot argument is used only for the local update.
		MonoSingleton<SessionManager>.instance.unequip( Singleton<Account>.instance.id, avatar.id, item.itemId, (requestResultCode, value, retryCallback)=>
		{
			if ( SessionManager.isOK( requestResultCode ) )
			{
				if ( value != null )
				{
                    // The local change uses the caller's equipSlot, so it must be the slot the
                    // item actually occupies.
                    avatar.unequip( equipSlot, Singleton<Account>.instance.inventory );

					if ( doAfterUnequip != null ) doAfterUnequip();
				}
				else
				{
					if ( doAfterUnequip != null ) doAfterUnequip();
				}
			}
			else
			{
				MonoSingleton<SessionManager>.instance.requestErrorAction( requestResultCode, retryCallback );
			}
		});
	}

	void sendEquipMessage(EquipmentItem[] items)
	{
		// Indexes 0 and 1 are read directly, so the array needs at least two elements. A chat
		// message is sent if either of them is set.
		if (items[0] != null || items[1] != null)
			MonoSingleton<ChatManager>.instance.sendRespwanMessage();
	}

	/// <summary>
	/// 자동 장비교환을 요청한다.
	/// </summary>
	//진공상태를 만들어 avatar, item을 공유하지 않도록 람다식 적용
	public void reqAutoEquip( InventoryController inventoryController, AvatarBase avatar, EquipmentItem[] items, System.Action doAfterEquip = null )
	{
		var equipInfos = new List<EquipInfo>();
		// The items array is indexed by each slot value from MainWeapon up to Boundary, excluding
		// Boundary, so it needs an element at each of those values. Null entries are skipped.
		for( var equipSlot = EquipSlot.Value.MainWeapon; equipSlot < EquipSlot.Value.Boundary; ++equipSlot )
		{
			if ( items[(int)equipSlot] == null )
				continue;
			
			var equipInfo = new EquipInfo();
			equipInfo.itemId = items[(int)equipSlot].itemId;
			// Unlike the other methods, this one fills the entry's slot field with the slot cast
			// to sbyte instead of setting equipSlot.
			equipInfo.slot = (sbyte)equipSlot;
			equipInfos.Add( equipInfo );
		}
		
		if ( equipInfos.Count > 0 )
		MonoSingleton<SessionManager>.instance.equip( Singleton<Account>.instance.id, avatar.id, equipInfos, (requestResultCode, value, retryCallback)=>
		{
			if ( SessionManager.isOK( requestResultCode ) )
			{
				if ( value != null ) 
				{
					avatar.equip( value.equips, Singleton<Account>.instance.inventory );
					
					// The chat message is sent only when a reply is present.
					sendEquipMessage(items);
                    if (MonoSingleton<TutorialManager>.hasInstance() && MonoSingleton<TutorialManager>.instance.isPlaying(TutorialCategory.equipEquipment))
						MonoSingleton<TutorialManager>.instance.tryNextStep();
				}
			
				// On a success code the completion action runs whether or not a reply came.
				if ( doAfterEquip != null ) doAfterEquip();
			}
			else
			{
				MonoSingleton<SessionManager>.instance.requestErrorAction( requestResultCode, retryCallback );
			}
		});
		else
		{
			// With nothing to equip, no request is sent and doAfterEquip is not called, but the
			// tutorial still advances if it is playing.
			if ( MonoSingleton<TutorialManager>.hasInstance() && MonoSingleton<TutorialManager>.instance.isPlaying( TutorialCategory.equipEquipment ) )
				MonoSingleton<TutorialManager>.instance.tryNextStep();
		}

		equipInfos.Clear();
	}
	
	/// <summary>
	/// 서포트 자동 장비교환을 요청한다.
	/// </summary>
	//진공상태를 만들어 avatar, item을 공유하지 않도록 람다식 적용
	public void reqAutoEquipSupporter( InventoryController inventoryController, AvatarBase avatar, EquipmentItem[] items, System.Action doAfterEquip = null )
	{
		var equipInfos = new List<EquipInfo>();
		for( var equipSlot = EquipSlot.Value.MainWeapon; equipSlot < EquipSlot.Value.Boundary; ++equipSlot )
		{
			var item = items[(int)equipSlot];
	
			if ( item == null ) continue;
			
			var equipInfo = new EquipInfo();
			equipInfo.equipSlot = equipSlot;
			equipInfo.itemId = item.itemId;
			equipInfos.Add( equipInfo );
		}
		
		// This works like the automatic equip above but addresses the supporter by the avatar's
		// data code, and it sends no chat message and takes no tutorial step.
		if ( equipInfos.Count > 0 )
		MonoSingleton<SessionManager>.instance.equipSupporter( Singleton<Account>.instance.id, (int)avatar.dataCode, equipInfos, (requestResultCode, value, retryCallback)=>
		{
			if ( SessionManager.isOK( requestResultCode ) )
			{
				if ( value != null ) 
				{
					avatar.equip( value.equips, Singleton<Account>.instance.inventory );
				}
			
				if ( doAfterEquip != null ) doAfterEquip();
			}
			else
			{
			MonoSingleton<SessionManager>.instance.requestErrorAction( requestResultCode, retryCallback );
			}
		});

		equipInfos.Clear();
	}
}

/// <summary>
/// Pairs a prefix code with a blessed type. asDataCode reads the code as a DataCode.Value by a
/// plain cast.
/// </summary>
public class Prefix
{
    public uint prefixCode;
    public byte blessedType;

    public Prefix(uint prefixCode, byte blessedType)
    {
        this.prefixCode = prefixCode;
        this.blessedType = blessedType;
    }

    public DataCode.Value asDataCode { get { return (DataCode.Value)this.prefixCode; } }
}
}
