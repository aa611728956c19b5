/*
 * Holds an inspector-assigned list of GameObjects listed for saving.
 */
using System.Collections.Generic;
using UnityEngine;

public class SaveDataList : MonoBehaviour
{
    [Header("需要保存的物体")]
    public List<GameObject> saveDataList;
}
