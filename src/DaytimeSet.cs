/*
 * Gives scene objects or UI events parameterless methods, each of which sets BackgroundDayTime's
 * static time of day to one fixed value. ResetDay turns every child sprite object back on.
 */
using Spine.Unity;
using UnityEngine;
public class DaytimeSet : MonoBehaviour
{
    public void SetNight()
    {
        BackgroundDayTime.SetDayTime(DayTimeSet.Night);
    }
    public void SetDay()
    {
        BackgroundDayTime.SetDayTime(DayTimeSet.DayTime);
    }
    public void SetDusk()
    {
        BackgroundDayTime.SetDayTime(DayTimeSet.Dusk);
            
    }
    public void SetRainTime()
    {
        BackgroundDayTime.SetDayTime(DayTimeSet.RainTime);
    }

    /// <summary>
    /// Re-enables every child sprite, including ones inactive now.
    /// </summary>
    public void ResetDay()
    {
        SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>(true);
        foreach (var sr in renderers)
        {
            sr.gameObject.SetActive(true);
        }
    }
    
}
