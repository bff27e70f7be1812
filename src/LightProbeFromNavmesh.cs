using UnityEngine;
using UnityEngine.Rendering;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Inherits from MonoBehaviour, creates probes of light on the basis of Navigation info.
/// </summary>
[AddComponentMenu("DraveTec/Light Probes Generator")]
[RequireComponent(typeof(LightProbeGroup), typeof(BoxCollider))]
[ExecuteInEditMode] // so we can call functions from user interface
public class LightProbeFromNavmesh : MonoBehaviour
{
	/// <summary>
	/// Outdoor fills the box collider with a grid. Indoor derives points from the navmesh.
	/// </summary>
	public enum _GenerationType { Outdoor, Indoor };

	//page2 info
	public List<float> Layers = new List<float>(defaultLayers);
	[Header("Generate Probes in:")]
	public bool Corners = true;
	public bool LongEdges = true;
	public bool BigPolygons = true;
	/// <summary>
	/// EdgeSplitThreshold is the segment length for long edges indoors and the grid cell size
	/// outdoors.
	/// </summary>
	[Space(10)]
	[Range(1, 10)]
	[Header("Generation parameters:")]
	public float EdgeSplitThreshold = 8;
	/// <summary>
	/// Triangle area above which a probe is put at the triangle's incentre.
	/// </summary>
	[Range(1, 100)]
	public float PolysSplitTreshold = 2;
	[Range(0, 50)]
	public float WeldingDistance = 1;
	/// <summary>
	/// CleanDark uses this per colour channel, and Cleanup uses it as a sphere radius.
	/// </summary>
	[Space(10)]
	[Range(0.0f, 0.1f)]
    public float CleanupTreshold = 0.05f;




	/// <summary>
	/// Each base point gets one probe per entry: indoors at 0.1 and 3 units above it, outdoors at
	/// those absolute heights.
	/// </summary>
	[Header("Generation layers:")]
	static float[] defaultLayers = { .1f,3};





	[Space(10)]
	float minX;
	float minZ;
	BoxCollider boxCollider;
	Vector3 FloorVector;
	Vector3 CellingVector;
	LightProbeGroup Probes;
	NavMeshTriangulation Tris;

	public _GenerationType GeneratorType = _GenerationType.Indoor;
	

   


	//NavmeshTriangulation will be used as input
	List<Vector3> Vertices = new List<Vector3>();
    /// <summary>
    /// Each Vector3 holds the three vertex indices of one triangle.
    /// </summary>
    List<Vector3> Indexes = new List<Vector3>();

	/// <summary>
	/// Stored as (low, high) so shared edges compare equal and can be deduplicated.
	/// </summary>
	List<Vector2> Edges = new List<Vector2>();			//pairs of triangle vertices
	List<float> EdgesLength = new List<float>();		//length of edges

	/// <summary>
	/// Kept index-aligned with Indexes, one area per triangle.
	/// </summary>
	List<float> PolygonSize = new List<float>();		//surface of polygons

	//Contains vertices' coordinates
	List<Vector3> Probe = new List<Vector3>();
	/// <summary>
	/// The final output. GenerateGO and CleanDark also reuse and overwrite it.
	/// </summary>
	List<Vector3> WeldedProbes = new List<Vector3>();
	public int ProbesCount{ get{ return _ProbesCount; }}
	int _ProbesCount;

