/*
 * One gallery cell. Init receives an entry whose unlock state is already computed and shows either
 * the thumbnail with its count title or an empty placeholder. Only unlocked cells react to clicks
 * and hover.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DefaultNamespace
{
    public class CgGalleryItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public Image image;
        public Button button;
        public CgItemData Data => _data;
        private CgItemData _data;
        private int _index;

        public GameObject maskGo;
        public GameObject overGo;
        public GameObject emptyGo;
        public GameObject titleGo;
        public TextMeshProUGUI titleText;

        public void Init(CgItemData data, int index, Action<CgGalleryItem> onClick)
        {
            _index = index;
            _data = data;
            if (Data.unlock)
            {
                emptyGo.SetActive(false);
                maskGo.SetActive(true);
                titleGo.SetActive(true);
                image.sprite = data.thumbnail;
                titleText.text = Data.TitleText;
                // Only unlocked cells get a listener, and it passes this cell back to the
                // gallery's handler.
                button.onClick.AddListener(() => { onClick(this); });
            }
            else
            {
                titleGo.SetActive(false);
                maskGo.SetActive(false);
                emptyGo.SetActive(true);
                titleText.text = "";
            }
        }

        private void OnDestroy()
        {
            // Clears the click listener added in Init.
            button.onClick.RemoveAllListeners();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Locked cells show no hover highlight; Init must have set Data before the pointer
            // reaches the cell.
            if (!Data.unlock)
                return;

            overGo.SetActive(true);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (!Data.unlock)
                return;

            overGo.SetActive(false);
        }
    }
}
