using UnityEngine;

namespace Sellelia.SabreCSG
{
	/// <summary>
	/// Convenience class for backing up information about a local space transform
	/// </summary>
	[System.Serializable]
	public class TransformData
	{
		/// <summary>
		/// Local values only restore correctly under the same Parent, which is why Parent is
		/// captured alongside them.
		/// </summary>
		public Transform Parent;
		public int SiblingIndex;
		public Vector3 LocalPosition = Vector3.zero;
		public Quaternion LocalRotation = Quaternion.identity;
		public Vector3 LocalScale = Vector3.one;

		/// <summary>
		/// Initializes a new instance of TransformData based on a source transform
		/// </summary>
		/// <param name="sourceTransform">The Transform to take the source data from.</param>
		public TransformData(Transform sourceTransform)
		{
			this.LocalPosition = sourceTransform.localPosition;
			this.LocalRotation = sourceTransform.localRotation;
			this.LocalScale = sourceTransform.localScale;
			this.Parent = sourceTransform.parent;
			this.SiblingIndex = sourceTransform.GetSiblingIndex();
		}

		/// <summary>
		/// Updates the transform based on the current value of this class
		/// </summary>
		/// <returns><c>true</c>, if transform from data was updated, <c>false</c> otherwised.</returns>
		/// <param name="sourceTransform">The Transform that will be updated.</param>
		/// <param name="ignoreSiblingChange">If set to <c>true</c> ignore sibling index changes.</param>
		public bool SetFromTransform(Transform sourceTransform, bool ignoreSiblingChange = false)
		{
			// Same pattern as the world-space version: compare, copy on difference, and report
			// whether anything differed.
			bool changed = false;
			if(this.LocalPosition != sourceTransform.localPosition)
			{
				this.LocalPosition = sourceTransform.localPosition;
				changed = true;
			}
			if(this.LocalRotation != sourceTransform.localRotation)
			{
				this.LocalRotation = sourceTransform.localRotation;
				changed = true;
			}
			// Local scale is compared exactly, so a tiny float drift counts as a change.
			if(this.LocalScale != sourceTransform.localScale)
			{
				this.LocalScale = sourceTransform.localScale;
				changed = true;
			}
			if(this.Parent != sourceTransform.parent)
			{
				this.Parent = sourceTransform.parent;
				changed = true;
			}
			// With ignoreSiblingChange set, a reorder among siblings neither updates SiblingIndex
			// nor marks the data changed.
			if(this.SiblingIndex != sourceTransform.GetSiblingIndex() && !ignoreSiblingChange)
			{
				this.SiblingIndex = sourceTransform.GetSiblingIndex();
				changed = true;
			}
			return changed;
		}
	}
}