	/// <summary>		
	/// Generates Gameobjects with spawnpoint component.
	/// </summary>
	public void GenerateGO()
	{
		// Existing points are destroyed first so repeated runs do not stack duplicates.
		GameObject[] oldPoints = GameObject.FindGameObjectsWithTag("SpawnPoint");
		for(int i = 0; i<oldPoints.Length; i++)
		{
			DestroyImmediate(oldPoints[i]);
		}
		
		// Only refreshes WeldedProbes as candidate positions. The LightProbeGroup is left
		// untouched.
		Generator();
		NavMeshPath p = new NavMeshPath();
		
		//cache the Start Point position
		Vector3 ini = GameObject.FindGameObjectWithTag("StartPoint").transform.position;
		//sample the start point on Navmesh
		NavMeshHit hit;
		// Snaps the start onto the navmesh, searching within 10 units.
		NavMesh.SamplePosition(ini, out hit, 10, NavMesh.AllAreas);
		float max = 0;
		
		for (int i = 0; i < WeldedProbes.Count; i++)
		{
			
			//sample each probe on Navmesh
			NavMeshHit hit2;
			NavMesh.SamplePosition(WeldedProbes[i] + transform.position, out hit2, 10, NavMesh.AllAreas);

			//calculate the path between start point and this probe     

			NavMesh.CalculatePath(hit.position, hit2.position, NavMesh.AllAreas, p);
			if (p.status == NavMeshPathStatus.PathComplete)
			{
				//an empty GameObject is added
				
				if (Vector3Extension.sqrMagnitude(p.corners) > 15 * 15)
				{
					if (max < Vector3Extension.sqrMagnitude(p.corners))
					{
						max = Vector3Extension.sqrMagnitude(p.corners);
					}
					GameObject point = new GameObject("Point_" + (100 + i).ToString());
					
					//the new GameObject must be repositioned
					point.transform.position = hit2.position;
					
					point.tag = "SpawnPoint";
					point.layer = 18;

					
					//if SpawnPoints doesn't exist a new one is created
					if (GameObject.Find("SpawnPoints") == null)
					{
						GameObject np = new GameObject("SpawnPoints");
						np.transform.position = Vector3.zero;
					}

					point.transform.SetParent(GameObject.Find("SpawnPoints").transform);

					SpawnPoint sp = point.AddComponent<SpawnPoint>();

					sp.DistanceFromStart = Vector3Extension.sqrMagnitude(p.corners);
				}
			}
		}

		// Rescales every active SpawnPoint, not only those made above. For example, max 900 and a
		// value of 450 give 0.5.
		SpawnPoint[] spawnPoints = GameObject.FindObjectsOfType<SpawnPoint>();
		for (int i = 0; i < spawnPoints.Length; i++)
		{
			spawnPoints[i].DistanceFromStart = Mathf.Clamp(spawnPoints[i].DistanceFromStart / max,0, 1);
		}
	}
	
	/// <summary>
	/// Keeps only the baked probes that are not dark.
	/// </summary>
	public void CleanDark()
	{
		// Refills from the last bake, not from the last generation.
		WeldedProbes.Clear();

		SphericalHarmonicsL2[] sh = LightmapSettings.lightProbes.bakedProbes;
		Vector3[] pro = LightmapSettings.lightProbes.positions;

        for (int j = 0; j < sh.Length; j++)
        {
			float shade = 0;
			// Sums 27 values: 3 colour channels times 9 SH coefficients.
			for (int i = 0; i<3;i++) //RGB
			{
				for (int l = 0; l < 9; l++) //all the base of SH
				{
					shade += sh[j][i,l];
				}
			}

			// The threshold is scaled by the 3 channels, so 0.05 keeps only probes whose sum
			// exceeds 0.15.
			if (shade>CleanupTreshold * 3)
			{
				WeldedProbes.Add(pro[j] - transform.position);
			}
		}

		Probes = gameObject.GetComponent<LightProbeGroup>();
		Probes.probePositions = WeldedProbes.ToArray();

		_ProbesCount = WeldedProbes.Count;
	}

	/// <summary>
	/// Generate probes outdoor. Generation points on a regular grid.
	/// </summary>
	void GenerateOutdoor()
    {
		boxCollider = GetComponent<BoxCollider>();

		// Min of both faces still holds for a negative size. The grid is local to the group, as the
		// box's center is.
		minX = Mathf.Min(boxCollider.center.x + boxCollider.size.x / 2, boxCollider.center.x - boxCollider.size.x / 2);
		minZ = Mathf.Min(boxCollider.center.z + boxCollider.size.z / 2, boxCollider.center.z - boxCollider.size.z / 2);

		// The cell count is floor(size / threshold), at least 1. A size of 20 with 8 gives 2 cells of
		// 10 each; a size of 5 gives 1 cell of 5.
		int cellsX = Mathf.Max(1, (int)(boxCollider.size.x / EdgeSplitThreshold));
		int cellsZ = Mathf.Max(1, (int)(boxCollider.size.z / EdgeSplitThreshold));

		for (int i=0;i<Layers.Count;i++)
		{
			GenerateProbesArray(Layers[i], cellsX, cellsZ, boxCollider.size.x / cellsX, boxCollider.size.z / cellsZ);
		}

		Probes = gameObject.GetComponent<LightProbeGroup>();
		Probes.probePositions = WeldedProbes.ToArray();
		_ProbesCount = WeldedProbes.Count;
	}

