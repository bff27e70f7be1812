using UnityEngine;

namespace Sellelia.SabreCSG
{
	/// <summary>
	/// Convenience class for backing up information about a world space transform
	/// </summary>
	[System.Serializable]
	public class WorldTransformData
	{
		/// <summary>
		/// Fields hold world-space values, so restoring them stays correct even if the transform is
		/// later moved under a different parent.
		/// </summary>
		public Transform Parent;
		public int SiblingIndex;
		public Vector3 Position = Vector3.zero;
		public Quaternion Rotation = Quaternion.identity;
		public Vector3 LossyScale = Vector3.one;

		/// <summary>
		/// Initializes a new instance of WorldTransformData based on a source transform
		/// </summary>
		/// <param name="sourceTransform">The Transform to take the source data from.</param>
		public WorldTransformData(Transform sourceTransform)
		{
			this.Position = sourceTransform.position;
			this.Rotation = sourceTransform.rotation;
			this.LossyScale = sourceTransform.lossyScale;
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
			// Every field is compared and copied, so one call both detects a change and refreshes
			// the snapshot for the next comparison.
			bool changed = false;
			if(this.Position != sourceTransform.position)
			{
				this.Position = sourceTransform.position;
				changed = true;
			}
			if(this.Rotation != sourceTransform.rotation)
			{
				this.Rotation = sourceTransform.rotation;
				changed = true;
			}
			// Lossy scale can be skewed under rotated parents, so it may never compare equal after
			// a round trip even with no user edit.
			if(this.LossyScale != sourceTransform.lossyScale)
			{
				this.LossyScale = sourceTransform.lossyScale;
				changed = true;
			}
			if(this.Parent != sourceTransform.parent)
			{
				this.Parent = sourceTransform.parent;
				changed = true;
			}
			// When ignoreSiblingChange is true the stored index is left stale, so a later call
			// without the flag will report that change.
			if(this.SiblingIndex != sourceTransform.GetSiblingIndex() && !ignoreSiblingChange)
			{
				this.SiblingIndex = sourceTransform.GetSiblingIndex();
				changed = true;
			}
			return changed;
		}
	}
}
