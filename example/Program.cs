// The start: does Unity's part for the scripts of src/. It reads the stems, builds the loading scene and the player
// scene "ALightLongGone" in code, wired as the Unity scenes held them, runs the frames and takes input lines.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public static class album_player
{
    public static void Main(string[] args)
    {
        // Float parsing of the input lines and the F2 formatting in show then use a dot as the
        // decimal mark, whatever the machine's locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // args[0] is a folder, and with no argument this throws. Paths are sorted ordinally, so
        // the order of the stems, and with it the order of ray.lightlines, does not depend on how
        // the file system lists them.
        var stems = Directory.GetFiles(args[0], "*.wav").OrderBy(path => path, StringComparer.Ordinal).Select(read_wav).ToArray();
        start(stems);
        run(Console.In);
    }

    // a 16-bit PCM WAV file as a clip named after the file
    public static AudioClip read_wav(string path)
    {
        var bytes = File.ReadAllBytes(path);
        int channels = 1, frequency = 44100;
        // Offset 12 skips the RIFF header. Each chunk is a 4-byte id, a 4-byte size and its body.
        for (int at = 12; at + 8 <= bytes.Length; )
        {
            var id = Encoding.ASCII.GetString(bytes, at, 4);
            // The size is cut to the bytes left, so a truncated file yields the samples it still
            // holds instead of reading past the end.
            int size = Math.Min(BitConverter.ToInt32(bytes, at + 4), bytes.Length - at - 8);
            if (id == "fmt ")
            {
                // In the fmt body the format tag sits at +8, channels at +10 and the sample rate
                // at +12. The bit depth is not read, so every file is taken as 16-bit; with no fmt
                // chunk before the data, 1 channel at 44100 Hz is used.
                channels = BitConverter.ToInt16(bytes, at + 10);
                frequency = BitConverter.ToInt32(bytes, at + 12);
            }
            if (id == "data")
            {
                var data = new float[size / 2];
                // Each 16-bit sample becomes a float in [-1, 1): -32768 gives -1 and 16384 gives
                // 0.5.
                for (int i = 0; i < data.Length; i++) data[i] = BitConverter.ToInt16(bytes, at + 8 + 2 * i) / 32768f;
                // Samples are interleaved, so the length in frames is samples divided by channels:
                // 8 data bytes in stereo are 4 samples, which make 2 frames.
                var clip = AudioClip.Create(Path.GetFileNameWithoutExtension(path), data.Length / channels, channels, frequency, false);
                clip.SetData(data, 0);
                return clip;
            }
            // Chunk bodies are padded to an even length, so a 9-byte chunk advances 8 + 9 + 1 = 18
            // bytes.
            at += 8 + size + size % 2;
        }
        throw new InvalidDataException(path + " has no data chunk");
    }

    // a new run: the player scene registered under the name that intromaster loads, and the loading scene
    public static void start(AudioClip[] stems)
    {
        // Clears the live scene, coroutines, input and time first, so a second start does not
        // inherit objects from an earlier run.
        PlayerLoop.Reset();
        // Only a builder is stored here. The lambda keeps the stems, so each call builds a fresh
        // player scene from the same clips.
        SceneManager.builders["ALightLongGone"] = () => build_player_scene(stems);
        build_loading_scene();
    }

    public static void build_loading_scene()
    {
        var master = add<intromaster>("intromaster");
        master.lineleft = add<SpriteRenderer>("lineleft", null, -1, 0).gameObject;
        master.lineright = add<SpriteRenderer>("lineright", null, 1, 0).gameObject;
        master.black = add<SpriteRenderer>("black");
        master.black.color = new Color(0, 0, 0, 0);
    }

    public static void build_player_scene(AudioClip[] stems)
    {
        var camera = add<Camera>("Main Camera");
        camera.orthographicSize = 2.7f;
        var listener = camera.gameObject.AddComponent<AudioListener>();

        var ray = add<rayman>("RayMan");
        ray.audioListener = listener;
        ray.lightlines = stems.Select(clip =>
        {
            // Each stem gets its own mixer. TransitionTo sets the mixer's volume to the snapshot's
            // dB, and the source's gain is 10^(dB/20): 0 dB gives 1 and -80 dB gives 0.0001.
            var mixer = new AudioMixer { name = clip.name, snapshots = { ["Snapshot"] = 0, ["Muted"] = -80 } };
            var source = add<AudioSource>(clip.name);
            source.clip = clip;
            source.outputAudioMixerGroup = new AudioMixerGroup { audioMixer = mixer };
            return new LightLine { name = clip.name, audiosource = source, audiomixer = mixer };
        }).ToArray();

        ray.songtitle = add<Animator>("songtitle", null, 0, 1.8f).gameObject;
        add<TMP_Text>("text", ray.songtitle);
        ray.songtitle_container = new GameObject("songtitle_container");
        // There are thirteen of each whatever the number of stems, and they carry only a name.
        ray.song_covers = Enumerable.Range(1, 13).Select(i => new Sprite { name = "cover" + i }).ToArray();
        ray.song_cover_thumbs = Enumerable.Range(1, 13).Select(i => new Sprite { name = "thumb" + i }).ToArray();

        var line = add<LightLineScript>("lightline");
        var line_box = line.gameObject.AddComponent<BoxCollider2D>();
        // With this offset and size, the box spans local x from -2.0 to 0.4 and y from -0.1 to
        // 0.1.
        line_box.offset = new Vector2(-0.8f, 0);
        line_box.size = new Vector2(2.4f, 0.2f);
        line.lr = add<LineRenderer>("lr", line.gameObject);
        line.lr_right = add<LineRenderer>("lr_right", line.gameObject);
        line.lr_rightbg = add<LineRenderer>("lr_rightbg", line.gameObject);
        line.lr_bg = add<LineRenderer>("lr_bg", line.gameObject);
        line.highlighter_line = add<LineRenderer>("highlighter_line", line.gameObject);
        line.background_sprite = add<SpriteRenderer>("background_sprite", line.gameObject).gameObject;
        line.text = add<TMP_Text>("text", line.gameObject);
        // The template and its children leave the scene list, so its scripts get no messages and
        // Find misses them. Copies made by Instantiate join the scene.
        ray.lightline_prefab = line.gameObject.MakePrefab();

        var shelf = add<song_title_shelf>("smallsongtitle");
        shelf.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(0.18f, 0.3f);
        shelf.tmptext = add<TMP_Text>("text", shelf.gameObject, 0, 0.3f);
        shelf.highlighter_line = add<LineRenderer>("highlighter_line", shelf.gameObject);
        shelf.songcoverdisplay = add<SpriteRenderer>("thumb", shelf.gameObject);
        ray.smallsongtitle = shelf.gameObject.MakePrefab();

        var time_line = add<timeline>("timeline", null, 0, -1);
        var time_box = time_line.gameObject.AddComponent<BoxCollider2D>();
        // The offset 3.025 and width 2.65 put the box's left edge at x 1.7, where the seeker
        // starts, and its right edge at 4.35.
        time_box.offset = new Vector2(3.025f, 0);
        time_box.size = new Vector2(2.65f, 0.2f);
        time_line.gameObject.AddComponent<LineRenderer>();
        time_line.rayman = ray.gameObject;
        time_line.mousepos = add<SpriteRenderer>("mousepos", time_line.gameObject).gameObject;
        // The seeker has no parent, so (1.7, -1) is a world position. The timeline and rayman hold
        // the same object.
        time_line.seeker = ray.seeker = add<SpriteRenderer>("seeker", null, 1.7f, -1).gameObject;
        ray.timeline = time_line.gameObject;
        ray.timeline_end = add<LineRenderer>("timeline_end", null, 0, -1).gameObject;
        ray.songlight = add<SpriteRenderer>("songlight").gameObject.MakePrefab();

        ray.song_cover_fog = add<SpriteRenderer>("song_cover_fog").gameObject;
        // White at alpha 0, so the fog shows nothing until its alpha is raised.
        ray.song_cover_fog.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
        ray.ps = add<ParticleSystem>("ps");
        ray.ps_lights_for_cover = add<ParticleSystem>("ps_lights_for_cover");
        ray.ps_lights_for_voice = add<ParticleSystem>("ps_lights_for_voice", null, 0, 1.14f);
        ray.pause = add<SpriteRenderer>("pause", null, 0, -1.9f);
        var pauselines = Enumerable.Range(1, 8).Select(i => add<LineRenderer>("pauseline" + i, ray.pause.gameObject)).ToArray();
        ray.pauseline1 = pauselines[0];
        ray.pauseline2 = pauselines[1];
        ray.pauseline3 = pauselines[2];
        ray.pauseline4 = pauselines[3];
        ray.pauseline5 = pauselines[4];
        ray.pauseline6 = pauselines[5];
        ray.pauseline7 = pauselines[6];
        ray.pauseline8 = pauselines[7];
        ray.prayfab = add<SpriteRenderer>("ray").gameObject.MakePrefab();
        ray.spotlight = add<Light>("spotlight");
        ray.raylight = add<Light>("raylight", null, 0, -2.63f);
        ray.raylight.range = 1.5f;
        ray.songray_right = add<Animator>("songray_right", null, 1, 0).gameObject;
        ray.songray_left = add<Animator>("songray_left", null, -1, 0).gameObject;
        ray.black = add<SpriteRenderer>("black");
        ray.raycollector = new GameObject("raycollector");

        var covers = new GameObject("song_covers");
        foreach (var sprite in ray.song_covers)
        {
            var cover = add<songCoverDisplay>(sprite.name, covers);
            cover.gameObject.AddComponent<SpriteRenderer>().sprite = sprite;
        }

        var slider = add<volumeslider>("volumeslider", null, 0, 2.4f);
        slider.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(1.2f, 0.3f);
        slider.knob = add<SpriteRenderer>("knob", slider.gameObject, 0.5f, 0).gameObject;
        slider.sprite1 = add<SpriteRenderer>("sprite1", slider.gameObject);
        slider.sprite2 = add<SpriteRenderer>("sprite2", slider.gameObject);
        slider.sprite3 = add<SpriteRenderer>("sprite3", slider.gameObject);
        slider.sprite4 = add<SpriteRenderer>("sprite4", slider.gameObject);
        slider.al = listener;

        add<ParticleSystem>("cursor_particles", add<cursor>("cursor").gameObject);
    }

    // a new object holding one component, placed at x, y under its parent
    static T add<T>(string name, GameObject parent = null, float x = 0, float y = 0) where T : Component, new()
    {
        var g = new GameObject(name);
        g.transform.parent = parent?.transform;
        // This is set after the parent. The parent setter keeps the world position, so setting
        // localPosition last makes x and y relative to the parent; in the other order they would
        // end up as world coordinates.
        g.transform.localPosition = new Vector3(x, y, 0);
        return g.AddComponent<T>();
    }

    // the input lines, until their end or until the program quits
    public static void run(TextReader input)
    {
        string line;
        // Stops at the end of input or once the scripts call Application.Quit. A quit in the
        // middle of a wait also ends that wait.
        while (!Application.hasQuit && (line = input.ReadLine()) != null)
        {
            // A blank line gives no words, so FirstOrDefault gives null and no case matches;
            // unknown commands are skipped the same way. A missing argument throws.
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (words.FirstOrDefault())
            {
                case "wait":
                    // Seconds are turned into whole frames of 0.02 s: wait 1 runs 50 frames and
                    // wait 0.5 runs 25.
                    for (int frames = (int)Math.Round(number(words[1]) / PlayerLoop.frame_time); frames > 0 && !Application.hasQuit; frames--)
                        PlayerLoop.RunFrame();
                    break;
                case "mouse":
                    // Only the pointer moves and no frame runs, so the scripts see the new
                    // position on the next frame.
                    Input.mousePosition = new Vector3(number(words[1]), number(words[2]), 0);
                    break;
                case "down":
                case "up":
                    // A frame runs at once so that the player loop can compare the button with its
                    // state in the previous frame and send OnMouseDown or OnMouseUp.
                    Input.mouseButton = words[0] == "down";
                    PlayerLoop.RunFrame();
                    break;
                case "key":
                    // The key name must match a KeyCode member exactly, or Enum.Parse throws.
                    var key = Enum.Parse<KeyCode>(words[1]);
                    Input.heldKeys.Add(key);
                    Input.pressedKeys.Add(key);
                    PlayerLoop.RunFrame();
                    // The key is held for exactly one frame: RunFrame clears pressedKeys at its
                    // end, and this line removes the key from the held set.
                    Input.heldKeys.Remove(key);
                    break;
                case "show":
                    // With a name, only the first live object of that name is shown, and prefabs
                    // are excluded; an unknown name gives null and prints nothing. Without a name,
                    // each root object is shown with its tree.
                    var shown = words.Length > 1 ? new[] { GameObject.Find(words[1]) } : GameObject.FindObjectsOfType<GameObject>();
                    foreach (var g in shown.Where(g => g != null && (words.Length > 1 || g.transform.parent == null))) show(g, "");
                    break;
            }
        }
    }

    static float number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    static void show(GameObject g, string indent)
    {
        // The position printed is the world position, while the scale is local.
        Console.WriteLine($"{indent}{g.name} {g.transform.position} scale {g.transform.localScale}");
        foreach (var component in g.GetComponents<Component>().Where(c => c is not Transform)) Console.WriteLine($"{indent}  {component}");
        foreach (Transform child in g.transform) show(child.gameObject, indent + "  ");
    }
}
