// One short test a job of the album player, run as the start joins it: the example's scene builders and input lines,
// on stems made in memory at a low sample rate.
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The tests drive the player only through album_player.start and text commands (wait, mouse, down,
/// up, key), then find scene objects by name and check their state.
/// </summary>
public class album_tests
{
    /// <summary>
    /// At 1000 samples a second a default 400 s stem holds 400,000 floats, and the highest tone
    /// used, 300 Hz, stays below the 500 Hz limit this rate can carry.
    /// </summary>
    const int rate = 1000;

    // a tone of hz for `sounding` seconds, then silence, `seconds` long in all
    static AudioClip stem(string name, float seconds = 400, float hz = 8, float sounding = 9999)
    {
        // The stem is mono: one channel, so its data array has exactly `samples` floats.
        var clip = AudioClip.Create(name, (int)(seconds * rate), 1, rate, false);
        // Sample i is 0.5·sin(2π·hz·i/rate) while i < sounding·rate, else 0. The default sounding
        // of 9999 s outlasts any stem, and sounding 0 makes the whole stem silent. For hz 8, i 125
        // is an eighth of a second: sin(2π) = 0.
        clip.SetData(Enumerable.Range(0, clip.samples).Select(i => i < sounding * rate ? 0.5f * MathF.Sin(2 * MathF.PI * hz * i / rate) : 0).ToArray(), 0);
        return clip;
    }

    /// <summary>
    /// The order bass, drums, guitar, keys, vocals is the one the tests assume when they index
    /// sources() and lines(), as stems[2] and sources()[2] both meaning guitar.
    /// </summary>
    static AudioClip[] band() => new[] { stem("bass"), stem("drums", hz: 40), stem("guitar", hz: 100), stem("keys", hz: 200), stem("vocals", hz: 300) };

    /// <summary>
    /// "; " becomes a newline, so one string can carry several commands, one a line.
    /// </summary>
    static void input(string lines) => album_player.run(new StringReader(lines.Replace("; ", "\n")));

    // the loading scene opens the player, whose stems play from 4.4 s on; at 6 s the sounding lines have settled
    static void open(AudioClip[] stems = null)
    {
        album_player.start(stems ?? band());
        input("wait 6");
    }

    static T find<T>(string name) => GameObject.Find(name).GetComponent<T>();
    static AudioSource[] sources() => find<rayman>("RayMan").lightlines.Select(l => l.audiosource).ToArray();
    static LightLineScript[] lines() => Object.FindObjectsOfType<LightLineScript>();
    /// <summary>
    /// The fifth source's play position stands for the album time, since every stem is seeked
    /// together.
    /// </summary>
    static float time() => sources()[4].time;
    static TMP_Text[] titles() => GameObject.Find("songtitle_container").GetComponentsInChildren<TMP_Text>();

    [Fact]
    public void loading_opens_the_player_scene()
    {
        album_player.start(band());
        var left = GameObject.Find("lineleft").transform;
        var black = find<SpriteRenderer>("black");
        // The line's height is read at 1.1 s and again at 1.3 s, so the check catches it while it
        // grows, not only at its end.
        input("wait 1.1");
        float early = left.localScale.y;
        input("wait 0.2");
        Assert.True(left.localScale.y > early && early > 0);
        input("wait 1.5");
        // The third argument is a precision in decimal places, so alpha must round to 1.00.
        Assert.Equal(1, black.color.a, 2);
        Assert.Null(GameObject.Find("intromaster"));
        Assert.NotNull(GameObject.Find("RayMan"));
    }

    [Fact]
    public void player_start_plays_every_stem_and_fills_the_screen()
    {
        open();
        Assert.All(sources(), s => Assert.True(s.isPlaying));
        var shelf = Object.FindObjectsOfType<song_title_shelf>();
        // Tracks at index 8 and above are aligned to the right and the rest to the left.
        Assert.Equal(13, shelf.Length);
        Assert.All(shelf, s => Assert.Equal(s.track_index >= 8 ? TextAlignmentOptions.TopRight : TextAlignmentOptions.TopLeft, s.tmptext.alignment));
        Assert.Equal("thumb13", shelf[12].songcoverdisplay.sprite.name);
        Assert.Equal(13, GameObject.Find("timeline").GetComponentsInChildren<SpriteRenderer>().Count(s => s.gameObject.name == "songlight(Clone)"));
        Assert.Equal(90, GameObject.Find("raycollector").transform.childCount);
        Assert.Equal(90, GameObject.Find("raycollector(Clone)").transform.childCount);
        var letters = titles();
        // Each title object holds the whole text, and title i gives its i-th letter, so the 13
        // titles spell the text once.
        Assert.Equal("KEEP ON GOING", string.Concat(letters.Select((t, i) => t.text[i])));
        // 4·i is the first of the four vertices of character i. Spaces, found at the same index in
        // the first title's text, are left out, so 11 alphas remain.
        var alphas = () => letters.Select((t, i) => t.textInfo.meshInfo[0].colors32[4 * i].a).Where((a, i) => letters[0].text[i] != ' ');
        // At 6 s the letters are mid-fade, neither hidden nor fully shown.
        Assert.All(alphas(), a => Assert.InRange(a, 1, 254));
        input("wait 5");
        Assert.All(alphas(), a => Assert.Equal(255, a));
        Assert.True(find<SpriteRenderer>("black").color.a <= 0);
        Assert.Equal(0.3f, find<SpriteRenderer>("song_cover_fog").color.a, 3);
    }

    // a click on the timeline at the share of 2271 s that gives the seconds
    static void click_timeline(float seconds) =>
        input($"mouse {480 + 100 * (1.7f + 2.65f * seconds / 2271)} 170; down; up");

    [Fact]
    public void passing_a_track_start_switches_title_cover_and_rays()
    {
        open();
        // 149 s gives 2.65·149/2271 ≈ 0.174, so world x ≈ 1.874 and the pointer goes to about
        // pixel 667.4, just after the second track's start at 150 s.
        click_timeline(149);
        input("wait 5");
        Assert.All(titles(), t => Assert.Equal("A LIGHT LONG GONE", t.text));
        Assert.Equal("Animator on songray_right", find<Animator>("songray_right").ToString());
        Assert.Equal(0.6f, find<SpriteRenderer>("cover2").color.a, 2);
        Assert.Equal(0, find<SpriteRenderer>("cover1").color.a, 2);
    }

    [Fact]
    public void a_track_change_during_a_switch_lands_on_the_latest_track()
    {
        open();
        // Both clicks land on the shelf row at y 210. The second comes 0.5 s after the first,
        // while the first switch is still running, and the title and cover must end on the track
        // of the second.
        input("mouse 679 210; down; up; wait 0.5; mouse 699 210; down; up; wait 8");
        Assert.All(titles(), t => Assert.Equal("IN THE END", t.text));
        Assert.Equal(0.6f, find<SpriteRenderer>("cover3").color.a, 2);
    }

    [Fact]
    public void visualizer_follows_a_loud_low_tone_and_drops_when_it_is_muted()
    {
        // Only the bass sounds, a loud 1 Hz tone. Sounding 0 keeps the other four stems silent
        // from their first sample.
        open(new[] { stem("bass", hz: 1), stem("drums", sounding: 0), stem("guitar", sounding: 0), stem("keys", sounding: 0), stem("vocals", sounding: 0) });
        // Child 45 of the 90 rays is the middle one.
        var middle = GameObject.Find("raycollector").transform.GetChild(45);
        Assert.True(middle.localScale.y < -0.5f);
        Assert.True(GameObject.Find("raycollector(Clone)").transform.GetChild(45).localScale.y > 0.15f);
        Assert.True(find<Light>("raylight").range > 2);
        // This is the bass line's position. One click mutes it to -80 dB, a gain of 10^(-80/20) =
        // 0.0001, so the ray must fall back within 0.1 s.
        input("mouse 70 273; down; up; wait 0.1");
        Assert.True(middle.localScale.y > -0.01f);
    }

    [Fact]
    public void seeker_follows_the_time()
    {
        open();
        input("wait 4");
        // The seeker spans world x 1.7 to 4.35 over 2271 s. At 10 s it sits at 1.7 + 2.65·10/2271
        // ≈ 1.7117.
        Assert.Equal(1.7f + 2.65f * time() / 2271, GameObject.Find("seeker").transform.position.x, 4);
    }

    [Fact]
    public void clicking_the_timeline_seeks_every_stem_and_stops_the_shorter()
    {
        var stems = band();
        // Guitar is only 100 s long, so a seek to 257 s reaches its end, and the source stops and
        // its time returns to 0.
        stems[2] = stem("guitar", 100);
        open(stems);
        click_timeline(257);
        Assert.All(sources().Where((s, i) => i != 2), s => Assert.Equal(257, s.time, 0));
        Assert.False(sources()[2].isPlaying);
        click_timeline(20);
        // Seeking back inside the clip must start the stopped guitar again.
        Assert.True(sources()[2].isPlaying);
        Assert.Equal(20, sources()[2].time, 0);
    }

    [Fact]
    public void arrows_skip_ten_seconds()
    {
        open();
        float before = time();
        input("key RightArrow");
        // One decimal place of tolerance covers the small time that passes while the key is
        // handled.
        Assert.Equal(before + 10, time(), 1);
        input("key LeftArrow");
        Assert.Equal(before, time(), 1);
    }

    [Fact]
    public void timeline_marker_grows_under_the_pointer_and_shrinks_after()
    {
        open();
        var marker = GameObject.Find("mousepos").transform;
        // Under the mapping pixel = 480 + 100·x, pixel 700 is world x 2.2, where the marker is
        // expected to sit.
        input("mouse 700 170; wait 0.3");
        Assert.True(marker.localScale.y >= 0.2f);
        Assert.Equal(2.2f, marker.position.x, 2);
        // y 100 leaves the timeline row at 170, so the marker must shrink to almost nothing within
        // 0.3 s.
        input("mouse 700 100; wait 0.3");
        Assert.True(marker.localScale.y < 0.001f);
    }

    [Fact]
    public void shelf_title_shows_on_hover_and_jumps_to_its_track()
    {
        open();
        var shelf = Object.FindObjectsOfType<song_title_shelf>()[1];
        input("mouse 679 210; wait 1");
        Assert.True(shelf.tmptext.color.a > 0.9f);
        Assert.True(shelf.songcoverdisplay.color.a > 0.9f);
        Assert.True(shelf.highlighter_line.GetPosition(1).y > 0.6f);
        input("down; up");
        // Shelf entry 1 jumps every stem to 150 s.
        Assert.All(sources(), s => Assert.Equal(150, s.time, 1));
    }

    [Fact]
    public void sounding_lines_stack_and_a_silent_one_moves_away()
    {
        var stems = band();
        stems[1] = stem("drums", sounding: 3);
        open(stems);
        input("wait 1");
        // The sounding lines stack 0.24 apart, from 0.03 down to -0.69. Vocals, which start muted,
        // sit apart at 1.14.
        Assert.Equal(new[] { 0.03f, -0.21f, -0.45f, -0.69f, 1.14f }, lines().Select(l => (float)Math.Round(l.transform.position.y, 2)));
        input("wait 7");
        // By now the drums have passed their 3 s of tone, and the other three sounding lines keep
        // their places.
        Assert.Equal(new[] { 0.03f, -0.21f, -0.45f, 1.14f }, lines().Where((l, i) => i != 1).Select(l => (float)Math.Round(l.transform.position.y, 2)));
        Assert.True(lines()[1].transform.position.y < -10);
    }

    [Fact]
    public void clicking_a_line_mutes_and_unmutes_its_stem()
    {
        open();
        var bass = lines()[0];
        var vocals = lines()[4];
        Assert.Equal(FontStyles.Italic, vocals.text.fontStyle);
        // Vocals start muted at -80 dB in italics, with the voice particles off.
        Assert.Equal(-80, vocals.mixer.volume);
        Assert.False(find<rayman>("RayMan").ps_lights_for_voice.isPlaying);
        input("mouse 70 273; wait 0.5");
        Assert.True(bass.highlighter_line.GetPosition(1).y < 1);
        input("down; up");
        Assert.Equal(FontStyles.Italic, bass.text.fontStyle);
        Assert.Equal(-80, bass.mixer.volume);
        Assert.False(find<rayman>("RayMan").ps_lights_for_voice.isPlaying);
        // A second click turns the mute off again: 0 dB, a gain of 1, with normal style.
        input("down; up");
        Assert.Equal(FontStyles.Normal, bass.text.fontStyle);
        Assert.Equal(0, bass.mixer.volume);
        input("mouse 400 384; down; up");
        Assert.Equal(0, vocals.mixer.volume);
        Assert.True(find<rayman>("RayMan").ps_lights_for_voice.isPlaying);
    }

    [Fact]
    public void space_halts_every_stem_and_the_particles_and_brings_them_back()
    {
        open();
        var ps = find<rayman>("RayMan").ps;
        var pauseline = find<LineRenderer>("pauseline3");
        input("key Space; wait 0.5");
        float halted = time();
        input("wait 0.5");
        // The source's pitch is 0, so each frame adds frame_time·0 and time stays put.
        Assert.Equal(halted, time());
        Assert.All(sources(), s => Assert.Equal(0, s.pitch));
        Assert.True(ps.isPaused);
        Assert.Equal(0, pauseline.GetPosition(1).y, 2);
        input("key Space; wait 0.5");
        Assert.All(sources(), s => Assert.Equal(1, s.pitch));
        Assert.True(ps.isPlaying);
        Assert.Equal(-1, pauseline.GetPosition(1).y, 2);
    }

    [Fact]
    public void volume_follows_the_arrows_and_the_dragged_knob()
    {
        open();
        var knob = GameObject.Find("knob").transform;
        // Each down arrow takes 0.1 from the volume, and the knob's x is always volume − 0.5: 0.9
        // gives 0.4.
        input("key DownArrow");
        Assert.Equal(0.9f, AudioListener.volume, 3);
        Assert.Equal(0.4f, knob.position.x, 3);
        // Two up arrows from 0.9 must stop at 1, not reach 1.1.
        input("key UpArrow; key UpArrow");
        Assert.Equal(1, AudioListener.volume, 3);
        Assert.Equal(0.5f, knob.position.x, 3);
        // Pressed at pixel 480, dragged to 455, that is world −0.25, then released. The move to
        // 300 after release must not change the volume.
        input("mouse 480 510; wait 0.2; down; mouse 455 510; wait 0.1; up; mouse 300 510; wait 0.1");
        Assert.Equal(0.25f, AudioListener.volume, 3);
        Assert.Equal(-0.25f, knob.position.x, 3);
        Assert.Equal(1, find<SpriteRenderer>("sprite1").color.a, 1);
        input("wait 1");
        Assert.True(find<SpriteRenderer>("sprite1").color.a < 0.6f);
    }

    [Fact]
    public void a_toggles_antialiasing_and_prints_it()
    {
        open();
        var printed = new StringWriter();
        var console = Console.Out;
        Console.SetOut(printed);
        input("key A; key A");
        Console.SetOut(console);
        // "\r" is removed so the check holds whatever line ending the console writes. One A gives
        // 4 and the next gives 0.
        Assert.Equal("4\n0\n", printed.ToString().Replace("\r", ""));
    }

    [Fact]
    public void escape_quits()
    {
        open();
        int frame = Time.frameCount;
        input("key Escape; wait 1");
        Assert.True(Application.hasQuit);
        // Only one frame may run after Escape. The rest of the one-second wait must not happen
        // once the application has quit.
        Assert.Equal(frame + 1, Time.frameCount);
    }

    [Fact]
    public void cursor_follows_the_pointer_and_emits_only_while_moving()
    {
        open();
        var particles = find<cursor>("cursor").GetComponentInChildren<ParticleSystem>();
        Assert.False(Cursor.visible);
        input("mouse 600 300; wait 0.02");
        // Pixel 600 maps to world x (600 − 480)/100 = 1.2.
        Assert.Equal(1.2f, GameObject.Find("cursor").transform.position.x, 3);
        Assert.Equal(0.3f, GameObject.Find("cursor").transform.position.y, 3);
        Assert.Equal(10, particles.emission.rateOverTime);
        input("wait 0.1");
        // Once the pointer has been still for 0.1 s, emission must drop to 0.
        Assert.Equal(0, particles.emission.rateOverTime);
    }
}
