/*
 * Runs the save/load screen: OpenSave or OpenLoad picks the mode and opens the screen, and the
 * DataCheck children are refilled for the current page. Their taps come back to OnTapItem and
 * OnTapDelete, and overwriting, loading and deleting first ask through yes/no dialogues. While a
 * dialogue is up, hasDialogueOpen keeps right-click from closing the screen. A load places a
 * LoadDataPrepare object that outlives the scene change and then starts a black-fade scene load,
 * so the save itself is applied once the new scene is ready.
 */
using MoreMountains.Tools;
using NodeCanvas.DialogueTrees;
using RPGTalk.Localization;
using RPGTalk.Saves;
using UnityEngine;
using UnityEngine.UI;

public class DataController : MonoBehaviour
{
    [SerializeField] public Animator fadeAnimator;
    public int maxPage=3;
    public int pageItemMax=8;
    private DataCheck[] items;
    private Animator currentAnimator;
    public GameObject saveTitle;
    public GameObject loadTitle;
    public Button backButton;
    protected bool isSave;
    private bool isOpen;
    private bool hasDialogueOpen;
    private static BlackJumpAndSceneLoader sceneLoader2;
    private MMEventListener<MMGameEvent> _mmEventListenerImplementation;

    /// <summary>
    /// Returns the loader that Open took from this object, or creates one on a new object when
    /// there is none; LoadDataWithPath overwrites LoadName and LoadCheck before each use.
    /// </summary>
    private static BlackJumpAndSceneLoader sceneLoader
    {
        get
        {
            if (sceneLoader2 == null)
            {
                GameObject gameObject = new GameObject();
                sceneLoader2 = gameObject.AddComponent<BlackJumpAndSceneLoader>();
                sceneLoader2.LoadName = "GameScene";
                sceneLoader.LoadCheck = true;
            }

            return sceneLoader2;
        }
    }

    protected CanvasGroup CanvasGroup
    {
        get
        {
            if (canvasGroup == null)
            {
                canvasGroup = GetComponent<CanvasGroup>();
            }

            return canvasGroup;
        }
    }

    public void OpenSave()
    {
        isSave = true;
        Open();
    }
    public void OpenLoad()
    {
        isSave = false;
        Open();
    }
    
   
    public void Open()
    {
        gameObject.SetActive(true);
        // Input stays off until OnFadeInEnd turns it back on, so slots can't be clicked during the
        // fade.
        CanvasGroup.blocksRaycasts = false;
        fadeAnimator.Play("FadeIn");
        // The shared SaveLoadOpen flag stays true until OnFadeOutEnd clears it.
        UIManager.Instance.sharedVariable.SaveLoadOpen = true;
        saveTitle.SetActive(isSave);
        loadTitle.SetActive(!isSave);
        currentPage = 0;

        // Gathered again on every open; each DataCheck becomes one slot of the page.
        items = GetComponentsInChildren<DataCheck>();

        Reinit();

        if (sceneLoader2 == null)
        {
            sceneLoader2 = GetComponent<BlackJumpAndSceneLoader>();
        }
    }

    public void Close()
    {
        fadeAnimator.Play("FadeOut");
    }

    public void OnFadeInEnd()
    {
        CanvasGroup.blocksRaycasts = true;
    }

    public void OnFadeOutEnd()
    {
        isOpen = false;
        UIManager.Instance.sharedVariable.SaveLoadOpen = false;
        gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        isOpen = true;
    }

    private void Update()
    {
        if (!isOpen ||hasDialogueOpen )
        {
            return;
        }

        // Right-click acts as the back button once; setting isOpen to false stops repeats until
        // the object is enabled again.
        if (InputUtil.GetMouseButtonDown(1))
        {
            CanvasGroup.blocksRaycasts = false;
            backButton?.onClick.Invoke();
            isOpen = false;
        }
    }

    private void ShowPage(int page)
    {
        currentPage = page;
        RefreshPageButtons();
        // Slot numbers carry on across pages: with pageItemMax 8, page 1 starts at 8, so its first
        // item shows saveData8.
        int startIndex = page == 0 ? 0 : page * pageItemMax;

        for (int i = 0; i < items.Length; i++)
        {
            int index = startIndex + i;
            items[i].Init(index, $"saveData{index}", OnTapItem, OnTapDelete, isSave);
        }
    }

    private void OnTapDelete(DataCheck item)
    {
        string content = LanguageLoader.GetText(GameProject.LocalizeKeys.DeleteSaveData);
        UIManager.Instance.yesNoDialogue.ShowYesNo(content, () =>
        {
            DeleteData(item.index);
            hasDialogueOpen = false;
        }, () =>
        {
            hasDialogueOpen = false;
        });
        // Set after the dialogue is shown; both the yes and the no callbacks clear it.
        hasDialogueOpen = true;
    }
    
