using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The example's scenes on the stand-in engine, played with input as a player gives it.
public class Jobs
{
    /// <summary>
    /// xUnit builds a new instance for each test, so the scene list is reset before every test;
    /// index 0 is the menu and index 1 the game, as Engine.Load and Scene use them.
    /// </summary>
    public Jobs() => Engine.scenes = new Action[] { Scenes.Menu, Scenes.Game };

    /// <summary>
    /// Counts frames at 60 per second, rounded: 0.05 s is 3 frames and 4.1 s is 246.
    /// </summary>
    static void Run(float seconds, params string[] input)
    {
        Input.axes.Clear();
        // "Horizontal_P1=1" sets axis Horizontal_P1 to 1. Axes are cleared first, so an axis holds
        // only for this call; entries without '=' are added as buttons.
        input.Where(i => i.Contains('=')).ToList().ForEach(i => Input.axes[i.Split('=')[0]] = float.Parse(i.Split('=')[1]));
        Input.buttons.UnionWith(input.Where(i => !i.Contains('=')));
        for (int frame = 0; frame < Math.Round(seconds * 60); frame++)
        {
            Engine.Frame();
        }
    }

    /// <summary>
    /// First throws when no object has the name; with duplicates the earliest in Engine.objects
    /// wins.
    /// </summary>
    static GameObject Find(string name) => Engine.objects.First(o => o.name == name);
    /// <summary>
    /// Reads an instance field of any access by name from the runtime type; the cast throws if the
    /// field holds another type.
    /// </summary>
    static T Get<T>(object owner, string field) => (T)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
    static PenguinController Player(int n) => Find("Player" + n).GetComponent<PenguinController>();
    static AudioSource Music => Get<AudioSource>(SoundManager.instance, "musicSource");
    static AudioSource Effects => Get<AudioSource>(SoundManager.instance, "soundEffectPlayer");
    static int Scene => SceneManager.GetActiveScene().buildIndex;
    /// <summary>
    /// Indexing by the enum value relies on RobotPieces counting Arm, Leg, Head, Torso, Pelvis from
    /// 0.
    /// </summary>
    static List<Mesh> MeshesOf(RobotPieces type) => new[] { RobotInfo.instance.arms, RobotInfo.instance.legs, RobotInfo.instance.heads, RobotInfo.instance.torsos, RobotInfo.instance.pelves }[(int)type];
    /// <summary>
    /// Reads the colour from the "_BaseColor" property of the first child renderer's material.
    /// </summary>
    static Color ColourOf(Component part) => part.GetComponentInChildren<Renderer>().material.GetColor("_BaseColor");
    static Mesh MeshOf(Component part) => part.GetComponentInChildren<MeshFilter>().mesh;

    // The game scene, with the spawner off so that only the test's own pieces are about.
    static void Game(float seconds = 4.1f)
    {
        Engine.Load(1);
        // The Spawner object stays in the scene while inactive, so Drop can still read its prefab
        // field.
        Find("Spawner").SetActive(false);
        Run(seconds);
    }

    // A piece from the scene's own prefab.
    static Piece Drop(Vector3 at)
    {
        var prefab = Get<GameObject>(Find("Spawner").GetComponent<Spawner>(), "prefab");
        var piece = UnityEngine.Object.Instantiate(prefab, at, Quaternion.identity).GetComponent<Piece>();
        // Three frames let the new piece run through the engine before the caller checks it.
        Run(0.05f);
        return piece;
    }

