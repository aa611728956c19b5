// Stand-in for Spine's Unity components (SkeletonRenderer, SkeletonMecanim, SkeletonUtilityBone, SkeletonRenderTexture): plain components, no drawing.
using System;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonRenderer : MonoBehaviour
    {
        [NonSerialized] private Skeleton skeleton;

        /// <summary>The skeleton drawn by this renderer; starts untinted (white, alpha 1).</summary>
        public Skeleton Skeleton => skeleton ?? (skeleton = new Skeleton());
    }

    public class SkeletonMecanim : SkeletonRenderer { }

    public class SkeletonUtilityBone : MonoBehaviour
    {
        public enum Mode { Override = 1 }

        /// <summary>Override: the bone follows the GameObject's transform.</summary>
        public Mode mode;
        public float overrideAlpha = 1f;
    }
}

namespace Spine.Unity.Examples
{
    public class SkeletonRenderTexture : MonoBehaviour { }
}
