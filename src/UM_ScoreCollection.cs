/*
 * Holds three int-keyed score dictionaries, one each for all-time, weekly and today's scores.
 */
using UnityEngine;
using System.Collections.Generic;

public class UM_ScoreCollection {

    public Dictionary<int, UM_Score> AllTimeScores;
    public Dictionary<int, UM_Score> WeekScores;
    public Dictionary<int, UM_Score> TodayScores;
}
