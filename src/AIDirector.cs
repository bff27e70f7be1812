/*
 * Builds a random difficulty curve and uses it to rate and thin out the scene's SpawnPoint
 * objects. When both are chosen, Awake runs GenerateCurve before GenerateLevel, because
 * GenerateLevel reads HardnessOverDistance. GenerateLevel collects the points and sets each one's
 * Hardness from the curve. It then shuffles the points, removes those crowded by neighbours within
 * searchRadius, and gives each survivor a spawnlimit scaled from its Hardness.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIDirector : MonoBehaviour
{
	public enum GenerationType
	{
		GenerateCurve,
		GenerateLevel,
		GenerateBoth
	}
	public GenerationType Generate = GenerationType.GenerateBoth;
	[Tooltip ("Bigger raduis cause zombie grouping")]
	public float searchRadius = 10;
	[Tooltip ("Increase group size")]
	public int maxNeighbors = 4;
	public AnimationCurve HardnessOverDistance;
	public List<SpawnPoint> Points = new List<SpawnPoint> ();

	NavMeshHit starthit;
	NavMeshHit pointhit;

	public void GenerateCurve ()
	{
		// There are eleven keys at 0.1 steps from 0 to 1. The ends are pinned at 0.3 and 1, and
		// the middle values are randomized upward; for example, the 0.5 key lands between 0.6 and
		// 1.0.
		Keyframe[] keys = new Keyframe[] {new   Keyframe (0, 0.3f), new   Keyframe (0.1f, Random.Range(-0.1f,0.5f)+0.3f), new   Keyframe (0.2f, Random.Range(-0f,0.3f)+0.3f), new   Keyframe (0.3f, Random.Range(-0f,0.4f)+0.4f), new   Keyframe (0.4f, Random.Range(-0f,0.4f)+0.6f), new   Keyframe (0.5f, Random.Range(-0f,0.4f)+0.6f), new   Keyframe (0.6f, Random.Range(-0f,0.3f)+0.5f), new   Keyframe (0.7f, Random.Range(-0f,0.1f)+0.5f), new   Keyframe (0.8f, Random.Range(-0.3f,0.3f)+0.7f), new   Keyframe (0.9f, Random.Range(-0f,0.1f)+0.7f), new   Keyframe (1, 1)};
		HardnessOverDistance = new AnimationCurve (keys);
	}

	public void GenerateLevel (bool destroy = false)
	{
		Points.Clear ();
		Points.AddRange (GameObject.FindObjectsOfType<SpawnPoint> ());

		var startPoint = GameObject.FindGameObjectWithTag ("StartPoint");
		NavMesh.SamplePosition (startPoint.transform.position, out starthit, 10, -1);

		for (int i=0; i<Points.Count; i++) {
			// The clamp keeps Hardness in 0..1 even where the random keys rise above 1.
			Points [i].Hardness = Mathf.Clamp (HardnessOverDistance.Evaluate (Points [i].DistanceFromStart), 0, 1);
			Points [i].MagnitudeFromStart = Mathf.Sqrt ( Utils.NavMeshDistance (starthit.position, Points [i].transform.position));
		}

		// Shuffling randomizes which neighbours survive, since RemoveExtraPoints drops the later
		// entries of each in-range list.
		Utils.Shuffle (ref Points);


		// Points shrinks inside this loop, so entries that shift into an already visited index are
		// skipped.
		for (int i=0; i<Points.Count; i++) {
			RemoveExtraPoints (ref Points, Points [i], destroy);

		}
		for (int i=0; i<Points.Count; i++) {
			// Hardness 0.5 gives (int)3.5 = 3, and any Hardness below 1/7 still gets a limit of 1.
			Points [i].spawnlimit = Mathf.Max ((int)(Points [i].Hardness * 7), 1);
		}
	}

	void Awake ()
	{
		if (Generate == GenerationType.GenerateCurve || Generate == GenerationType.GenerateBoth) {
			GenerateCurve ();
		}
		if (Generate == GenerationType.GenerateLevel || Generate == GenerationType.GenerateBoth) {
			GenerateLevel (true);
		}
	}

	void RemoveExtraPoints (ref List<SpawnPoint> points, SpawnPoint currentpoint, bool destroy = false)
	{

		// Neighbours are the other points strictly inside searchRadius, compared by squared
		// distance.
		var inrange = points.FindAll (query => Vector3.SqrMagnitude (query.transform.position - currentpoint.transform.position) < searchRadius * searchRadius && query != currentpoint);
		// The allowed count is maxNeighbors × Hardness. With 4 and 0.6 that is 2.4, so three or
		// more neighbours trigger removal, and the loop below starts at index 2, keeping two.
		if (inrange.Count > maxNeighbors * (currentpoint.Hardness)) {
			for (int i = (int)(maxNeighbors * currentpoint.Hardness); i < inrange.Count; i++) {
				points.Remove (inrange [i]);
				// With destroy set, a removed point only has its SphereCollider disabled; its
				// GameObject stays.
				if (destroy) {
					(inrange [i].gameObject.GetComponent<SphereCollider> ()).enabled = false;
				}
			}
		}
	}
}