	void GenerateProbesArray(float yLevel, int ix, int iz, float distancex, float distancez)
	{
		// Inclusive bounds put points on both faces, giving (ix+1)*(iz+1) per layer.
		for (int ii = 0; ii <= ix; ii++)
		{
			for (int i = 0; i <= iz; i++)
			{
				WeldedProbes.Add(new Vector3(minX + ii * distancex, yLevel, minZ + i * distancez));
			}
		}
	}
    /// <summary>
    /// Generates the probes
    /// </summary>
    public void Generate()
    {
        // Generator assigns Probes, so it must run before probePositions is written.
        Generator();

        _ProbesCount = WeldedProbes.Count;    //count the points generated
        Probes.probePositions = WeldedProbes.ToArray();   //an array of points will be saved as points for this component

    }

	/// <summary>
	/// Generates the probes with carving of the obstacles switched off.
	/// </summary>
    IEnumerator GenerateIE()
    {
		//find all NavMeshObstacles with active carving option
		List<NavMeshObstacle> Obstacles = new List<NavMeshObstacle>();
		Obstacles.AddRange(FindObjectsOfType<NavMeshObstacle>());
		// Only obstacles that were carving are switched, so only those get carving back.
		Obstacles.RemoveAll(query => !query.carving);
		print(Obstacles.Count);

		//deactivate carving
		foreach (NavMeshObstacle o in Obstacles)
		{
			o.carving = false;
		}

		print(Obstacles.Count);

		// Waits one frame so the navmesh rebuilds without carving before it is triangulated.
		yield return null;

		Generator();

		_ProbesCount = WeldedProbes.Count; //count the points generated
        Probes.probePositions = WeldedProbes.ToArray();   //an array of points will be saved as points for this component
		print(Obstacles.Count);

		//activate carving
		foreach (NavMeshObstacle o in Obstacles)
		{
			o.carving = true;
		}
    }

	void Generator()
    {
		// Keeps results of a previous run out of this one.
		ClearTemporaryArrays();

		if (GeneratorType == _GenerationType.Outdoor)
		{
			GenerateOutdoor();
		}
		else
		{
			GetInitialData();
			FillVertexArray();
			FillTrianglesArray();
			FillEdgesArray();
			// Must precede RemoveDuplicates, so that (a,b) and (b,a) become equal.
			SortEdges();
			Utils.RemoveDuplicates(ref Edges);
			// Lengths are computed after deduplication so EdgesLength stays aligned with Edges.
			CalculateEdgesLength();
			CalculatePolygonArea();
			AddCornerProbes();
			AddLongEdgeProbes();
			AddBigPolygonProbes();
			// Welding treats identical positions as no conflict, so duplicates are removed first.
			Utils.RemoveDuplicates(ref Probe);

			// Pass 1 keeps only isolated probes. Pass 2 then re-adds one probe per cluster.
			WeldingPass1();
			WeldingPass2();
			Utils.RemoveDuplicates(ref WeldedProbes);
		}
	}

	/// <summary>
	/// Clears the temporary lists of data
	/// </summary>
	void ClearTemporaryArrays()
	{
		if (Vertices != null)
		{
			Vertices.Clear();
		}
		if (Indexes != null)
		{
			Indexes.Clear();
		}
		if (Edges != null)
		{
			Edges.Clear();
		}
		if (EdgesLength != null)
		{
			EdgesLength.Clear();
		}
		if (PolygonSize != null)
		{
			PolygonSize.Clear();
		}
		if (Probe != null)
		{
			Probe.Clear();
		}
		if (WeldedProbes != null)
		{
			WeldedProbes.Clear();
		}
	}


	/// <summary>
	/// Gets the components need to access and process the game data
	/// </summary>
	void GetInitialData()
	{
		//NavMeshTriangulation will be used as input data and calculated when needed
		Tris = NavMesh.CalculateTriangulation();

		Probes = gameObject.GetComponent<LightProbeGroup>();
	}

