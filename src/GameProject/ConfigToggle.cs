/*
 * Colours one toggle's label by its on or off state. When the toggle turns on, it initialises the
 * optional MMF_Player feedbacks and plays them only if the caller asks.
 */
using MoreMountains.Feedbacks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameProject
{
    public class ConfigToggle : MonoBehaviour
    {
        public TextMeshProUGUI textPro;
        public Color normalColor;
        public Color selectColor;
        public MMF_Player feedbacks;

        /// <summary>
        /// Config passes false for playFeedbacks while it loads stored values, so restoring a
        /// setting only recolours the label.
        /// </summary>
        public void OnToggleValueChanged(bool isOn, bool playFeedbacks)
        {
            if (isOn)
            {
                textPro.color = selectColor;

                if (feedbacks != null)
                {
                    feedbacks.Initialization();
                    if (playFeedbacks)
                    {
                        feedbacks.PlayFeedbacks();
                    }
                }
            }
            else
            {
                textPro.color = normalColor;
            }
        }
    }
}
