/*
 * Keeps one ObjectPool per string name and gives every new pool this singleton's transform.
 * Callers get pools through the typed static getters, which return an existing pool by name or
 * load that asset type's prefab and build a new pool. Entity pools are built from an entity type
 * and code instead. When a PlayManager exists at start, a coroutine pre-builds a pool for each
 * asset table entry, one entry per frame. clear drops all pools, while collect asks each pool to
 * collect and then unloads unused assets behind a waiting indicator.
 */
namespace Rs2
{
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class ObjectPoolManager : MonoSingleton<ObjectPoolManager>
{
    private Transform _transform;
    /// <summary>
    /// Keyed by pool name alone, not by asset type, so the same name requested under two asset
    /// types resolves to one pool.
    /// </summary>
    private Dictionary<string, ObjectPool> _pools = new Dictionary<string, ObjectPool>();
    private bool _assetPoolsCreated;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Init()
    {
        _transform = this.transform;
        // Every pool created here is handed this transform, so capacity is reserved on it up
        // front.
        Unity.setHierarchyCapacity(_transform, 1024);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Start()
    {
        // Any exception from the effect event allocation is swallowed, so Start still goes on to
        // schedule the asset pool coroutine.
        try
        {
            EchoFXEvent.PoolAlloc(32, true);
        }
        catch(Exception) { }

        // Asset pools are pre-built only when a PlayManager instance exists at start; otherwise
        // pools appear lazily through the getters.
        if(MonoSingleton<PlayManager>.hasInstance())
            StartCoroutine(createAssetPools());
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static ObjectPool getParticlePool(string poolName)
    {
        return instance.getOrCreatePool(AssetType.Particle, poolName);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static ObjectPool getEquipParticlePool(string poolName)
    {
        return instance.getOrCreatePool(AssetType.EquipParticle, poolName);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static ObjectPool getCinemaParticlePool(string poolName)
    {
        return instance.getOrCreatePool(AssetType.CinemaParticle, poolName);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static ObjectPool getProjectilePool(string poolName)
    {
        return instance.getOrCreatePool(AssetType.Projectile, poolName);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static ObjectPool getNpcPool(string poolName)
    {
        return instance.getOrCreatePool(AssetType.Npc, poolName);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static ObjectPool getEmptyObjectPool(string poolName)
    {
        return instance.getOrCreatePool(AssetType.EmptyObject, poolName);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static ObjectPool getPool(DataCode.Value dataCode)
    {
        // Lookup only: unlike the other static getters this never loads a prefab and returns null
        // when no pool has that code's string name.
        return instance.getPool(dataCode.ToString());
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static ObjectPool getFishPool(string poolName)
    {
        return instance.getOrCreatePool(AssetType.Fish, poolName);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ObjectPool getOrCreatePool(AssetType assetType, string poolName, int preloadAmount = 1, int chunkSize = 1)
    {
        ObjectPool pool;

        // A pool found by name is returned whatever assetType was asked for, and the preload and
        // chunk arguments are ignored.
        if(!_pools.TryGetValue(poolName, out pool))
        {
            GameObject prefab;
            // The body returns on its first pass, so the loop acts as a single check: a null
            // prefab yields null and registers nothing.
            while((prefab = loadAssetPrefab(assetType, poolName)) != null)
            {
                pool = createPool(poolName, prefab, preloadAmount, chunkSize);
                return pool;
            }

            return null;
        }

        return pool;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ObjectPool getPool(string poolName)
    {
        ObjectPool pool = null;
        if(_pools.TryGetValue(poolName, out pool))
            return pool;
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool createEntityPool(EntityType.Value entityType, DataCode.Value entityCode, int preloadAmount = 1, int chunkSize = 1)
    {
        string poolName = entityCode.ToString();

        // An existing pool counts as success without reloading, so the preload and chunk arguments
        // only apply the first time.
        if(hasPool(poolName))
            return true;

        GameObject prefab;
        if(EntityType.isNpc(entityType))
        {
            prefab = MonoSingleton<ResourceManager>.instance.loadNpcPrefab(entityCode, true);
        }
        else if(EntityType.isSummonee(entityType))
        {
            prefab = MonoSingleton<ResourceManager>.instance.loadNpcPrefab(entityCode, true);
        }
        else if(entityType == EntityType.Value.DropItem)
        {
            prefab = MonoSingleton<ResourceManager>.instance.loadDropItemPrefab(entityCode);
        }
        else
        {
            prefab = null;
        }

        // Entity types other than NPC, summonee or drop item, and failed loads, return false with
        // no pool added.
        if(prefab == null)
            return false;

        createPool(poolName, prefab, preloadAmount, chunkSize);

        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void clear()
    {
        foreach(var it in _pools)
        {
            var pool = it.Value;
            pool.clear();
        }

        _pools.Clear();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void collect()
    {
        // The indicator is shown before the pools collect and is hidden only after unused assets
        // have been unloaded.
        GuiWaiting guiWaiting = MonoSingleton<WaitingController>.instance.show(GuiWaiting.TextType.waiting);

        foreach(var it in _pools)
        {
            var pool = it.Value;
            pool.collect();
        }

        MonoSingleton<ResourceManager>.instance.unloadUnusedAssets(()=>{
            // The waiting controller shows nothing (null) while asset bundles are unusable.
            if (guiWaiting == null) return;
            guiWaiting.hide();
            Destroy(guiWaiting);
        });
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool hasPool(string poolName)
    {
        return _pools.ContainsKey(poolName);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private GameObject loadAssetPrefab(AssetType assetType, string poolName)
    {
        if(assetType == AssetType.Particle)
        {
            return MonoSingleton<ResourceManager>.instance.loadParticlePrefab(poolName);
        }

        if(assetType == AssetType.Projectile)
        {
            return MonoSingleton<ResourceManager>.instance.loadProjectilePrefab(poolName);
        }

        if(assetType == AssetType.Npc)
        {
            // NPC pool names must be numeric text; for example "1001" becomes code 1001, while a
            // non-numeric name makes Convert.ToUInt32 throw a FormatException.
            DataCode.Value npcCode = (DataCode.Value)Convert.ToUInt32(poolName);
            return MonoSingleton<ResourceManager>.instance.loadNpcPrefab(npcCode, true);
        }

        if(assetType == AssetType.EquipParticle)
        {
            return MonoSingleton<ResourceManager>.instance.loadEquipParticlePrefab(poolName);
        }

        if(assetType == AssetType.CinemaParticle)
        {
            return MonoSingleton<ResourceManager>.instance.loadCinemaParticlePrefab(poolName);
        }

        if(assetType == AssetType.Fish)
        {
            return MonoSingleton<ResourceManager>.instance.loadFishing(poolName);
        }

        if(assetType == AssetType.EmptyObject)
        {
            // A fresh empty GameObject named after the pool becomes the template for an
            // empty-object pool.
            GameObject emptyObject = new GameObject();
            emptyObject.name = poolName;
            return emptyObject;
        }

        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private IEnumerator createAssetPools()
    {
        if(_assetPoolsCreated)
            yield break;

        IEnumerator<AssetTemplate> itor = BaseDataTable<AssetTable, AssetTemplate, string>.instance.templates.GetEnumerator();
        AssetTemplate temp;

        // Templates are walked by hand so the coroutine can pause between entries.
        while(itor.MoveNext())
        {
            temp = itor.Current;

            string poolName = temp.assetName;
            // Entries whose name was already pooled by an earlier getter call are skipped, so
            // addPool never sees a duplicate here.
            if(!hasPool(poolName))
            {
                GameObject prefab = loadAssetPrefab(temp.assetType, poolName);
                createPool(poolName, prefab, temp.entry.preload_amount, temp.entry.chunk_size);
            }

            // Yielding after each template spreads prefab loading and pool creation over frames,
            // one entry per frame.
            yield return null;
        }

        // Set only after the whole table is walked, so a coroutine stopped partway leaves the flag
        // false.
        _assetPoolsCreated = true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private ObjectPool createPool(string poolName, GameObject prefab, int preloadAmount, int chunkSize)
    {
        ObjectPool pool = new ObjectPool(prefab, preloadAmount, chunkSize, _transform);
        addPool(poolName, pool);
        return pool;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void addPool(string poolName, ObjectPool pool)
    {
        // Dictionary.Add throws on a duplicate name, which is why every caller checks for an
        // existing pool first.
        _pools.Add(poolName, pool);
    }
}
}
