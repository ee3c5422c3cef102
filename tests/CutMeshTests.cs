using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The game's statics and the engine's world live for the whole run, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CutMeshTests
{
    // A box moved, turned and scaled, in an otherwise empty world.
    static GameObject Box()
    {
        Host.Start(new Action[] { () => { } });
        var box = new GameObject();
        box.transform.position = new Vector3(1, 2, 3);
        box.transform.rotation = Quaternion.Euler(10, 20, 30);
        box.transform.localScale = new Vector3(2, 1, 1.5f);
        box.AddComponent<MeshFilter>().mesh = Scenes.Box();
        return box;
    }

    public static float Side(Plane plane, Vector3 p) => Vector3.Dot(plane.normal, p) + plane.distance;

    // The plane of a stroke from (x0, y0) to (x1, y1), made as GameManager.CreatePlane makes it.
    public static Plane Stroke(Camera camera, float x0, float y0, float x1, float y1) =>
        new Plane(camera.ScreenToWorldPoint(new Vector3(x0, y0, camera.nearClipPlane)),
            camera.ScreenToWorldPoint(new Vector3(x1, y1, camera.nearClipPlane)), camera.transform.position);

    [Fact]
    public void EachHalfLiesOnItsSideIsCappedAndFacesOutward()
    {
        GameObject box = Box();
        var plane = new Plane(new Vector3(1, 2, 3), new Vector3(2, 2.5f, 3.2f), new Vector3(1.3f, 1, 4));
        float volume = 0;
        foreach (int sign in new[] { 1, -1 })
        {
            Mesh half = sign > 0 ? CutMesh.Instance().GetPositiveHalf(box, plane) : CutMesh.Instance().GetNegativeHalf(box, plane);
            Vector3[] v = half.vertices;
            int[] t = half.triangles;
            Assert.All(v, p => Assert.True(sign * Side(plane, p) > -1e-4f));

            // The cap's centre, the last vertex, is the mean of the crossing points, each stored twice.
            Vector3[] crossings = v.Take(v.Length - 1).Where(p => Math.Abs(Side(plane, p)) < 1e-4f).ToArray();
            Assert.NotEmpty(crossings);
            Assert.True((crossings.Aggregate((a, b) => a + b) / crossings.Length - v[v.Length - 1]).sqrMagnitude < 1e-8f);

            Vector3 inside = v.Aggregate((a, b) => a + b) / v.Length;
            for (int i = 0; i < t.Length; i += 3)
            {
                Vector3 a = v[t[i]], b = v[t[i + 1]], c = v[t[i + 2]], n = Vector3.Cross(b - a, c - a);
                if (n.sqrMagnitude > 1e-10f) Assert.True(Vector3.Dot(n, (a + b + c) / 3 - inside) > 0);
                volume += Vector3.Dot(a, Vector3.Cross(b, c)) / 6;
            }
        }
        // Closed halves: together they hold the whole 2 x 1 x 1.5 box.
        Assert.Equal(3f, volume, 3);

        // A plane a hair inside an end of a long box meets the edges from the far end exactly at
        // the near corners: the sliver uses only its own vertices and its long faces still face out.
        box.transform.position = new Vector3();
        box.transform.rotation = Quaternion.Euler(0, 0, 0);
        box.transform.localScale = new Vector3(8, 1, 1);
        foreach (float x in new[] { 3.9999998f, -3.9999998f })
        {
            Mesh end = CutMesh.Instance().GetPositiveHalf(box, new Plane(new Vector3(x, 0, 0), new Vector3(x, x, 0), new Vector3(x, 0, 1)));
            Vector3[] v = end.vertices;
            int[] t = end.triangles;
            Assert.All(t, k => Assert.InRange(k, 0, v.Length - 1));
            for (int i = 0; i < t.Length; i += 3)
            {
                Vector3 a = v[t[i]], b = v[t[i + 1]], c = v[t[i + 2]], n = Vector3.Cross(b - a, c - a);
                if (a.y == b.y && a.y == c.y) Assert.True(n.y * a.y >= 0);
                if (a.z == b.z && a.z == c.z) Assert.True(n.z * a.z >= 0);
            }
        }
    }

    [Fact]
    public void APlaneThatMissesTheBoxGivesAnEmptyHalf()
    {
        GameObject box = Box();
        var above = new Plane(new Vector3(0, 10, 0), new Vector3(0, 10, 1), new Vector3(1, 10, 0));
        Mesh empty = CutMesh.Instance().GetPositiveHalf(box, above);
        Assert.Equal(0, empty.vertexCount);
        Assert.Empty(empty.triangles);
        Assert.Equal(12, CutMesh.Instance().GetNegativeHalf(box, above).triangles.Length / 3);
    }

    [Fact]
    public void CheckCutNeedsEveryCrossingInsideTheStrokesScreenBox()
    {
        GameObject box = Box();
        var eye = new GameObject { tag = "MainCamera" };
        eye.transform.position = new Vector3(0, 0, -10);
        Camera camera = eye.AddComponent<Camera>();
        Vector3 s = camera.WorldToScreenPoint(box.transform.position);
        bool Check(float x0, float y0, float x1, float y1)
        {
            return CutMesh.Instance().CheckCut(box, Stroke(camera, x0, y0, x1, y1), new Vector3(x0, y0, 0), new Vector3(x1, y1, 0));
        }
        Assert.True(Check(s.x - 150, s.y - 20, s.x + 150, s.y + 20));
        Assert.False(Check(s.x, s.y, s.x + 150, s.y + 20));
        Assert.False(Check(s.x - 150, s.y + 200, s.x + 150, s.y + 220));
    }
}
