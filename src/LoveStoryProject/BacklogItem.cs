/*
 * Fills one backlog row from its BacklogData and sizes the row to fit the text. It hides the name
 * label when there is no speaker and shows the voice button only when a voice file is set. A voice
 * click passes this item to the callback stored by Init.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LoveStoryProject
{
    public class BacklogItem : MonoBehaviour
    {
        public TextMeshProUGUI nameLabel;
        public TextMeshProUGUI textLabel;
        public Button voiceButton;

        private BacklogData _data;
        private int _index;
        private Action<BacklogItem> _onVoiceClick;

        public BacklogData Data => _data;

        public int Index => _index;

        private RectTransform _rectTransform;
        protected RectTransform RectTransform {
            get
            {
                if (_rectTransform == null)
                {
                    _rectTransform = GetComponent<RectTransform>();
                }
                return _rectTransform;
            }
        }

        public void Init(BacklogData data, int index, Action<BacklogItem> onVoiceButtonClick)
        {
            _data = data;
            _index = index;
            _onVoiceClick = onVoiceButtonClick;

            nameLabel.text = _data.Name;
            textLabel.text = _data.Text;

            // Optional
            RectTransform.sizeDelta = new Vector2(RectTransform.sizeDelta.x, textLabel.preferredHeight + 24);
            // The row height is the text's preferred height plus 24, so 60 becomes 84. A
            // LayoutElement, when present, gets the same height so that a layout group sizes the
            // row the same way.
            var layoutElement = GetComponent<LayoutElement>();
            if (layoutElement != null)
            {
                layoutElement.preferredHeight = RectTransform.sizeDelta.y;
            }

            if (string.IsNullOrEmpty(_data.Name))
            {
                nameLabel.gameObject.SetActive(false);
            }

            if (string.IsNullOrEmpty(Data.VoiceFileName))
            {
                voiceButton.gameObject.SetActive(false);
            }
            else
            {
                voiceButton.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Bound to voiceButton; does nothing if Init was never called.
        /// </summary>
        public void OnVoiceButtonClick()
        {
            _onVoiceClick?.Invoke(this);
        }
    }
}
