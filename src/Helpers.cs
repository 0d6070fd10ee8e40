/*
 * Static Unity helpers for procedural meshes, in-place edits of shared meshes, vector and timing
 * maths, distance lookups and static mesh batching. The mesh builders (cylinder, cube, plane) fill
 * vertex, UV and index arrays, assign them to a new Mesh, and then pass it through
 * RecalculateMeshProperties. The editors write straight into a MeshFilter's sharedMesh, so every
 * object using that mesh sees the change. Batching runs BatchObjectsGrouped into BatchObjectParts
 * into CombineChildren: objects are grouped, packed under a vertex limit, merged into the first
 * object of each pack, and the rest are destroyed. The class keeps no state of its own; helpers
 * that act across frames (TimerUpdated, LastNotEqualCurrent, IsTransformBecomedNearTransform) keep
 * their state in ref arguments that the caller must hold between calls.
 */
using System;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Helpers : MonoBehaviour
{
    public enum Orientation
    {
        Horizontal,
        Vertical
    }

    /// <summary>
    /// Interpolation between Linear Function(f(x)=x) and Power Function with power c
    /// </summary>
    public static float Interpolation(float v, float k, int c = 2)
    {
        //Power Function
        float pf = v;
        // The loop multiplies c times starting from v, so pf ends as v to the power c+1. With c=2
        // that is v³.
        for (int i = 0; i < c; i++)
            pf *= v;

        //Interpolation
        float r = v - (v - pf) * k;
        // r equals (1-k)·v + k·pf: k=0 returns v, k=1 returns pf, and a negative k bends the curve
        // above the line. Example: v=0.5, k=1, c=2 gives 0.125. The clamp keeps the result in
        // [0,1], because negative k can overshoot.
        r = Mathf.Clamp01(r);
        return r;
    }

    /// <summary>
    /// Maps a uniform random number through Interpolation with k=-1, which gives 2u-u³ (u=0.5 gives
    /// 0.875). Results therefore gather toward MinMaxK.y. Values of u above about 0.82 would exceed
    /// 1 and are clamped to exactly 1, so MinMaxK.y itself comes up fairly often.
    /// </summary>
    public static float GetRandomKInterpolatedEdged(Vector2 MinMaxK)
    {
        float CenterK = -1.0f;
        float linInterRandom = Interpolation(UnityEngine.Random.value, CenterK, 2);
        float r = MinMaxK.x + (MinMaxK.y - MinMaxK.x) * linInterRandom;
        return r;
    }

    /// <summary>
    /// Builds only the open side wall of a cylinder along +y, from 0 to length, with no end caps.
    /// Each ring has radialSegments vertices and no duplicated seam vertex, and the ring closes by
    /// index wrap-around. Segment counts below 3 radial or 1 height are raised to those minimums.
    /// </summary>
    public static Mesh GetCylinderMesh(int radialSegments, int heightSegments, float radius, float length)
    {
        Mesh mesh = new Mesh();
        mesh.name = "CylinderMesh";

        if (radialSegments < 3)
            radialSegments = 3;

        if (heightSegments < 1)
            heightSegments = 1;

        // Example: radialSegments=8 and heightSegments=2 give 3 rings, 24 vertices, 32 triangles
        // and 96 indices.
        int nVerticesHeight = heightSegments + 1;
        int nTmpVertices = radialSegments * nVerticesHeight;
        int nVertices = nTmpVertices;
        int nTmpFace = radialSegments * heightSegments * 2;
        int nTriangleIndices = nTmpFace * 3;

        Vector3[] vertices = new Vector3[nTmpVertices];
        Vector2[] uvs = new Vector2[nVertices];
        int[] triangleIndices = new int[nTriangleIndices];

        // Generate vertices and uvs
        float heightStep = length / heightSegments;
        float angleStep = (Mathf.PI * 2.0f) / radialSegments;

        float uStep = 1.0f / radialSegments;
        float vStep = 1.0f / heightSegments;

        for (int l = 0; l < nVerticesHeight; ++l)
        {
            for (int n = 0; n < radialSegments; ++n)
            {
                float angle = n * angleStep;
                int vert = l * radialSegments + n;
                vertices[vert] = new Vector3(radius * Mathf.Cos(angle), l * heightStep, radius * Mathf.Sin(angle));
                // u runs from 0 up to 1 at mid-ring and then back down, so the texture is mirrored
                // around the ring rather than split at a seam. Example with radialSegments=4
                // (uStep 0.25): n=0,1,2,3 give u=0, 0.5, 1, 0.5.
                float ringFraction = (float)n / (radialSegments - 1);
                if (ringFraction < 0.5f)
                {
                    uvs[vert] = new Vector2(n * uStep * 2f, l * vStep);
                }
                else
                {
                    uvs[vert] = new Vector2(1f - (n * uStep * 2f - 1f), l * vStep);
                }

                // Triangle indices
                int lastVertices = (l - 1) * radialSegments;
                // Triangles are written only from the second ring on, each linking the current
                // ring to the one below. tId = ((l-1)·radialSegments + n)·6, so each quad owns six
                // consecutive slots, and the last ring fills the array exactly.
                if (l != 0)
                {
                    int tId = lastVertices * 6 + n * 6;
                    if (n < radialSegments - 1)
                    {
                        int lastVert = lastVertices + n;
                        triangleIndices[tId] = vert;
                        triangleIndices[tId + 1] = vert + 1;
                        triangleIndices[tId + 2] = lastVert;

                        triangleIndices[tId + 3] = lastVert;
                        triangleIndices[tId + 4] = vert + 1;
                        triangleIndices[tId + 5] = lastVert + 1;
                    }
                    // The last quad of a ring wraps around. lastVert+1 equals l·radialSegments,
                    // the first vertex of the current ring, and (l-2)·radialSegments+n+1 equals
                    // (l-1)·radialSegments, the first vertex of the previous ring.
                    if (n == radialSegments - 1)
                    {
                        int lastVert = lastVertices + n;
                        triangleIndices[tId] = lastVert + 1;
                        triangleIndices[tId + 1] = (l - 2) * radialSegments + n + 1;
                        triangleIndices[tId + 2] = lastVert;

                        triangleIndices[tId + 3] = lastVert;
                        triangleIndices[tId + 4] = vert;
                        triangleIndices[tId + 5] = lastVert + 1;
                    }
                }
            }
        }

        mesh.MarkDynamic();
        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.triangles = triangleIndices;

        // Normals are recalculated from the shared ring vertices, so the surface shades smoothly
        // all the way around.
        Helpers.RecalculateMeshProperties(mesh, true, false);

        return mesh;
    }

    /// <summary>
    /// Turns p by -Angle.x about X, then by Angle.z about the vertical axis; Angle.y is ignored.
    /// </summary>
    public static Vector3 GetPositionAroundZeroPoint(Vector3 p, Vector3 Angle)
    {
        Vector3 ToReturn = Vector3.zero;

        float ax = -Angle.x;
        float az = Angle.z;

        float cosX = Mathf.Cos(ax);
        float sinX = Mathf.Sin(ax);
        float cosZ = Mathf.Cos(az);
        float sinZ = Mathf.Sin(az);

        ToReturn.x = cosZ * p.x + sinZ * sinX * p.y - sinZ * cosX * p.z;
        ToReturn.y = cosX * p.y + sinX * p.z;
        ToReturn.z = sinZ * p.x + cosZ * -sinX * p.y + cosZ * cosX * p.z;

        return ToReturn;
    }

    public static List<Vector3> FindListDuplicates(List<Vector3> l)
    {
        List<Vector3> ToReturn = l.GroupBy(s => s).SelectMany(grp => grp.Skip(1)).ToList();
        return ToReturn;
    }

    public static List<Vector3> FindListDuplicatesValues(List<Vector3> l)
    {
        List<Vector3> ToReturn = FindListDuplicates(l).Distinct().ToList();
        return ToReturn;
    }

    /// <summary>
    /// Shifts every vertex of the shared mesh by t.position minus the local bounds centre and
    /// returns that shift. All objects sharing the mesh are moved too. The caller can apply the
    /// returned vector to the transform to undo the visual jump.
    /// </summary>
    public static Vector3 SetPivotAtCenter(Transform t)
    {
        MeshFilter mf = t.gameObject.GetComponent<MeshFilter>();

        Mesh m = mf.sharedMesh;
        Bounds b = m.bounds;
        Vector3 ps = t.position - b.center;

        Vector3[] nv = m.vertices;
        for (int i = 0; i < nv.Length; i++)
        {
            nv[i] += ps;
        }

        m.MarkDynamic();
        m.vertices = nv;
        m.RecalculateBounds();
        return ps;
    }

    public static Vector3 SetPivotAtBottomCenter(Transform t, float hOffset)
    {
        MeshFilter mf = t.gameObject.GetComponent<MeshFilter>();

        Mesh m = mf.sharedMesh;
        Bounds b = m.bounds;
        float bhs = b.size.y;
        // hOffset is a fraction of the bounds height above its bottom. 0 puts the reference point
        // at the bottom face and 0.5 at mid-height; x and z always use the bounds centre.
        Vector3 ps = t.position - (new Vector3(b.center.x, b.min.y + bhs * hOffset, b.center.z));

        Vector3[] nv = m.vertices;
        for (int i = 0; i < nv.Length; i++)
        {
            nv[i] += ps;
        }

        m.MarkDynamic();
        m.vertices = nv;
        m.RecalculateBounds();
        return ps;
    }

    /// <summary>
    /// Scales the mesh uniformly so its longest bounds side becomes s. Example: bounds 2×4×1 and
    /// s=2 give a factor of 0.5. The approximate check skips rescaling when the mesh already fits.
    /// </summary>
    public static void FitMesh(Mesh m, float s)
    {
        Vector3 ms = m.bounds.size;
        float lss = Mathf.Max(ms.x, ms.y, ms.z);
        if (!Mathf.Approximately(lss, s))
        {
            float ss = s / lss;
            Helpers.ScaleMesh(m, ss * (new Vector3(1f, 1f, 1f)));
        }
    }

    public static void FitObjectMesh(GameObject g, float LongestSideLength)
    {
        Mesh m = g.GetComponent<MeshFilter>().sharedMesh;
        FitMesh(m, LongestSideLength);
    }

    /// <summary>
    /// Despite the row wording, the result is RowCount³ independent random points, evenly spread in
    /// an origin-centred cube of side ClusterSize. Example: RowCount 3 gives 27 points within
    /// ±ClusterSize/2.
    /// </summary>
    public static List<Vector3> Get3DRowPositions(float ClusterSize, int RowCount)
    {
        List<Vector3> ToReturn = new List<Vector3>();
        float srp = ClusterSize * 0.5f;
        int iCount = RowCount * RowCount * RowCount;
        for (int i = 0; i < iCount; i++)
        {
            ToReturn.Add ((new Vector3 (UnityEngine.Random.Range (-1f, 1f), UnityEngine.Random.Range (-1f, 1f), UnityEngine.Random.Range (-1f, 1f))) * srp);
        }
        return ToReturn;
    }

    public static Vector3 SlowlySet(Vector3 c, Vector3 n, Vector3 step)
    {
        c.x = SlowlySetBase(c.x, n.x, step.x);
        c.y = SlowlySetBase(c.y, n.y, step.y);
        c.z = SlowlySetBase(c.z, n.z, step.z);

        return c;
    }

    /// <summary>
    /// Scales the per-axis step by each axis's share of the largest gap, so all axes arrive
    /// together. Example: a gap of (4,2,0) with step 1 gives steps (1,0.5,0). When c equals n, dmax
    /// is 0 and the step is NaN, but SlowlySetBase then returns each component unchanged.
    /// </summary>
    public static Vector3 SlowlySetDiagonally (Vector3 c, Vector3 n, float step)
    {
        Vector3 d = Helpers.Abs(n - c);
        float dmax = Mathf.Max (Mathf.Max (d.x, d.y), d.z);
        Vector3 diagonalstep = step * (d/dmax);
        return SlowlySet(c, n, diagonalstep);
    }

    public static void PlaySoundWithRandomPitch (AudioSource s)
    {
        if ((s.gameObject.activeSelf) && (s.enabled))
        {
            s.time = 0f;
            // The pitch varies randomly between 0.95 and 1.05. The check uses activeSelf, not
            // activeInHierarchy, so a source under an inactive parent still passes.
            s.pitch = 1f + (UnityEngine.Random.value-0.5f) * 0.1f;
            s.PlayOneShot(s.clip);
        }
    }

    /// <summary>
    /// Returns true only on the timer tick where t moves from outside to inside the squared
    /// distance, not on every tick while it stays near. The caller must keep NearTime and LastNear
    /// between frames. The incoming Near value is replaced before it is read.
    /// </summary>
    public static bool IsTransformBecomedNearTransform(Transform t1, Transform t, float DistanceSqr, ref float NearTime, float NearTimePeriod, ref bool LastNear, bool Near)
    {
        bool ToReturn = false;

        if (Helpers.TimerUpdated(ref NearTime, NearTimePeriod))
        {

            Near = (t.position - t1.position).sqrMagnitude < DistanceSqr;

            // LastNotEqualCurrent stores the new state, so leaving the range updates LastNear
            // without returning true.
            if (Helpers.LastNotEqualCurrent<bool>(ref LastNear, Near))
            {
                if (Near)
                {
                    ToReturn = true;
                }
            }
        }

        return ToReturn;
    }

    public static List<Material> GetMaterialsWithCertainShaders (List<Shader> cs)
    {
        List<Material> ToReturn = new List<Material>();
        // Resources.FindObjectsOfTypeAll also returns inactive renderers and asset renderers, not
        // only those in loaded scenes.
        Renderer[] rs = Resources.FindObjectsOfTypeAll<Renderer>();
        for (int i=0; i<rs.Length; i++)
        {
            Material[] m = rs[i].sharedMaterials;
            for (int j=0; j<m.Length; j++)
            {
                // A material shared by several renderers is added once, the first time it matches
                // any shader in cs.
                if (!ToReturn.Contains (m[j]))
                {
                    if (m[j] != null)
                    {
                        Shader s = m[j].shader;

                        for (int k=0; k<cs.Count; k++)
                        if (s == cs[k])
                        {
                            ToReturn.Add(m[j]);
                            break;
                        }
                    }
                }
            }
        }
        return ToReturn;
    }

    public static Color ChangeColorAlpha(Color c, float Alpha)
    {
        Color ToReturn = new Color (c.r, c.g, c.b, Alpha);
        return ToReturn;
    }

    /// <summary>
    /// Returns distinct values from [0, elementsCount) in the order they were first drawn. After
    /// the first draw it makes exactly 10·elementsCount+1 more draws and stops, so the list can
    /// hold fewer than elementsCount values.
    /// </summary>
    public static List<int> GenerateRandomNumbersList(int elementsCount)
    {
        List<int> ToReturn=new List<int>();
        int newNumber = UnityEngine.Random.Range(0,elementsCount);
        ToReturn.Add(newNumber);

        int iCount=0;

        do
        {
            newNumber = UnityEngine.Random.Range(0,elementsCount);

            if (!ToReturn.Contains(newNumber))
            {
                ToReturn.Add(newNumber);
            }

            iCount++;
        }
        while (iCount<=10*elementsCount);

        return ToReturn;
    }

    /// <summary>
    /// x follows cos t and y follows sin 2t, so as t grows the point traces a figure-eight scaled
    /// by Scale.
    /// </summary>
    public static Vector2 GetCosSinWave (Vector2 Scale, float t)
    {
        Vector2 ToReturn = new Vector2(Scale.x * Mathf.Cos(t), Scale.y * Mathf.Sin(t*2f));
        return ToReturn;
    }

    public static float GetSphereVolume (float Radius)
    {
        return ((4.0f/3.0f)*Mathf.PI*(Radius*Radius*Radius));
    }

    public static void ScaleRect (ref Rect r, Vector2 scale)
    {
        ScaleRect(ref r, scale.x, scale.y);
    }

    public static void ScaleRect (ref Rect r, float scaleX, float scaleY)
    {
        Vector2 rect_center = r.center;
        r.width *= scaleX;
        r.height *= scaleY;
        r.center = rect_center;
    }

    /// <summary>
    /// Linear speed is 2πr·rpm/60, which reduces to πr·rpm/30. Example: radius 0.5 at 60 rpm gives
    /// π, about 3.14 m/s. MsToRpm is the exact inverse.
    /// </summary>
    public static float RpmToMs (float Rpm, float Radius)
    {
        return ((Mathf.PI * Radius * Rpm)/30f);
    }

    public static float MsToRpm (float Ms, float Radius)
    {
        return ((30f * Ms)/(Mathf.PI * Radius));
    }

    public static Vector3[] GetBoundsCorners (Bounds b)
    {
        Vector3[] ToReturn = new Vector3[8];

        Vector3 VCenter = b.center;
        Vector3 VSizeHalf = b.size*0.5f;

        for (int i=0; i<ToReturn.Length; i++)
        {
            Vector3 VDirection = Vector3.zero;
            
            // The corner index works as bit flags: 1 selects +z, 2 selects +x and 4 selects +y.
            // Indices 0-3 are the bottom face and 4-7 the top.
            if (i == 0)
                VDirection = new Vector3 (-VSizeHalf.x, -VSizeHalf.y, -VSizeHalf.z);
            else if (i == 1)
                VDirection = new Vector3 (-VSizeHalf.x, -VSizeHalf.y, VSizeHalf.z);
            else if (i == 2)
                VDirection = new Vector3 (VSizeHalf.x, -VSizeHalf.y, -VSizeHalf.z);
            else if (i == 3)
                VDirection = new Vector3 (VSizeHalf.x, -VSizeHalf.y, VSizeHalf.z);
            else if (i == 4)
                VDirection = new Vector3 (-VSizeHalf.x, VSizeHalf.y, -VSizeHalf.z);
            else if (i == 5)
                VDirection = new Vector3 (-VSizeHalf.x, VSizeHalf.y, VSizeHalf.z);
            else if (i == 6)
                VDirection = new Vector3 (VSizeHalf.x, VSizeHalf.y, -VSizeHalf.z);
            else if (i == 7)
                VDirection = new Vector3 (VSizeHalf.x, VSizeHalf.y, VSizeHalf.z);

            ToReturn [i] = VCenter + VDirection;
        }

        return ToReturn;
    }

    /// <summary>
    /// Returns the same bottom four corners, in the same order, as indices 0-3 of GetBoundsCorners.
    /// </summary>
    public static Vector3[] GetBoundsBottomCorners (Bounds b)
    {
        Vector3[] ToReturn = new Vector3[4];

        Vector3 VCenter = b.center;
        Vector3 VSizeHalf = b.size*0.5f;

        for (int i=0; i<ToReturn.Length; i++)
        {
            Vector3 VDirection = Vector3.zero;
            
            if (i == 0)
                VDirection = new Vector3 (-VSizeHalf.x, -VSizeHalf.y, -VSizeHalf.z);
            else if (i == 1)
                VDirection = new Vector3 (-VSizeHalf.x, -VSizeHalf.y, VSizeHalf.z);
            else if (i == 2)
                VDirection = new Vector3 (VSizeHalf.x, -VSizeHalf.y, -VSizeHalf.z);
            else if (i == 3)
                VDirection = new Vector3 (VSizeHalf.x, -VSizeHalf.y, VSizeHalf.z);

            ToReturn [i] = VCenter + VDirection;
        }

        return ToReturn;
    }

    /// <summary>
    /// Moves c toward n by at most step and snaps to n once within step, so the result never
    /// overshoots. Example: c=0, n=1, step 0.3 goes to 0.3; from c=0.9 it snaps to 1.
    /// </summary>
    public static float SlowlySetBase(float c, float n, float step)
    {
        if (c != n)
        {
            if (c > n + step)
                c -= step;
            else if (c < n - step)
                c += step;
            else
                c = n;
        }
        return c;
    }

    /// <summary>
    /// Vector3.Angle returns degrees, so the result is the angle in degrees multiplied by r.
    /// </summary>
    public static float GetSphericalDistance(float r, Vector3 p1, Vector3 p2)
    {
        return Vector3.Angle(p1, p2) * r;
    }

    /// <summary>
    /// sa.x is the angle from +z, and sa.y is the angle in the xy-plane from +x toward +y. Example:
    /// sa=(π/2, 0) with r=2 gives (2,0,0).
    /// </summary>
    public static Vector3 SphericalToCartesian(float r, Vector2 sa)
    {
        Vector3 ToReturn = Vector3.zero;
        float ss = Mathf.Sin(sa.x);

        ToReturn.x = ss * Mathf.Cos(sa.y);
        ToReturn.y = ss * Mathf.Sin(sa.y);
        ToReturn.z = Mathf.Cos(sa.x);

        ToReturn *= r;

        return ToReturn;
    }

    /// <summary>
    /// Inverse of SphericalToCartesian, with no radius in the result. A zero vector leaves both
    /// angles at 0, and x=0 leaves the second angle at 0 whatever y is.
    /// </summary>
    public static Vector2 CartesianToSpherical(Vector3 p)
    {
        Vector2 ToReturn = Vector2.zero;
        float v = p.magnitude;
        if (v != 0f)
            ToReturn.x = Mathf.Acos(p.z / v);
        if (p.x != 0f)
            ToReturn.y = Mathf.Atan(p.y / p.x);
        // Atan alone only covers -π/2..π/2. Adding π for negative x gives the left half-plane, so
        // the second angle falls in (-π/2, 3π/2).
        if (p.x < 0)
            ToReturn.y += Mathf.PI;

        return ToReturn;
    }

    /// <summary>
    /// Rotates only y and z by angle a; the returned x is always zero. Example: (0,1,0) with a=π/2
    /// gives about (0,0,1).
    /// </summary>
    public static Vector3 RotateSphericalPositionAroundXAxis(Vector3 p, float a)
    {
        Vector3 ToReturn = Vector3.zero;

        ToReturn.y = p.y * Mathf.Cos(a) - p.z * Mathf.Sin(a);
        ToReturn.z = p.y * Mathf.Sin(a) + p.z * Mathf.Cos(a);

        return ToReturn;
    }

    public static int GetSeconds(float Seconds)
    {
        int ToReturn = (int)(Seconds % 60);
        return ToReturn;
    }

    public static int GetMinutes(float Seconds)
    {
        // Example: 125.7 s gives GetSeconds 5 (125.7 % 60 = 5.7, truncated), and (125.7-5)/60 =
        // 2.01, truncated to 2 minutes.
        int ToReturn = (int)((Seconds - Helpers.GetSeconds(Seconds)) / 60);
        return ToReturn;
    }

    public static string GetSecondsFormattedString(float s)
    {
        int ds = Helpers.GetSeconds(s);
        string dsr = ds.ToString();
        if (ds < 10)
        {
            dsr = "0" + dsr;
        }
        return Helpers.GetMinutes(s) + @":" + dsr;
    }

    public static string GetMillisecondsFormattedString(float s)
    {
        int ds = Helpers.GetSeconds(s);
        string dsr = ds.ToString();

        // The third field holds hundredths of a second. Example: 125.25 s gives 5.25-5 = 0.25,
        // times 100 = 25, formatted as "2:05:25". Values below 10 get a leading zero, like the
        // seconds.
        float dms = ((s % 60) - ds) * 100;
        string dmsr = ((int)dms).ToString();

        if (ds < 10)
        {
            dsr = "0" + dsr;
        }
        if (dms < 10)
        {
            dmsr = "0" + dmsr;
        }

        return Helpers.GetMinutes(s) + @":" + dsr + @":" + dmsr;
    }

    /// <summary>
    /// Returns the first index within the inclusive squared radius, not the nearest one, or -1 if
    /// none is within it. Pass the radius already squared.
    /// </summary>
    public static int PositionNearPosition(List<Vector3> l, Vector3 p, float SquareRadius)
    {
        int ToReturn = -1;
        
        for (int i = 0; i < l.Count; i++)
        {
            if ((l[i] - p).sqrMagnitude <= SquareRadius)
            {
                ToReturn = i;
                break;
            }
        }

        return ToReturn;
    }

    public static int ObjectExistsNearPosition(List<Transform> l, Vector3 p, float SquareRadius)
    {
        int ToReturn = -1;

        for (int i = 0; i < l.Count; i++)
        {
            if ((l[i].position - p).sqrMagnitude <= SquareRadius)
            {
                ToReturn = i;
                break;
            }
        }

        return ToReturn;
    }

    public static Vector3 MultiplyVector3(Vector3 v1, Vector3 v2)
    {
        return new Vector3(v1.x * v2.x, v1.y * v2.y, v1.z * v2.z);
    }

    public static List<float> GetPositionsDistances(List<Vector3> l, Vector3 p)
    {
        List<float> ToReturn = new List<float>();

        for (int i = 0; i < l.Count; i++)
        {
            float fDistance = Vector3.Distance(p, l[i]);
            ToReturn.Add(fDistance);
        }

        return ToReturn;
    }

    public static List<float> GetPositionsSphericalDistances(float Radius, List<Vector3> l, Vector3 p)
    {
        List<float> ToReturn = new List<float>();

        for (int i = 0; i < l.Count; i++)
        {
            float fDistance = Helpers.GetSphericalDistance(Radius, p, l[i]);
            ToReturn.Add(fDistance);
        }

        return ToReturn;
    }

    /// <summary>
    /// Bubble sort that returns the original indices in ascending distance order. It also reorders
    /// the caller's Distances list in place. Example: {3,1,2} returns {1,2,0} and leaves Distances
    /// as {1,2,3}.
    /// </summary>
    public static List<int> GetSortedNumbersOfDistances(List<float> Distances)
    {
        List<int> ToReturn = new List<int>();

        for (int i=0; i<Distances.Count; i++)
        {
            ToReturn.Add(i);
        }

        float dtmp=-1f;
        int itmp=-1;
        
        //Distance sorting 
        for (int i = 0; i < Distances.Count; i++)
        {
            for (int j = 0; j < Distances.Count - 1; j++)
            {
                // Swapping only on a strict > keeps equal distances in their original index order.
                if (Distances[j]>Distances[j+1])
                {
                    dtmp = Distances[j+1];
                    itmp = ToReturn[j+1];
                    
                    Distances[j+1] = Distances[j];
                    ToReturn[j+1] = ToReturn[j];
                    
                    Distances[j] = dtmp;
                    ToReturn[j] = itmp;
                }
            }
        }

        return ToReturn;
    }

    public static List<int> GetPositionsNumbersSortedByDistance(List<Vector3> l, Vector3 p)
    {
        // Distances
        List<float> dists = GetPositionsDistances(l, p);
        return GetSortedNumbersOfDistances(dists);
    }

    public static List<int> GetPositionsNumbersSortedBySphericalDistance(float Radius, List<Vector3> l, Vector3 p)
    {
        // Distances
        List<float> dists = GetPositionsSphericalDistances(Radius, l, p);
        return GetSortedNumbersOfDistances(dists);
    }

    /// <summary>
    /// Null entries are skipped. On equal distances the lowest index wins because the test is
    /// strict. An empty list, or one with only null entries, returns -1.
    /// </summary>
    public static int FindNearestObjectFromList(List<Transform> l, Vector3 p)
    {
        float ToReturnDistanceX = float.PositiveInfinity;
        int ToReturn = -1;
        
        for (int i = 0; i < l.Count; i++)
        {
            if (l[i] != null)
            {
                float fDistance = Vector3.SqrMagnitude (l[i].position - p);
                if (fDistance < ToReturnDistanceX)
                {
                    ToReturnDistanceX = fDistance;
                    ToReturn = i;
                }
            }
        }

        return ToReturn;
    }

    public static int FindFarthestObjectFromList(List<Transform> l, Vector3 p)
    {
        float ToReturnDistanceX = float.NegativeInfinity;
        int ToReturn = -1;
        
        for (int i = 0; i < l.Count; i++)
        {
            float fDistance = Vector3.SqrMagnitude (l[i].position - p);
            if (fDistance > ToReturnDistanceX)
            {
                ToReturnDistanceX = fDistance;
                ToReturn = i;
            }
        }

        return ToReturn;
    }

    public static int FindNearestPositionFromList(List<Vector3> l, Vector3 p)
    {
        float ToReturnDistanceX = float.PositiveInfinity;
        int ToReturn = -1;
        
        for (int i = 0; i < l.Count; i++)
        {
            float fDistance = Vector3.SqrMagnitude (l[i] - p);
            if (fDistance < ToReturnDistanceX)
            {
                ToReturnDistanceX = fDistance;
                ToReturn = i;
            }
        }

        return ToReturn;
    }

    public static int FindFarthestPositionFromList(List<Vector3> l, Vector3 p)
    {
        float ToReturnDistanceX = float.NegativeInfinity;
        int ToReturn = -1;
        
        for (int i = 0; i < l.Count; i++)
        {
            float fDistance = Vector3.SqrMagnitude (l[i] - p);
            if (fDistance > ToReturnDistanceX)
            {
                ToReturnDistanceX = fDistance;
                ToReturn = i;
            }
        }

        return ToReturn;
    }

    /// <summary>
    /// A depth of 0 falls back to width, giving a square footprint. A Rigidbody is added alongside
    /// with gravity off, kinematic and trigger by default.
    /// </summary>
    public static BoxCollider AddCollider (Transform t, Vector3 center, float width, float height, float depth = 0, bool kinematic = true, bool trigger = true)
    {
        BoxCollider bc = t.gameObject.AddComponent<BoxCollider>();
        bc.center = center;
        bc.size = new Vector3 (width, height, depth != 0 ? depth : width);
        bc.isTrigger = trigger;

        Rigidbody rb = t.gameObject.AddComponent<Rigidbody>();
        rb.isKinematic = kinematic;
        rb.useGravity = false;

        return bc;
    }

    public static Vector3 GetCenterOfMeshVertices (Vector3[] v)
    {
        Vector3 ToReturn = Vector3.zero;

        for (int i = 0; i < v.Length; i++)
        {
            ToReturn += v[i];
        }
        ToReturn /= v.Length;
        return ToReturn;
    }

    /// <summary>
    /// Modifies v in place and returns the same array.
    /// </summary>
    public static Vector3[] OffsetVertices (Vector3 c, Vector3[] v)
    {
        for (int i = 0; i < v.Length; i++)
        {
            v[i] += c;
        }
        return v;
    }

    /// <summary>
    /// Moves the vertices so their plain average (not the bounds centre) sits at the origin. It
    /// returns that average so the caller can move the transform by it and keep the object in
    /// place.
    /// </summary>
    public static Vector3 CenterMesh (Mesh m)
    {
        Vector3[] v = m.vertices;
        Vector3 ToReturn = GetCenterOfMeshVertices (v);
        v = OffsetVertices (-ToReturn, v);
        m.vertices = v;
        RecalculateMeshProperties(m, true, false);
        return ToReturn;
    }

    /// <summary>
    /// Records the indices into the list being batched that share one combined mesh, plus their
    /// running vertex total.
    /// </summary>
    public class GameObjectsBatch
    {
        public int VertsCount=0;
        public List<int> ObjectsNumbersList=null;
        
        public Transform bTransform=null;
    }
    
    public static GameObjectsBatch GetNewGameObjectsBatch(int obn, int ObjectToBatchVertsCount)
    {
        GameObjectsBatch ToReturn = new GameObjectsBatch();
        
        ToReturn.ObjectsNumbersList=new List<int>();
        ToReturn.ObjectsNumbersList.Add(obn);
        ToReturn.VertsCount+=ObjectToBatchVertsCount;
        
        return ToReturn;
    }
    
    public static void AddToGameObjectsBatch(GameObjectsBatch gb, int obn, int ObjectToBatchVertsCount)
    {
        gb.ObjectsNumbersList.Add(obn);
        gb.VertsCount+=ObjectToBatchVertsCount;
    }
    
    /// <summary>
    /// Packs objects first-fit into batches of at most MaxObjectVertsCount vertices. Example with a
    /// limit of 65535: 40000, 30000 and 20000 vertices give batch 0 = {0,2} (60000) and batch 1 =
    /// {1}. An object larger than the limit still gets a batch of its own.
    /// </summary>
    public static List<Transform> BatchObjectParts (string tbn, List<Transform> ObjectsToBatches, Transform parentTransform, Material m, int MaxObjectVertsCount = 65535)
    {
        List<Transform> ToReturn=new List<Transform>();
        // With zero or one object nothing is combined and an empty list is returned.
        if (ObjectsToBatches.Count>1)
        {
            //Distribute ObjectsToBatches into GameObjectsBatches
            List<GameObjectsBatch> GameObjectsBatches=new List<GameObjectsBatch>();
            
            for (int i=0; i<ObjectsToBatches.Count; i++)
            {
                //Number of vertices to add
                int n=ObjectsToBatches[i].GetComponent<MeshFilter>().sharedMesh.vertexCount;
                //Found batch
                bool IsFoundBatch=false;
                for (int j=0; j<GameObjectsBatches.Count; j++)
                {
                    //New number of vertices for batch
                    int nbnot=GameObjectsBatches[j].VertsCount+n;
                    //If vertex count doesn't exceed maximum allowed vertex count then add to current batch
                    if (nbnot<=MaxObjectVertsCount)
                    {
                        IsFoundBatch=true;
                        Helpers.AddToGameObjectsBatch(GameObjectsBatches[j], i, n);
                        break;
                    }
                }
                
                //If batch for object not found then create new one
                if (!IsFoundBatch)
                {
                    GameObjectsBatches.Add(Helpers.GetNewGameObjectsBatch(i, n));
                }
            }
            
            //Create batches for every data
            for (int i=0; i<GameObjectsBatches.Count; i++)
            {
                // Each batch gets a new GameObject named tbn under parentTransform.
                // CombineChildren merges the batch into its first object and destroys the others,
                // and that survivor is then reparented under the batch object.
                GameObjectsBatches[i].bTransform=(new GameObject(tbn)).transform;
                GameObjectsBatches[i].bTransform.parent=parentTransform;
                
                List<Transform> oList=new List<Transform>();
                
                for (int j=0; j<GameObjectsBatches[i].ObjectsNumbersList.Count; j++)
                {
                    oList.Add(ObjectsToBatches[GameObjectsBatches[i].ObjectsNumbersList[j]]);
                }
                
                //Generate triangles batched from data
                Helpers.CombineChildren(oList, m, true, false);
                
                //Addition to mesh parent all children before them will be destroyed
                oList[0].parent = GameObjectsBatches[i].bTransform;
                
                ToReturn.Add(oList[0]);
            }
        }
        return ToReturn;
    }

    /// <summary>
    /// cr is the half side length and the bounds are inclusive, so the test covers a cube of side
    /// 2·cr around cp.
    /// </summary>
    public static bool IsPositionInCube (Vector3 op, Vector3 cp, float cr)
    {
        bool ToReturn = false;

        float ccr = cr;

        if ((op.x >= cp.x - ccr) && (op.x <= cp.x + ccr))
            if ((op.y >= cp.y - ccr) && (op.y <= cp.y + ccr))
                if ((op.z >= cp.z - ccr) && (op.z <= cp.z + ccr))
                {
                    ToReturn = true;
                }

        return ToReturn;
    }

    /// <summary>
    /// Eight shared corner vertices and twelve triangles. Because faces share vertices,
    /// recalculated normals are averaged at the corners and the cube shades rounded. PivotAtEdge
    /// puts the corner at the origin so the cube spans 0..size instead of ±size/2.
    /// </summary>
    public static Mesh GetCubeMesh (float size, bool PivotAtEdge = false)
    {
        Mesh ToReturn=new Mesh();

        Vector2 sigs=((!PivotAtEdge) ? new Vector2((-size)*0.5f, (size)*0.5f) : new Vector2(0f, size));

        Vector3[] v = new Vector3[]{
            new Vector3(sigs.x, sigs.x, sigs.x),

            new Vector3(sigs.y, sigs.x, sigs.x),
            new Vector3(sigs.x, sigs.y, sigs.x),
            new Vector3(sigs.x, sigs.x, sigs.y),

            new Vector3(sigs.y, sigs.x, sigs.y),
            new Vector3(sigs.y, sigs.y, sigs.x),
            new Vector3(sigs.x, sigs.y, sigs.y),

            new Vector3(sigs.y, sigs.y, sigs.y)
        };

        int[] tris = new int[]{
            0, 2, 1, 
            1, 2, 5, 
            3, 0, 1, 
            1, 4, 3, 
            0, 3, 2, 
            2, 3, 6, 
            1, 5, 4, 
            5, 7, 4, 
            6, 3, 4, 
            6, 4, 7, 
            6, 5, 2, 
            7, 5, 6};

        Vector2 sigsn=new Vector2(0f, 1f);
        
        // The UVs are per corner, so each face takes whichever mix of 0/1 its four shared corners
        // have, not a full 0-1 square.
        Vector2[] tuvs=new Vector2[]{
            new Vector2(sigsn.y, sigsn.y),
            
            new Vector2(sigsn.y, sigsn.x),
            new Vector2(sigsn.y, sigsn.x),
            new Vector2(sigsn.x, sigsn.y),
            
            new Vector2(sigsn.x, sigsn.x),
            new Vector2(sigsn.y, sigsn.y),
            new Vector2(sigsn.y, sigsn.y),
            new Vector2(sigsn.x, sigsn.y)
        };

        ToReturn.vertices=v;
        ToReturn.triangles=tris;
        ToReturn.uv=tuvs;

        Helpers.RecalculateMeshProperties(ToReturn, true, false);

        return ToReturn;
    }

    /// <summary>
    /// Negating the normals alone would leave the faces culled from the same side. Swapping the
    /// first two indices of each triangle flips its winding so the faces show from the other side.
    /// </summary>
    public static void ReverseNormals (Mesh m)
    {
        Vector3[] tns = m.normals;
        for (int i=0; i<tns.Length; i++)
            tns[i] = -tns[i];
        m.normals = tns;

        int[] tFaces = m.triangles;
        for (int i=0; i<tFaces.Length; i+=3)
        {
            int tCash = tFaces[i];
            tFaces[i] = tFaces[i+1];
            tFaces[i+1] = tCash;
        }
        m.triangles = tFaces;
    }

    public static void RecalculateMeshProperties(Mesh m, bool RecalculateNormals, bool RecalculateTangents = false)
    {
        m.RecalculateBounds();

        if (RecalculateNormals)
            m.RecalculateNormals();

        if (RecalculateTangents)
        {
            Helpers.RecalculateMeshTangents(m);
        }

        // Optimize may reorder the vertex and index data, so indices held from before this call
        // may no longer match. Tangents are computed before it, using the normals just
        // recalculated.
        m.Optimize();
    }

    /// <summary>
    /// Projects each vertex onto a sphere of Radius along its direction from c. The result is
    /// centred on the origin, not on c. A vertex lying exactly at c normalizes to zero and ends at
    /// the origin.
    /// </summary>
    public static Vector3[] SpherifyVertices(Vector3[] vertices, float Radius, Vector3 c)
    {
        for (int i=0; i<vertices.Length; i++)
        {
            Vector3 tv = vertices[i];
            vertices[i] = ((tv - c).normalized) * (Radius);
        }
        return vertices;
    }

    public static void SpherifyMesh (Mesh m, float Radius, Vector3 c)
    {
        m.vertices = SpherifyVertices(m.vertices, Radius, c);
        RecalculateMeshProperties(m, true, false);
    }

    /// <summary>
    /// For each remaining object i, collects the other objects whose positions fall in a cube of
    /// half-width GroupWidth around it; i itself is left out of its own group. Groups of two or
    /// more are batched and removed from ObjectsToBatches, so the caller's list shrinks.
    /// </summary>
    public static List<Transform> BatchObjectsGrouped (string tbn, List<Transform> ObjectsToBatches, Transform parentTransform, Material m, float GroupWidth)
    {
        List<Transform> ToReturn=new List<Transform>();

        for (int i=0; i<ObjectsToBatches.Count; i++)
        {
            if (ObjectsToBatches[i] != null)
            {
                List<Transform> osg = new List<Transform>();
                List<int> osm = new List<int>();

                for (int j=0; j<ObjectsToBatches.Count; j++)
                {
                    if (i != j)
                        if (ObjectsToBatches[j] != null)
                        {
                            if ( Helpers.IsPositionInCube(ObjectsToBatches[j].position, ObjectsToBatches[i].position, GroupWidth))
                            {
                                osg.Add (ObjectsToBatches[j]);
                                osm.Add (j);
                            }
                        }
                }

                if (osg.Count>1)
                {
                    List<Transform> GroupReturn = Helpers.BatchObjectParts(tbn, osg, parentTransform, m, 65535);
                    ToReturn.AddRange(GroupReturn);

                    // Removing from the highest index down keeps the lower stored indices valid;
                    // i steps back for each removed index below it, so no object is skipped.
                    for (int j=osm.Count-1; j>=0; j--)
                    {
                        ObjectsToBatches.RemoveAt(osm[j]);
                        if (osm[j]<i) i--;
                    }
                }
            }
        }
        return ToReturn;
    }

    /// <summary>
    /// Vector3.Scale multiplies per component, so the scale is about the mesh origin, and zero or
    /// negative factors collapse or mirror the mesh.
    /// </summary>
    public static void ScaleMesh (Mesh m, Vector3 s)
    {
        Vector3[] v = m.vertices;
        for (int i=0; i<v.Length; i++)
        {
            v[i] = Vector3.Scale(v[i], s);
        }
        m.vertices = v;
        m.RecalculateBounds();
    }

    public static void ScaleObjectMesh (GameObject g, Vector3 s)
    {
        Mesh m = g.GetComponent<MeshFilter>().sharedMesh;
        Helpers.ScaleMesh (m, s);
    }

    /// <summary>
    /// Adds Time.deltaTime and, once the total passes the period, resets it to 0 and returns true;
    /// any leftover is dropped. Example: period 0.5 with frames of 0.2 gives 0.2, 0.4, then 0.6,
    /// which is true.
    /// </summary>
    public static bool TimerUpdated (ref float TimerUpdateTime, float TimerUpdateTimePeriod)
    {
        bool ToReturn=false;

        TimerUpdateTime=TimerUpdateTime + Time.deltaTime;

        if (TimerUpdateTime>TimerUpdateTimePeriod)
        {
            TimerUpdateTime = 0;
            ToReturn = true;
        }

        return ToReturn;
    }

    public static Vector2 Abs(Vector2 vec)
    {
        return new Vector2(Mathf.Abs(vec.x), Mathf.Abs(vec.y));
    }

    public static Vector3 Abs(Vector3 vec)
    {
        return new Vector3(Mathf.Abs(vec.x), Mathf.Abs(vec.y), Mathf.Abs(vec.z));
    }

    /// <summary>
    /// Removes the remainder after dividing by FracValue. Example: 3.7 with 0.5 gives 3.5. Since C#
    /// % keeps the sign of v, -3.7 with 1 gives -3, rounding toward zero.
    /// </summary>
    public static float FracInverted (float v, float FracValue = 1f)
    {
        float tf = v % FracValue;
        return (v - tf);
    }

    /// <summary>
    /// Writes the mesh as Wavefront OBJ text. The mesh's own vertex index serves as the position,
    /// uv and normal index of every face corner, so the three arrays must line up by index.
    /// </summary>
    public static string MeshToString(MeshFilter mf, string meshName) {
        StringBuilder sb = new StringBuilder();

        Mesh mesh = mf.sharedMesh;
        Material[] mats = mf.renderer.sharedMaterials;

        sb.Append("g ").Append(meshName).Append("\n");
        foreach(Vector3 v in mesh.vertices) {
            // X is negated for OBJ's right-handed frame, in positions and normals alike; the face
            // order below is reversed to keep the winding the same.
            sb.Append(string.Format(CultureInfo.InvariantCulture, "v {0} {1} {2}\n",-v.x,v.y,v.z));
        }
        sb.Append("\n");

        foreach(Vector3 v in mesh.normals) {
            sb.Append(string.Format(CultureInfo.InvariantCulture, "vn {0} {1} {2}\n",-v.x,v.y,v.z));
        }
        sb.Append("\n");

        foreach(Vector3 v in mesh.uv) {
            sb.Append(string.Format(CultureInfo.InvariantCulture, "vt {0} {1}\n",v.x,v.y));
        }

        // Each submesh takes the material at the same index, so the renderer needs at least
        // subMeshCount shared materials.
        for (int material=0; material < mesh.subMeshCount; material ++) {
            sb.Append("\n");
            sb.Append("usemtl ").Append(mats[material].name).Append("\n");
            sb.Append("usemap ").Append(mats[material].name).Append("\n");

            int[] triangles = mesh.GetTriangles(material);
            for (int i = 0; i < triangles.Length; i += 3) {
                // OBJ indices start at 1, hence the +1 on each Unity index.
                sb.Append(string.Format("f {0}/{0}/{0} {1}/{1}/{1} {2}/{2}/{2}\n",
                                        triangles[i+2]+1, triangles[i+1]+1, triangles[i]+1));
            }
        }
        return sb.ToString();
    }

    public static void MeshToFile(MeshFilter mf, string filename, string meshName) {
        System.IO.File.WriteAllText(filename, MeshToString(mf, meshName));
    }

    /// <summary>
    /// Atan2(x, y) measures from +y toward +x. Example: (0,1) gives 0 and (1,0) gives π/2.
    /// </summary>
    public static float RadianAngleBetweenTwoPoints(Vector2 delta)
    {
        return Mathf.Atan2(delta.x, delta.y);
    }

    /// <summary>
    /// Converts to degrees and shifts negatives into [0,360). Example: (-1,0) gives -90, returned
    /// as 270.
    /// </summary>
    public static float AngleBetweenTwoPoints(Vector2 delta)
    {
        float ToReturn=RadianAngleBetweenTwoPoints(delta) * (360f / (2f * Mathf.PI));
        if (ToReturn<0f)
            ToReturn+=360f;
        return ToReturn;
    }

    public static void RecalculateMeshTangents(Mesh mesh)
    {
        // speed up math by copying the mesh arrays
        int[] triangles = mesh.triangles;
        Vector3[] vertices = mesh.vertices;
        Vector2[] uv = mesh.uv;
        Vector3[] normals = mesh.normals;
    
        Vector4[] tangents = RecalculateMeshTangents(triangles, vertices, uv, normals);
    
        mesh.tangents = tangents;
    }

    /// <summary>
    /// For each triangle, solves for the edge directions along which u (sdir) and v (tdir)
    /// increase, and adds them to all three corners. Each vertex's summed u-direction is then made
    /// orthogonal to its normal, and w records the handedness. normals and uv must be at least as
    /// long as vertices.
    /// </summary>
    public static Vector4[] RecalculateMeshTangents(int[] triangles, Vector3[] vertices, Vector2[] uv, Vector3[] normals)
    {
        // variable definitions
        int triangleCount = triangles.Length;
        int vertexCount = vertices.Length;
     
        Vector3[] tan1 = new Vector3[vertexCount];
        Vector3[] tan2 = new Vector3[vertexCount];
     
        Vector4[] tangents = new Vector4[vertexCount];
     
        for (long a = 0; a < triangleCount; a += 3)
        {
            long i1 = triangles[a + 0];
            long i2 = triangles[a + 1];
            long i3 = triangles[a + 2];
         
            Vector3 v1 = vertices[i1];
            Vector3 v2 = vertices[i2];
            Vector3 v3 = vertices[i3];
         
            Vector2 w1 = uv[i1];
            Vector2 w2 = uv[i2];
            Vector2 w3 = uv[i3];
         
            Vector3 e1 = v2 - v1;
            Vector3 e2 = v3 - v1;
         
            Vector2 duv1 = w2 - w1;
            Vector2 duv2 = w3 - w1;
         
            float denominator = ((duv1.x * duv2.y) - (duv2.x * duv1.y));
         
            // Triangles whose UVs are collinear have a zero determinant. They contribute zero
            // vectors instead of dividing by zero.
            float r = ( denominator == 0f )? 0f : 1.0f / denominator;
         
            Vector3 sdir = new Vector3((duv2.y * e1.x - duv1.y * e2.x) * r, (duv2.y * e1.y - duv1.y * e2.y) * r, (duv2.y * e1.z - duv1.y * e2.z) * r);
            Vector3 tdir = new Vector3((duv1.x * e2.x - duv2.x * e1.x) * r, (duv1.x * e2.y - duv2.x * e1.y) * r, (duv1.x * e2.z - duv2.x * e1.z) * r);
         
            tan1[i1] += sdir;
            tan1[i2] += sdir;
            tan1[i3] += sdir;
         
            tan2[i1] += tdir;
            tan2[i2] += tdir;
            tan2[i3] += tdir;
        }
     
        for (long a = 0; a < vertexCount; ++a)
        {
            Vector3 n = normals[a];
            Vector3 t = tan1[a];
         
            // OrthoNormalize normalizes n, then removes from t its component along n and
            // normalizes it, so the stored tangent is a unit vector perpendicular to the normal.
            Vector3.OrthoNormalize(ref n, ref t);
         
            // w is -1 when cross(n,t) points away from the summed v-direction, that is for
            // mirrored UVs, so shaders can rebuild the bitangent as cross(n,t)·w.
            float w = (Vector3.Dot(Vector3.Cross(n, t), tan2[a]) < 0.0f) ? -1.0f : 1.0f;
         
            tangents[a] = new Vector4(t.x, t.y, t.z, w);
        }
     
        return tangents;
    }

    /// <summary>
    /// Merges every MeshFilter under the listed roots into one single-submesh mesh on t[0],
    /// destroys the other roots, and assigns material m. t must be non-empty and t[0] needs a
    /// MeshFilter. GetComponentsInChildren includes each root's own filter.
    /// </summary>
    public static void CombineChildren(List<Transform> t, Material m, bool CenterPivot, bool RecalculateNormals)
    {
        List<MeshFilter> c = new List<MeshFilter>();

        for (int j=0; j<t.Count; j++)
        {
			t[j].gameObject.SetActive (true);
			
            // Roots are activated first; GetComponentsInChildren skips inactive objects by
            // default.
            MeshFilter[] mFilters = t[j].GetComponentsInChildren<MeshFilter>();
            
            for (int i = 0; i < mFilters.Length; i++) 
            {
                c.Add (mFilters[i]);
            }
        }

		int nChild = c.Count;
		CombineInstance[] tCombine = new CombineInstance[nChild];
		
		LayerMask olm = t[0].gameObject.layer;
		
		Vector3 vcc = Vector3.zero;
			
		for (int j=0; j<c.Count; j++)
		{
			tCombine[j].mesh = c[j].sharedMesh;
			// World matrices are captured now, before any object is destroyed or t[0]'s transform
			// is reset below. This puts the combined vertices in world space.
			tCombine[j].transform = c[j].transform.localToWorldMatrix;
			// vcc averages each filter's position plus its local bounds centre. It serves as the
			// new pivot when CenterPivot is set.
			vcc+=c[j].transform.position + c[j].sharedMesh.bounds.center;
		}

		vcc/=c.Count;
		
        // Destroying the other roots does not destroy the shared meshes already referenced by
        // tCombine.
        for (int i=1; i<t.Count; i++)
        {
            GameObject.DestroyImmediate(t[i].gameObject);
        }

        MeshFilter DataObjectMeshFilter = t[0].gameObject.GetComponent<MeshFilter>();
        DataObjectMeshFilter.sharedMesh = new Mesh ();
        
        DataObjectMeshFilter.sharedMesh.MarkDynamic();
		DataObjectMeshFilter.sharedMesh.CombineMeshes(tCombine, true, true);
		
		// With t[0] reset to an identity rotation and unit scale at vcc, the world-space vertices
		// are shifted by -vcc below so the mesh stays where it was. Without CenterPivot, t[0] sits
		// at the origin and no shift is needed.
		t[0].position = CenterPivot ? vcc : Vector3.zero;
		
		t[0].rotation=Quaternion.identity;
		t[0].localScale=new Vector3(1f, 1f, 1f);
		if (t[0].renderer!=null)
			t[0].renderer.sharedMaterial = m;
		
		if (CenterPivot)
		{
			Vector3[] nv = DataObjectMeshFilter.sharedMesh.vertices;
			for (int i=0; i<nv.Length; i++)
			{
				nv[i] -=	vcc;
			}
			DataObjectMeshFilter.sharedMesh.vertices = nv;
		}
		
        DataObjectMeshFilter.sharedMesh.RecalculateBounds();
        
        if (RecalculateNormals)
		    DataObjectMeshFilter.sharedMesh.RecalculateNormals();
		
		t[0].gameObject.layer = (int)olm;
    }

    /// <summary>
    /// The first renderer's bounds seed the result, so the origin is not pulled in. An empty array
    /// returns a default Bounds with zero centre and size.
    /// </summary>
    public static Bounds GetSummaryBoundsOfAllObjectRenderers(Renderer[] gRenderers)
    {
        bool FirstValue=true;
        Bounds ToReturn=new Bounds();

        for (int i=0; i<gRenderers.Length; i++)
        {
            Bounds tb=gRenderers[i].bounds;

            if (FirstValue)
            {
                FirstValue=false;
                ToReturn=tb;
            }
            else
            {
                ToReturn.Encapsulate(tb);
            }
        }
        return ToReturn;
    }

    public static Bounds GetSummaryBoundsOfAllObjectRenderers(Transform t)
    {
        Renderer[] gRenderers = t.GetComponentsInChildren<Renderer>();
        Bounds ToReturn = Helpers.GetSummaryBoundsOfAllObjectRenderers(gRenderers);
        return ToReturn;
    }

    public static Vector3 GetGameObjectAddPositionForCentering(Transform t)
    {
        return Helpers.GetGameObjectAddPositionForCentering(t, Helpers.GetSummaryBoundsOfAllObjectRenderers(t));
    }

    /// <summary>
    /// Returns the offset from the bounds centre to the pivot. Adding it to a position places the
    /// visual centre, rather than the pivot, there.
    /// </summary>
    public static Vector3 GetGameObjectAddPositionForCentering(Transform t, Bounds b)
    {
        return (t.position-b.center);
    }

    /// <summary>
    /// Builds a flat grid in the XZ plane, centred on the origin. UVData holds (scale u, scale v,
    /// offset u, offset v). Example: 2 X segments and 1 Z segment give 3×2 = 6 vertices and 12
    /// indices.
    /// </summary>
    public static Mesh InstantiatePlaneMesh(float width = 1, float length = 1, int XSegmentsCount = 1, int ZSegmentsCount = 1, bool PivotAtEdge = false, Vector4 UVData = default(Vector4))
    {
        Mesh ToReturn = new Mesh();

        // An all-zero UVData counts as not given and becomes (1,1,0,0), so a caller cannot ask for
        // all-zero UVs.
        if (UVData == default(Vector4))
        {
            UVData = new Vector4(1f, 1f, 0f, 0f);
        }

        // SEGMENTS IN Z (EXAMPLE OF SEGMENT AND POINT TOPOLOGY)
        // 4 POINTS IN LINE
        // 0---------1--------2-------3
        // | SEG_Z 0 | SEG_Z 1| SEG_Z 2
        // 3 SEGMENTS IN LINE BETWEEN
        
        // Points in X
        int n_xsp = XSegmentsCount + 1;
        // Points in Z
        int n_zsp = ZSegmentsCount + 1;
        
        // Segments in X
        int n_xs_hws = n_xsp - 1;
        // Segments in Z
        int n_zs_wws = n_zsp - 1;
        
        int n_s_p = n_xsp * n_zsp;
        
        Vector3[] v = new Vector3[n_s_p];
        Vector2[] uvs = new Vector2[n_s_p];
        int[] tr = new int[n_xs_hws * n_zs_wws * 6];
        
        //Points
        float fXSegmentsCount = n_xs_hws;
        float fZSegmentsCount = n_zs_wws;
        
        float s_s = width / fXSegmentsCount;
        float s_h = length / fZSegmentsCount;
        
        float hwSize = width * 0.5f;
        float hhSize = length * 0.5f;
        
        Vector3 Center = new Vector3 ((-hwSize), 0f, (-hhSize));
        
        for (int y=0; y<n_zsp; y++)
        {
            int wpsm=(y*n_xsp);
            int wsm=(y*(n_xsp-1));
            
            for (int x=0; x<n_xsp; x++)
            {
                int ip = (wpsm+x);
                
                v[ip] = new Vector3((x) * s_s, 0f, y * s_h) + Center;
                
                float xSegment = x / fXSegmentsCount;
                float zSegment = y / fZSegmentsCount;
                Vector2 vSegments = new Vector2(xSegment*UVData.x, zSegment*UVData.y) + new Vector2 (UVData.z, UVData.w);
                uvs[ip] = vSegments;
                
                // PivotAtEdge moves only z, so the plane spans 0..length in z while x stays
                // centred.
                if (PivotAtEdge)
                {
                    v[ip]+=new Vector3(0f,0f,hhSize);
                }
                
                // Quads are built only from points that have a neighbour in +x and +z. Each quad's
                // slot is (row·XSegments + x)·6. Both triangles wind clockwise seen from above, so
                // the faces point +y.
                if ((y<n_zs_wws) && (x<n_xs_hws))
                {
                    int x1 = ip+n_xsp+1;
                    int tri = (wsm+x)*6;
                    tr[tri] = ip;
                    tr[tri+1] = ip+n_xsp;
                    tr[tri+2] = x1;
                    tr[tri+3] = ip+1; 
                    tr[tri+4] = ip;
                    tr[tri+5] = x1;
                }
            }
        }
        
        ToReturn.vertices = v;
        ToReturn.uv = uvs;
        ToReturn.triangles = tr;
        
        Helpers.RecalculateMeshProperties(ToReturn, true, false);
        
        return ToReturn;
    }

    /// <summary>
    /// Rotates about the mesh's own origin and writes into a new array, then refreshes the bounds.
    /// Normals are not recalculated.
    /// </summary>
    public static void RotateMesh(Mesh m, Quaternion r)
    {
        Vector3[] mVertices=m.vertices;
        Vector3[] NewmVertices = new Vector3[mVertices.Length];
        for (int i=0; i<mVertices.Length; i++)
            NewmVertices[i] = r*(mVertices[i]);
        
        m.MarkDynamic();
        m.vertices=NewmVertices;
        
        m.RecalculateBounds();
    }

    /// <summary>
    /// Every billboard gets the camera's own rotation, with its forward opposite the camera's
    /// forward, whatever its position. Objects at the screen edges therefore do not turn toward the
    /// camera.
    /// </summary>
    public static void LookAtCameraWithConstantView(Transform t, Camera c)
    {
        Quaternion rFrom = c.transform.rotation;
        t.LookAt(t.position + rFrom * Vector3.back, rFrom * Vector3.up);
    }
    
    /// <summary>
    /// LayerMask.NameToLayer returns -1 for an unknown name; C# masks the shift count, so 1
    /// &lt;&lt; -1 equals 1 &lt;&lt; 31 rather than 0.
    /// </summary>
    public static int GetLayerCullingMask(string ln)
    {
        return 1 << LayerMask.NameToLayer(ln);
    }
    
    /// <summary>
    /// Change detector: when c differs from the stored l, it stores c in l and returns true once.
    /// object.Equals handles null values and boxes value types.
    /// </summary>
    public static bool LastNotEqualCurrent<T>(ref T l, T c)
    {
        bool ToReturn=false;
        if (!object.Equals(l, c))
        {
            l = c;
            ToReturn = true;
        }
        return ToReturn;
    }

    /// <summary>
    /// Example: 1920×1080 gives about 1.778.
    /// </summary>
    public static float GetResolutionAspect()
    {
        return (float)Screen.width / Screen.height;
    }

    /// <summary>
    /// Unlike Mathf.Sign, which returns 1 for 0, this returns 0 for 0, and also for NaN because
    /// both comparisons fail.
    /// </summary>
    public static float sgnExtended(float a)
    {
        float ToReturn = 0f;
        if (a>0f)
            ToReturn = 1.0f;
        if (a<0f)
            ToReturn = -1.0f;
        return ToReturn;
    }
    
    /// <summary>
    /// IndexOf returns the first equal element, so equal items repeat the same index. Example:
    /// {5,7,5} with x==5 gives {0,0}.
    /// </summary>
    public static List<int> FindAllIndex<T>(List<T> container, System.Predicate<T> match)
    {
        List<T> foundObjects = container.FindAll(match);
        List<int> ToReturn=new List<int>();
        
        foreach(T foundObject in foundObjects)
        {
            ToReturn.Add(container.IndexOf(foundObject));
        }
        
        return ToReturn;
    }
}
