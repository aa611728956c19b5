/*
 * Shows the CG gallery panel. Open fades it in, loads the config asset from Resources and builds
 * one item per entry, marking which images the save data reports as unlocked. Tapping an unlocked
 * item hands its entry to the viewer. Close fades out, then deactivates the panel, releases the
 * config and the viewer sprites, and raises the "BackToTitle" event.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using MoreMountains.Tools;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DefaultNamespace
{
    public class CgGallery : MonoBehaviour
    {
        public CGViewer cgViewer;
        public CGConfigSo configSo;
        public GameObject itemRoot;
        public GameObject itemPrefab;
        public List<CgGalleryItem> items;
        public CanvasGroup canvasGroup;

        /// <summary>
        /// When set, every image counts as unlocked regardless of the save data.
        /// </summary>
        [SerializeField]
        private bool unlockAll = false;

        public void Open()
        {
            // Killing the running fade first means an unfinished Close cannot deactivate the panel
            // after it has reopened.
            canvasGroup.DOKill();
            canvasGroup.alpha = 0;
            gameObject.SetActive(true);
            canvasGroup.DOFade(1, 0.3f).SetEase(Ease.Linear);
            
            LoadConfig();
        }

        private void LoadConfig()
        {
            Debug.Log("Load Config");
            // Loaded again on every open because Close unloads it.
            configSo = Resources.Load<CGConfigSo>("CGConfigSo");
            RefreshUI();
        }

        private void RefreshUI()
        {
            itemRoot.transform.MMDestroyAllChildren();
            var systemSaveDataController = SystemSaveDataController.Instance;
            for (int i = 0; i < configSo.cgList.Length; i++)
            {
                var item = Instantiate(itemPrefab, itemRoot.transform).GetComponent<CgGalleryItem>();
                var data = configSo.cgList[i];
                // Rebuilt from scratch on each refresh, so results from an earlier open do not
                // accumulate.
                data.unlockImages = new List<Sprite>();
                foreach (var sprite in data.images)
                {
                    var isUnlocked = systemSaveDataController.CheckCg(sprite.name);
                    if (unlockAll)
                    {
                        Debug.Log("解锁所有CG " + sprite.name);
                        data.unlockImages.Add(sprite);
                    }
                    else if (isUnlocked)
                        data.unlockImages.Add(sprite);
                    else
                        Debug.Log("未解锁 " + data.Name + " > " + sprite.name);
                }

                // An entry counts as unlocked once at least one of its images is.
                data.unlock = data.unlockImages.Count > 0;
                // Unlocked count over total: 2 of 5 images unlocked gives "2/5".
                data.TitleText = string.Format("{0}/{1}", data.unlockImages.Count, data.images.Length);
                item.Init(data, i, OnTapItem);
                items.Add(item);
            }
        }

        private void OnTapItem(CgGalleryItem item)
        {
            cgViewer.ShowCg(item.Data);
        }

        public void Close()
        {
            canvasGroup.DOKill();
            canvasGroup.alpha = 1;
            canvasGroup.DOFade(0, 0.3f).SetEase(Ease.Linear).OnComplete(() =>
            {
                gameObject.SetActive(false);
                items.Clear();
                UnloadRes();
                MMEventManager.TriggerEvent(new MMGameEvent() { EventName = "BackToTitle" });
            });
        }

        private void UnloadRes()
        {
            // Null means the assets were already released, so a repeated Close does nothing here.
            if (configSo == null)
                return; //资源已经清理

            Debug.Log("Unload Res");
            var config = configSo;
            configSo = null;
            // Clearing the viewer sprites drops their references so UnloadUnusedAssets can free
            // the textures.
            cgViewer.foreImage.sprite = null;
            cgViewer.backImage.sprite = null;
            Resources.UnloadAsset(config);
            Resources.UnloadUnusedAssets();
        }
    }
}
