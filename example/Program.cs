/*
 * Drives the game from the console. Main prints the first screen, then reads one command a line,
 * and Run turns each command into one or more Host.Frame calls that carry mouse, button, key,
 * wheel or GUI-click input. After the input frames, Settle keeps running frames while each one
 * loads a scene, so a scene change is never shown halfway. Screen then reads the active objects
 * back out of Host as text: GUI texts, the last frame's controls and drawn textures, line
 * renderers, bodies with their meshes and joints, the camera and the two audio sources. Start must
 * run before Run or Screen, because it gives Host its scenes and loads scene 0.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Starts the game as the engine would, turns each typed command into the user's input for the
/// frames it takes, and prints what the screen shows after them.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Console.Write(Start());
        string line;
        // The loop ends when ReadLine gives null at the end of input; an empty line is still a
        // command and gets the unknown-command reply.
        while ((line = Console.ReadLine()) != null)
        {
            // Echoing the command keeps each screen in the output next to the command that
            // produced it.
            Console.WriteLine("> " + line);
            Console.Write(Run(line));
        }
    }

    /// <summary>Loads scene 0 and runs its first frames.</summary>
    public static string Start()
    {
        Host.Start(Scenes.All);
        Settle(Host.Frame());
        return Screen();
    }

    public static string Run(string command)
    {
        // Words are split on single spaces only, so two spaces make an empty word; rest is
        // everything after the first word, trimmed, so "click A B" gives rest "A B".
        string[] words = command.Split(' ');
        string rest = command.Substring(words[0].Length).Trim();
        // n holds every word after the first as a number, or NaN where it does not parse: "drag 10
        // 20 x 40" gives [10, 20, NaN, 40], which the usage check turns away.
        float[] n = words.Skip(1).Select(w => float.TryParse(w, out float f) ? f : float.NaN).ToArray();
        string seen = "";
        switch (words[0])
        {
            case "click":
                // Only labels listed by the previous frame's OnGUI can be clicked; a toggle is
                // listed as "label: on" or "label: off", so the prefix test lets "click label"
                // reach it.
                if (!Host.controls.Any(c => c == rest || c.StartsWith(rest + ": "))) return "\"" + rest + "\" is not on screen\n";
                Host.Frame(click: rest);
                break;
            case "drag":
            case "ctrl-drag":
            case "middle-drag":
                if (n.Length != 4 || n.Any(float.IsNaN)) return "usage: " + words[0] + " X0 Y0 X1 Y1\n";
                // Middle-drag uses button 2 and the other drags use button 0; ctrl-drag holds Left
                // Control in all three frames.
                int button = words[0] == "middle-drag" ? 2 : 0;
                bool control = words[0] == "ctrl-drag";
                // A drag takes three frames: the button is pressed and held at the start point,
                // held at the end point, then released there with nothing held.
                Host.Frame(n[0], n[1], button, button, control: control);
                Host.Frame(n[2], n[3], button, control: control);
                // The line is read after the held frame and before the release frame, so the
                // output shows it as it stood while the button was still down.
                seen = Line();
                Host.Frame(n[2], n[3], released: button, control: control);
                break;
            case "scroll":
                if (n.Length != 1 || float.IsNaN(n[0])) return "usage: scroll DY\n";
                Host.Frame(scroll: n[0]);
                break;
            case "touch":
            case "leave":
                GameObject other = GameObject.Find(rest);
                if (other == null) return "no \"" + rest + "\" in the scene\n";
                // The target is found by the name Target. Touch queues OnCollisionEnter and leave
                // queues OnCollisionExit for both objects, and Host sends them in the next frame's
                // physics step, which the following call runs.
                Host.Collide(GameObject.Find("Target"), other, words[0] == "touch");
                Host.Frame();
                break;
            case "login":
                // The rest of the line reaches the script as the message's argument; the frame
                // that lets the script act is the one run after the switch.
                GameObject.Find("KongregateAPI").SendMessage("OnKongregateAPILoaded", rest);
                break;
            case "wait":
                if (n.Length != 1 || float.IsNaN(n[0])) return "usage: wait N\n";
                bool loaded = false;
                // Runs N frames and rounds a fraction up, since i is compared with the float: wait
                // 2.5 runs 3 frames and wait 0 runs none. Only the last frame's load result
                // reaches Settle, and this command returns without the extra frame that the other
                // commands get.
                for (int i = 0; i < n[0]; i++) loaded = Host.Frame();
                Settle(loaded);
                return Screen();
            default:
                return "unknown command \"" + words[0] + "\"; commands: click, drag, ctrl-drag, middle-drag, scroll, touch, leave, login, wait\n";
        }
        // Every other accepted command ends with one frame without input and then settles, so the
        // screen shows the game after it has reacted.
        Settle(Host.Frame());
        return (seen == "" ? "" : "while dragging: " + seen) + Screen();
    }

    // Runs frames until one loads no scene, so that the screen shows the scene that was loaded.
    static void Settle(bool loaded)
    {
        while (loaded) loaded = Host.Frame();
    }

    static string Line()
    {
        // Each enabled LineRenderer on an active object is shown by its first two positions, one
        // per output line.
        return string.Concat(Host.objects.Where(o => o.active).Select(o => o.GetComponent<LineRenderer>()).Where(l => l != null && l.enabled)
            .Select(l => "line " + l.positions[0] + " to " + l.positions[1] + ", width " + l.width + "\n"));
    }

    public static string Screen()
    {
        // loadedLevel changes only on a load that is not additive, so a scene added on top keeps
        // the number of the scene below it.
        var s = new StringBuilder("scene " + Application.loadedLevel + "\n");
        foreach (GameObject o in Host.objects.Where(o => o.active))
        {
            GUIText text = o.GetComponent<GUIText>();
            // Line breaks inside a text become spaces, so each text stays on one output line.
            if (text != null && text.enabled) s.Append("text: " + text.text.Replace("\n", " ") + "\n");
        }
        if (Host.controls.Count > 0) s.Append("controls: " + string.Join(" | ", Host.controls) + "\n");
        ProgressBar bar = GameObject.Find("ProgressBar")?.GetComponent<ProgressBar>();
        // The bar is listed only while bShow is set, followed in order by the textures that the
        // last OnGUI drew.
        if (bar != null && bar.bShow) s.Append("progress " + bar.value.ToString("0.###") + ": " + string.Join(", ", Host.drawn) + "\n");
        s.Append(Line());
        // Bodies are active objects with a mesh or a rigidbody. The scripted objects such as
        // Dropper have a rigidbody but no mesh, so they show a name, a tag and body state without
        // vertex counts.
        foreach (GameObject o in Host.objects.Where(o => o.active && (o.GetComponent<MeshFilter>() != null || o.rigidbody != null)))
        {
            s.Append(Name(o) + " [" + o.tag + "]");
            Mesh mesh = o.GetComponent<MeshFilter>()?.mesh;
            // The triangle list holds three indices per triangle, so a Box prints 24 vertices and
            // 12 triangles.
            if (mesh != null) s.Append(" " + mesh.vertexCount + " vertices, " + mesh.triangles.Length / 3 + " triangles");
            Rigidbody body = o.rigidbody;
            if (body != null) s.Append(", gravity " + (body.useGravity ? "on" : "off") + (body.asleep ? ", asleep" : "") + ", torque " + body.torque);
            foreach (Joint joint in o.GetComponents<Joint>())
                s.Append(", " + joint.GetType().Name + " to " + (joint.connectedBody == null ? "the world" : Name(joint.connectedBody.gameObject)));
            s.Append("\n");
        }
        if (Camera.main != null) s.Append("camera at " + Camera.main.transform.position + "\n");
        GameObject sound = GameObject.Find("SoundManager");
        if (sound != null)
        {
            // Music comes from the Background child, found by path under SoundManager; effects
            // come from SoundManager's own source.
            s.Append("music: " + Source(GameObject.Find("SoundManager/Background").audio) + "\n");
            s.Append("effects: " + Source(sound.audio) + "\n");
        }
        return s.ToString();
    }

    // A cut's halves are all "New Game Object", so each body is named with where its mesh stands.
    static string Name(GameObject o)
    {
        Mesh mesh = o.GetComponent<MeshFilter>()?.mesh;
        // mesh.center is in local space, so ToWorld scales, turns and moves it: a Block of scale 1
        // at (-4, 2, 0), whose box is centred on its origin, shows as "Block at (-4, 2, 0)".
        return o.name + (mesh == null ? "" : " at " + o.transform.ToWorld(mesh.center));
    }

    static string Source(AudioSource source)
    {
        return (source.clip == null ? "no clip" : source.clip.name) + (source.isPlaying ? ", playing" : ", stopped") + ", volume " + source.volume;
    }
}
