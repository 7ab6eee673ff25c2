/*
 * Works out item enhancement costs from EquipEnhanceTable templates. One method scans every
 * template to find the highest level, and two methods look up a single template by code and scale
 * its base cost by a level. A missing template, or an item grade with no listed base, gives a cost
 * of 0 and raises no error.
 */
#define UNITY_ENGINE
using System.Collections.Generic;

namespace Rs2
{
  /// <summary>
  /// 재련비용 산출
  /// </summary>
  public static class ItemEnhanceCostRate
  {
    /// <summary>
    /// 가장 높은 강화레벨 template을 찾고, 해당 tempate의 레벨(index)을 반환한다
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static int getMaxEnhanceLevel()
    {
      int maxEnhance = 0;
      IEnumerator<EquipEnhanceTemplate> enumr = BaseDataTable<EquipEnhanceTable, EquipEnhanceTemplate, DataCode.Value>.instance.templates.GetEnumerator();
      while (enumr.MoveNext())
      {
        // The last two decimal digits of the index are read as the level, so index 1207 gives 7;
        // the higher digits are ignored, and an empty table returns 0.
        int level = enumr.Current.index % 100;
        if (maxEnhance <= level)
          maxEnhance = level;
      }
      return maxEnhance;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static int getGoldCost(int enchant, int level, ItemGrade.Value grade)
    {
      // The enchant int is cast straight to a DataCode key, so it must already be a full template
      // code.
      EquipEnhanceTemplate template =
      BaseDataTable<EquipEnhanceTable, EquipEnhanceTemplate, DataCode.Value>.instance.getTemplate((DataCode.Value)enchant);
      if (template == null)
        return 0;

      float gold = 0;
      switch (grade)
      {
        case ItemGrade.Value.Normal: gold = template.goldBaseNormal; break;
        case ItemGrade.Value.Legend:
          gold = template.goldBaseLegend;
          break;
        case ItemGrade.Value.Artifact:
          gold = template.goldBaseArtifact;
          break;
        case ItemGrade.Value.Mythic:
          gold = template.goldBaseMythic;
          break;
        case ItemGrade.Value.Masterpiece:
          gold = template.goldBaseMasterPiece;
          break;
        default:
          {
          }
          break;
      }

      // The base gold for the grade is multiplied by the level and then converted by
      // Stats.toInteger; for example, a base of 150 at level 3 gives 450 before conversion.
      return Stats.toInteger(gold * level);
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static int getShardCost(int enchant, int level)
    {
        EquipEnhanceTemplate template = BaseDataTable<EquipEnhanceTable, EquipEnhanceTemplate, DataCode.Value>.instance.getTemplate((DataCode.Value)enchant);
        if (template == null)
        {
            return 0;
        }

        // The shard base is scaled by the level in the same way as gold, with no grade involved.
        int cost = Stats.toInteger(level * template.shardBase);

        return cost;
    }
  }
}
