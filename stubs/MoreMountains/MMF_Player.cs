// Stand-in for MoreMountains.Feedbacks' MMF_Player (no feedbacks of its own: playing is logged).
using UnityEngine;

namespace MoreMountains.Feedbacks
{
    public class MMF_Player : MonoBehaviour
    {
        /// <summary>Readies the player; nothing to ready here, so safe to call any time.</summary>
        public void Initialization() { }

        public void PlayFeedbacks()
        {
            Debug.Log("MMF_Player " + name + ": PlayFeedbacks");
        }
    }
}