	/// <summary>
	/// Fills the vertex array.
	/// </summary>
	void FillVertexArray()
	{
		foreach (Vector3 v in Tris.vertices)
		{
			Vertices.Add(v);
		}
	}

	/// <summary>
	/// Fills the polygon's index array.
	/// </summary>
	void FillTrianglesArray()
	{
		for (int i = 0; i < Tris.indices.Length; i++)
		{
			// With the loop's own increment, i advances 3 per triangle.
			int x = i; i++;
			int y = i; i++;
			int z = i;
			Indexes.Add(new Vector3(Tris.indices[x], Tris.indices[y], Tris.indices[z]));
		}
	}

	

	/// <summary>
	/// Fills the edges array, in a certain way it unfolds the indexes array into size of a Vector2.
	/// </summary>
	void FillEdgesArray()
	{
		foreach (Vector3 p in Indexes)
		{
			Vector2 p01 = new Vector2(p.x, p.y);
			Vector2 p12 = new Vector2(p.y, p.z);
			Vector2 p02 = new Vector2(p.x, p.z);

			Edges.Add(p01);
			Edges.Add(p12);
			Edges.Add(p02);
		}
	}


	/// <summary>
	/// Sorts the edges.
	/// </summary>
	void SortEdges()
	{
		for (int i = 0; i < Edges.Count; i++)
		{
			Edges[i] = new Vector2(Mathf.Min(Edges[i].x, Edges[i].y), Mathf.Max(Edges[i].x, Edges[i].y));
		}
	}


	/// <summary>
	/// Calculates the edges length.
	/// </summary>
	void CalculateEdgesLength()
	{
		foreach (Vector2 edge in Edges)
		{
			Vector3 Pxyz = Vertices[(int)edge.x];
			Vector3 Pxyz1 = Vertices[(int)edge.y];
			EdgesLength.Add(Vector3.Distance(Pxyz, Pxyz1));
		}

	}

	/// <summary>
	/// Calculates the polygon area.
	/// </summary>
	void CalculatePolygonArea()
	{
		foreach (Vector3 pol in Indexes)
		{
			Vector3 Pxyz = Vertices[(int)pol.x];
			Vector3 Pxyz1 = Vertices[(int)pol.y];
			Vector3 Pxyz2 = Vertices[(int)pol.z];

			// Half the cross product's magnitude is the triangle's area. Legs 2 and 4 at a right
			// angle give 8, so the area is 4.
			Vector3 v = Vector3.Cross((Pxyz - Pxyz1), (Pxyz - Pxyz2));

			PolygonSize.Add(v.magnitude * 0.5f);
		}
	}

	/// <summary>
	/// Addes Probes of Light to polygon corners.
	/// </summary>
	void AddCornerProbes()
	{
		

		if (Corners)
		{
			foreach (Vector3 p in Vertices)
			{
				for (int i=0;i<Layers.Count;i++)
				{
					// Probe positions are local to the group, so only the object's position is
					// subtracted.
					Probe.Add(p - transform.position + new Vector3(0, Layers[i], 0));
				}
			}
		}
	}

	/// <summary>
	/// Adds probes to the longest edges of navmesh's polygons
	/// </summary>
	void AddLongEdgeProbes()
	{
		if (LongEdges)
		{
			for (int i = 0; i < EdgesLength.Count; i++)
			{
				// A length of 20 with a threshold of 8 gives times 2, which adds one point at the
				// middle.
				int times = (int)(EdgesLength[i] / EdgeSplitThreshold);
				if (times >= 2)
				{
					for (int ii = 1; ii <= times - 1; ii++)
					{
						Vector3 edgeStart = Vertices[(int)Edges[i].x];
						Vector3 edgeEnd = Vertices[(int)Edges[i].y];

						// Each axis runs from the edge's first end to its other end, so the points lie on
						// the edge whichever way it slopes.
						float posx = edgeStart.x + (edgeEnd.x - edgeStart.x) / times * ii;
						float posy = edgeStart.y + (edgeEnd.y - edgeStart.y) / times * ii;
						float posz = edgeStart.z + (edgeEnd.z - edgeStart.z) / times * ii;

						Vector3 P = new Vector3(posx, posy, posz);

						for (int j = 0; j < Layers.Count; j++)
						{
							Probe.Add(P-transform.position+ new Vector3(0, Layers[j], 0));
						}
					}
				}
			}
		}
	}



