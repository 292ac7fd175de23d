/*
 * Starts the game from command-line options, then runs typed text commands against it. Start sets
 * the host facts: platform, network, screen size and dpi. It points WWW_BASE_URL at a local server
 * when that variable is unset, gives the data folder to PlayerLoop, builds the scene through
 * SceneBuilder and boots the loop, and the instance it returns keeps the main camera. Run splits
 * each command and sends it to PlayerLoop for frames, pointer, keys and pause, to Click for calls
 * made through reflection, or to Shot for screenshots. Start must come first, because Run works on
 * the scene and camera that Start makes.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Does the engine's part: sets the host facts from the options, builds the scene, and runs the
/// typed commands (frames, pointer, keys, button clicks, pause, screenshots).
/// </summary>
public class GamePlayer
{
    /// <summary>
    /// Set by Start to the camera that SceneBuilder.Build returns; Shot renders through it.
    /// </summary>
    public Camera mainCamera;

    /// <summary>
    /// Options: --data DIR, --platform Android|IPhonePlayer, --screen WxH, --dpi N, --offline.
    /// </summary>
    public static GamePlayer Start(params string[] args)
    {
        // The defaults are set before the options are read, so any option overrides them, and each
        // call to Start sets them afresh.
        string data = "data";
        Application.platform = RuntimePlatform.Android;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Screen.width = 480;
        Screen.height = 800;
        Screen.dpi = 240;
        // An option that takes a value reads it with ++i, so the loop skips that value. A value
        // missing at the end throws IndexOutOfRangeException, and an unknown option stops Start
        // with ArgumentException.
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--data": data = args[++i]; break;
                // Enum.Parse is case-sensitive and throws for any name other than Android or
                // IPhonePlayer.
                case "--platform": Application.platform = Enum.Parse<RuntimePlatform>(args[++i]); break;
                case "--dpi": Screen.dpi = float.Parse(args[++i]); break;
                case "--offline": Application.internetReachability = NetworkReachability.NotReachable; break;
                case "--screen":
                    // "720x1280" gives width 720 and height 1280; text without an 'x' has no
                    // size[1] and throws.
                    string[] size = args[++i].Split('x');
                    Screen.width = int.Parse(size[0]);
                    Screen.height = int.Parse(size[1]);
                    break;
                default: throw new ArgumentException("unknown option " + args[i]);
            }
        }
        // The settings web service is asked on this machine unless told otherwise.
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("WWW_BASE_URL")))
            Environment.SetEnvironmentVariable("WWW_BASE_URL", "http://127.0.0.1:8089");

        // The data folder goes to PlayerLoop before the scene is built, and Boot runs only after
        // Build has made every object.
        PlayerLoop.Reset(data);
        GamePlayer player = new GamePlayer { mainCamera = SceneBuilder.Build() };
        PlayerLoop.Boot();
        return player;
    }

    public void Run(string command)
    {
        // Words are capped at four, and repeated spaces leave no empty words, so the fourth word
        // keeps the rest of the line: "click X Y.Z one two" gives the argument "one two".
        string[] words = command.Trim().Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        try
        {
            switch (words[0])
            {
                case "frames": PlayerLoop.Frames(int.Parse(words[1])); break;
                case "down": PlayerLoop.Press(float.Parse(words[1]), float.Parse(words[2])); break;
                case "move": PlayerLoop.Move(float.Parse(words[1]), float.Parse(words[2])); break;
                case "up": PlayerLoop.Release(); break;
                // "key" with any word other than escape falls through to the unknown-command
                // message; "key" with no second word throws, and the catch below prints the error.
                case "key" when words[1] == "escape": PlayerLoop.Escape(); break;
                case "click": Click(words[1], words[2], words.Length > 3 ? words[3] : null); break;
                // Pause reports the loss of focus before the pause, and resume undoes them in the
                // opposite order.
                case "pause":
                    PlayerLoop.Send("OnApplicationFocus", false);
                    PlayerLoop.Send("OnApplicationPause", true);
                    break;
                case "resume":
                    PlayerLoop.Send("OnApplicationPause", false);
                    PlayerLoop.Send("OnApplicationFocus", true);
                    break;
                case "shot": Shot(words[1]); break;
                default: Console.WriteLine("unknown command: " + command); break;
            }
        }
        catch (Exception e)
        {
            // Every failure is printed and Run returns normally, so a bad command never stops the
            // caller. Reflection wraps an exception thrown inside the called method in
            // TargetInvocationException, so the inner exception is printed instead.
            Console.WriteLine((e is TargetInvocationException ? e.InnerException : e).ToString());
        }
    }

    /// <summary>
    /// What a button's click does: calls COMPONENT.METHOD on the object, with ARG as a number,
    /// true/false, an enum value, a GameObject (NAME, PARENT/CHILDNAME or PARENT/INDEX) or text.
    /// </summary>
    private void Click(string objectName, string call, string argument)
    {
        // GetComponent finds the component by its type name. First takes the first public method
        // with that name and the right parameter count: one when an argument is given, none
        // otherwise. Overloads with the same count are not told apart, and no match throws
        // InvalidOperationException.
        string[] parts = call.Split('.');
        Component component = FindObject(objectName).GetComponent(parts[0]);
        int count = argument == null ? 0 : 1;
        MethodInfo method = component.GetType().GetMethods().First(m => m.Name == parts[1] && m.GetParameters().Length == count);
        object[] args = new object[count];
        if (count == 1)
        {
            Type type = method.GetParameters()[0].ParameterType;
            // A GameObject parameter is found by path and an enum by member name. Anything else
            // goes through Convert.ChangeType with the invariant culture, so "0.5" reads as one
            // half on any machine and "true" becomes a bool.
            if (type == typeof(GameObject)) args[0] = FindObject(argument);
            else if (type.IsEnum) args[0] = Enum.Parse(type, argument);
            else args[0] = Convert.ChangeType(argument, type, System.Globalization.CultureInfo.InvariantCulture);
        }
        // An exception thrown by the called method comes out wrapped in TargetInvocationException,
        // which Run unwraps.
        method.Invoke(component, args);
    }

    private static GameObject FindObject(string path)
    {
        // GameObject.Find looks up the first name. Each later part is a child index when it parses
        // as an integer and a child name otherwise: "Popups/2" is the third child of Popups, and
        // "SelectBar/ColorBar/red" is the red colour button.
        string[] names = path.Split('/');
        GameObject found = GameObject.Find(names[0]);
        for (int i = 1; i < names.Length; i++)
        {
            found = int.TryParse(names[i], out int index)
                ? found.transform.GetChild(index).gameObject
                : found.transform.Find(names[i]).gameObject;
        }
        if (found == null) throw new ArgumentException("no object " + path);
        return found;
    }

    /// <summary>
    /// Writes the main camera's picture as a PNG.
    /// </summary>
    public void Shot(string file)
    {
        // The picture is rendered off-screen at the current screen size. The camera draws into a
        // new RenderTexture, which is then made active so that ReadPixels copies from it.
        RenderTexture target = new RenderTexture(Screen.width, Screen.height, 0);
        RenderTexture previousTarget = mainCamera.targetTexture, previousActive = RenderTexture.active;
        mainCamera.targetTexture = target;
        mainCamera.Render();
        RenderTexture.active = target;
        // RGB24 has no alpha, so the saved PNG is fully opaque.
        Texture2D picture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        picture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
        // The earlier active texture and camera target are restored before the file is written, so
        // later renders go where they went before.
        RenderTexture.active = previousActive;
        mainCamera.targetTexture = previousTarget;
        File.WriteAllBytes(file, picture.EncodeToPNG());
        Console.WriteLine("shot " + file);
    }
}