    private void OnTapItem(DataCheck item)
    {
        // Saving into a filled slot asks before overwriting, an empty slot is saved at once, and
        // loading always asks; the button sound plays in every case.
        if (isSave)
        {
            if (item.HasData)
            {
                string content = LanguageLoader.GetText(GameProject.LocalizeKeys.OverrideSaveData);
                UIManager.Instance.yesNoDialogue.ShowYesNo(content, () =>
                {
                    SaveData(item.index);
                    hasDialogueOpen = false;
                }, () =>
                {
                    
                    hasDialogueOpen = false;
                });
                hasDialogueOpen = true;
            }
            else
            {
                SaveData(item.index);
            }
        }
        else
        {
            string content = LanguageLoader.GetText(GameProject.LocalizeKeys.LoadSaveData);
            UIManager.Instance.yesNoDialogue.ShowYesNo(content, () =>
            {
                LoadDataWithPath(item.path,item.fileName);
                Close();
                hasDialogueOpen = false;
            }, () =>
            {
                hasDialogueOpen = false;
            });
            hasDialogueOpen = true;
        }

        ButtonAudioClick.Instance.Play("Button");
    }

    public void Reinit()
    {
        ShowPage(currentPage);
    }

    public void SaveData(int index)
    {
        string dataName = $"saveData{index}";
        string path = SaveDataController.GetPath(dataName);
        SaveDataController.Save(path, SaveDataController.Instance.dialogueController,SaveDataController.Instance.blackboard, 
          SaveDataController.Instance.trackedObjects,  dataName);
        
        // Remembered so that LoadLastData can read the newest save path.
        PlayerPrefs.SetString("LastSavePath", path);
        // Redraws the current page so the slot shows the new date and screenshot.
        Reinit();
    }

    public void DeleteData(int index)
    {
        string dataName = $"saveData{index}";
        // Deletes by slot name and redraws the page, so the slot turns empty and its delete button
        // is hidden.
        SaveDataController.DeleteSave(SaveDataController.GetPath(dataName), dataName);
        Reinit();
    }

    /// <summary>
    /// index is a position in the current page's items, not a slot number: on page 1 with eight
    /// items, LoadData(0) loads saveData8.
    /// </summary>
    public void LoadData(int index)
    {
        LoadDataWithPath(items[index].path,items[index].fileName);
        
    }

    public static void LoadDataWithPath(string path,string dataName)
    {
        // A missing save file only logs an error; no scene change starts.
        if (!System.IO.File.Exists(path))
        {
            Debug.LogError("读取失败"+path);
            return;
        }
        
        
        GameObject gameObject = new GameObject();
        gameObject.name = "LoadPrepare";
        gameObject.tag = "Load";
        // LoadDataPrepare keeps itself across the scene change and applies this save once the
        // named scene has loaded.
        LoadDataPrepare prepare = gameObject.AddComponent<LoadDataPrepare>();
        prepare.Init(path,SaveDataController.LoadSceneName(path,dataName),dataName);
        sceneLoader.LoadName = SaveDataController.LoadSceneName(path,dataName);
        // Turning LoadCheck off lets a save reload the scene that is already active.
        sceneLoader.LoadCheck = false;
        sceneLoader.OnButtonClickLoad();

        Debug.Log("读取存档 " + path);
        
    }

    #region page

    public int currentPage;
    public Button prevButton;
    public Button nextButton;
    private ButtonAnim _prevButtonAnim;
    private ButtonAnim _nextButtonAnim;
    private CanvasGroup canvasGroup;


    protected ButtonAnim PrevButtonAnim
    {
        get
        {
            if (_prevButtonAnim == null)
            {
                _prevButtonAnim = prevButton.GetComponent<ButtonAnim>();
            }

            return _prevButtonAnim;
        }
    }

    protected ButtonAnim NextButtonAnim
    {
        get
        {
            if (_nextButtonAnim == null)
            {
                _nextButtonAnim = nextButton.GetComponent<ButtonAnim>();
            }

            return _nextButtonAnim;
        }
    }

    void RefreshPageButtons()
    {
        // With maxPage 3, page 0 disables Prev, page 2 disables Next, and page 1 enables both; the
        // hover colour follows interactable.
        if (currentPage == 0)
        {
            PrevButtonAnim.DisableCheck = true;
            prevButton.interactable = false;
            NextButtonAnim.DisableCheck = false;
            nextButton.interactable = true;
        }
        else if(currentPage==maxPage-1)
        {
            PrevButtonAnim.DisableCheck = false;
            prevButton.interactable = true;
            NextButtonAnim.DisableCheck = true;
            nextButton.interactable = false;
        }
        else
        {
            prevButton.interactable = true;
            nextButton.interactable = true;
            PrevButtonAnim.DisableCheck = false;
            NextButtonAnim.DisableCheck = false;
        }
        prevButton.GetComponent<TMP_HoverColor>().ChangeStatus(prevButton.interactable);
        nextButton.GetComponent<TMP_HoverColor>().ChangeStatus(nextButton.interactable);
    }


    public void NextPage()
    {
        if (currentPage < maxPage)
        {
            currentPage++;
            ShowPage(currentPage);
        }
    }

    public void PrevPage()
    {
        if (currentPage > 0)
        {
            currentPage--;
            ShowPage(currentPage);
        }
    }

    #endregion
}
