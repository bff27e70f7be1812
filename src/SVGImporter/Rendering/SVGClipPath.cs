/*
 * Holds a clip outline as a list of 2D points plus optional hole outlines. Each constructor sets
 * only the lists it is given and leaves the others null.
 */
using UnityEngine;
using System.Collections.Generic;
using SVGImporter;
using SVGImporter.ClipperLib;
namespace SVGImporter.Rendering
{
	/// <summary>
	/// SVG clip path.
	/// </summary>
	public class SVGClipPath
	{
		public List<Vector2> path;
		public List<List<Vector2>> holes;

		public SVGClipPath ()
		{
		}
		
		public SVGClipPath (List<Vector2> path)
		{
			this.path = path;
		}

		public SVGClipPath (List<Vector2> path, List<List<Vector2>> holes)
		{
			this.path = path;
			this.holes = holes;
		}
	}



}
