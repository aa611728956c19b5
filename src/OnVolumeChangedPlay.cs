/*
 * Plays the "Button" sound through ButtonAudioClick on pointer release, so a slider drag sounds
 * once at its end, not per value change.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

// 这行确保当脚本附加到 GameObject 时，Slider 组件也会被自动添加（如果尚不存在）
[RequireComponent(typeof(Slider))]
public class OnVolumeChangedPlay : MonoBehaviour, IPointerUpHandler
{
    private Slider slider;

    void Awake()
    {
        // 获取 Slider 组件
        slider = GetComponent<Slider>();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        ButtonAudioClick.Instance.Play("Button");
    }
}
