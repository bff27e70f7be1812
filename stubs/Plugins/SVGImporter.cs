// Stands in for SVG Importer (SVGImporter): the SVGAsset and SVGImage types the game sets, and the
// ClipperLib PolyNode and IntPoint that src/SVGImporter/ClipperLib/PolyTree.cs builds on.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SVGImporter
{
    /// <summary>
    /// An imported vector graphic; holds nothing here, as nothing is drawn.
    /// </summary>
    public class SVGAsset : Object
    {
    }

    /// <summary>
    /// A UI graphic that shows an SVGAsset.
    /// </summary>
    public class SVGImage : Graphic
    {
        public SVGAsset vectorGraphics { get; set; }
    }
}

namespace SVGImporter.ClipperLib
{
    public struct IntPoint
    {
        public long X;
        public long Y;
    }

    /// <summary>
    /// A node of a polygon tree. m_Childs is public because PolyTree derives from it in another assembly.
    /// </summary>
    public class PolyNode
    {
        public List<PolyNode> m_Childs = new List<PolyNode>();
    }
}