	/// <summary>
	/// Removes excess probes.
	/// </summary>
	void WeldingPass1()
	{


		for (int i = 0; i < Probe.Count; i++)
		{
			bool weld = true;
			for (int j = 0; j < Probe.Count; j++)
			{
				// Identical positions are exempt, so a probe never blocks itself.
				weld &= (Vector3.Distance(Probe[i], Probe[j]) >= WeldingDistance) || (Probe[i] == Probe[j] );
			}
			if (weld)
			{
				WeldedProbes.Add(Probe[i]);
			}
		}

	}

	void WeldingPass2()
	{
		// WeldedProbes grows inside this loop, so each probe added here blocks later close ones.
		// The first in list order survives.
		for (int i = 0; i < Probe.Count; i++)
		{
			bool weld = true;
			for (int j = 0; j < WeldedProbes.Count; j++)
			{
				weld &= (Vector3.Distance(Probe[i], WeldedProbes[j]) >= WeldingDistance) || (Probe[i] == WeldedProbes[j] );
			}
			if (weld && !(WeldedProbes.Contains(Probe[i])))
			{
				WeldedProbes.Add(Probe[i]);
			}
		}
	}


	/// <summary>
	/// Removes the probes inside a TriggerCollider-ed GameObject
	/// </summary>
	void Cleanup()
	{
		List<Vector3> newProbeList = new List<Vector3>();
		foreach (Vector3 WeldedProbe in WeldedProbes)
		{
			// Drops every probe whose sphere touches any collider.
			Collider[] hitColliders = Physics.OverlapSphere(WeldedProbe, CleanupTreshold);
			if (hitColliders.Length == 0)
			{
				newProbeList.Add(WeldedProbe);
			}
		}
		WeldedProbes = newProbeList;
	}

	/// <summary>
	/// Adds a probes inside navmesh's big polygons
	/// </summary>
	void AddBigPolygonProbes()
	{
		if (BigPolygons)
		{
			for (int i = 0; i < Indexes.Count; i++)
			{
				if (PolygonSize[i] > PolysSplitTreshold)
				{

					Vector3 a = Vertices[(int)Indexes[i].x];
					Vector3 b = Vertices[(int)Indexes[i].y];
					Vector3 c = Vertices[(int)Indexes[i].z];

					//find bisectrix
					Vector3 dab = (Vector3.Normalize(b - a));
					Vector3 dac = (Vector3.Normalize(c - a));
					Vector3 dbc = (Vector3.Normalize(c - b));

					// The sum of two unit vectors bisects their angle. Two bisectors meet at the
					// incentre, which lies inside the triangle.
					Vector3 bisectorA = dab + dac;  //bisectrix for point a
					Vector3 bisectorB = (Vector3.Normalize(a - b)) + dbc;  //bisectrix for point b

					Vector3 intersectionPoint = LineLineIntersection(a, bisectorA, b, bisectorB);

					for (int j = 0; j < Layers.Count; j++)
					{
						Probe.Add(intersectionPoint - transform.position + new Vector3(0, Layers[j], 0));
					}
				}

			}
		}
	}




	/// <summary>
	/// Calculate intersection point between 2 linear functions
	/// </summary>
	protected Vector3 LineLineIntersection(Vector3 originD, Vector3 directionD, Vector3 originE, Vector3 directionE)
	{
		//compute intersection point between 2 linear functions, intersections are NOT tested
		directionD.Normalize();
		// Vector3 is a value type, so the caller's directions are not changed.
		directionE.Normalize();

		Vector3 normal = Vector3.Cross(directionD, directionE);
		Vector3 w = originD - originE;
		// Dividing by the largest component of the normal avoids dividing by a tiny value.
		float ax = Mathf.Abs(normal.x);
		float ay = Mathf.Abs(normal.y);
		float az = Mathf.Abs(normal.z);
		float ss;
		if (az > ax && az > ay)
		{

			ss = (w.x * directionE.y - w.y * directionE.x) / normal.z;
		}
		else if (ax > ay)
		{
			ss = (w.y * directionE.z - w.z * directionE.y) / normal.x;
		}
		else
		{
			ss = (w.z * directionE.x - w.x * directionE.z) / normal.y;
		}
		return originD - ss * directionD;
	}





}
