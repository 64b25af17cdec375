/*
 * A Unity asset holding leaderboard rows, each a name with a point total and a place that starts
 * at 1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "LeaderboardStats", menuName = "EpicBattleSim/LeaderboardStats", order = 1)]
public class LeaderboardStats : ScriptableObject
{
    public List<LeaderboardEntry> Entries = new List<LeaderboardEntry>();
}

[Serializable]
public class LeaderboardEntry
{
    public string Name;
    public int Point;
    public int Place = 1;
}
