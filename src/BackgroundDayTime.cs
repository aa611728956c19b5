/*
 * Holds the current background time of day in a static field that any script can read or set, and
 * Awake resets it to DayTime.
 */
using UnityEngine;

/// <summary>
/// Background time
/// </summary>
public class BackgroundDayTime : MonoBehaviour
{
    public static DayTimeSet dayset;
    
    public static BackgroundDayTime dayTime;
    private void Awake()
    {
        dayTime = this;
        dayset = DayTimeSet.DayTime;
    }
    
    public static void SetDayTime(DayTimeSet set2)
    {
        dayset = set2;
        Debug.Log(string.Format("SetDayTime {0}",set2));
    }
}
