/*
 * Draws a pair of mirrored spectrum lines for one audio track in a menu, mutes that track when
 * clicked, and fades its visuals by whether the track is making sound. Start sets widths, colours
 * and vertex counts on the five LineRenderers. Update then redraws the lines from live spectrum
 * data each frame, turns mute changes from toggle_mute into mixer snapshot transitions, animates
 * the hover highlighter and ramps pitch for pause. The clip named "vocals" starts muted, has no
 * label or backdrop, and is not moved toward target_y.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Audio;

[System.Serializable]
public class LightLine{
    public string name;
    public AudioSource audiosource;
    public AudioMixer audiomixer;
}
public class LightLineScript : MonoBehaviour
{
    public LineRenderer lr, lr_right, lr_rightbg, lr_bg, highlighter_line;
    public GameObject background_sprite;
    SpriteRenderer bg_sprite_renderer;
    public AudioSource audiosource;
    public AudioMixer mixer;
    public TMP_Text text;
    /// <summary>
    /// muted_previous_frame lets Update act only on the frame where muted changes, not every frame.
    /// </summary>
    bool muted, muted_previous_frame, highlighted;
    /// <summary>
    /// right_side_division shrinks the right line's sway and node spacing; it is 2 normally and 1
    /// for the vocals line.
    /// </summary>
    float highlighter_line_width, right_side_division = 2, line_difference;
    public float target_y;
    int total_line_nodes = 11;

    public int has_audio_counter;
    
    bool paused;
    // Start is called before the first frame update
    void Start()
    {
        // Spreads the 11 nodes over 1.65 units, so each step is 0.15.
        line_difference = 1.65f / total_line_nodes;
        lr.useWorldSpace = false;
        lr.startWidth = 0.02f;
        lr.startColor = new Color(255, 255, 255, 0.5f);
        lr.endWidth = 0f;
        lr.endColor = new Color(255, 255, 255, 0f);

        lr_right.useWorldSpace = false;
        lr_right.startWidth = 0.02f;
        lr_right.startColor = new Color(255, 255, 255, 0.5f);
        lr_right.endWidth = 0f;
        lr_right.endColor = new Color(255, 255, 255, 0f);

        lr_bg.useWorldSpace = false;
        lr_bg.startWidth = 0.08f;
        lr_bg.startColor = new Color(255, 255, 255, 0.2f);
        lr_bg.endWidth = 0.03f;
        lr_bg.endColor = new Color(255, 255, 255, 0f);

        lr_rightbg.useWorldSpace = false;
        lr_rightbg.startWidth = 0.08f;
        lr_rightbg.startColor = new Color(255, 255, 255, 0.2f);
        lr_rightbg.endWidth = 0.03f;
        lr_rightbg.endColor = new Color(255, 255, 255, 0f);

        highlighter_line.useWorldSpace = false;
        highlighter_line.startWidth = 0.2f;
        highlighter_line.startColor = new Color(255,255,255, 0.3f);
        highlighter_line.endWidth = 0.2f;
        highlighter_line.endColor = new Color(255, 255, 255, 0f);
        // Two vertices suffice: the highlighter is a single vertical segment.
        highlighter_line.SetVertexCount(2);
        
        
        // Requires background_sprite to carry a SpriteRenderer; every later fade uses this cached
        // reference.
        bg_sprite_renderer = background_sprite.GetComponent<SpriteRenderer>();
        
        lr.SetVertexCount(total_line_nodes);
        lr_right.SetVertexCount(total_line_nodes);
        lr_bg.SetVertexCount(total_line_nodes);
        lr_rightbg.SetVertexCount(total_line_nodes);

        if(audiosource.clip.name == "vocals"){
            text.text = "";
            bg_sprite_renderer.enabled = false;
            highlighter_line.enabled = false;
            transform.position = new Vector3(0, 1.14f, -1);
            // Flips muted from false to true, so the vocals track begins muted and its particle
            // lights are stopped.
            toggle_mute();
            right_side_division = 1;
        }
    }

    void Update()
    {
        float[] spectrum = new float[256];
        audiosource.GetSpectrumData(spectrum, 0, FFTWindow.Rectangular);
        lr.SetPosition(0, new Vector3(0f, 0f, -1));
        lr_right.SetPosition(0, new Vector3(0f, 0f, -1));
        lr_bg.SetPosition(0, new Vector3(0f, 0f, -1));
        lr_rightbg.SetPosition(0, new Vector3(0f, 0f, -1));
        // Left nodes run downward, 0.15 apart, so node 3 sits at y = -0.45. Right nodes run upward
        // at spacing 0.15 / right_side_division, so node 3 sits at y = 0.225 when the division is
        // 2.
        for (int i = 0; i < total_line_nodes; i++)
        {
            float node_x = spectrum[i];
            if(i % 2 == 0){
                node_x = -node_x;
            }
            if(muted){
                node_x = 0;
            }
            // Spectrum values are never negative, so the negated even nodes clamp to 0 and only
            // odd nodes bulge on the left, capped at 0.2.
            node_x = Mathf.Clamp(node_x, 0, 0.2f);
            lr.SetPosition(i, new Vector3(node_x, 0f - (i * line_difference), -1));
            lr_bg.SetPosition(i, new Vector3(node_x, 0f - (i * line_difference), -1));
            node_x = Mathf.Abs(node_x);
            if(i % 2 != 0){
                node_x = -node_x;
            }
            // After Abs, odd nodes are negated instead, so the right line bulges to the opposite
            // side. Dividing by right_side_division halves that sway on normal tracks.
            lr_right.SetPosition(i, new Vector3((node_x)/right_side_division, 0f + (i*(line_difference / right_side_division)), -1));
            lr_rightbg.SetPosition(i, new Vector3((node_x) /right_side_division, 0f + (i*(line_difference / right_side_division)), -1));
        }

        float mixer_volume;
        mixer.GetFloat("volume", out mixer_volume);

        // The snapshot transition takes 0.5 seconds and runs only on the frame muted changes. The
        // label turns italic while muted.
        if(muted != muted_previous_frame){
            if(muted){
                mixer.FindSnapshot("Muted").TransitionTo(0.5f);
                text.fontStyle = FontStyles.Italic;
            } else {
                mixer.FindSnapshot("Snapshot").TransitionTo(0.5f);
                text.fontStyle = FontStyles.Normal;
            }
            muted_previous_frame = muted;
        }
        if(highlighted){
            // Grows or shrinks by 0.05 per frame. It reaches about 1 after 20 hovered frames and
            // is floored at 0 once the pointer leaves.
            if(highlighter_line_width < 1){
                highlighter_line_width += 0.05f;
            }
        } else {
            if(highlighter_line_width > 0){
                highlighter_line_width -= 0.05f;
            }
            if(highlighter_line_width < 0){
                highlighter_line_width = 0;
            }
        }

        float[] check_audio_data = new float[256];
        audiosource.GetSpectrumData(check_audio_data, 0, FFTWindow.Rectangular);
        
        bool has_audio = false;
        for (int i = 0; i < check_audio_data.Length; i++)
        {
            // One bin above 0.0001 is enough to count the track as audible this frame.
            if(check_audio_data[i] > 0.0001f){
                has_audio = true;
            }
        }
        if(has_audio == true){
            // Fades in five times faster than it fades out. Each audible frame adds 5 and each
            // silent frame subtracts 1, kept within 0 to 255.
            if(has_audio_counter < 255){
                has_audio_counter += 5;
            }
        } else {
            if(has_audio_counter > 0){
                has_audio_counter--;
            }
        }
        has_audio_counter = Mathf.Clamp(has_audio_counter, 0, 255);
        if(has_audio_counter > 0){
            // Alpha is the counter over 255; a counter of 51 gives 0.2. The text gets 0.1 more so
            // it stays a little visible.
            bg_sprite_renderer.color = new Color(255, 255, 255, ( (float)has_audio_counter) / 255 );
            text.color = new Color(255, 255, 255, ( (float)has_audio_counter) / 255 + 0.1f );
        } else {
            bg_sprite_renderer.color = new Color(0, 0, 0, 0 );
            text.color = new Color(0, 0, 0, text.color.a );
            if(text.color.a <= 0.6f){
                text.color = new Color(0, 0, 0, text.color.a + 0.05f);
            }
        } 

        // While unmuted, line opacity follows the backdrop's alpha. While muted, the clear colours
        // set by toggle_mute stay in place.
        if(!muted){
            lr.startColor = new Color(255, 255, 255, 0.5f * bg_sprite_renderer.color.a);
            lr_right.startColor = lr.startColor;
            lr_bg.startColor = new Color(255, 255, 255, 0.2f * bg_sprite_renderer.color.a);
            lr_rightbg.startColor = lr_bg.startColor;
        }
        highlighter_line.SetPosition(0, new Vector3(0, 1.5f, -1));
        // The segment hangs down from y = 1.5 by the current width.
        highlighter_line.SetPosition(1, new Vector3(0, 1.5f - highlighter_line_width, -1));

        check_paused();

        // move toward the place that rayman gives; the vocals line keeps its own
        if(audiosource.clip.name != "vocals"){
            // Eases 10% of the remaining distance toward target_y each frame, so the line settles
            // smoothly wherever target_y is set.
            transform.position = new Vector3(transform.position.x, Mathf.Lerp(transform.position.y, target_y, 0.1f), transform.position.z);
        }
    }
    void check_paused(){
        // When paused, pitch drops 0.05 per frame and volume follows it. Once pitch is 0.05 or
        // less it is pinned at 0.
        if(paused){
            if(audiosource.pitch > -3){
                audiosource.pitch = audiosource.pitch - 0.05f;
                audiosource.volume = audiosource.pitch;
            }
            if(audiosource.pitch <= 0.05f){
                audiosource.pitch = 0;
            }
        } else {
            if(!audiosource.isPlaying){
                audiosource.UnPause();
            }
            // Unpausing raises pitch by 0.1 per frame up to 1, restoring volume with it.
            if(audiosource.pitch < 1){
                audiosource.pitch = Mathf.Clamp(audiosource.pitch + 0.1f, -3, 1);
                audiosource.volume = audiosource.pitch;
            }
        }
    }
    void OnMouseDown(){
        toggle_mute();
    }
    void toggle_mute(){
        muted = !muted;
        // Requires a scene object named "RayMan" with a rayman component. The vocals line starts
        // or stops that component's voice particle system.
        rayman rayman_script = GameObject.Find("RayMan").GetComponent<rayman>();
        if(muted && audiosource.clip.name == "vocals"){
            rayman_script.ps_lights_for_voice.Clear();
            rayman_script.ps_lights_for_voice.Stop(true);
        } else if(audiosource.clip.name == "vocals"){
            rayman_script.ps_lights_for_voice.Play(true);
        }
        if(muted){
            // Fully clear start colours hide all four lines while muted.
            lr.startColor = new Color(0, 0, 0, 0);
            lr_bg.startColor = lr.startColor;
            lr_right.startColor = lr.startColor;
            lr_rightbg.startColor = lr.startColor;
        } else {
            lr.startColor = new Color(255, 255, 255, 0.5f);
            lr.endColor = new Color(255, 255, 255,  0f);
            lr_right.startColor = new Color(255, 255, 255, 0.5f);
            lr_right.endColor = new Color(255, 255, 255, 0f);
        }

    }
    public void togglePause(){
        // Only flips the flag; check_paused does the gradual ramp on later frames.
        paused = !paused;
    }
    void OnMouseEnter(){
        highlighted = true;
    }
    void OnMouseExit(){
        highlighted = false;
    }
}
