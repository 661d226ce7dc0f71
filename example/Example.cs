// The start: plays the engine's part, builds scene 0 in code and runs the game from typed lines (see README).
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Runs the game without an engine window. Start prepares devices and scene 0, Run turns one typed
/// command into input events and frames, and Print writes the resulting state, so the console loop
/// and the tests share one path.
/// </summary>
public static class Example
{
    /// <summary>
    /// Public|NonPublic alone matches nothing. Each use adds Static or Instance, so private methods
    /// are reached as well as public ones.
    /// </summary>
    const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic;

    static void Main(string[] args)
    {
        // The first argument, when it parses as an integer, is the gamepad count; otherwise there
        // is one pad. "two" and "split" may appear in any position and are inverted into the
        // scene's single-player and joined-legs flags, so "3 two" gives three pads, two players
        // and joined legs.
        Start(args.Length > 0 && int.TryParse(args[0], out int pads) ? pads : 1, args.Contains("two"), args.Contains("split"));
        bool quit = false;
        Application.quitting += () => quit = true;
        // The loop starts from an empty line, which Run treats as zero frames, so the starting
        // state is printed before any input. A quit raised while a line runs still lets that
        // line's state print.
        for (string line = ""; line != null && !quit; line = Console.ReadLine())
        {
            Run(line);
            Print();
        }
    }

