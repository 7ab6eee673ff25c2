/*
 * Builds the drop settings for one breakable entity in one scene: the drop rate, how many drops
 * occur, and how many items each drop carries. Callers should check isValid before drawing random
 * counts from it.
 */
using UnityEngine;
using System;

namespace Rs2
{
    [Beebyte.Obfuscator.Skip]
    public struct BreakableEntityDropInfo
    {
        public DataCode.Value dropItemCode;

        public float rate;

        public byte dropMinCount;
        public byte dropMaxCount;

        public int itemCountPerDropMin;
        public int itemCountPerDropMax;

        public BreakableEntityDropInfo(BreakableEntityTemplate entityTemplate, SceneTemplate currentSceneTemplate)
        {
            rate = entityTemplate.entry.drop_rate;

            // drop_count has the form "min/max"; "2/4" gives 2 and 4. String.Split always returns
            // at least one element, so a single value like "3" gives min 3 and max 0. That fails
            // isValid. byte.Parse throws on text that is not a number or on values above 255.
            var arv = entityTemplate.entry.drop_count.Split('/');

            byte dropMin = (arv.Length <= 0 ? (byte)0 : byte.Parse(arv[0]));
            byte dropMax = (arv.Length <= 1 ? (byte)0 : byte.Parse(arv[1]));

            dropMinCount = dropMin;
            dropMaxCount = dropMax;

            float magni = entityTemplate.entry.drop_magnification;

            dropItemCode = (DataCode.Value)entityTemplate.entry.drop_item_code;

            // The scene's gold range is scaled by the entity's magnification and rounded to the
            // nearest integer; a min of 100 with magnification 1.5 gives 150.
            itemCountPerDropMin = Mathf.RoundToInt((float)currentSceneTemplate.entry.clear_gold_min * magni);
            itemCountPerDropMax = Mathf.RoundToInt((float)currentSceneTemplate.entry.clear_gold_max * magni);
        }

        public bool isValid()
        {
            if (rate <= 0f)
                return false;

            if (DataCode.getCodeType(dropItemCode) != CodeType.Value.DropItem)
                return false;

            if (dropMinCount > dropMaxCount)
            {
                return false;
            }

            return (itemCountPerDropMin <= itemCountPerDropMax);
        }

        public bool isCoin()
        {
            return DropItemType.isCoin(DropItemCode.getDropItemType(dropItemCode));
        }

        public byte getRandomDropCount()
        {
            // The int overload of Random.Range excludes its upper bound, hence the +1. Adding in
            // int means 255 + 1 cannot wrap.
            return (byte)UnityEngine.Random.Range(dropMinCount, dropMaxCount + 1);
        }

        public int getRandomItemCount()
        {
            return UnityEngine.Random.Range(itemCountPerDropMin, itemCountPerDropMax + 1);
        }
    }
}
