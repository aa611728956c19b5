/*
 * Graph action that sets a Steam achievement by its API name and stores stats only when the set
 * call reports success.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using Steamworks;
using UnityEngine;

namespace LoveStoryProject
{
    [Category("Custom")]
    [Description("解锁Steam成就")]
    public class UnlockAchTask : ActionTask
    {
        public string achName = "ACH_001";

        protected override void OnExecute()
        {
            if (!SteamManager.Initialized)
            {
                Debug.LogError("[ERROR]UnlockAch: SteamManager not Initialized");
                // Ends with success even without Steam, so the graph carries on.
                EndAction(true);
                return;
            }
            if (SteamUserStats.SetAchievement(achName))
            {
                Debug.Log("UnlockAch: " + achName);
                SteamUserStats.StoreStats();
            }
            EndAction(true);
        }
    }
}
