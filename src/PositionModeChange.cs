/*
 * Moves its RectTransform to the anchored position configured for a given title mode; Title calls
 * OnModeChange on every instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PositionConfig
{
    public TitleMode mode;
    public Vector2 position;
}

public class PositionModeChange : MonoBehaviour
{
    public List<PositionConfig> configs = new List<PositionConfig>();
    
    public void OnModeChange(TitleMode mode)
    {
        foreach (var variable in configs)
        {
            // If several configs share the mode, the last match wins; with no match the position
            // stays unchanged.
            if (mode == variable.mode)
            {
                GetComponent<RectTransform>().anchoredPosition = variable.position;
            }
        }
    }
}
