/*
 * Tracks which keys have been read. The set is loaded from the history file on Start, and the file
 * is rewritten each time a key is added.
 */
using MoreMountains.Tools;
using UnityEngine;

namespace LoveStoryProject
{
    public class HistorySaveManager : MonoBehaviour
    {
        public static string fileName = "history";

        private HistorySaveData saveData = new HistorySaveData();

        private void Start()
        {
            Load();
        }

        public void AddReadKey(string key)
        { 
            saveData.readKeys.Add(key);
            Save();
        }

        /// <summary>
        /// Checks and marks in one step: the first call for a key returns false and records the
        /// key, so later calls for that key return true.
        /// </summary>
        public bool CheckRead(string key)
        {
            if (saveData.readKeys.Contains(key))
                return true;

            AddReadKey(key);
            return false;
        }

        public virtual void Load()
        {
            // A null result from the loader starts a new empty set.
            var data = (HistorySaveData)MMSaveLoadManager.Load(typeof(HistorySaveData), fileName, SystemSaveDataController.folderName);
            if (data != null)
            {
                saveData = data;
            }
            else
            {
                saveData = new HistorySaveData();
            }
        }

        public void Save()
        {
            MMSaveLoadManager.Save(saveData, fileName, SystemSaveDataController.folderName);
        }
    }
}
