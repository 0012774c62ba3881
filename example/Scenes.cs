/*
 * Builds each scene from GameObjects made through the stub engine's constructors, so each object
 * joins Engine.objects as it is created, and fills the scripts' private serialized fields by
 * reflection through Set. Game lays out the floor and a trigger box far below it, two penguins and
 * two robots, the robot part meshes, a piece template handed to Engine.Prefab before the spawner
 * gets it, sound, an inactive end canvas, the game manager and the camera. The layer numbers are
 * used both as objects' layer fields and as bits in the masks, so the two must stay in step.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// Builds the two scenes in code, as Unity would load them from the scene files; art is blank named placeholders.
public static class Scenes
{
    /// <summary>
    /// Layers are bit indices in masks, so checkMask below is 1&lt;&lt;9 | 1&lt;&lt;10 |
    /// 1&lt;&lt;11 = 512 + 1024 + 2048 = 3584, and groundMask is 1&lt;&lt;8 = 256.
    /// </summary>
    const int Ground = 8, Pieces = 9, Players = 10, Robots = 11;

    public static void Menu()
    {
        var menu = new GameObject("StartMenu").AddComponent<StartMenu>();
        menu.background = new GameObject("Background").AddComponent<Image>().transform;
        menu.background.GetComponent<Image>().sprite = new Sprite { name = "menu background" };
        menu.p1Toggle = new GameObject("Player1 ready").AddComponent<Toggle>();
        menu.p2Toggle = new GameObject("Player2 ready").AddComponent<Toggle>();
    }

    public static void Game()
    {
        var floor = new GameObject("Floor") { layer = Ground };
        // The box spans y from -1 to 0, so the floor's top face is at height 0, where the penguins
        // and robots are placed.
        Box(floor, new Vector3(0, -0.5f, 0), new Vector3(20, 1, 12), false);
        Show(floor, "ice floor");
        var deathFloor = new GameObject("DeathFloor");
        deathFloor.transform.position = new Vector3(0, -10, 0);
        // This trigger spans y from -11 to -9 and 200 by 200 across, far past the 20 by 12 floor.
        Box(deathFloor, Vector3.zero, new Vector3(200, 2, 200), true);
        deathFloor.AddComponent<DeathFloor>();

        var player1 = Penguin(PlayerN.Player1, new Vector3(-4, 0, 0));
        var player2 = Penguin(PlayerN.Player2, new Vector3(4, 0, 0));
        Robot(PlayerN.Player1, new Vector3(-8, 0, 4));
        Robot(PlayerN.Player2, new Vector3(8, 0, 4));

        var info = new GameObject("RobotInfo").AddComponent<RobotInfo>();
        info.heads = Meshes("head");
        info.torsos = Meshes("torso");
        info.arms = Meshes("arm");
        info.legs = Meshes("leg");
        info.pelves = Meshes("pelvis");

        var piece = new GameObject("Piece") { tag = "RobotPiece", layer = Pieces };
        piece.AddComponent<Piece>();
        piece.AddComponent<Rigidbody>();
        Box(piece, Vector3.zero, Vector3.one * 1.5f, false);
        var reach = piece.AddComponent<SphereCollider>();
        reach.radius = 1.5f;
        reach.isTrigger = true;
        Show(Child(piece, "Piece", Vector3.zero), "piece");
        // Engine.Prefab takes the template and its child out of Engine.objects, so it gets no
        // messages and is not printed, and it remains only as an original to copy.
        Engine.Prefab(piece);
        var spawner = new GameObject("Spawner").AddComponent<Spawner>();
        spawner.transform.position = new Vector3(0, 1, 0);
        // Set finds fields by their exact names, so these strings must match Spawner's fields as
        // written; a name with no field makes GetField return null and the call throw a
        // NullReferenceException.
        Set(spawner, "spawnArea", new Vector3(16, 0, 10));
        Set(spawner, "checkMask", (LayerMask)(1 << Pieces | 1 << Players | 1 << Robots));
        Set(spawner, "checkRadious", 1f);
        Set(spawner, "prefab", piece);

        var sound = new GameObject("SoundManager").AddComponent<SoundManager>();
        Set(sound, "musicSource", Audio(sound.gameObject, "music"));
        Set(sound, "soundEffectPlayer", Audio(sound.gameObject, null));
        var canvas = new GameObject("EndCanvas");
        // While the canvas is inactive, its WinPanel child is not active in the hierarchy either,
        // so it is neither printed nor sent messages.
        canvas.SetActive(false);
        var manager = new GameObject("GameManager").AddComponent<GameManager>();
        Set(manager, "player1", player1);
        Set(manager, "player2", player2);
        Set(manager, "endCanvasPanel", Child(canvas, "WinPanel", Vector3.zero).gameObject.AddComponent<Image>());
        Set(manager, "p1WinImg", new Sprite { name = "player 1 wins" });
        Set(manager, "p2WinImg", new Sprite { name = "player 2 wins" });
        Set(manager, "victoryClip", new AudioClip { name = "victory" });

        // Camera.main finds the camera by this tag, and the host prints its camera line only while
        // Camera.main finds one.
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 12, -12);
        var follow = camera.AddComponent<CameraController>();
        Set(follow, "followTransform", camera.transform);
        // The host finds CameraLook by name with First, which throws if no object has that name.
        Set(follow, "lookTransform", new GameObject("CameraLook").transform);
        Set(follow, "penguin1", player1.transform);
        Set(follow, "penguin2", player2.transform);
        foreach (var player in new[] { player1, player2 })
        {
            var marker = Child(player.gameObject, "Marker " + player.name, new Vector3(0, 3, 0));
            Show(marker, "marker");
            Set(marker.gameObject.AddComponent<LookAt>(), "target", camera.transform);
        }
    }

    static PenguinController Penguin(PlayerN playerN, Vector3 spawn)
    {
        var penguin = new GameObject(playerN.ToString()) { tag = "Player", layer = Players };
        penguin.transform.position = spawn;
        var controller = penguin.AddComponent<PenguinController>();
        // This object gets no CharacterController of its own; GetComponent can find one only among
        // the components that AddComponent added for RequireComponent attributes on
        // PenguinController.
        penguin.GetComponent<CharacterController>().center = new Vector3(0, 1, 0);
        Audio(penguin, "footsteps");
        Set(controller, "playerN", playerN);
        Set(controller, "holder", Child(penguin, "Holder", new Vector3(0, 1, 1)));
        Set(controller, "groundcheck", Child(penguin, "GroundCheck", Vector3.zero));
        Set(controller, "groundMask", (LayerMask)(1 << Ground));
        var model = Child(penguin, playerN + " penguin", Vector3.zero);
        model.gameObject.AddComponent<Animator>();
        Show(model, "penguin");
        return controller;
    }

    static void Robot(PlayerN parentPlayer, Vector3 at)
    {
        // Layer 11 is in the spawner's checkMask; the 3-unit trigger box is raised by 1.5, so it
        // spans y from 0 to 3 above the robot's base.
        var robot = new GameObject("Robot " + parentPlayer) { layer = Robots };
        robot.transform.position = at;
        Box(robot, new Vector3(0, 1.5f, 0), new Vector3(3, 3, 3), true);
        var body = Child(robot, "Body", Vector3.zero);
        foreach (var part in new[] { "Head", "Torso", "Pelvis", "RightArm", "LeftArm", "RightLeg", "LeftLeg" })
        {
            Show(Child(body.gameObject, part, Vector3.zero), "empty slot");
        }
        var script = robot.AddComponent<Robot>();
        Set(script, "parentPlayer", parentPlayer);
        Set(script, "robotBody", body);
        Set(script, "assemblingAudio", new AudioClip { name = "assembling" });
    }

    /// <summary>
    /// Each list holds four meshes in the same family order, so Meshes("arm") gives Bear arm, Lynx
    /// arm, Orca arm, Walrus arm, and the lists line up index by index.
    /// </summary>
    static List<Mesh> Meshes(string part) => new[] { "Bear", "Lynx", "Orca", "Walrus" }.Select(family => new Mesh { name = family + " " + part }).ToList();

    static Transform Child(GameObject parent, string name, Vector3 localPosition)
    {
        var child = new GameObject(name).transform;
        // Parenting without keeping the world position, then setting localPosition, makes the
        // position an offset in the parent's frame: a marker at (0, 3, 0) under a penguin at (-4,
        // 0, 0) is at (-4, 3, 0).
        child.SetParent(parent.transform, false);
        child.localPosition = localPosition;
        return child;
    }

    static void Box(GameObject owner, Vector3 center, Vector3 size, bool isTrigger)
    {
        var box = owner.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        box.isTrigger = isTrigger;
    }

    static void Show(Component owner, string mesh) => Show(owner.gameObject, mesh);

    static void Show(GameObject owner, string mesh)
    {
        // The host prints an object with a Renderer together with its MeshFilter's mesh name, so
        // this name is what the screen shows.
        owner.AddComponent<MeshFilter>().mesh = new Mesh { name = mesh };
        owner.AddComponent<MeshRenderer>();
    }

    static AudioSource Audio(GameObject owner, string clip)
    {
        var source = owner.AddComponent<AudioSource>();
        source.clip = clip == null ? null : new AudioClip { name = clip };
        return source;
    }

    // Sets a serialized field as Unity's scene loader does.
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
}
