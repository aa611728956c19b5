/*
 * Keeps a bounded in-memory list of dialogue lines and shows them as a scrolling list. Open
 * rebuilds one item per entry from itemPrefab and scrolls to the bottom; Close stops any voice,
 * destroys the items and hides the panel. Each item calls OnVoiceButtonClick to replay its line's
 * voice. A right click, or scrolling down while already at the bottom, closes the panel.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UtageExtensions;

namespace LoveStoryProject
{
    public class Backlog : MonoBehaviour
    {
        /// <summary>
        /// Number of entries kept; AddLog drops the oldest entry once the count goes above this.
        /// </summary>
        [SerializeField]
        protected int maxLog = 50;

        private List<BacklogData> DataList { get; } = new List<BacklogData>();

        [SerializeField]
        protected UnityEngine.UI.ScrollRect scrollRect;

        [SerializeField]
        protected GameObject itemPrefab;

        public UnityEngine.Events.UnityEvent onOpen;
        public UnityEngine.Events.UnityEvent onClose;

        public bool IsOpen => gameObject.activeSelf;

        public void Open()
        {
            gameObject.SetActive(true);

            scrollRect.content.transform.DestroyChildren();
            for (int i = 0; i < DataList.Count; i++)
            {
                var data = DataList[i];
                var item = Instantiate(itemPrefab, scrollRect.content.transform);
                item.GetComponent<BacklogItem>().Init(data, i, OnVoiceButtonClick);
            }
            // 0 is the bottom, so the newest line is in view.
            scrollRect.verticalNormalizedPosition = 0;

            onOpen?.Invoke();
        }

        private void OnVoiceButtonClick(BacklogItem item)
        {
            // Stops the voice of the current dialogue before replaying this line's voice, so the
            // two do not play together.
            UIManager.Instance.dialogueUGUI.StopPlayingVoice();
            GameAudioController.Instance.PlayVoice(item.Data.VoiceFileName, 0);
        }

        public void Close()
        {
            GameAudioController.Instance.StopVoice();
            gameObject.SetActive(false);

            scrollRect.content.transform.DestroyChildren();

            onClose?.Invoke();
        }

        private void Update()
        {
            if (!IsOpen)
                return;

            if (InputUtil.GetMouseButtonDown((int)MouseButton.Right))
            {
                Close();
                return;
            }

            if (InputUtil.HasMouseScrollDown() && scrollRect.verticalScrollbar.value <= 0)
            {
                Close();
            }
        }

        public void AddLog(BacklogData data)
        {
            if (string.IsNullOrEmpty(data.Text))
                return;

            DataList.Add(data);
            // With maxLog at 50, the 51st entry removes index 0, so the 50 newest entries remain.
            if (DataList.Count > maxLog)
                DataList.RemoveAt(0);
        }

        public BacklogData GetLastData()
        {
            if (DataList.Count <= 0)
                return null;

            // ^1 is the last entry, which is the newest.
            return DataList[^1];
        }

        public void ClearLog()
        {
            DataList.Clear();
        }
    }
}
