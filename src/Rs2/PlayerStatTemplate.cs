/*
 * Holds the player stats for one stat point, worked out by initialize from the row's base, slope
 * and y-intercept for each stat as base + point × slope + intercept. The constructor only stores
 * the row, so every stat reads 0 until initialize runs. The setters are private, so only
 * initialize writes the values.
 */
#region

using Beebyte.Obfuscator;
using Rs2;
using Schemas;
using UnityEngine;

#endregion

namespace Rs2
{
	public class PlayerStatTemplate : BaseDataTemplate<playerstat_t>
	{
        #region Variables

        int _maxhp;
        int _maxcp;
        int _pap;
        int _pcri;
        int _map;
        int _mcri;
        float _resist;
        float _resistcri; 
        float _drop;
        #endregion

        #region Methods

        public PlayerStatTemplate( playerstat_t entry) :  base( entry) {}

        public int maxhp {get { return _maxhp; }private set { _maxhp = value; }}
        public int maxcp {get { return _maxcp; }private set { _maxcp = value; }}
        public int pap {get { return _pap; }private set { _pap = value; }}
        public int pcri {get { return _pcri; }private set { _pcri = value; }}
        public int map {get { return _map; }private set { _map = value; }}
        public int mcri {get { return _mcri; }private set { _mcri = value; }}
        public float resist {get { return _resist; }private set { _resist = value; }}
        public float resistcri {get { return _resistcri; }private set { _resistcri = value; }}
        public float drop {get { return _drop; }private set { _drop = value; }}
        

        /// <param name="statPoint">수치가 매칭되는 스탯 포인트.</param>
        public void initialize( int statPoint)
        {
            // For example, with pap_base 10, pap_slope 2, pap_yintercept 5 and statPoint 3, pap is
            // 10 + 3 × 2 + 5 = 21.
            pap = entry.pap_base + statPoint * entry.pap_slope + entry.pap_yintercept;
            maxhp = entry.maxhp_base + statPoint * entry.maxhp_slope + entry.maxhp_yintercept;
            mcri = entry.mcri_base + statPoint * entry.mcri_slope + entry.mcri_yintercept;
            resistcri = entry.resistcri_base + statPoint* entry.resistcri_slope + entry.resistcri_yintercept;

            // drop, resist and resistcri are float stats and use the same linear formula as the
            // integer ones.
            drop = entry.drop_base + statPoint* entry.drop_slope + entry.drop_yintercept;
           
            map = entry.map_base + statPoint* entry.map_slope + entry.map_yintercept;
            resist = entry.resist_base + statPoint* entry.resist_slope + entry.resist_yintercept;

            pcri = entry.pcri_base + statPoint* entry.pcri_slope + entry.pcri_yintercept;

            // maxcp is the only value that goes through Stats.toInteger before it is stored.
            maxcp = Stats.toInteger(entry.maxcp_base + statPoint* entry.maxcp_slope + entry.maxcp_yintercept);
        }

        #endregion
    }
}
