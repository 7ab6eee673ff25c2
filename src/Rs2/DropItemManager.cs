/*
 * Tracks drop items taken from object pools and keyed by a fresh GUID string written into each
 * item's name. spawnDropItem names the item, passes it its info, owner and the doTake callback,
 * then registers it. When the item calls doTake with a player, the item is marked taken and the
 * player receives its info and template. The item is then unregistered and released to the pool
 * for its item code. The two info builders roll a breakable entity's drop data and stamp each
 * result with whole seconds since level load.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using UnityEngine;

namespace Rs2
{
public class DropItemManager : MonoSingleton<DropItemManager>
{
    private Dictionary<string, DropItem> _spawnedDropItems = new Dictionary<string, DropItem>();

    #region public interfaces
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void spawnDropItem(DropItem dropItem, DropItemInfo dropItemInfo, BaseEntity owner)
    {
        // The name is the dictionary key, and despawnDropItem removes by name, so renaming a
        // spawned item would leave its entry behind.
        dropItem.name = generateGuid();
        dropItem.dropped(dropItemInfo, owner, doTake);
        // Add throws on a duplicate key, which a fresh GUID makes practically impossible.
        _spawnedDropItems.Add(dropItem.name, dropItem);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public DropItemInfo getDropItemInfo(BreakableEntityDropInfo dropInfo)
    {
        // ドロップ率判定
        if (!RandomUtil.isHit(dropInfo.rate))
        {
            // Callers must handle null when the drop-rate roll misses.
            return null;
        }

        return new DropItemInfo(dropInfo.dropItemCode, dropInfo.getRandomItemCount(), (int)Time.timeSinceLevelLoad);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public List<DropItemInfo> getDropItemInfos(BreakableEntityDropInfo dropInfo)
    {
        List<DropItemInfo> dropItemInfos = new List<DropItemInfo>();
        // The time is read once so every entry in the batch shares it; 12.7 seconds truncates to
        // 12.
        int dropTime = (int)Time.timeSinceLevelLoad;
        // A rolled count of zero or less yields an empty list.
        for (int i = dropInfo.getRandomDropCount(); i > 0; --i)
        {
            dropItemInfos.Add(new DropItemInfo(dropInfo.dropItemCode, dropInfo.getRandomItemCount(), dropTime));
        }

        return dropItemInfos;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public DropItem acquireDropItem(DropItemInfo dropItemInfo)
    {
        // Despawn casts the same item code to look up the pool, so the item goes back to the pool
        // it came from.
        var pool = ObjectPoolManager.getPool((DataCode.Value)dropItemInfo.dropItemCode);
        return pool.acquire<DropItem>();
    }
    #endregion

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void despawnDropItem(DropItem dropItem)
    {
        _spawnedDropItems.Remove(dropItem.name);
        ObjectPool pool = ObjectPoolManager.getPool((DataCode.Value)dropItem.dropItemInfo.dropItemCode);
        pool.release(dropItem.gameObject);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private DropItem getDropItem(string itemName)
    {
        if (!_spawnedDropItems.ContainsKey(itemName))
        {
            return null;
        }

        return _spawnedDropItems[itemName];
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string generateGuid()
    {
        return System.Guid.NewGuid().ToString();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void doTake(DropItem dropItem, Player player)
    {
        // A null item or player makes the take a no-op, leaving the item registered.
        if (null == dropItem)
        {
            return;
        }

        if (null == player)
        {
            return;
        }

        dropItem.taken();
        player.dropItemTaken(dropItem.dropItemInfo, dropItem.dropItemTemplate);

        // Release comes last, after the player has read the info and template from the item.
        despawnDropItem(dropItem);
    }
}
}