    // Player 1 picks up a piece of that type at its spawn and is put beside its robot.
    static Piece Deliver(RobotPieces type)
    {
        // The piece is placed 1.5 units in front of this spot, inside pickup reach.
        Player(1).transform.position = new Vector3(-4, 0, 0);
        var piece = Drop(new Vector3(-4, 0.75f, 1.5f));
        // The type is forced after spawning, so the piece's own mesh and colour stay as spawned.
        typeof(Piece).GetField("typeOfPiece", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(piece, type);
        Run(0.05f, "Pickup_P1");
        // Teleports the holder beside its robot so the delivery happens in the next frames.
        Player(1).transform.position = new Vector3(-6, 0, 2);
        Run(0.05f);
        return piece;
    }

    [Fact]
    public void BothReadyLoadTheGameAfterTheDelayWhileTheBackgroundShakes()
    {
        Engine.Load(0);
        // Ready both players, then check the scene is still the menu at 2.9 s and the game at 3.1
        // s.
        Run(0.5f, "Pickup_P1", "Pickup_P2");
        Assert.True(Find("Player1 ready").GetComponent<Toggle>().isOn && Find("Player2 ready").GetComponent<Toggle>().isOn);
        Assert.NotEqual(Vector3.zero, Find("Background").transform.position);
        Run(2.4f);
        Assert.Equal(0, Scene);
        Run(0.2f);
        Assert.Equal(1, Scene);
    }

    [Fact]
    public void AReadyPressedTwiceIsCancelled()
    {
        Engine.Load(0);
        Run(0.1f, "Pickup_P1");
        // The second Pickup_P1 turns player 1's ready off again, so only player 2 is ready and
        // nothing loads.
        Run(0.1f, "Pickup_P1", "Pickup_P2");
        Run(4);
        Assert.False(Find("Player1 ready").GetComponent<Toggle>().isOn);
        Assert.Equal(0, Scene);
    }

    [Fact]
    public void PenguinsAreHeldAtTheirSpawnAndTheMusicWaitsForTheStartDelay()
    {
        Game(3.9f);
        // At 3.95 s the penguin is still held at its spawn despite input.
        Run(0.05f, "Horizontal_P1=1");
        Assert.Equal(new Vector3(-4, 0, 0), Player(1).transform.position);
        Assert.False(Music.isPlaying);
        Run(0.2f, "Horizontal_P1=1");
        Assert.True(Player(1).transform.position.x > -4);
        Assert.True(Music.isPlaying);
    }

    [Fact]
    public void WalkingMovesAndTurnsThePenguinWithFootstepsOnlyWhileItMoves()
    {
        Game();
        Run(0.5f, "Horizontal_P1=1");
        var penguin = Player(1);
        // 0.5 s of full input moves it 2.5 units, from x = -4 to -1.5, so walking speed is 5 units
        // a second.
        Assert.Equal(new Vector3(-1.5f, 0, 0), penguin.transform.position);
        Assert.Equal(Vector3.right, penguin.transform.forward);
        Assert.Equal(1f, penguin.GetComponentInChildren<Animator>().parameters["Horizontal_Input"]);
        Assert.True(penguin.GetComponent<AudioSource>().isPlaying);
        Run(0.1f);
        // Six frames without input stop the footsteps.
        Assert.False(penguin.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void APickedUpPieceFollowsTheHolderAndIsThrownForwardAndUp()
    {
        Game();
        Player(2).transform.position = new Vector3(-2.5f, 0, 2.5f);
        var piece = Drop(new Vector3(-4, 0.75f, 1.5f));
        Run(0.1f, "Pickup_P1");
        // A held piece's collider is off so it does not push its holder.
        Assert.False(piece.GetComponent<BoxCollider>().enabled);
        Run(0.5f, "Horizontal_P1=1");
        var holder = Player(1).GetHolder().position;
        Assert.Equal(holder, piece.transform.position);
        Run(0.1f, "Pickup_P1");
        Assert.False(piece.CheckIfPickedUp());
        // After a throw the piece is ahead of and above the holder point.
        Assert.True(piece.transform.position.x > holder.x + 0.3f && piece.transform.position.y > holder.y);
        Run(2);
        // After 2 s it has come back to its resting height of 0.75 on the floor.
        Assert.Equal(0.75f, piece.transform.position.y, 2);
        Run(0.1f, "Pickup_P2");
        Assert.False(piece.CheckIfPickedUp());
    }

    [Fact]
    public void ADropGrabsAnotherPieceInRangeWhileTheDroppedOneWaitsOutItsCooldown()
    {
        Game();
        var first = Drop(new Vector3(-4, 0.75f, 1.5f));
        Run(0.1f, "Pickup_P1");
        var second = Drop(new Vector3(-5.5f, 0.75f, 0));
        // Pressing pickup while holding the first piece drops it and takes the second, 1.5 units
        // to the side.
        Run(0.1f, "Pickup_P1");
        Assert.True(second.CheckIfPickedUp());
        // Asking the just-dropped piece to be picked up again is refused during its cooldown.
        first.ChangePickedUp(true, Player(1));
        Assert.False(first.CheckIfPickedUp());
    }

    [Fact]
    public void AKickMakesTheOtherPenguinDropAndPushesAPiece()
    {
        Game();
        var held = Drop(new Vector3(4, 0.75f, 1.5f));
        Run(0.1f, "Pickup_P2");
        // 1.5 s walking right brings player 1 up to player 2 before the kick.
        Run(1.5f, "Horizontal_P1=1");
        Run(0.1f, "Kick_P1");
        Assert.False(held.CheckIfPickedUp());
        // Three frames of left input turn player 1 to face the piece dropped 1.5 units to its
        // left.
        Run(0.05f, "Horizontal_P1=-1");
        var piece = Drop(Player(1).transform.position + new Vector3(-1.5f, 0.75f, 0));
        float x = piece.transform.position.x;
        Run(0.5f, "Kick_P1");
        Assert.True(piece.transform.position.x < x - 0.2f);
    }

    [Fact]
    public void TheSpawnerDropsPiecesWithTheirTypesColourAndFamilysMesh()
    {
        Engine.Load(1);
        Run(2.5f);
        var pieces = Engine.objects.Select(o => o.GetComponent<Piece>()).Where(p => p != null).ToList();
        // After 2.5 s one piece has landed and a second is still falling from above y = 5.
        Assert.Equal(2, pieces.Count);
        Assert.Equal(0.75f, pieces[0].transform.position.y, 2);
        Assert.True(pieces[1].transform.position.y > 5);
        var colours = new[] { Color.red, Color.blue, Color.green, Color.yellow, Color.magenta };
        foreach (var piece in pieces)
        {
            Assert.Equal(colours[(int)piece.GetPiece()], ColourOf(piece));
            Assert.Same(MeshesOf(piece.GetPiece())[(int)piece.GetFamily()], MeshOf(piece));
        }
        // A layer-9 box covering the floor area keeps the count at two for 2.2 s; once destroyed,
        // more pieces appear within 0.1 s.
        var blocker = new GameObject("Blocker") { layer = 9 };
        blocker.AddComponent<BoxCollider>().size = new Vector3(20, 4, 14);
        Run(2.2f);
        Assert.Equal(2, Engine.objects.Count(o => o.GetComponent<Piece>() != null));
        UnityEngine.Object.Destroy(blocker);
        Run(0.1f);
        Assert.True(Engine.objects.Count(o => o.GetComponent<Piece>() != null) > 2);
    }

    [Fact]
    public void APieceLeftAloneIsGoneAfterItsLifetimeButACarriedOneStays()
    {
        Game();
        var carried = Drop(new Vector3(-4, 0.75f, 1.5f));
        var left = Drop(new Vector3(0, 0.75f, 0));
        Run(0.1f, "Pickup_P1");
        // At 19.6 s the unheld piece still exists and by 20.1 s it is gone; == null uses Unity's
        // equality for destroyed objects.
        Run(19.5f);
        Assert.True(left != null);
        Run(0.5f);
        Assert.True(left == null);
        Assert.True(carried != null);
    }

    [Fact]
    public void ACarriedPieceFillsItsRobotSlotWithItsMeshAndColour()
    {
        Game();
        var piece = Drop(new Vector3(-4, 0.75f, 1.5f));
        Run(0.1f, "Pickup_P1");
        Run(0.5f, "Horizontal_P1=-1", "Vertical_P1=1");
        // Maps piece type to robot body child: Arm 3, Leg 5, Head 0, Torso 1, Pelvis 2.
        var slot = Find("Robot Player1").transform.GetChild(0).GetChild(new[] { 3, 5, 0, 1, 2 }[(int)piece.GetPiece()]);
        Assert.Same(MeshesOf(piece.GetPiece())[(int)piece.GetFamily()], MeshOf(slot));
        Assert.Equal(ColourOf(piece), ColourOf(slot));
        Assert.False(piece.gameObject.activeSelf);
        Assert.False(Get<bool>(Player(1), "isHolding"));
        Assert.Equal("assembling", Effects.clip.name);
    }

    [Fact]
    public void ArmsAndLegsFillRightThenLeftAndAThirdIsRefused()
    {
        Game();
        var body = Find("Robot Player1").transform.GetChild(0);
        foreach (var (type, right, left) in new[] { (RobotPieces.Arm, 3, 4), (RobotPieces.Leg, 5, 6) })
        {
            // Right arm is child 3 and left child 4; right leg 5 and left leg 6.
            Assert.Same(MeshesOf(type)[(int)Deliver(type).GetFamily()], MeshOf(body.GetChild(right)));
            Assert.Same(MeshesOf(type)[(int)Deliver(type).GetFamily()], MeshOf(body.GetChild(left)));
            // A third piece of the type finds no free slot and stays in the holder's hands.
            Assert.True(Deliver(type).CheckIfPickedUp());
        }
    }

    [Fact]
    public void ACompletedRobotWinsShowsItsPanelAndGoesBackToTheMenuForANewRound()
    {
        Game();
        var heard = new System.IO.StringWriter();
        // Captures console output to check the victory message.
        Console.SetOut(heard);
        // Seven deliveries fill every slot: head, torso, pelvis, two arms and two legs.
        foreach (var type in new[] { RobotPieces.Head, RobotPieces.Torso, RobotPieces.Pelvis, RobotPieces.Arm, RobotPieces.Arm, RobotPieces.Leg, RobotPieces.Leg })
        {
            Deliver(type);
        }
        Assert.False(Music.isPlaying);
        Assert.Contains("victory plays once", heard.ToString());
        Assert.False(Find("EndCanvas").activeSelf);
        // The end canvas shows within 3 s of the win, and the menu returns by 10.1 s.
        Run(3);
        Assert.True(Find("EndCanvas").activeSelf);
        Assert.Equal("player 1 wins", Find("WinPanel").GetComponent<Image>().sprite.name);
        Run(7.1f);
        Assert.Equal(0, Scene);
        Run(3.2f, "Pickup_P1", "Pickup_P2");
        Assert.Equal(1, Scene);
        // The new round restores both singletons and starts the music after the start hold.
        Run(4.1f);
        Assert.True(GameManager.instance != null && RobotInfo.instance != null && Music.isPlaying);
    }

    [Fact]
    public void AFallIntoTheDeathFloorRespawnsThePenguinHeldForItsTimer()
    {
        Game();
        // Walking left off the floor respawns the penguin at (-4, 0, 0), where it stays through
        // another 3.5 s of input before moving again.
        Run(3.5f, "Horizontal_P1=-1");
        Assert.Equal(new Vector3(-4, 0, 0), Player(1).transform.position);
        Run(3.5f, "Horizontal_P1=-1");
        Assert.Equal(new Vector3(-4, 0, 0), Player(1).transform.position);
        Run(1.5f, "Horizontal_P1=-1");
        Assert.True(Player(1).transform.position.x < -4);
    }

    [Fact]
    public void TheCameraLooksAtTheMidpointAndItsFollowPointMovesHalfWay()
    {
        Game();
        Run(0.5f, "Horizontal_P1=1", "Vertical_P2=1");
        var look = Find("CameraLook").transform.position;
        Assert.Equal((Player(1).transform.position + Player(2).transform.position) / 2, look);
        // The camera sits at look / 2 + (0, 6, -6): a look point of (1, 0, 0) puts it at (0.5, 6,
        // -6).
        Assert.Equal(new Vector3(look.x / 2, 6 + look.y / 2, -6 + look.z / 2), Camera.main.transform.position);
    }

    [Fact]
    public void TheMarkerTurnsAboutTheVerticalAxisOnlyToFaceTheCamera()
    {
        Game();
        Run(0.5f, "Horizontal_P1=1");
        var marker = Find("Marker Player1").transform;
        var toCamera = Camera.main.transform.position - marker.position;
        // The marker's forward matches the camera direction with its height dropped, so it turns
        // only about the vertical axis.
        Assert.Equal(new Vector3(toCamera.x, 0, toCamera.z).normalized, marker.forward);
    }
}