    public static void Start(int pads, bool twoPlayers = false, bool splitLegs = false)
    {
        // Reset empties the static engine, device, action and tween lists, so Start can be called
        // again, as the tests do, without leftovers from an earlier game.
        Engine.Reset();
        // Set after Reset, which puts 0.02 back. With a 0.01 s step each 1/60 s frame runs one or
        // two fixed steps: 0.0167 gives one step and leaves 0.0067, which the next frame's 0.0233
        // turns into two.
        Time.fixedDeltaTime = 0.01f;
        // The keyboard comes first so Keyboard.current exists for "key" commands. Pads are counted
        // apart from it, so "pad 0" is the first gamepad.
        InputSystem.AddDevice<Keyboard>();
        for (int i = 0; i < pads; i++) InputSystem.AddDevice<Gamepad>();
        // Calls each static method marked RuntimeInitializeOnLoadMethod in the game's assembly, as
        // Unity does before the first scene. Here the call comes after the devices exist and
        // before the scene is built.
        foreach (var method in typeof(GameController).Assembly.GetTypes().SelectMany(t => t.GetMethods(Any | BindingFlags.Static)))
            if (method.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute))) method.Invoke(null, null);
        // Scene 0 is a closure over the mode flags, so a later reload through
        // SceneManager.LoadScene(0) rebuilds fresh objects in the same modes.
        SceneManager.scenes = new Action[] { () => BuildScene(!twoPlayers, !splitLegs) };
        // Loading builds the objects and then runs Awake and Start on them before any frame.
        Engine.Load(0);
    }

    static void BuildScene(bool singlePlayerMode, bool joinedLegsMode)
    {
        // The player body sits at the origin, so the limb and claw positions below are also world
        // positions until it moves.
        var body = Add<Rigidbody2D>("Player");
        var player = body.gameObject.AddComponent<Player>();
        // The tests expect these values to reach the joints: every spring ends with damping 0.5
        // and frequency 5, and the RelativeJoint2D with max torque 50.
        var settings = player.physicSettings = ScriptableObject.CreateInstance<PhysicSettings>();
        (settings.dampingRatio, settings.frequency, settings.levelingForce) = (0.5f, 5, 50);
        player.frictionJoint = body.gameObject.AddComponent<FrictionJoint2D>();
        body.gameObject.AddComponent<RelativeJoint2D>();
        Collide(body, "Player", 0.5f);
        var halves = new GameController.Half[2];
        for (int i = 0; i < 2; i++)
        {
            // side is -1 for the left half and +1 for the right. So the arms rest at (±1.5, 1),
            // the legs at (±1, -1.5), and each pinch point 0.6 outward from its arm.
            float side = i * 2 - 1;
            var arm = Limb(body, side * 1.5f, 1);
            var claw = arm.gameObject.AddComponent<Pincher>();
            (claw.left, claw.right, claw.pinchPoint) = (Add<Transform>("Jaw", arm.transform), Add<Transform>("Jaw", arm.transform), Add<Transform>("Pinch point", arm.transform, side * 0.6f));
            (claw.angleLimits, claw.joint) = (new Vector2(40, 5), arm.gameObject.AddComponent<FixedJoint2D>());
            // halves[0] is the left half and halves[1] the right, matching leftHalf and rightHalf
            // below.
            halves[i] = new GameController.Half { arm = arm, leg = Limb(body, side, -1.5f), pincher = claw };
        }
        // The rock sits just beyond the left arm's rest. With the stick at (-1, 0.5) the arm moves
        // to (-2.5, 1.5) and its pinch point to (-3.1, 1.5), which is 0.1 from the rock's centre
        // and inside its 0.3 radius.
        Collide(Add<Rigidbody2D>("Rock", null, -3.2f, 1.5f), "Untagged", 0.3f);
        // The pearl is a trigger far out at (114, 1). A collider overlapping its 0.5 radius makes
        // the physics step send OnTriggerEnter2D to the pearl's behaviours.
        var pearl = Add<Pearl>("Pearl", null, 114, 1);
        pearl.glow = Add<Transform>("Glow", pearl.transform);
        Collide(pearl, "Untagged", 0.5f).isTrigger = true;
        var win = Add<UIWin>("Win");
        (win.fade, win.yay) = (Add<Image>("Fade"), Add<Image>("Yay"));
        // Both win images start fully transparent, since Image colours otherwise begin at alpha 1.
        win.fade.color.a = win.yay.color.a = 0;
        var game = Add<GameController>("Game");
        (game.player, game.logo, game.leftHalf, game.rightHalf) = (player, Add<Image>("Logo"), halves[0], halves[1]);
        (game.singlePlayerMode, game.joinedLegsMode, game.gamePads) = (singlePlayerMode, joinedLegsMode, new GameObject("Gamepads"));
        // Hiding the overlay parent hides every GamepadUI under it from FindObjectsOfType, so they
        // get no Awake, Start or Update until it is shown.
        game.gamePads.SetActive(false);
        for (int i = 0; i < 2; i++)
        {
            var overlay = Add<GamepadUI>("Gamepad", game.gamePads.transform);
            // controlIndex 0 and 1 give one overlay per pad. The knobs are created as scene roots,
            // not under the overlay.
            overlay.controlIndex = i;
            (overlay.leftStick, overlay.rightStick, overlay.button) = (Add<RectTransform>("Knob"), Add<RectTransform>("Knob"), Add<RectTransform>("Knob"));
        }
    }

    /// <summary>
    /// Reusing a component the node already has matters for Transform. Every new node has one, so
    /// Add&lt;Transform&gt; returns the node's own transform, placed at (x, y) under parent.
    /// </summary>
    static T Add<T>(string name, Transform parent = null, float x = 0, float y = 0) where T : Component, new()
    {
        var node = new GameObject(name);
        (node.transform.parent, node.transform.localPosition) = (parent, new Vector3(x, y, 0));
        return node.GetComponent<T>() ?? node.AddComponent<T>();
    }

    /// <summary>
    /// Returns the collider so a caller can make it a trigger, as is done for the pearl.
    /// </summary>
    static Collider2D Collide(Component on, string tag, float radius)
    {
        on.gameObject.tag = tag;
        var collider = on.gameObject.AddComponent<Collider2D>();
        collider.radius = radius;
        return collider;
    }

    /// A limb on a spring at its rest anchor (x, y) from the player, drawn as a line of four points.
    static BodyPart Limb(Rigidbody2D player, float x, float y)
    {
        // The limb's start position and its spring's connected anchor are the same (x, y) relative
        // to the player, so it begins at rest. BodyPart takes that anchor as its rest point in
        // Awake.
        var limb = Collide(Add<Rigidbody2D>("Limb", player.transform, x, y), "Player", 0.3f).gameObject;
        var spring = limb.AddComponent<SpringJoint2D>();
        (spring.connectedBody, spring.connectedAnchor) = (player, new Vector2(x, y));
        var line = limb.AddComponent<LineRenderer>();
        line.positionCount = 4;
        // The points run evenly from the player's origin to the rest point. For the left arm at
        // (-1.5, 1) they are (0, 0), (-0.5, 0.33), (-1, 0.67) and (-1.5, 1).
        line.SetPositions(new[] { 0f, 1, 2, 3 }.Select(k => new Vector3(x * k / 3, y * k / 3, 0)).ToArray());
        limb.AddComponent<LimbRenderer>().parent = player.transform;
        return limb.AddComponent<BodyPart>();
    }

    /// <summary>
    /// A number runs that many frames. "pad i control v" or "pad i control x y" sets a control on
    /// gamepad i and runs one frame. "key K" presses and releases key K within one frame, "add"
    /// plugs in a gamepad, and "menu item" calls matching context-menu methods. Any other line runs
    /// no frame.
    /// </summary>
    public static void Run(string line)
    {
        // The appended space gives one-word lines a second word. It also makes "pad 0 leftStick 1
        // 0" split into six words, which is how a stick value is told from a button value.
        var words = (line + " ").Split(' ');
        int frames = int.TryParse(words[0], out int count) ? count : words[0] == "pad" ? 1 : 0;
        if (words[0] == "pad")
        {
            var control = InputSystem.devices.OfType<Gamepad>().ElementAt(int.Parse(words[1]))[words[2]];
            // Six words or more give a Vector2 from the fourth and fifth words; otherwise the
            // fourth word is a float. "pad 0 start 1" has five words and sets 1.
            InputSystem.QueueDeltaStateEvent(control, words.Length > 5 ? new Vector2(float.Parse(words[3]), float.Parse(words[4])) : (object)float.Parse(words[3]));
        }
        if (words[0] == "key")
        {
            var key = Keyboard.current[Enum.Parse<Key>(words[1])];
            InputSystem.QueueDeltaStateEvent(key, 1f);
            // The key stays down for exactly one frame, so that frame's Update sees the press, and
            // the key is released before the next frame.
            Engine.Frame(1 / 60f);
            InputSystem.QueueDeltaStateEvent(key, 0f);
        }
        if (words[0] == "add") InputSystem.AddDevice<Gamepad>();
        if (words[0] == "menu")
            foreach (var behaviour in Object.FindObjectsOfType<MonoBehaviour>())
                foreach (var method in behaviour.GetType().GetMethods(Any | BindingFlags.Instance))
                    if (method.GetCustomAttribute<ContextMenu>()?.menuItem == words[1]) method.Invoke(behaviour, null);
        // Frames run after the event is queued, so the counted frames see the new input.
        for (; frames > 0; frames--) Engine.Frame(1 / 60f);
    }

    static void Print()
    {
        var game = Object.FindObjectOfType<GameController>();
        var pearl = Object.FindObjectOfType<Pearl>();
        var win = Object.FindObjectOfType<UIWin>();
        // Takes the first overlay under the overlay parent, which is pad 0's, and reads it even
        // while it is hidden.
        var pad = game.gamePads.transform.GetComponentsInChildren<GamepadUI>()[0];
        // The logo shows its alpha while it is active and "hidden" otherwise. The player part ends
        // with its body's rotation.
        Console.WriteLine($"time {Time.timeScale} step {Time.fixedDeltaTime} easy {GameController.easyMode} overlay {game.gamePads.activeSelf} logo {(game.logo.gameObject.activeSelf ? game.logo.color.a : "hidden")} player {game.player.transform.position} {game.player.GetComponent<Rigidbody2D>().rotation}");
        foreach (var half in new[] { game.leftHalf, game.rightHalf })
        {
            var line = new Vector3[4];
            half.arm.GetComponent<LineRenderer>().GetPositions(line);
            var claw = half.pincher;
            // "holds" names the body that the claw's fixed joint connects to, or "-" while the
            // joint is disabled.
            Console.WriteLine($"arm {half.arm.input} leg {half.leg.input} hand {half.arm.transform.position} line {line[3]} pinch {claw.value} jaw {claw.left.localRotation.eulerAngles.z} holds {(claw.joint.enabled ? claw.joint.connectedBody.gameObject.name : "-")}");
        }
        Console.WriteLine($"knobs {pad.leftStick.localPosition} {pad.rightStick.localPosition} {pad.button.localPosition} won {pearl.won} glow {pearl.glow.localScale.x} fade {win.fade.color.a} yay {win.yay.color.a}");
    }
}
