using System;
using System.Collections.Generic;
using Newtonsoft.Json;
#if CLIENT
#endif
using UnityEngine;

namespace Rs2.Protocol
{
    [Serializable]
    public class MetastasizeResult
    {
        public long goods;         // ゴールド
        public List<SupporterExpInfo> list; // 経験値ボーナスリスト
    }
}
