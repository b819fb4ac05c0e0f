/*
 * Serves missions in list order and keeps progress across sessions in PlayerPrefs.
 * GetCurrentMission wraps back to the first mission once the saved index passes the end.
 * SetMissionCompleted advances the index and logs an analytics event.
 */
using System.Collections.Generic;
using UnityEngine;

public class MissionManager : MonoBehaviour
{
    public List<Mission> missions;
    public static MissionManager instance;


    int CurrentMissionIndex {
        get => PlayerPrefs.GetInt("currentMissionIndex", 0);
        set => PlayerPrefs.SetInt("currentMissionIndex", value);
    }

    private void Awake()
    {
        instance = this;
    }

    public Mission GetCurrentMission()
    {
        var index = CurrentMissionIndex;
        if (index >= missions.Count)
        {
            index = 0;
            CurrentMissionIndex = 0;
        }
        return missions[index];
    }

    public void SetMissionCompleted()
    {
        CurrentMissionIndex += 1;
        // Reports the index of the finished mission: a saved index of 2 becomes 3, and the event
        // carries 2.
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("MissionComplete " + (CurrentMissionIndex - 1),1f);
    }
}

[System.Serializable]
public class Mission
{
    public MissionType type;
    public int value;
}

public enum MissionType
{
    KillCount, RPM, LifeTime, SpinCount
}
