// The game's own HLToggleGroupIndexed (its source is missing; written from its callers).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 单选的 Toggle 组，以序号表示当前选择。
/// 玩家打开某个 Toggle 时，关闭其他 Toggle 并以该序号触发 onIndexChanged；
/// 代码设置 CurrentIndex 时不触发事件。
/// </summary>
public class HLToggleGroupIndexed : MonoBehaviour
{
    [Serializable]
    public class IndexChangedEvent : UnityEvent<int>
    {
    }

    /// <summary>组内的 Toggle</summary>
    public List<Toggle> toggles;

    /// <summary>玩家选择时触发，参数为 Toggle 的序号（场景里连接到 Config 的 On...Changed(int)）</summary>
    public IndexChangedEvent onIndexChanged;

    private int _currentIndex;
    private bool _silent;
    private bool _wired;

    public int CurrentIndex
    {
        get => _currentIndex;
        set
        {
            Wire();
            Select(value);
        }
    }

    private void Awake()
    {
        Wire();
    }

    /// <summary>
    /// Subscribes once, also when CurrentIndex is set before Awake (inactive object).
    /// </summary>
    private void Wire()
    {
        if (_wired)
            return;
        _wired = true;

        for (int i = 0; i < toggles.Count; i++)
        {
            int index = i;
            toggles[i].onValueChanged.AddListener(isOn => OnToggleChanged(index, isOn));
        }
    }

    private void OnToggleChanged(int index, bool isOn)
    {
        if (_silent)
            return;

        if (!isOn)
        {
            // 不允许全部关闭：再次点击已选中的 Toggle 时保持打开
            if (!toggles.Exists(t => t.isOn))
            {
                Select(index);
            }
            return;
        }

        // 先关闭其他 Toggle，事件的接收方读取 isOn 时状态已经正确
        Select(index);
        onIndexChanged?.Invoke(index);
    }

    /// <summary>
    /// Turns toggle index on and the others off without raising onIndexChanged.
    /// </summary>
    private void Select(int index)
    {
        _currentIndex = index;
        _silent = true;
        for (int i = 0; i < toggles.Count; i++)
        {
            toggles[i].isOn = i == index;
        }
        _silent = false;
    }
}
