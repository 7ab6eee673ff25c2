/*
 * Exposes asset rows by type and name and stores them in a table keyed by the asset name string
 * rather than by a data code. The two type checks compare against the cast asset_type column.
 */
using UnityEngine;

namespace Rs2
{
    public class AssetTemplate : BaseDataTemplate<Schemas.asset_t>
    {
        public AssetType assetType
        {
            get
            {
                return (AssetType)entry.asset_type;
            }
        }

        public string assetName
        {
            get
            {
                return entry.asset_name;
            }
        }

        public AssetTemplate(Schemas.asset_t entry)
            : base(entry)
        {
        }

        public bool isProjectile()
        {
            return (assetType == AssetType.Projectile);
        }

        public bool isParticle()
        {
            return (assetType == AssetType.Particle);
        }
    }

    [Beebyte.Obfuscator.Skip]
    public class AssetTable : BaseDataTable<AssetTable, AssetTemplate, string>
    {
        /// <summary>
        /// A null asset array gives an empty table. Otherwise each row is keyed by its asset_name,
        /// so names are expected to be distinct.
        /// </summary>
        public AssetTable(Schemas.asset_table table)
            : base(table.asset_template?.Length ?? 0)
        {
            if (table.asset_template == null)
                return;

            foreach (var entry in table.asset_template)
            {
                _map.Add(entry.asset_name, new AssetTemplate(entry));
            }
        }
    }
}
