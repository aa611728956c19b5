/*
 * Every frame, computes the screen's width-to-height ratio, looks up its scale in the config asset
 * and applies that scale uniformly to this RectTransform. Nothing changes when no config is
 * assigned.
 */
using UnityEngine;

namespace ScreenLayout
{
    public class AspectScaleFitter : MonoBehaviour
    {
        public AspectScaleConfigSo config;

        private RectTransform rectTransform;
        protected RectTransform RectTransform
        {
            get
            {
                if (rectTransform == null)
                {
                    rectTransform = GetComponent<RectTransform>();
                }

                return rectTransform;
            }
        }

        private void Update()
        {
            UpdateScale();
        }

        private void UpdateScale()
        {
            if (config == null)
            {
                return;
            }
            // The float cast avoids integer division: 1920x1080 gives 1.7777778, and the scale
            // stays 1 unless a config entry matches that ratio.
            var aspectRatio = (float)Screen.width / Screen.height;

            var scale = config.GetAspectScale(aspectRatio);
            RectTransform.localScale = new Vector3(scale, scale, scale);
        }
    }
}
