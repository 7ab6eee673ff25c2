/*
 * Wraps one raid row and exposes its display assets, level limits, ticket count and points. It
 * parses the row's slash-separated scene codes into a list once, at construction.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
    public class RaidTemplate : BaseDataTemplate<Schemas.raid_t>
    {
        public BaseStats baseStats { get; private set; }

        public DataCode.Value raidCode { get { return (DataCode.Value)entry.raid_code; } }
        public string button_sprite { get { return entry.button_sprite; } }
        public string bg_texture { get { return entry.bg_texture; } }
        public uint level_recommand { get { return entry.level_reommand; } }
        public uint level_min { get { return entry.level_min; } }
        public uint ticketCount { get { return entry.ticket_count; } }
        public uint point { get { return entry.point; } }
        private uint coin_min { get { return entry.coin_min; } }
        private string coin_max { get { return entry.coin_max; } }

        public List<DataCode.Value> sceneCodeList { get; private set; }

        /// <summary>
        /// scene_code lists the raid's scenes as "code/code/...".
        /// </summary>
        public RaidTemplate(Schemas.raid_t entry)
            : base(entry)
        {
            // For example, "101/102" splits into two pieces and gives codes 101 and 102. An empty
            // or non-numeric piece makes Convert.ToInt32 throw a FormatException, so the template
            // is not built.
            var sceneCodes = entry.scene_code.Split('/');
            sceneCodeList = new List<DataCode.Value>(sceneCodes.Length);
            for (int i = 0; i < sceneCodes.Length; ++i)
                sceneCodeList.Add((DataCode.Value)System.Convert.ToInt32(sceneCodes[i]));
        }
    }
}
