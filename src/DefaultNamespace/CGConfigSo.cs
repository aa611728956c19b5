/*
 * Asset data for the CG gallery: an editor-creatable list of CG entries, each with a name, a
 * thumbnail and its images.
 */
using System.Collections.Generic;
using UnityEngine;


namespace DefaultNamespace
{
    [CreateAssetMenu(fileName = "CGConfigSo", menuName = "ScriptableObjects/CGConfigSo")]
    public class CGConfigSo : ScriptableObject
    {
        public CgItemData[] cgList;
    }

    [System.Serializable]
    public class CgItemData
    {
        public string Name;
        public Sprite thumbnail;

        public Sprite[] images;
    
        /// <summary>
        /// Unity does not serialize properties, so these hold runtime state only; CgGallery fills
        /// them each time it builds the list.
        /// </summary>
        public bool unlock { get; set; }
        public List<Sprite> unlockImages { get; set; }
        public string TitleText { get; set; }
    }
}
