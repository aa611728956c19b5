/*
 * Asset table that maps screen aspect ratios to UI scale factors. The lookup returns the scale of
 * the first entry whose ratio matches, or 1 when no entry matches.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ScreenLayout
{
    [CreateAssetMenu(fileName = "AspectScaleConfig", menuName = "ScriptableObjects/AspectScaleConfig", order = 0)]
    public class AspectScaleConfigSo : ScriptableObject
    {
        public List<AspectScaleItem> items;
        
        public float GetAspectScale(float aspectRatio)
        {
            foreach (var item in items)
            {
                // Only float rounding is tolerated, so an entry of 1.7777778 matches 1920/1080 but
                // 1.78 does not.
                if (Mathf.Approximately(item.AspectRatio, aspectRatio))
                {
                    return item.Scale;
                }
            }

            return 1;
        }
    }

    [System.Serializable]
    public class AspectScaleItem
    {
        public float AspectRatio;
        public float Scale;
    }
}
