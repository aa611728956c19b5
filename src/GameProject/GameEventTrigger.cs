/*
 * Raises an MMGameEvent carrying the inspector-set EventName for listeners such as
 * GameEventListener. It does nothing when the name is null or empty.
 */
using MoreMountains.Tools;
using UnityEngine;

namespace GameProject
{
    public class GameEventTrigger : MonoBehaviour
    {
        public string EventName;

        public void TriggerEvent()
        {
            if (string.IsNullOrEmpty(EventName))
                return;
            
            var gameEvent = new MMGameEvent(EventName);
            MMEventManager.TriggerEvent(gameEvent);
        }
    }
}
