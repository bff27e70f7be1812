using UnityEngine;
using System.Collections.Generic;

namespace Sellelia.SabreCSG
{
	public static class TransformHelper
	{
		public static List<Transform> GetRootSelectionOnly(Transform[] sourceTransforms)
		{
			// Create a list as we will be removing items from it, original array data is left untouched
			List<Transform> list = new List<Transform>(sourceTransforms);

			// Removing at i and stepping back keeps the scan from skipping the element that slides
			// into slot i.
			for (int i = 0; i < list.Count; i++) 
			{
				// Compare against every other good transform that remains
				for (int j = 0; j < list.Count; j++) 
				{
					// Comparing against itself isn't useful
					if(list[i] != list[j])
					{
						// If one transform is a parent of the other, remove the child as we don't need to include it
						if(list[j].IsParentOf(list[i]))
						{
							// Only the child is removed; the ancestor stays, so a chain of nested
							// selections leaves just the topmost transform.
							list.RemoveAt(i);
							i--;
							break;
						}
					}

				}
			}

			return list;
		}

	}
}
