// The host: it does the engine's part that scene files would do. It builds each scene from the
// scripts, then runs frames on commands typed one a line (see README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

static class Program
{
    internal const string FirstScene = "Splash_Scene";
    static readonly float[] lanes = { -1.33f, 0.17f, 1.67f, 3.17f };

    /// <summary>
    /// The optional first argument names the save folder, "save" by default. Commands are then read
    /// one per line until input ends or a script calls Application.Quit, which sets Engine.quit.
    /// </summary>
    static void Main(string[] args)
    {
        Start(args.Length > 0 ? args[0] : "save");
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null) Run(line);
    }

    /// <summary>
    /// Builders must be registered before Engine.Load, which calls the named scene's builder and
    /// then sends Awake and Start to the new objects.
    /// </summary>
    internal static void Start(string saveFolder)
    {
        // CreateDirectory also returns a folder that already exists, so a second run reuses it.
        // Its full path becomes persistentDataPath, under which the scripts keep their files.
        Application.persistentDataPath = Directory.CreateDirectory(saveFolder).FullName;
        Engine.scenes["Splash_Scene"] = Splash;
        Engine.scenes["Menu_Scene"] = Menu;
        Engine.scenes["Play_Scene"] = Play;
        Engine.scenes["Shop_Scene"] = Shop;
        Engine.Load(FirstScene);
    }

    // Runs one command; each but wait and show runs one frame after its input.
    internal static void Run(string line)
    {
        // The line splits into at most two words, so a name with spaces stays whole: "click Play
        // Button" gives "click" and "Play Button". An empty line leaves the command null, which
        // falls to the help text.
        string[] words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        string command = words.FirstOrDefault(), name = words.ElementAtOrDefault(1);
        // Find skips objects that are not active in the hierarchy, so a button on a hidden canvas
        // is reported as missing.
        GameObject target = name == null ? null : GameObject.Find(name);
        // A missing target is reported before any frame runs, so a mistyped name does not advance
        // the game.
        if ((command == "click" && target?.GetComponent<Button>() == null) || (command == "toggle" && target?.GetComponent<Toggle>() == null)
            || (command == "mouse" && target == null))
        {
            Console.WriteLine("No " + name + " to " + command + " in " + Engine.scene);
            return;
        }
        switch (command)
        {
            case "wait":
                // Seconds become frames at 60 a second, rounded: "wait 0.5" runs 30 frames. The
                // loop stops early once a script quits.
                for (int i = (int)Math.Round(float.Parse(name, CultureInfo.InvariantCulture) * 60); i > 0 && !Engine.quit; i--) Engine.Frame();
                return;
            case "show":
                Show();
                return;
            case "click":
                // Listeners run now, before the frame. Safely prints an exception instead of
                // ending the host, and the frame still follows.
                Engine.Safely(target.GetComponent<Button>().onClick.Invoke);
                break;
            case "toggle":
                Engine.Safely(() => target.GetComponent<Toggle>().isOn = !target.GetComponent<Toggle>().isOn);
                break;
            case "mouse":
                // OnMouseDown goes straight to the enabled scripts of the target; no collider or
                // position is checked.
                Engine.SendToObject(target, "OnMouseDown");
                break;
            case "tap":
                // Scripts read this input during this command's frame, and Frame clears it at the
                // end, so a tap or key lasts exactly one frame.
                Input.touchList.Add(new Touch { phase = TouchPhase.Began });
                break;
            case "back":
                Input.keysDown.Add(KeyCode.Escape);
                break;
            default:
                Console.WriteLine("Commands: wait SECONDS, click NAME, toggle NAME, mouse NAME, tap, back, show");
                return;
        }
        Engine.Frame();
    }

    /// <summary>
    /// Prints only active objects that have something to show, prefixed by their parent's name.
    /// Hidden canvases and their children are left out.
    /// </summary>
    static void Show()
    {
        Console.WriteLine("Scene: " + Engine.scene);
        foreach (GameObject o in Engine.objects.Where(o => o.activeInHierarchy))
        {
            List<string> shown = new List<string>();
            if (o.GetComponent<Button>() is Button button) shown.Add("button" + (button.image.sprite != null ? " " + button.image.sprite.name : ""));
            if (o.GetComponent<Text>() is Text text && text.enabled) shown.Add("\"" + text.text + "\"");
            if (o.GetComponent<Toggle>() is Toggle toggle) shown.Add(toggle.isOn ? "on" : "off");
            if (o.GetComponent<SpriteRenderer>() is SpriteRenderer sprite) shown.Add(sprite.sprite?.name);
            if (o.GetComponent<Rigidbody2D>() != null) shown.Add("at " + o.transform.position);
            string parent = o.transform.parent == null ? "" : o.transform.parent.gameObject.name + "/";
            if (shown.Count > 0) Console.WriteLine("  " + parent + o.name + ": " + string.Join(", ", shown));
        }
    }

    // The object of a script, and for each of its fields that is a component, the object of that
    // name in the scene, else a new one named after the field; sprites and sounds are blank.
    static T Script<T>() where T : MonoBehaviour
    {
        // The object takes the script's type name, so Find and later Script calls can reach it by
        // that name.
        T script = new GameObject(typeof(T).Name).AddComponent<T>();
        foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (field.FieldType == typeof(Sprite) || field.FieldType == typeof(AudioClip))
            {
                UnityEngine.Object blank = (UnityEngine.Object)Activator.CreateInstance(field.FieldType);
                blank.name = field.Name;
                field.SetValue(script, blank);
            }
            else if (typeof(Component).IsAssignableFrom(field.FieldType))
            {
                // The first Script call that needs a field's name makes the object, and later
                // calls reuse it, so the order of calls in a builder decides which script creates
                // it. Prefabs are not in Engine.objects and are never matched.
                GameObject o = Engine.objects.FirstOrDefault(x => x.name == field.Name) ?? new GameObject(field.Name);
                field.SetValue(script, o.GetComponent(field.FieldType) ?? o.AddComponent(field.FieldType));
            }
        }
        return script;
    }

    /// <summary>
    /// Children follow the parent's active state through activeInHierarchy, so hiding a canvas
    /// hides its children from Find, Show and the frame.
    /// </summary>
    static void Under(Component parent, params Component[] children)
    {
        foreach (Component child in children) child.transform.SetParent(parent.transform);
    }

    /// <summary>
    /// The box is centred on the position: Box(o, -2.5, 0.92, 0.2, 8) covers x from -2.6 to -2.4
    /// and y from -3.08 to 4.92.
    /// </summary>
    static Collider2D Box(GameObject o, float x, float y, float width, float height)
    {
        o.transform.position = new Vector3(x, y, 0);
        Collider2D box = o.AddComponent<Collider2D>();
        box.width = width;
        box.height = height;
        return box;
    }

    // A prefab right of the screen, kept out of the scene until MineController copies it.
    static GameObject Prefab(string name, string tag, float y, float height = 1)
    {
        // Instantiate copies the tag and the components, so every copy keeps this tag and its
        // MoveMine script.
        GameObject prefab = new GameObject(name, false) { tag = tag };
        prefab.AddComponent<MoveMine>();
        Box(prefab, 4, y, 1, height);
        return prefab;
    }

    static void Splash()
    {
        Script<SplashSceneScript>();
        Script<LeaderboardHandlerScript>();
        Script<QuitGameScript>();
    }

    static void Menu()
    {
        Script<ButtonHandler>();
        SettingsScript settings = Script<SettingsScript>();
        Under(settings.settingsCanvas, settings.privacyButton, settings.tcButton, settings.closeButton, settings.consentToggle);
        Script<BannerScript>();
        Script<InAppPurchases>();
        PurchaseCanvasHandler purchase = Script<PurchaseCanvasHandler>();
        Under(purchase.purchaseCanvas, purchase.purchaseText, purchase.okButton);
        Box(Script<menuPlay>().gameObject, 0, 0, 2, 1);
        ConsentScript consent = Script<ConsentScript>();
        Under(consent.consentCanvas, consent.acceptButton, consent.declineButton);
    }

    /// <summary>
    /// Values set in a builder are in place before Awake and Start, which Load sends after the
    /// builder returns. The player's Collider2D keeps the default 1 by 1 box, so trigger checks
    /// reach it.
    /// </summary>
    static void Play()
    {
        Player player = Script<Player>();
        player.gameObject.AddComponent<Rigidbody2D>();
        player.gameObject.AddComponent<SpriteRenderer>();
        player.gameObject.AddComponent<Collider2D>();
        ScoreCounter counter = Script<ScoreCounter>();
        counter.ScoreText.text = "0";
        Box(counter.gameObject, -2.5f, 0.92f, 0.2f, 8);
        MineController mines = Script<MineController>();
        mines.MineSpawner = 1.5f;
        // There is one mine and one pickup per lane, numbered from 1: lane index 2 gives Mine3 and
        // Pickup3 at y 1.67.
        GameObject[] mine = lanes.Select((y, i) => Prefab("Mine" + (i + 1), "Mine", y)).ToArray();
        GameObject[] pickup = lanes.Select((y, i) => Prefab("Pickup" + (i + 1), "Pickup", y)).ToArray();
        (mines.Mine1, mines.Mine2, mines.Mine3, mines.Mine4) = (mine[0], mine[1], mine[2], mine[3]);
        (mines.Pickup1, mines.Pickup2, mines.Pickup3, mines.Pickup4) = (pickup[0], pickup[1], pickup[2], pickup[3]);
        mines.Wave = Prefab("Wave", "Untagged", 4.5f);
        mines.MovingCounter = Prefab("MovingCounter", "Point", 0.92f, 6);
        Box(Script<MineSweeper>().gameObject, -4, 0.92f, 0.2f, 10);
        Script<InterstitialScript>();
    }

    static void Shop()
    {
        ShopScript shop = Script<ShopScript>();
        // Each skin button gets a child object with a Text, which the button's
        // GetComponentInChildren<Text> finds.
        foreach (Button skin in new[] { shop.blueSubButton, shop.greySubButton, shop.greenSubButton, shop.standardSubButton, shop.blackSubButton, shop.whiteSubButton })
            Under(skin, new GameObject("Text").AddComponent<Text>());
    }
}
