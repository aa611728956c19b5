// Stand-in for Spine's Spine.Skeleton (only the tint colour the game reads and writes).
using UnityEngine;

namespace Spine
{
    public class Skeleton
    {
        public float R = 1, G = 1, B = 1, A = 1;

        public Color GetColor() => new Color(R, G, B, A);

        public void SetColor(Color color)
        {
            R = color.r; G = color.g; B = color.b; A = color.a;
        }
    }
}
