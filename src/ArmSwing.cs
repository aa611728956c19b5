/*
 * Makes two Spine arm bones follow the mouse. Start switches each assigned bone to Override mode
 * and records its local position. Every Update then shifts each bone from that recorded position
 * by the cursor's offset from the screen center, and the lower arm moves further than the upper.
 */
using UnityEngine;
using Spine.Unity;

public class ArmSwing : MonoBehaviour
{
    public SkeletonUtilityBone upperArmBone;  // 大臂Bone
    public SkeletonUtilityBone lowerArmBone;  // 小臂Bone
    
    private Vector3 originUpperArmPos;
    private Vector3 originLowerArmPos;
    
    void Start()
    {
        if (upperArmBone != null)
        {
            // Override mode lets the GameObject transform set in Update drive the Spine bone,
            // rather than the animation driving the transform.
            upperArmBone.mode = SkeletonUtilityBone.Mode.Override;
            originUpperArmPos = upperArmBone.transform.localPosition;
        }
        
        if (lowerArmBone != null)
        {
            lowerArmBone.mode = SkeletonUtilityBone.Mode.Override;
            originLowerArmPos = lowerArmBone.transform.localPosition;
        }
    }
    
    void Update()
    {
        Vector2 mousePos = Input.mousePosition;
        Vector2 screenCenter = new Vector2(Screen.width / 2f, Screen.height / 2f);
        // Each axis runs from -1 to 1 while the cursor is inside the window. For example, on
        // 1920x1080 a cursor at (1440, 540) gives (0.5, 0), so the upper arm moves 0.25 units and
        // the lower arm 0.35.
        Vector2 offset = (mousePos - screenCenter) / screenCenter;
        
        if (upperArmBone != null)
        {
            upperArmBone.transform.localPosition = originUpperArmPos + 
                new Vector3(offset.x * 0.5f, offset.y * 0.5f, 0);
        }
        
        if (lowerArmBone != null)
        {
            lowerArmBone.transform.localPosition = originLowerArmPos + 
                new Vector3(offset.x * 0.7f, offset.y * 0.7f, 0);
        }
    }
}
