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

        /// <returns> Returns the template associated with the given stat point. If there is no template to associate returns null.</returns>
        public PlayerStatTemplate getTemplateByStat( int statPoint)
        {
            // Stat points start at 1, so point 1 maps to index 0.
            int index = statPoint - 1;

            // Points below 1 or past the array length return null rather than throwing.
            if (
            index < 0 || 
            index >= _templatesByStatPoint.Length)
            {
                return null;
            }
            return _templatesByStatPoint[statPoint];
        }
    }
}
