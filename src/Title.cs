/*
 * Runs the title screen. On Start it loads the global blackboard stored under GlobalSave, saves a
 * fresh one if loading fails, and then opens. Open turns on rewrite mode when either the
 * blackboard's hasClear flag or the system save's IsClear is set. It then shows the rewrite button
 * to match and moves every PositionModeChange child to that mode's layout. The start and rewrite
 * taps only set the blackboard's isRewrite flag.
 */
using System.Collections.Generic;
using DefaultNamespace;
using NodeCanvas.Framework;
using Steamworks;
using UnityEngine;

public class Title : MonoBehaviour
{
    public bool rewriteMode;
    public GameObject rewriteGo;
    public RectTransform exitRectTransform;
    PositionModeChange[] _positionModeChanges;
    Blackboard bb;

    protected string saveKey = "GlobalSave";

    List<string> achKeys = new List<string>(){"ch01","ch02","ch03","ch04","ch05",
                                "ch06","ch07","ch08","ch09","ch10",
                                    "ch11","ch12","ch13"};

    void Start()
    {
        UIManager.Instance.Status = UIManager.UiStatus.Default;
        Debug.Log("Title Start");
        // Passing true includes inactive children, so layout objects that are hidden at start
        // still get moved.
        _positionModeChanges = GetComponentsInChildren<PositionModeChange>(true);
        bb = GlobalBlackboard.Find(saveKey);
        // If nothing is stored under the key yet, the current blackboard is saved so that a save
        // exists.
        if (!bb.Load(saveKey))
        {
            bb.Save(saveKey);
        }
            
        Open();
        
    }
    
    public void Open()
    {
        var hasClear = bb.GetVariableValue<bool>("hasClear");
        var systemClear = SystemSaveDataController.Instance.IsClear;
        Debug.Log($"BB hasClear: {hasClear} SystemSaveData IsClear:"+systemClear);
        rewriteMode = hasClear||systemClear;
        Debug.Log(string.Format("RewriteMode: {0}",rewriteMode));
        rewriteGo.SetActive(rewriteMode);
        foreach (var pmc in _positionModeChanges)
        {
            pmc.OnModeChange(rewriteMode ? TitleMode.RewriteMode : TitleMode.Normal);
        }
    }
    
    public void Close()
    {
        gameObject.SetActive(false);
    }

    public void OnTapStartGame()
    {
        bb.SetVariableValue("isRewrite",false);
    }

    public void OnTapRewrite()
    {
        bb.SetVariableValue("isRewrite", true);
    }

    public void OnTapLoad()
    {
        UIManager.Instance.OpenLoad();
    }

    public void Exit()
    {
        Application.Quit();  
    }

    /// <summary>
    /// Clears each of the 13 chapter achievements through Steam's user stats, then StoreStats sends
    /// the cleared state.
    /// </summary>
    public void ClearAch()
    {
        foreach (var key in achKeys)
        {
            SteamUserStats.ClearAchievement(key);
        }
        SteamUserStats.StoreStats();
    }
}
