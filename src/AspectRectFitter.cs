/*
 * Each frame, compares the screen's width-to-height ratio with the configured items and moves this
 * object's RectTransform to the anchored position of the first item whose ratio matches. When no
 * item matches, the position stays where it was last set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AspectRectFitter : MonoBehaviour
{
    public AspectRectSetting setting;
    private RectTransform rectTransform;

    protected RectTransform RectTransform
    {
        get
        {
            if (this.rectTransform == null)
            {
                this.rectTransform = GetComponent<RectTransform>();
            }
            return this.rectTransform;
        }
    }

    private void Update()
    {
        UpdateRectTransform();
    }

    void UpdateRectTransform()
    {
        float aspectRatio = (float)Screen.width / (float)Screen.height;

        if (setting != null)
        {
            foreach (var item in setting.items)
            {
                // Mathf.Approximately needs a near-exact match: at 1920x1080 the ratio is
                // 1.7777778, so an item of 1.78 will not match.
                if (Mathf.Approximately(item.aspectRatio, aspectRatio))
                {
                    RectTransform.anchoredPosition = new Vector2(item.x, item.y);
                    return;
                }
            }
        }
        return;
    }
}

[System.Serializable]
public class AspectRectSetting
{
    public List<AspectRectSettingItem> items = new List<AspectRectSettingItem>();
}

[System.Serializable]
public class AspectRectSettingItem
{
    public float aspectRatio; 
    public float x; 
    public float y;
}
