#region

using UnityEngine;

using Beebyte.Obfuscator;


#endregion

namespace Rs2
{
    [Skip]
    public class PlayerStatTable : BaseDataTable<PlayerStatTable, PlayerStatTemplate, int>
    {
        #region Variables

        /// <summary>
        /// Holds the templates ordered by stat point, which the lookup below indexes.
        /// </summary>
        private PlayerStatTemplate[] _templatesByStatPoint;

        #endregion

        public PlayerStatTable(Schemas.player_stat_table table)
            : base(table.player_stat_template?.Length ?? 0)
        {
            // Each row covers the stat points sp_min..sp_max; every point gets its own template
            // with the values worked out for it.
            var entries = table.player_stat_template ?? new Schemas.playerstat_t[0];
            int maxStatPoint = -1;
            foreach (var entry in entries)
            {
                maxStatPoint = Mathf.Max(maxStatPoint, entry.sp_max);
            }

            _templatesByStatPoint = new PlayerStatTemplate[maxStatPoint + 1];
            foreach (var entry in entries)
            {
                for (int statPoint = entry.sp_min; statPoint <= entry.sp_max; statPoint++)
                {
                    var template = new PlayerStatTemplate(entry);
                    template.initialize(statPoint);
                    _map.Add(statPoint, template);
                    _templatesByStatPoint[statPoint] = template;
                }
            }
        }

        /// <returns> Returns the template associated with the given stat point. If there is no template to associate returns null.</returns>
        public PlayerStatTemplate getTemplateByStat( int statPoint)
        {
            // The array is indexed by the stat point itself, so point 0 maps to index 0.
            int index = statPoint;

            // Points below 0 or past the array length return null rather than throwing.
            if (
            index < 0 || 
            index >= _templatesByStatPoint.Length)
            {
                return null;
            }
            return _templatesByStatPoint[index];
        }
    }
}
