// The game's own YesNoDialogue (its source is missing; written from its callers).
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 确认对话框：显示消息和「是」「否」两个按钮。
/// 点击任一按钮后关闭对话框，并只调用对应的一个回调（ShowYesNo 内部从不调用回调）。
/// </summary>
public class YesNoDialogue : MonoBehaviour
{
    public TextMeshProUGUI messageText;
    public Button yesButton;
    public Button noButton;

    private Action _onYes;
    private Action _onNo;
    private bool _isOpen;
    private bool _wired;

    /// <summary>对话框显示中为 true</summary>
    public bool IsOpen => _isOpen;

    private void Awake()
    {
        Wire();
        // 场景开始时对话框是关闭的
        if (!_isOpen)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Buttons are wired once, also when ShowYesNo comes before Awake (inactive object).
    /// </summary>
    private void Wire()
    {
        if (_wired)
            return;
        _wired = true;
        yesButton.onClick.AddListener(OnTapYes);
        noButton.onClick.AddListener(OnTapNo);
    }

    public void ShowYesNo(string message, Action onYes, Action onNo)
    {
        Wire();
        // A second call while open replaces the pending callbacks.
        _onYes = onYes;
        _onNo = onNo;
        messageText.text = message;
        // 先设置标志再激活，这样激活时的 Awake 不会把面板关掉
        _isOpen = true;
        gameObject.SetActive(true);
    }

    public void OnTapYes()
    {
        Answer(_onYes);
    }

    public void OnTapNo()
    {
        Answer(_onNo);
    }

    private void Answer(Action callback)
    {
        if (!_isOpen)
            return;

        // 先关闭再回调，回调里可以再次打开对话框
        _isOpen = false;
        _onYes = null;
        _onNo = null;
        gameObject.SetActive(false);
        callback?.Invoke();
    }
}
