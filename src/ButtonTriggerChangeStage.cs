/*
 * On click, sends TriggerName up the hierarchy to any SendTrigger handler, and does nothing if
 * none exists.
 */
using UnityEngine;

public class ButtonTriggerChangeStage : MonoBehaviour
{
    public string TriggerName;
    public void OnButtonClick()
    {
        // 发送Trigger到父物体
        SendMessageUpwards("SendTrigger", TriggerName, SendMessageOptions.DontRequireReceiver);
    }
}
