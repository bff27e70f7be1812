/*
 * Defines a double-precision point that can be built from an IntPoint, and the root node of a
 * polygon tree. PolyTree keeps its top-level nodes in m_Childs and tracks nodes in m_AllPolys,
 * which Total counts. Clear empties both lists, and the finalizer calls Clear.
 */
using System.Collections.Generic;

namespace SVGImporter.ClipperLib
{
  public struct DoublePoint
  {
    public double X;
    public double Y;
    public DoublePoint(double x = 0, double y = 0) { X = x; Y = y; }
    public DoublePoint(DoublePoint dp) { X = dp.X; Y = dp.Y; }
    public DoublePoint(IntPoint ip) { X = ip.X; Y = ip.Y; }
  };

  //------------------------------------------------------------------------------
  // PolyTree class
  //------------------------------------------------------------------------------

  public class PolyTree : PolyNode
  {
    internal List<PolyNode> m_AllPolys = new List<PolyNode>();

    public PolyTree() {}

    ~PolyTree() {
      Clear();
    }

    public void Clear()
    {
      for (int i = 0; i < m_AllPolys.Count; i++)
        m_AllPolys[i] = null;

      m_AllPolys.Clear();
      m_Childs.Clear();
    }

    /// <summary>
    /// Returns null when the tree has no top-level nodes.
    /// </summary>
    public PolyNode GetFirst()
    {
      if (m_Childs.Count > 0)
        return m_Childs[0];
      else
        return null;
    }

    public int Total
    {
        get
        {
            return m_AllPolys.Count;
        }
    }

  } //end PolyTree
}
