// Stand-in for MoreMountains.Feedbacks' MMF_Player (no feedbacks of its own: playing is logged).
using UnityEngine;

namespace MoreMountains.Feedbacks
{
    public class MMF_Player : MonoBehaviour
    {
        bool initialized;

        /// <summary>Readies the player; safe to call again before every play.</summary>
        public void Initialization()
        {
            initialized = true;
        }

        public void PlayFeedbacks()
        {
            if (!initialized) Initialization();
            Debug.Log("MMF_Player " + name + ": PlayFeedbacks");
        }
    }
}
