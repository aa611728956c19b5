/*
 * Gives a Spine character a mouse-driven parallax. Start records each bound bone's local position
 * and switches it to Override so its transform drives the skeleton; then every frame each bone is
 * placed at that origin plus a shared mouse offset times its own multiplier. Unassigned bones are
 * skipped.
 */
using Spine.Unity;
using UnityEngine;

public class SpinePseudo3DMouseFollow : MonoBehaviour
{
    [Header("骨骼绑定")]
    public SkeletonUtilityBone headBone;
    public SkeletonUtilityBone skirtBone;
    public SkeletonUtilityBone leftLegBone;
    public SkeletonUtilityBone rightLegBone;

    [Header("每个骨骼的偏移倍率")]
    public float headOffsetMultiplier = 3f;
    public float skirtOffsetMultiplier = 1.5f;
    public float legOffsetMultiplier = 1f;

    private Vector3 headOrigin;
    private Vector3 skirtOrigin;
    private Vector3 leftLegOrigin;
    private Vector3 rightLegOrigin;

    void Start()
    {
        InitBone(headBone, ref headOrigin);
        InitBone(skirtBone, ref skirtOrigin);
        InitBone(leftLegBone, ref leftLegOrigin);
        InitBone(rightLegBone, ref rightLegOrigin);
    }

    void InitBone(SkeletonUtilityBone bone, ref Vector3 origin)
    {
        if (bone != null)
        {
            bone.mode = SkeletonUtilityBone.Mode.Override;
            bone.overrideAlpha = 1f;
            origin = bone.transform.localPosition;
        }
    }

    void Update()
    {
        Vector2 mousePos = Input.mousePosition;
        Vector2 centerScreen = new Vector2(Screen.width / 2f, Screen.height / 2f);
        // Dividing by the center maps the screen to -1..1 on each axis: on 1920x1080 a mouse at
        // (1920, 540) gives (1, 0), so the head moves 3 units right, the skirt 1.5 and the legs 1.
        // A corner at (1, 1) is clamped to about (0.71, 0.71).
        Vector2 offset = (mousePos - centerScreen) / centerScreen;
        offset = Vector2.ClampMagnitude(offset, 1f); // 限制最大滑动范围

        ApplyOffset(headBone, headOrigin, offset, headOffsetMultiplier);
        ApplyOffset(skirtBone, skirtOrigin, offset, skirtOffsetMultiplier);
        ApplyOffset(leftLegBone, leftLegOrigin, offset, legOffsetMultiplier);
        ApplyOffset(rightLegBone, rightLegOrigin, offset, legOffsetMultiplier);
    }

    void ApplyOffset(SkeletonUtilityBone bone, Vector3 origin, Vector2 offset, float multiplier)
    {
        if (bone != null)
        {
            Vector3 targetPos = origin + new Vector3(offset.x, offset.y, 0f) * multiplier;
            bone.transform.localPosition = targetPos;
        }
    }
}
