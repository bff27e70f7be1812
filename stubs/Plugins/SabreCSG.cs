// Stands in for SabreCSG (Sellelia.SabreCSG): the Transform.IsParentOf extension that
// src/Sellelia/SabreCSG/TransformHelper.cs calls.
using UnityEngine;

namespace Sellelia.SabreCSG
{
    public static class TransformExtensions
    {
        /// <summary>
        /// True when child lies anywhere below parent; a transform is not its own parent.
        /// </summary>
        public static bool IsParentOf(this Transform parent, Transform child)
        {
            return child.IsChildOf(parent) && child != parent;
        }
    }
}
