/*
 * Shows one save slot: Init takes its slot number and file name and checks whether that save
 * exists. If it does, Init fills in the date, speaker line and screenshot thumbnail; if not, the
 * slot switches to its empty look. Clicks and delete taps go back, with this slot, to the
 * callbacks given to Init, so the owner decides what saving, loading or deleting means.
 */
using System;
using System.IO;
using RPGTalk.Localization;
using RPGTalk.Saves;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DataCheck : MonoBehaviour
{
  
    public int index;
    public string fileName;
    public TextMeshProUGUI noText;
    public TextMeshProUGUI contentText;
    public TextMeshProUGUI dayText;
    public TextMeshProUGUI hourText;
    public RawImage thumbnail;
    public GameObject bottom;
    public GameObject noDataBottom;
    [SerializeField]
    private Button emptyButton;
    [SerializeField]
    private Button button;
    [SerializeField]private Button deleteButton;
    /// <summary>
    /// True only after Init has found a save for this slot; the empty branch resets checker to
    /// null.
    /// </summary>
    public bool HasData => checker != null;
    private DataChecker? checker;
    public string path;
    private Action<DataCheck> _onClick;
    private Action<DataCheck> _onTapDelete;

    private bool _isSave;
    private Texture2D _texture;
    public void Init(int Index,string fileName2,Action<DataCheck> onClick,Action<DataCheck> onTapDelete,bool isSave)
    {
        _isSave = isSave;
        _onClick = onClick;
        _onTapDelete = onTapDelete;
        index = Index;
        this.fileName = fileName2;
        path = SaveDataController.GetPath(this.fileName);
        // Shown one-based: index 0 reads "NO. 1".
        noText.text = $"NO. {(index + 1)}";

        if (SaveDataController.HasData(path))
        {
            SaveData saveData = SaveDataController.GetSaveData(path,fileName);
            checker = new DataChecker()
            {
                date =  saveData.date,
                path = path,
                name = saveData.characterName,
                text = saveData.characterText
            };
            dayText.text = checker.Value.date;
            bottom.SetActive(true);
            noDataBottom.SetActive(false);

            string Name = saveData.characterName;
            // Without a speaker name only the line is shown, and a null line becomes empty text;
            // name "A" with line "Hi" gives "A: Hi".
            if(string.IsNullOrEmpty(Name))
            {
                contentText.text = saveData.characterText ?? "" ;
                
            }
            else
            {
                contentText.text = Name + ": " + saveData.characterText;
            }

            // The screenshot sits beside the save file, at the same path with .png added.
            string filePath = path + ".png";
            // The thumbnail loaded for the save shown before is released.
            if (_texture != null) Destroy(_texture);
            _texture = LoadScreenshot(filePath);
            thumbnail.texture = _texture;
            button.interactable = true;

            deleteButton.gameObject.SetActive(true);
        }
        else
        {
            checker = null;
            dayText.text = "";
            hourText.text = "";
            contentText.text = "";
            bottom.SetActive(false);
            noDataBottom.SetActive(true);
            deleteButton.gameObject.SetActive(false);
        }

        // The slot button is always clickable, but the empty button only in save mode, so an empty
        // slot can be saved into but not loaded.
        if (isSave)
        {
            button.interactable = true;
            emptyButton.interactable = true;

        }
        else
        {
            button.interactable = true;
            emptyButton.interactable = false;
        }
    }

    public void OnClick()
    {
        _onClick?.Invoke(this);
    }
    
    public Texture2D LoadScreenshot(string filePath)
    {
        // A missing screenshot returns null, which leaves the thumbnail with no texture.
        if (!File.Exists(filePath))
            return null;

        byte[] imageData = File.ReadAllBytes(filePath);

        Texture2D texture = new Texture2D(2, 2);
        texture.LoadImage(imageData); // ✅ 自动替换大小

        return texture;
    }

    public void OnTapDelete()
    {
        _onTapDelete?.Invoke(this);
    }
}
