/*
 * Wraps one fish schema entry, exposing its code and grade plus the names of its mesh, atlas, icon
 * and sound assets. Each asset name comes in a regular form and, for atlas and icon, a small form
 * read from separate fields.
 */
using System.Diagnostics;

namespace Rs2 {
    public class FishTemplate : BaseDataTemplate<Schemas.fish_t> {
        [DebuggerHidden]
        public FishTemplate(Schemas.fish_t entry) : base(entry) {}

        public DataCode.Value fishCode {
            get { return (DataCode.Value)entry.fish_code; }
        }

        public uint grade {
            get { return entry.grade; }
        }

        public string assetMeshName {
            get { return entry.asset_mesh_name; }
        }

        public string atlasName {
            get { return entry.atlas_name; }
        }

        public string iconName {
            get { return entry.icon_name; }
        }

        public string atlasNameSmall {
            get { return entry.atlas_name_small; }
        }

        public string iconNameSmall {
            get { return entry.icon_name_small; }
        }

        public string soundname {
            get { return entry.sound_name; }
        }

        /// <summary>
        /// Passed through unchanged from the entry.
        /// </summary>
        public float soundDelayTime {
            get { return entry.sound_delay_time; }
        }
    }
}
