/*
 * Builds every scene in code. All holds one builder per build index, which Host calls when that
 * index loads, and each builder creates its objects through Make and then fills in their
 * components. A scene's scripts get Awake only after its builder returns, so in Awake a script can
 * already see every object of its scene. Level lays out one playable level from boxes made by
 * Body, each of which is a Box mesh with a renderer, a mesh collider and a rigidbody, and joins
 * some of them with joints.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The scenes that the engine would load from its scene files, built in code by build index: 0 the
/// main menu, 1 the level select, 2 the sound scene with the objects that live across scenes, 3 and
/// up the levels. Textures and sound clips are blank placeholders.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Index 3 is the level with 3 cuts and index 4 is the same layout with 1 cut; the array's
    /// length of 5 is what Application.levelCount reports.
    /// </summary>
    public static readonly Action[] All = { Menu, Levels, Sound, () => Level(3), () => Level(1) };

    static GameObject Make(string name, string tag = "Untagged")
    {
        // The GameObject constructor adds the object to Host.objects, so the object belongs to the
        // scene being built as soon as Make returns.
        return new GameObject { name = name, tag = tag };
    }

    static void Menu()
    {
        Make("Main Menu").AddComponent<MainMenu>();
    }

    static void Levels()
    {
        Make("Level Select").AddComponent<LevelSelect>();
    }

    static void Sound()
    {
        GameObject manager = Make("SoundManager");
        manager.AddComponent<AudioSource>();
        SoundManager sound = manager.AddComponent<SoundManager>();
        sound.audioBackground = new AudioClip { name = "Background" };
        sound.audioCut = new AudioClip { name = "Cut" };
        sound.audioStartCounting = new AudioClip { name = "StartCounting" };
        // Background hangs under SoundManager so that it can be reached by the path
        // "SoundManager/Background"; each of the two objects has its own AudioSource.
        GameObject music = Make("Background");
        music.transform.parent = manager.transform;
        music.AddComponent<AudioSource>();

        ProgressBar bar = Make("ProgressBar").AddComponent<ProgressBar>();
        // The background is 210 x 30 at (295, 20), and the foreground sits 5 in from its corner
        // and fills at most 200 x 20: 5 + 200 + 5 = 210 and 5 + 20 + 5 = 30. Also 295 + 210 / 2 =
        // 400, the screen's centre.
        bar.BackgroundTexture = new Texture { name = "Background", width = 210, height = 30 };
        bar.ForegroundTexture = new Texture { name = "Foreground", width = 1, height = 1 };
        bar.x = 295;
        bar.y = 20;
        bar.offsetX = 5;
        bar.offsetY = 5;
        bar.fullForegroundWidth = 200;
        bar.fullForegroundHeight = 20;

        Make("KongregateAPI").AddComponent<KongregateAPI>();
        GameObject credits = Make("Credits");
        credits.AddComponent<GUIText>().text = "Slice the blocks and strings; land the target on a platform.";
        credits.AddComponent<DDOL>();
        Make("Settings").AddComponent<DDOL2>();
    }

    // Seen from the camera's start, 1 unit at z = 0 is about 52 pixels, and the scene's origin is
    // the screen's centre (400, 300).
    static void Level(int cuts)
    {
        // The level's cut count comes from its builder in All, which passes 3 or 1.
        Make("Managers").AddComponent<GameManager>().remainingCuts = cuts;
        Make("SceneCenter");
        Make("Line").AddComponent<LineRenderer>();
        // MainCamera is the tag that Unity's Camera.main uses to find a camera.
        Make("Main Camera", "MainCamera").AddComponent<Camera>();
        foreach (string text in new[] { "txtRemainingCuts", "txtRemainingScore", "txtTotalScore", "txtLevel" })
            Make(text).AddComponent<GUIText>();

        // Block hangs below Ceiling by a fixed joint: Ceiling spans y 3.25 to 3.75 and Block spans
        // y 1.5 to 2.5.
        GameObject ceiling = Body("Ceiling", "Untagged", new Vector3(-4, 3.5f, 0), new Vector3(1, 0.5f, 1));
        Body("Block", "CutMe", new Vector3(-4, 2, 0), new Vector3(1, 1, 1)).AddComponent<FixedJoint>().connectedBody = ceiling.rigidbody;
        // Beam is 3 wide and turns on a hinge about the z axis. Its anchor (-0.4, 0, 0) is in the
        // beam's local units, which with scale 3 puts the pivot 1.2 left of its centre.
        GameObject beam = Body("Beam", "CutMe ORG", new Vector3(0, 2, 0), new Vector3(3, 0.5f, 1));
        HingeJoint hinge = beam.AddComponent<HingeJoint>();
        hinge.anchor = new Vector3(-0.4f, 0, 0);
        hinge.axis = new Vector3(0, 0, 1);
        // Weight hangs from Beam by a fixed joint. Its anchor (0, 3, 0) in the weight's local
        // units is 3 x 0.5 = 1.5 above its centre at y 0.5, which is y 2, on the beam's centre
        // line.
        GameObject weight = Body("Weight", "Untagged", new Vector3(1, 0.5f, 0), new Vector3(0.5f, 0.5f, 0.5f));
        FixedJoint hook = weight.AddComponent<FixedJoint>();
        hook.connectedBody = beam.rigidbody;
        hook.anchor = new Vector3(0, 3, 0);
        beam.AddComponent<ConnectList2>().rbs = new[] { weight.rigidbody };
        // Rope is tagged String and has no joint.
        Body("Rope", "String", new Vector3(4, 2, 0), new Vector3(0.2f, 2, 0.2f));

        // Target sits at y -1, above the gap between the two platforms: Platform covers x -3.5 to
        // -0.5 and Platform2 covers x 0.5 to 3.5, both with their top at y -2.75.
        Body("Target", "Untagged", new Vector3(0, -1, 0), new Vector3(0.5f, 0.5f, 0.5f)).AddComponent<Target>();
        Body("Platform", "Platform", new Vector3(-2, -3, 0), new Vector3(3, 0.5f, 1));
        Body("Platform2", "Platform", new Vector3(2, -3, 0), new Vector3(3, 0.5f, 1));

        // The scripted objects get a rigidbody but no mesh or collider; only Dropper has gravity
        // turned off.
        Scripted<AutoDrop>("Dropper").useGravity = false;
        Scripted<AutoRotate>("Spinner");
        Scripted<AutoRotate13>("Spinner13");
        Scripted<AutoRotate14>("Spinner14");
        Make("Backdrop").AddComponent<Background>();
    }

    /// <summary>
    /// Adds the script first and returns the rigidbody, so the caller can set the body up directly.
    /// </summary>
    static Rigidbody Scripted<T>(string name) where T : MonoBehaviour, new()
    {
        GameObject body = Make(name);
        body.AddComponent<T>();
        return body.AddComponent<Rigidbody>();
    }

    static GameObject Body(string name, string tag, Vector3 position, Vector3 scale)
    {
        GameObject body = Make(name, tag);
        body.transform.position = position;
        body.transform.localScale = scale;
        // Every body gets its own Box mesh, a unit cube that the transform's scale stretches to
        // the sizes given above.
        body.AddComponent<MeshFilter>().mesh = Box();
        body.AddComponent<MeshRenderer>().material = new Material();
        body.AddComponent<MeshCollider>().sharedMesh = body.GetComponent<MeshFilter>().mesh;
        body.AddComponent<Rigidbody>();
        return body;
    }

    /// <summary>
    /// A unit cube about the origin with uv, four vertices a face, each triangle wound so that
    /// (b - a) x (c - a) points out of the cube.
    /// </summary>
    public static Mesh Box()
    {
        var vertices = new List<Vector3>();
        var uv = new List<Vector2>();
        var triangles = new List<int>();
        for (int axis = 0; axis < 3; axis++)
        {
            for (int sign = -1; sign <= 1; sign += 2)
            {
                // Each axis gives two opposite faces: n is the face's centre, and u and v span the
                // face. Multiplying v by the sign flips the winding on the negative face, which
                // keeps the normals outward. For the +x face the vertices are (0.5, -0.5, -0.5),
                // (0.5, 0.5, -0.5), (0.5, 0.5, 0.5) and (0.5, -0.5, 0.5), and (b - a) x (c - a) =
                // (0, 1, 0) x (0, 1, 1) = (1, 0, 0).
                Vector3 n = Axis(axis) * (sign * 0.5f), u = Axis(axis + 1) * 0.5f, v = Axis(axis + 2) * (sign * 0.5f);
                // The indices are added before the face's vertices, while vertices.Count is still
                // the index of the face's first vertex: the third face starts at 8. Six faces give
                // 24 vertices and 36 indices.
                triangles.AddRange(new[] { 0, 1, 2, 0, 2, 3 }.Select(i => vertices.Count + i));
                vertices.AddRange(new[] { n - u - v, n + u - v, n + u + v, n - u + v });
                uv.AddRange(new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) });
            }
        }
        return new Mesh { vertices = vertices.ToArray(), uv = uv.ToArray(), triangles = triangles.ToArray() };
    }

    static Vector3 Axis(int i)
    {
        // i is taken mod 3, so axis + 1 and axis + 2 wrap around: Axis(3) is x and Axis(4) is y.
        return new Vector3(i % 3 == 0 ? 1 : 0, i % 3 == 1 ? 1 : 0, i % 3 == 2 ? 1 : 0);
    }
}
