// Replacement for Spine's Unity runtime: a skeleton animation keeps the name it is told to play;
// nothing is drawn.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        public string AnimationName { get; set; }
    }
}
