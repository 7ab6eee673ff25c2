/*
 * Read-only view over one season bundle row, exposing its code, bundled item code and count,
 * receive limit, and emblem, atlas and icon names, with codes cast to DataCode values.
 */
using System;
using UnityEngine;

namespace Rs2
{
    public class SeasonBundleTemplate : BaseDataTemplate<Schemas.season_bundle_t>
    {
        public SeasonBundleTemplate(Schemas.season_bundle_t entry) : base(entry)
        {
        }
        public DataCode.Value seasonBundleCode
        {
            get { return (DataCode.Value)entry.season_bundle_code; }
        }
        public DataCode.Value bundleItemCode
        {
            get { return (DataCode.Value)entry.bundle_item_code; }
        }
        public UInt32 bundleItemCount
        {
            get { return entry.bundle_item_count; }
        }
        public String bundleEmblem
        {
            get { return entry.bundle_emblem; }
        }
        /// <summary>
        /// Returns the row's recv_limit_count column.
        /// </summary>
        public UInt32 receLimitCount
        {
            get { return entry.recv_limit_count; }
        }
        public String atlasName
        {
            get { return entry.atlas_name; }
        }
        public String iconName
        {
            get { return entry.icon_name; }
        }
    }
}
