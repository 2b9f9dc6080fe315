/*
 * Checks the game's talk and interaction pieces in a room built fresh for each test. The
 * constructor makes one set of sound sources, a virtual camera, a chat bubble, a text mesh and a
 * camera point, and Npc wires these into every dialog it adds. Tests press keys, step frames or
 * run seconds on the engine host. They then compare object states, lens size and sound play counts
 * as tuples, so one assertion covers several facts.
 */
using Cinemachine;
using EngineHost;
using Example;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class InteractionTests : World
{
    /// <summary>
    /// Indexed by the sound type's enum value, as the asserts read them; each source counts its own
    /// plays.
    /// </summary>
    readonly AudioSource[] sounds;
    readonly CinemachineVirtualCamera cam;
    readonly GameObject bubble, point;
    readonly TextMeshPro text;
    /// <summary>
    /// Counts calls of the after-talk event that Npc attaches to every dialog it builds.
    /// </summary>
    int after;

    public InteractionTests()
    {
        sounds = Room.Audio();
        cam = Room.Add<CinemachineVirtualCamera>("Virtual camera");
        bubble = Room.Make("Chat bubble");
        text = Room.Add<TextMeshPro>("Chat text");
        point = Room.Make("Camera point");
    }

    /// <summary>
    /// Gives the object a two-line dialog sharing the class's bubble, camera, camera point and
    /// text, so tests read its effects through those fields.
    /// </summary>
    DialogInteract Npc(GameObject go)
    {
        var afterTalk = new UnityEvent();
        afterTalk.AddListener(() => after++);
        return go.AddComponent<DialogInteract>().Set("text", new[] { "Hi there", "Bye" }).Set("chatBubble", bubble).Set("cameraPoint", point)
            .Set("textMesh", text).Set("cam", cam).Set("maxDialog", 3).Set("afterTalkFunction", afterTalk).Set("finalDialog", 2);
    }

    [Fact]
    public void NearestObjectShowsItsPromptRunsOnEAndClosesOnLeaving()
    {
        Room.Ground(0, -1, 60, 2);
        PlayerMovement cat = Room.Cat(0, 0.5f);
        GameObject[] prompts = { Room.Make("Prompt"), Room.Make("Prompt") };
        int[] runs = new int[2];
        for (int i = 0; i < 2; i++)
        {
            // Copied per pass because a for loop's variable is shared by all closures; without it
            // both listeners would count into the index left after the loop.
            int n = i;
            var events = new UnityEvent();
            events.AddListener(() => runs[n]++);
            // Two triggers six units wide at x 1 and x 3. The cat at x 0 stands inside both, and
            // only the first, nearer one is expected to show its prompt.
            BoxCollider2D trigger = Room.Box("Npc", 1 + 2 * i, 0.5f, 6, 2, true, typeof(InteractableObject));
            Npc(trigger.gameObject);
            trigger.GetComponent<InteractableObject>().Set("text", prompts[i]).Set("functions", events);
        }
        Engine.Run(0.1f);
        Assert.Equal((true, false), (prompts[0].activeSelf, prompts[1].activeSelf));

        Engine.Press(KeyCode.E);
        Engine.Frame();
        Assert.Equal((1, 0), (runs[0], runs[1]));
        Assert.Equal(1, sounds[(int)AudioManager.SoundType.interact].plays);

        // Set away from 10 so the check after leaving proves the lens was put back to 10.
        cam.m_Lens.OrthographicSize = 6;
        cat.transform.position = new Vector3(20, 0.5f);
        Engine.Frame();
        Assert.Equal((false, false), (prompts[0].activeSelf, prompts[1].activeSelf));
        Assert.Equal(10, cam.m_Lens.OrthographicSize);
    }

    [Fact]
    public void DialogTypesEachLineWrapsAndRunsItsFinalEvent()
    {
        GameObject player = Room.Make("Player");
        player.tag = "Player";
        bubble.SetActive(false);
        DialogInteract npc = Npc(Room.Make("Npc"));
        Engine.Frame();
        npc.Talk();
        // The first Talk shows only the first letter of the first line, with the camera following
        // the camera point at size 6.
        Assert.Equal((point.transform, 6f, true, "H"), (cam.Follow, cam.m_Lens.OrthographicSize, bubble.activeSelf, text.text));
        // A second Talk lets the line type out; 2.3 seconds is enough for "Hi there", with seven
        // text sounds counted over the typing.
        npc.Talk();
        Engine.Run(2.3f);
        Assert.Equal("Hi there", text.text);
        Assert.Equal(7, sounds[(int)AudioManager.SoundType.textSound].plays);

        npc.Talk();
        Engine.Run(2.3f);
        Assert.Equal("Bye", text.text);
        // The Talk after the last line runs the after-talk event once, and the next Talk starts
        // over from the first line.
        npc.Talk();
        Assert.Equal(1, after);
        npc.Talk();
        Engine.Run(2.3f);
        Assert.Equal("Hi there", text.text);

        // Disabling hands the camera back to the object tagged Player at size 10 and hides the
        // bubble.
        npc.Disable();
        Assert.Equal((player.transform, 10f, false), (cam.Follow, cam.m_Lens.OrthographicSize, bubble.activeSelf));
    }

    [Fact]
    public void DialogBoxShowsAndHidesItsText()
    {
        var dialogText = Room.Add<TextMeshProUGUI>("Dialog text");
        Room.Add<DialogManager>("Dialog").Set("dialogText", dialogText).Set("dialogBox", bubble);
        bubble.SetActive(false);
        Engine.Frame();
        // DisplayText and RemoveText are called on the type, yet act on the box and text given to
        // the manager added above.
        DialogManager.DisplayText("Meow");
        Assert.Equal((true, "Meow"), (bubble.activeSelf, dialogText.text));
        DialogManager.RemoveText();
        Assert.False(bubble.activeSelf);
    }
}
