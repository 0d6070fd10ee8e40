/*
 * Checks the static mesh, sphere-geometry, list-search, timing, grouping and export helpers on
 * small inputs whose results can be worked out by hand. Cube builds a GameObject with a generated
 * cube mesh and a material named "Stone". AssertClose compares vectors to within 1e-3, and
 * AssertTrianglesInRange checks that an index buffer holds whole triangles that point at existing
 * vertices. Many expected values below are derived from vertex and index counts: a grid of a by b
 * quads has (a + 1)(b + 1) vertices and 6ab indices.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("World")]
public class HelpersTests
{
	public HelpersTests(WorldFixture world) { }

	static GameObject Cube(Vector3 position, float size = 2f)
	{
		GameObject g = new GameObject("Cube");
		g.AddComponent<MeshFilter>().sharedMesh = Helpers.GetCubeMesh(size);
		// The material is named "Stone" so that the OBJ export test can look for a matching usemtl
		// line.
		g.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { name = "Stone" };
		g.transform.position = position;
		return g;
	}

	static void AssertClose(Vector3 expected, Vector3 actual)
	{
		Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + ", got " + actual);
	}

	static void AssertTrianglesInRange(Mesh m)
	{
		// A length that is not a multiple of three would leave a partial triangle.
		Assert.Equal(0, m.triangles.Length % 3);
		Assert.All(m.triangles, i => Assert.InRange(i, 0, m.vertexCount - 1));
	}

	[Fact]
	public void BuildsCylinderCubeAndPlaneMeshes()
	{
		// 8 around by 2 along gives 8 × 3 = 24 vertices and 8 × 2 quads × 6 = 96 indices, and
		// radius 1 with height 3 gives 2 × 3 × 2 bounds.
		Mesh cylinder = Helpers.GetCylinderMesh(8, 2, 1f, 3f);
		Assert.Equal(24, cylinder.vertexCount);
		Assert.Equal(96, cylinder.triangles.Length);
		AssertTrianglesInRange(cylinder);
		AssertClose(new Vector3(2f, 3f, 2f), cylinder.bounds.size);
		Vector3[] v = cylinder.vertices, n = cylinder.normals;
		// Each normal must point outward from the Y axis, and with radius 1 the horizontal
		// position is already close to unit length.
		for (int i = 0; i < v.Length; i++) Assert.True(Vector3.Dot(n[i], new Vector3(v[i].x, 0f, v[i].z)) > 0.9f);
		// Even one side and zero segments give a mesh that is not empty: its vertex count halved
		// by integer division must be 3.
		Assert.Equal(3, Helpers.GetCylinderMesh(1, 0, 1f, 1f).vertexCount / 2);

		Mesh cube = Helpers.GetCubeMesh(2f);
		// The eight corners are shared by the 12 triangles, so each normal points out along its
		// corner's direction from the centre instead of along a face.
		Assert.Equal(8, cube.vertexCount);
		Assert.Equal(36, cube.triangles.Length);
		AssertTrianglesInRange(cube);
		AssertClose(Vector3.one * 2f, cube.bounds.size);
		v = cube.vertices; n = cube.normals;
		for (int i = 0; i < v.Length; i++) Assert.True(Vector3.Dot(v[i].normalized, n[i]) > 0.9f);
		// The flag moves the cube so that a corner sits at the origin, which puts the centre at
		// (1, 1, 1) for size 2.
		AssertClose(Vector3.one, Helpers.GetCubeMesh(2f, true).bounds.center);

		// 2 by 1 quads give 3 × 2 = 6 vertices and 2 × 6 = 12 indices over a 4 × 2 area in the XZ
		// plane.
		Mesh plane = Helpers.InstantiatePlaneMesh(4f, 2f, 2, 1);
		Assert.Equal(6, plane.vertexCount);
		Assert.Equal(12, plane.triangles.Length);
		AssertTrianglesInRange(plane);
		Assert.All(plane.normals, d => AssertClose(Vector3.up, d));
		AssertClose(new Vector3(4f, 0f, 2f), plane.bounds.size);
		// The flag starts the plane at z 0 but keeps it centred on x, so the centre moves to z 1.
		AssertClose(new Vector3(0f, 0f, 1f), Helpers.InstantiatePlaneMesh(4f, 2f, 2, 1, true).bounds.center);
		Assert.Equal(new Vector2(2f, 1f), Helpers.InstantiatePlaneMesh(1f, 1f, 1, 1, false, new Vector4(2f, 1f, 0f, 0f)).uv[3]);
	}

	[Fact]
	public void EditsMeshes()
	{
		GameObject g = Cube(new Vector3(1f, 2f, 3f));
		AssertClose(new Vector3(1f, 2f, 3f), Helpers.SetPivotAtCenter(g.transform));
		AssertClose(new Vector3(1f, 2f, 3f), g.GetComponent<MeshFilter>().sharedMesh.bounds.center);
		GameObject h = Cube(Vector3.zero);
		// With offset 0, the mesh's lowest point ends up exactly at the pivot height.
		Helpers.SetPivotAtBottomCenter(h.transform, 0f);
		Mesh m = h.GetComponent<MeshFilter>().sharedMesh;
		Assert.Equal(0f, m.bounds.min.y, 4);

		// Each step is checked on bounds size: fitting to 1 shrinks 2 to 1 on every axis, scaling
		// by (2, 1, 3) multiplies each axis, and a 90° turn about Y swaps x and z.
		Helpers.FitObjectMesh(h, 1f);
		AssertClose(Vector3.one, m.bounds.size);
		Helpers.ScaleObjectMesh(h, new Vector3(2f, 1f, 3f));
		AssertClose(new Vector3(2f, 1f, 3f), m.bounds.size);
		Helpers.RotateMesh(m, Quaternion.Euler(0f, 90f, 0f));
		AssertClose(new Vector3(3f, 1f, 2f), m.bounds.size);
		Vector3 centre = Helpers.GetCenterOfMeshVertices(m.vertices);
		// CenterMesh returns the old vertex centre and moves the vertices so that their centre
		// becomes the origin.
		AssertClose(centre, Helpers.CenterMesh(m));
		AssertClose(Vector3.zero, Helpers.GetCenterOfMeshVertices(m.vertices));
		// Each vertex is pushed out to exactly radius 3 around the given centre.
		Helpers.SpherifyMesh(m, 3f, Vector3.zero);
		Assert.All(m.vertices, p => Assert.Equal(3f, p.magnitude, 3));

		Mesh plane = Helpers.InstantiatePlaneMesh(2f, 2f, 1, 1);
		int[] triangles = plane.triangles;
		// Normals flip and the winding reverses, so the old first index of a triangle now sits
		// second.
		Helpers.ReverseNormals(plane);
		Assert.All(plane.normals, d => AssertClose(Vector3.down, d));
		Assert.Equal(triangles[0], plane.triangles[1]);
		// Recomputing normals from the reversed winding still gives down, which shows that the
		// triangles flipped and not only the stored normals.
		plane.RecalculateNormals();
		Assert.All(plane.normals, d => AssertClose(Vector3.down, d));
		Helpers.RecalculateMeshProperties(plane, true, true);
		// On a flat plane the tangent runs along +X, and its w sign is ±1.
		Assert.All(plane.tangents, t => { AssertClose(Vector3.right, new Vector3(t.x, t.y, t.z)); Assert.Equal(1f, Mathf.Abs(t.w)); });
		Object.DestroyImmediate(g);
		Object.DestroyImmediate(h);
	}

	[Fact]
	public void CombinesAndBatchesObjects()
	{
		Material material = new Material(Shader.Find("Diffuse"));
		List<Transform> parts = new[] { 0f, 4f, 8f }.Select(x => Cube(new Vector3(x, 0f, 0f)).transform).ToList();
		Transform first = parts[0], second = parts[1];
		// The three cubes merge into the first, and the other two are destroyed; Unity's
		// overloaded == makes a destroyed object compare equal to null.
		Helpers.CombineChildren(parts, material, true, true);
		Assert.True(second == null);
		Mesh combined = first.GetComponent<MeshFilter>().sharedMesh;
		// Three cubes of 8 vertices give 24, the pivot moves to the middle of x 0 to 8, and the
		// bounds run from −1 to 9 across, so 10 wide.
		Assert.Equal(24, combined.vertexCount);
		AssertClose(new Vector3(4f, 0f, 0f), first.position);
		AssertClose(new Vector3(10f, 2f, 2f), first.renderer.bounds.size);
		Assert.Equal(material, first.renderer.sharedMaterial);
		Object.DestroyImmediate(first.gameObject);

		Transform parent = new GameObject("Batches").transform;
		List<Transform> cubes = Enumerable.Range(0, 5).Select(i => Cube(new Vector3(i * 3f, 0f, 0f)).transform).ToList();
		// With a limit of 16 vertices, five 8-vertex cubes fill batches of two, two and one, and
		// each batch sits one level below the given parent.
		List<Transform> batches = Helpers.BatchObjectParts("Batch", cubes, parent, material, 16);
		Assert.Equal(new[] { 16, 16, 8 }, batches.Select(b => b.GetComponent<MeshFilter>().sharedMesh.vertexCount));
		Assert.All(batches, b => Assert.Equal(parent, b.parent.parent));
		Assert.Empty(Helpers.BatchObjectParts("Batch", new List<Transform> { batches[2] }, parent, material));

		List<Transform> scattered = new[] { 100f, 101f, 101.5f, 130f }.Select(x => Cube(new Vector3(x, 0f, 0f)).transform).ToList();
		// Only two cubes, 16 vertices, end up in the single group, and the list passed in is
		// edited in place, going down from four entries to two.
		List<Transform> grouped = Helpers.BatchObjectsGrouped("Group", scattered, parent, material, 2f);
		Assert.Single(grouped);
		Assert.Equal(16, grouped[0].GetComponent<MeshFilter>().sharedMesh.vertexCount);
		Assert.Equal(2, scattered.Count);
		// The second object's group takes the first, so the list shifts under the loop; the fourth
		// still groups its two neighbours.
		List<Transform> shifted = new[] { 200f, 201.5f, 203f, 250f, 248.5f, 251.5f }.Select(x => Cube(new Vector3(x, 0f, 0f)).transform).ToList();
		Assert.Equal(2, Helpers.BatchObjectsGrouped("Group", shifted, parent, material, 2f).Count);
		Assert.Equal(2, shifted.Count);
		Object.DestroyImmediate(parent.gameObject);
		scattered.Concat(shifted).ToList().ForEach(t => Object.DestroyImmediate(t.gameObject));
	}

	[Fact]
	public void ExportsMeshesAsObjFiles()
	{
		GameObject g = Cube(Vector3.zero);
		MeshFilter mf = g.GetComponent<MeshFilter>();
		string path = Path.Combine(Path.GetTempPath(), "cube.obj");
		// A locale with a decimal comma must not reach the file.
		CultureInfo culture = CultureInfo.CurrentCulture;
		// A writable culture with a comma decimal separator is made current for the export only.
		CultureInfo.CurrentCulture = new CultureInfo("") { NumberFormat = { NumberDecimalSeparator = "," } };
		Helpers.MeshToFile(mf, path, "Cube");
		CultureInfo.CurrentCulture = culture;
		string[] lines = File.ReadAllLines(path);
		Assert.Equal("g Cube", lines[0]);
		Assert.Equal(8, lines.Count(l => l.StartsWith("v ")));
		Assert.Equal(8, lines.Count(l => l.StartsWith("vn ")));
		Assert.Equal(8, lines.Count(l => l.StartsWith("vt ")));
		Assert.Contains("usemtl Stone", lines);
		Vector3 v = mf.sharedMesh.vertices[1];
		// The line after the group line holds vertex 0, so this line is vertex 1, with its x
		// negated.
		Assert.Equal(string.Format("v {0} {1} {2}", -v.x, v.y, v.z), lines[2]);
		Vector3 n = mf.sharedMesh.normals[1];
		Assert.Equal(string.Format(CultureInfo.InvariantCulture, "vn {0} {1} {2}", -n.x, n.y, n.z), lines[11]);
		int[] t = mf.sharedMesh.triangles;
		// OBJ indices start at 1, one index serves v, vt and vn alike, and the triangle's order is
		// reversed to match the negated x.
		Assert.Equal(string.Format("f {0}/{0}/{0} {1}/{1}/{1} {2}/{2}/{2}", t[2] + 1, t[1] + 1, t[0] + 1), lines.First(l => l.StartsWith("f ")));
		// 36 indices make 12 faces.
		Assert.Equal(12, lines.Count(l => l.StartsWith("f ")));
		Object.DestroyImmediate(g);
	}

	[Fact]
	public void SphereAndVectorMaths()
	{
		GameObject g = new GameObject("OnTerrain");
		Vector3 p = new Vector3(3f, 4f, 5f);
		// The object is placed at worldRadius + 2 along p's direction with its up along p, so the
		// planet's centre is the origin.
		TerrainHit.SetTransformOnTerrain(g.transform, p, 2f);
		Assert.Equal(Settings.worldRadius + 2f, g.transform.position.magnitude, 2);
		AssertClose(p.normalized, g.transform.up);
		Object.DestroyImmediate(g);

		// The result is the angle in degrees times the radius: right and up are 90° apart, and
		// radius 2 gives 180.
		Assert.Equal(90f * 2f, Helpers.GetSphericalDistance(2f, Vector3.right, Vector3.up), 3);
		Vector3 c = Helpers.SphericalToCartesian(2f, new Vector2(1f, 2.5f));
		Vector2 s = Helpers.CartesianToSpherical(c);
		Assert.Equal(1f, s.x, 4);
		Assert.Equal(2.5f, s.y, 4);
		// 4/3 × π for radius 1.
		Assert.Equal(4.18879f, Helpers.GetSphereVolume(1f), 4);
		// 60 rpm is one turn a second, and a circumference of 2π × 0.5 gives π metres per second.
		Assert.Equal(Mathf.PI, Helpers.RpmToMs(60f, 0.5f), 4);
		Assert.Equal(60f, Helpers.MsToRpm(Mathf.PI, 0.5f), 3);
		Assert.Equal(0.875f, Helpers.Interpolation(0.5f, -1f, 2), 4);
		// The angle is measured from +Y toward +X on a 0 to 360 scale, so (1, 0) gives 90 and (−1,
		// 0) gives 270 rather than −90.
		Assert.Equal(90f, Helpers.AngleBetweenTwoPoints(new Vector2(1f, 0f)), 3);
		Assert.Equal(270f, Helpers.AngleBetweenTwoPoints(new Vector2(-1f, 0f)), 3);
		AssertClose(new Vector3(0f, 0f, 1f), Helpers.RotateSphericalPositionAroundXAxis(new Vector3(5f, 1f, 0f), Mathf.PI / 2f));
		Vector3[] corners = Helpers.GetBoundsCorners(new Bounds(Vector3.zero, new Vector3(2f, 4f, 6f)));
		// Index 1 is a bottom corner (y −2) and index 7 is the maximum corner, and the first four
		// corners are the bottom ones.
		AssertClose(new Vector3(-1f, -2f, 3f), corners[1]);
		AssertClose(new Vector3(1f, 2f, 3f), corners[7]);
		Assert.Equal(corners.Take(4), Helpers.GetBoundsBottomCorners(new Bounds(Vector3.zero, new Vector3(2f, 4f, 6f))));
		AssertClose(new Vector3(1f, 2f, 3f), Helpers.SlowlySetDiagonally(Vector3.zero, new Vector3(2f, 4f, 6f), 3f));
		// 7.3 rounded down to a multiple of 2 is 6.
		Assert.Equal(6f, Helpers.FracInverted(7.3f, 2f), 4);
	}

	[Fact]
	public void FindsNearestFarthestSortsAndDuplicates()
	{
		List<Vector3> points = new List<Vector3> { new Vector3(5f, 0f, 0f), new Vector3(1f, 0f, 0f), new Vector3(3f, 0f, 0f), new Vector3(1f, 0f, 0f) };
		// The points sit at 5, 1, 3 and 1; the tie between indices 1 and 3 keeps list order, so
		// index 1 comes first.
		Assert.Equal(new[] { 1, 3, 2, 0 }, Helpers.GetPositionsNumbersSortedByDistance(points, Vector3.zero));
		Assert.Equal(new[] { 1, 3, 2, 0 }, Helpers.GetPositionsNumbersSortedBySphericalDistance(1f, points.Select(v => v + Vector3.up).ToList(), Vector3.up * 100f));
		// The two points at 1 tie, and the earlier index is returned.
		Assert.Equal(1, Helpers.FindNearestPositionFromList(points, Vector3.zero));
		Assert.Equal(0, Helpers.FindFarthestPositionFromList(points, Vector3.zero));
		Assert.Equal(2, Helpers.PositionNearPosition(points, new Vector3(3.5f, 0f, 0f), 1f));
		// −1 means that no point lies within the radius.
		Assert.Equal(-1, Helpers.PositionNearPosition(points, new Vector3(10f, 0f, 0f), 1f));
		Assert.Equal(new[] { new Vector3(1f, 0f, 0f) }, Helpers.FindListDuplicatesValues(points.Concat(points.Take(2)).ToList()).Where(v => v.x == 1f));
		Assert.Equal(3, Helpers.FindListDuplicates(points.Concat(points.Take(2)).ToList()).Count);
		Assert.Equal(new List<int> { 1, 1 }, Helpers.FindAllIndex(points, v => v.x == 1f));

		List<Transform> objects = points.Select(v => new GameObject("P") { }.transform).ToList();
		for (int i = 0; i < objects.Count; i++) objects[i].position = points[i];
		Object.DestroyImmediate(objects[1].gameObject);
		// The destroyed entry compares equal to null and is skipped, so its twin at index 3 is the
		// nearest.
		Assert.Equal(3, Helpers.FindNearestObjectFromList(objects, Vector3.zero));
		Assert.Equal(0, Helpers.ObjectExistsNearPosition(objects.Where(o => o != null).ToList(), new Vector3(5f, 0f, 0.5f), 1f));
		objects.Where(o => o != null).ToList().ForEach(o => Object.DestroyImmediate(o.gameObject));
	}

	[Fact]
	public void FormatsTimeRunsTimersAndDetectsChanges()
	{
		// Minutes and seconds with the seconds padded to two digits; the fraction is dropped, so
		// 75.4 gives 1:15.
		Assert.Equal("1:15", Helpers.GetSecondsFormattedString(75.4f));
		Assert.Equal("0:05", Helpers.GetSecondsFormattedString(5f));
		// A third field, two digits of hundredths, is added: 75.437 gives 1:15:43.
		Assert.Equal("1:15:43", Helpers.GetMillisecondsFormattedString(75.437f));

		float timer = 0f;
		// After a 0.3 s step, the first call stays under 0.5 and the second passes it, and the
		// timer is then back at zero.
		Host.Step(0.3f);
		Assert.False(Helpers.TimerUpdated(ref timer, 0.5f));
		Assert.True(Helpers.TimerUpdated(ref timer, 0.5f));
		Assert.Equal(0f, timer);

		bool last = false;
		Assert.False(Helpers.LastNotEqualCurrent(ref last, false));
		// It returns true only when the value changes, and it stores the new value through ref.
		Assert.True(Helpers.LastNotEqualCurrent(ref last, true));
		Assert.True(last);

		Transform a = new GameObject("A").transform, b = new GameObject("B").transform;
		b.position = new Vector3(0f, 0f, 1f);
		float nearTime = 0f;
		bool lastNear = false;
		// Only the change to near is reported: the first call returns true, and a repeat with the
		// same distance returns false.
		Assert.True(Helpers.IsTransformBecomedNearTransform(a, b, 4f, ref nearTime, 0.1f, ref lastNear, false));
		Assert.False(Helpers.IsTransformBecomedNearTransform(a, b, 4f, ref nearTime, 0.1f, ref lastNear, false));
		Object.DestroyImmediate(a.gameObject);
		Object.DestroyImmediate(b.gameObject);

		List<int> numbers = Helpers.GenerateRandomNumbersList(10);
		// Values may not repeat and must all lie between 0 and 9.
		Assert.Equal(numbers.Count, numbers.Distinct().Count());
		Assert.All(numbers, n => Assert.InRange(n, 0, 9));
	}

	[Fact]
	public void FindsMaterialsByShaderAndLayerMasks()
	{
		GameObject g = Cube(Vector3.zero);
		// No other material uses this shader, so the search must return exactly this one.
		g.renderer.sharedMaterial.shader = Shader.Find("Helpers/Test");
		Assert.Equal(new[] { g.renderer.sharedMaterial }, Helpers.GetMaterialsWithCertainShaders(new List<Shader> { Shader.Find("Helpers/Test") }));
		// Water is Unity's built-in layer 4, so its mask is bit 4.
		Assert.Equal(1 << 4, Helpers.GetLayerCullingMask("Water"));
		Assert.Equal(new Color(1f, 0f, 0f, 0.5f), Helpers.ChangeColorAlpha(new Color(1f, 0f, 0f, 1f), 0.5f));
		Object.DestroyImmediate(g);
	}
}
