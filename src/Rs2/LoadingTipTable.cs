/*
 * Loads loading-tip rows, registers each under its tip code and also groups them by the stage type
 * derived from that code. getTemplateByStageType picks a random tip from a stage type's group. For
 * daily dungeons it first narrows the group to tips whose index encodes today's weekday in server
 * local time.
 */
namespace Rs2 {
    using System.Collections.Generic;
    using Schemas;
    using Rs2;
    using System;

    public class LoadingTipTemplate : BaseDataTemplate<loadingtip_t> {
        public LoadingTipTemplate(loadingtip_t entry)
            : base(entry) {
        }

        public DataCode.Value loadingTipCode
        { get { return (DataCode.Value)entry.loadingtip_code; } }

        public StageType.Value stageType
        { get { return LoadingTipCode.getStageType(loadingTipCode); } }
    }

    [Beebyte.Obfuscator.Skip]
    public class LoadingTipTable : DataTableByDataCode<LoadingTipTable, LoadingTipTemplate> {
        private Dictionary<StageType.Value, List<LoadingTipTemplate>> tipByStageTypeMap;

        public LoadingTipTable(Schemas.loadingtip_table table)
            : base(table.loadingtip_template?.Length ?? 0) {
            tipByStageTypeMap = new Dictionary<StageType.Value, List<LoadingTipTemplate>>();

            if (table.loadingtip_template == null)
                return;

            foreach (var entry in table.loadingtip_template) {
                var template = new LoadingTipTemplate(entry);
                add(entry.loadingtip_code, template);
                List<LoadingTipTemplate> templateList;
                // A stage type seen for the first time gets a new list, and rows keep their table
                // order within each list.
                if (tipByStageTypeMap.TryGetValue(template.stageType, out templateList) == false) {
                    templateList = new List<LoadingTipTemplate>();
                    tipByStageTypeMap.Add(template.stageType, templateList);
                }
                templateList.Add(template);
            }
        }

        public LoadingTipTemplate getTemplateByStageType(StageType.Value stageType) {
            List<LoadingTipTemplate> templateList;
            // An unknown stage type returns null before any random pick is made.
            if (tipByStageTypeMap.TryGetValue(stageType, out templateList) == false) {
                return null;
            }

            // for StageType.Value.DailyDungeon

            if (stageType == StageType.Value.DailyDungeon) {
                // DayOfWeek counts Sunday as 0, so day runs from 1 (Sunday) to 7 (Saturday).
                int day = (int)TimeManager.toServerLocalTime(TimeManager.serverTimeUTC).DayOfWeek + 1;
                List<LoadingTipTemplate> shortList = new List<LoadingTipTemplate>();
                for (int i = 0, n = templateList.Count; i < n; ++i) {
                    LoadingTipTemplate tip = templateList[i];
                    int tipIndex = LoadingTipCode.getIndex(tip.loadingTipCode);
                    // Indexes below 100 carry no day and are skipped here. The hundreds place is
                    // the day, so index 305 gives tipDay 3, which matches on Tuesday.
                    if (tipIndex < 100) {
                        continue;
                    }
                    int tipDay = tipIndex / 100;
                    if (tipDay != day) {
                        continue;
                    }
                    shortList.Add(tip);
                }
                // The pick comes only from today's tips, never from the full group.
                return RandomUtil.selectRandomly<LoadingTipTemplate>(shortList);
            }

            return RandomUtil.selectRandomly<LoadingTipTemplate>(templateList);
        }
    }
}
