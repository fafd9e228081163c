/*
 * Drives the game from a text script. Main registers the scenes, starts on Splash and hands each
 * input line to Run, which turns it into engine input, printed state or frame steps. Commands that
 * act on the game run one frame afterwards so their effect takes hold, while gui and show only
 * print. Both Frames and Main check Engine.QuitRequested, so a quit stops frame stepping at once
 * and the read loop before the next line.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// The host program: plays the engine's part. It starts the game on the Splash scene and reads
/// commands from standard input, one a line, running frames between them (see README.md).
/// </summary>
public static class Program
{
    public static void Main()
    {
        SceneList.Register();
        Engine.Start("Splash");
        string line;
        // Reading stops at end of input as well as on quit, but only a quit prints the marker
        // below.
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # are skipped.
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            // rest is the raw text after the command with its inner spaces kept, so "click Start
            // Game" gives args [Start, Game] and rest "Start Game".
            Run(words[0], words.Skip(1).ToArray(), line.Trim().Substring(words[0].Length).Trim());
        }
        if (Engine.QuitRequested) Console.WriteLine("[quit]");
    }

    /// <summary>
    /// Invariant culture makes 0.5 parse the same under any machine locale.
    /// </summary>
    private static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    private static void Frames(int n)
    {
        for (int i = 0; i < n && !Engine.QuitRequested; i++) Engine.Frame();
    }

    private static void Run(string command, string[] args, string rest)
    {
        switch (command)
        {
            case "frames": Frames(int.Parse(args[0])); break;
            // Seconds become whole frames rounded up: with a step of 0.02, wait 0.05 gives 2.5,
            // which rounds to 3 frames.
            case "wait": Frames((int)Math.Ceiling(Number(args[0]) / Engine.Step)); break;
            case "gui":
                foreach (string control in Engine.GuiListing()) Console.WriteLine(control);
                // Unity's bool test on t drops objects that have no GUIText, and the enabled check
                // leaves out disabled ones.
                foreach (GUIText text in Engine.SceneObjects().Select(go => (GUIText)go.GetComponent(typeof(GUIText))).Where(t => t && t.enabled))
                    Console.WriteLine("GUIText " + text.name + " '" + text.text + "'");
                break;
            case "click":
                if (!Engine.Click(rest)) Console.WriteLine("no control " + rest);
                Frames(1);
                break;
            // The control index may carry a leading #, so "slide #2 0.5" and "slide 2 0.5" do the
            // same thing.
            case "slide": Engine.Slide(int.Parse(args[0].TrimStart('#')), Number(args[1])); Frames(1); break;
            case "key": Engine.Key(rest); Frames(1); break;
            case "hold": Engine.Hold(rest); Frames(1); break;
            case "release": Engine.Release(rest); Frames(1); break;
            case "mouse": Engine.Mouse(Number(args[0]), Number(args[1])); Frames(1); break;
            case "tilt": Engine.Tilt(Number(args[0]), Number(args[1]), Number(args[2])); Frames(1); break;
            case "move":
                GameObject moved = Find(args[0]);
                if (moved) moved.transform.position = new Vector3(Number(args[1]), Number(args[2]), Number(args[3]));
                Frames(1);
                break;
            case "trigger": Contact(args, (a, b) => Engine.Trigger(a, b)); break;
            // The optional third word is passed on, and 1 is used when it is absent.
            case "collide": Contact(args, (a, b) => Engine.Collide(a, b, args.Length > 2 ? Number(args[2]) : 1)); break;
            case "show": Show(Find(rest)); break;
            case "pause":
                // The game sees a pause and then a resume, with one frame between them.
                Engine.SendToAll("OnApplicationPause", true);
                Frames(1);
                Engine.SendToAll("OnApplicationPause", false);
                Frames(1);
                break;
            case "quit": Engine.Quit(); break;
            default: Console.WriteLine("unknown command " + command); break;
        }
    }

    private static GameObject Find(string name)
    {
        GameObject go = GameObject.Find(name);
        // The missing result is still returned, so each caller tests it itself.
        if (!go) Console.WriteLine("no object " + name);
        return go;
    }

    private static void Contact(string[] args, Action<GameObject, GameObject> send)
    {
        GameObject a = Find(args[0]), b = Find(args[1]);
        if (a && b) send(a, b);
        // The frame runs even when an object was not found.
        Frames(1);
    }

    private static void Show(GameObject go)
    {
        if (!go) return;
        Transform t = go.transform;
        Console.WriteLine(go.name + " position " + t.position + " rotation " + t.eulerAngles + " scale " + t.localScale + " active " + go.active);
        Console.WriteLine("  children: " + string.Join(", ", Enumerable.Range(0, t.childCount).Select(i => Engine.ChildName(t, i))));
        // GetComponentsInChildren is filtered back to the components on go itself, while the mesh
        // lines below include children.
        Console.WriteLine("  components: " + string.Join(", ", go.GetComponentsInChildren(typeof(Component)).Where(c => c.gameObject == go).Select(c => c.GetType().Name)));
        if (go.renderer)
            Console.WriteLine("  materials: " + string.Join(", ", go.renderer.sharedMaterials.Select(m => m == null ? "none" : m.name
                + (m.mainTexture != null ? " (" + m.mainTexture.name + " " + m.mainTexture.width + "x" + m.mainTexture.height + ")" : ""))));
        if (go.rigidbody) Console.WriteLine("  velocity " + go.rigidbody.velocity + " angular velocity " + go.rigidbody.angularVelocity);
        // Meshes are listed for go and all its children, and the triangle count is the index count
        // divided by three.
        foreach (MeshFilter filter in go.GetComponentsInChildren(typeof(MeshFilter)))
            if (filter.sharedMesh != null)
                Console.WriteLine("  mesh " + filter.gameObject.name + ": " + filter.sharedMesh.vertices.Length + " vertices, " + filter.sharedMesh.triangles.Length / 3 + " triangles");
    }
}
