using UnityEngine;
using System.Collections;

/// <summary>
/// An edge of a mesh with its two vertices and the faces that share it.
/// </summary>
public class Edge
{
	public int[] vertexIndex = new int[2];
	/// <summary>
	/// Both faces equal means no second face has been matched yet.
	/// </summary>
	public int[] faceIndex = new int[2];
}

/// <summary>
/// Draws the open edges of the attached mesh as gizmos.
/// </summary>
public class EdgeTest : MonoBehaviour
{
	/// <summary>
	/// Returns the edges that belong to a single face only.
	/// </summary>
	public static Edge[] BuildManifoldEdges(Mesh mesh)
	{
		// An edge whose two face indices are still equal has only one face, so it is open.
		Edge[] edges = BuildEdges(mesh.vertexCount, mesh.triangles);
		ArrayList openEdges = new ArrayList();
		foreach (Edge edge in edges)
		{
			if (edge.faceIndex[0] == edge.faceIndex[1])
			{
				openEdges.Add(edge);
			}
		}
		return openEdges.ToArray(typeof(Edge)) as Edge[];
	}

	/// <summary>
	/// Builds the list of edges of a triangle array.
	/// </summary>
	public static Edge[] BuildEdges(int vertexCount, int[] triangleArray)
	{
		// Each triangle yields at most 3 edges, so this bounds the edge count.
		int maxEdges = triangleArray.Length;
		//first part: first edge of each vertex, second part: next edge in the chain
		int[] edgeLinks = new int[vertexCount + maxEdges];
		// Chain links for edge n are stored at vertexCount + n.
		int linkOffset = vertexCount;
		int triangleCount = triangleArray.Length / 3;

		for (int vertex = 0; vertex < vertexCount; vertex++)
		{
			edgeLinks[vertex] = -1;
		}

		Edge[] allEdges = new Edge[maxEdges];
		int edgeCount = 0;

		//collect edges going from a lower to a higher vertex index
		for (int triangle = 0; triangle < triangleCount; triangle++)
		{
			// Starting from the last corner visits the pairs (2,0), (0,1) and (1,2).
			int previous = triangleArray[triangle * 3 + 2];
			for (int corner = 0; corner < 3; corner++)
			{
				int current = triangleArray[triangle * 3 + corner];
				// Only low-to-high edges are created here. Each is appended to the chain of its
				// lower vertex.
				if (previous < current)
				{
					Edge edge = new Edge();
					edge.vertexIndex[0] = previous;
					edge.vertexIndex[1] = current;
					edge.faceIndex[0] = triangle;
					edge.faceIndex[1] = triangle;
					allEdges[edgeCount] = edge;

					int link = edgeLinks[previous];
					if (link == -1)
					{
						edgeLinks[previous] = edgeCount;
					}
					else
					{
						while (true)
						{
							int nextLink = edgeLinks[linkOffset + link];
							if (nextLink == -1)
							{
								edgeLinks[linkOffset + link] = edgeCount;
								break;
							}
							link = nextLink;
						}
					}
					edgeLinks[linkOffset + edgeCount] = -1;
					edgeCount++;
				}
				previous = current;
			}
		}

		//match the edges going the other way with the ones already found
		for (int triangle = 0; triangle < triangleCount; triangle++)
		{
			int previous = triangleArray[triangle * 3 + 2];
			for (int corner = 0; corner < 3; corner++)
			{
				int current = triangleArray[triangle * 3 + corner];
				// A reversed edge looks up the chain of its lower vertex, current.
				if (previous > current)
				{
					bool found = false;
					int link = edgeLinks[current];
					while (link != -1)
					{
						Edge edge = allEdges[link];
						// Matches only edges still unpaired, so each edge gets at most one second
						// face.
						if (edge.vertexIndex[1] == previous && edge.faceIndex[0] == edge.faceIndex[1])
						{
							allEdges[link].faceIndex[1] = triangle;
							found = true;
							break;
						}
						link = edgeLinks[linkOffset + link];
					}
					if (!found)
					{
						// Unmatched reversed edges are stored but not linked, so later lookups
						// never find them.
						Edge edge = new Edge();
						edge.vertexIndex[0] = previous;
						edge.vertexIndex[1] = current;
						edge.faceIndex[0] = triangle;
						edge.faceIndex[1] = triangle;
						allEdges[edgeCount] = edge;
						edgeCount++;
					}
				}
				previous = current;
			}
		}

		Edge[] result = new Edge[edgeCount];
		for (int i = 0; i < edgeCount; i++)
		{
			result[i] = allEdges[i];
		}
		return result;
	}

	void OnDrawGizmos()
	{
		MeshFilter meshFilter = GetComponent<MeshFilter>();
		if (meshFilter != null && meshFilter.sharedMesh != null)
		{
			Matrix4x4 oldMatrix = Gizmos.matrix;
			// Mesh vertices are local, so gizmos are drawn in this object's space.
			Gizmos.matrix = transform.localToWorldMatrix;

			Vector3[] vertices = meshFilter.sharedMesh.vertices;
			Edge[] edges = BuildManifoldEdges(meshFilter.sharedMesh);
			for (int i = 0; i < edges.Length; i++)
			{
				Gizmos.DrawLine(vertices[edges[i].vertexIndex[0]], vertices[edges[i].vertexIndex[1]]);
			}

			// Restoring the matrix keeps later gizmos out of this object's space.
			Gizmos.matrix = oldMatrix;
		}
	}
}
