/*
 * Drives an album visualizer. Start builds the track list, one light line per LightLine, the song
 * shelves, 90 spectrum bars with a mirrored copy, and the seek timeline; coroutines then fade the
 * screen in and start every LightLine audio source after two seconds. Each FixedUpdate reads the
 * listener spectrum to size the bars, polls the fifth light line's playback time to move the
 * seeker and detect track changes, and eases the pause icon. A guarded coroutine handles track
 * changes by retracting the ray animations, swapping cover highlights and fading title letters
 * from the center outward. Other scripts seek through jump_to_track, set_current_seconds and
 * set_current_seconds_percent, which move every audio source together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class rayman : MonoBehaviour
{   

//total seconds in the album
    int total_seconds = 2271;

    public GameObject songtitle;
    public GameObject songtitle_container;
    /// <summary>
    /// Each entry supplies an audio source, mixer and label. Index 4 is read as the playback clock,
    /// so at least five entries are needed, and all entries are started and seeked together.
    /// </summary>
    public LightLine[] lightlines;
    public Sprite[] song_covers;
    /// <summary>
    /// Indexed by each track's position in tracks, so it needs one thumbnail per track (13).
    /// </summary>
    public Sprite[] song_cover_thumbs;
    public GameObject lightline_prefab;
    public GameObject timeline;
    public GameObject timeline_end;
    public GameObject songlight;
    public GameObject seeker;
    public GameObject smallsongtitle;
    public GameObject song_cover_fog;
    public ParticleSystem ps;
    public ParticleSystem ps_lights_for_cover;
    public ParticleSystem ps_lights_for_voice;
    public SpriteRenderer pause;
    public LineRenderer pauseline1;
    public LineRenderer pauseline2;
    public LineRenderer pauseline3;
    public LineRenderer pauseline4;
    public LineRenderer pauseline5;
    public LineRenderer pauseline6;
    public LineRenderer pauseline7;
    public LineRenderer pauseline8;

    /// <summary>
    /// Pause icon morph amount, kept in 0..1 and stepped by 0.1 per fixed step toward 1 while ps is
    /// paused.
    /// </summary>
    private float pause_y;
    /// <summary>
    /// Ordered by start time; list position is also the index into song_cover_thumbs and into the
    /// children of the song_covers object.
    /// </summary>
    private List<AlbumTrack> tracks;
    private List<LightLineScript> lightline_scripts;
    /// <summary>
    /// Index of the displayed track; only SwitchTitles changes it, so it lags the audio until a
    /// switch coroutine reaches that step.
    /// </summary>
    private int current_track;


    // for the ray bars
    public GameObject prayfab;
    public AudioListener audioListener;
    public Light spotlight;
    public Light raylight;
    public GameObject songray_right;
    public GameObject songray_left;
    public SpriteRenderer black;
    public GameObject raycollector;
    /// <summary>
    /// Copy of raycollector made after init_rays, holding the downward reflections of the 90 bars
    /// at the same child indices.
    /// </summary>
    GameObject mirrorays;
    /// <summary>
    /// Bars are spaced 0.1 apart from start_x, so the 90th sits at -4.5 + 89*0.1 = 4.4.
    /// </summary>
    int total_rays = 90;
    float start_x = -4.5f;
    /// <summary>
    /// Baseline the bars grow up from and the reflections hang down from, -2.63.
    /// </summary>
    float base_y =-(1.63f+1.0f);



    // SET TIMELINE
    public Vector3 timeline_start_pos = new Vector3(1.7f, -1f, -1f);
    public Vector3 timeline_end_pos = new Vector3(4.35f, -1f, -1f);
    private Collider2D timeline_collider;

    void Start()
    {

        // The collider's bounds replace the inspector timeline positions; the seeker,
        // init_timeline and timeline.cs all read the results, so this must run before
        // init_timeline.
        timeline_collider = timeline.GetComponent<Collider2D>();
        timeline_start_pos = new Vector3(timeline_collider.bounds.min.x, timeline_collider.bounds.center.y, 0);
        timeline_end_pos = new Vector3(timeline_collider.bounds.max.x, timeline_collider.bounds.center.y, 0);


        // load albums
        init_album_tracks();

        // init the lights
        init_light_lines();

        // init the song selection
        init_song_selection();

        // Starts empty so no title shows before StartPlaying calls switch_titles(0).
        songtitle.GetComponentInChildren<TMP_Text>().SetText("");

        // init the rays
        Animator am = songray_right.GetComponent<Animator>();
        // Both ray animators start disabled, which makes the first SwitchTitles skip the retract
        // animation and its two-second wait.
        am.StopPlayback();
        am.enabled = false;
        songray_left.GetComponent<Animator>().enabled = false;
        // init_rays must run before raycollector is copied into mirrorays, so the copy holds the
        // same 90 bars.
        init_rays();
        init_timeline();
        change_pause(0);

        // create mirror rays
        mirrorays = Instantiate(raycollector);

        // Audio starts two seconds after the scene, while the black overlay begins fading after
        // one second.
        StartCoroutine(StartPlaying());
        StartCoroutine(FadeIn());

        ps_lights_for_voice.Stop();
   
    }

    /// <summary>
    /// Holds the black overlay opaque for one second, then lowers alpha by 0.01 per frame, reaching
    /// zero after about 100 frames.
    /// </summary>
    IEnumerator FadeIn(){
        float current_alpha = 1;
        black.color = new Color(0,0,0,current_alpha);
        yield return new WaitForSeconds(1);
        while(current_alpha > 0 ){
            current_alpha -= 0.01f;
             black.color = new Color(0,0,0,current_alpha);
            yield return new WaitForEndOfFrame();
        }
        
    }

    /// <summary>
    /// Starts every light line source together at time 0 and shows the first title; FixedUpdate
    /// would not show it, because track 0 already equals current_track. It then raises the cover
    /// fog alpha by 0.1 per frame until it reaches about 0.3.
    /// </summary>
    IEnumerator StartPlaying(){
        
        yield return new WaitForSeconds(2);

        // start playing lights
        foreach( LightLine line in lightlines){
            line.audiosource.Play();
        }

        // display song titles
        switch_titles(0);

        // display cover fog
        SpriteRenderer fog = song_cover_fog.GetComponent<SpriteRenderer>();
        float current_alpha = 0;
        while(current_alpha < 0.3f){
            current_alpha += 0.1f;
            fog.color = new Color(255,255,255,current_alpha);
            yield return null;
        }
       

    }

    /// <summary>
    /// Runs every physics step. It resizes the bars from the spectrum, swings the spotlight between
    /// x -1..1 and y 0.7..1.7, switches titles when the clock enters a new track, moves the seeker,
    /// restacks the light lines and eases the pause icon.
    /// </summary>
    void FixedUpdate(){

        update_bars();

        // lights
        spotlight.transform.position = new Vector3(Mathf.Sin(Time.time/2), 1.2f + Mathf.Sin(Time.time)/2, -0.63f);  
        
        int new_track = get_current_track();
        // While a switch coroutine runs, switch_titles ignores the call. Because current_track
        // stays unchanged, the mismatch repeats each step, and the switch happens once the guard
        // clears.
        if(new_track != current_track){
            switch_titles(new_track );
        }
    
        //seeker position
        update_seeker();

        // position the lights
        update_light_line_positions();

        float old_pause_y = pause_y;
        // ps is paused only by pauseUniverse, so the icon takes 10 steps to grow fully after Space
        // and 10 to shrink after resuming.
        if(ps.isPaused){
            pause_y = Mathf.Clamp(pause_y+0.1f, 0, 1);
        }else{
            pause_y = Mathf.Clamp(pause_y-0.1f, 0, 1);
        }
        
        // Line positions are rewritten only while pause_y is moving.
        if(old_pause_y != pause_y){
            change_pause(pause_y);
        }

    }

    void Update(){

        // Space toggles the pause of the light lines and both particle systems; Escape quits while
        // held.
        if(Input.GetKeyDown(KeyCode.Space)){
            pauseUniverse();
        }
        if(Input.GetKey(KeyCode.Escape)){
            Application.Quit();
        }

        // toggle antialiasing
        if(Input.GetKeyDown(KeyCode.A)){
            
            // Toggles MSAA between 4 samples and off; any other current value is switched to 4.
            if(QualitySettings.antiAliasing == 4){
                 QualitySettings.antiAliasing = 0;
            }else{
                QualitySettings.antiAliasing = 4;
            }
            print(QualitySettings.antiAliasing);
                
        }
    } 

    /// <summary>
    /// Toggles each light line script, then flips ps and ps_lights_for_cover based on ps's state
    /// alone, so the cover particles follow ps rather than their own state.
    /// </summary>
    void pauseUniverse(){

        foreach(LightLineScript line in lightline_scripts){
            line.togglePause();
        }

        if(ps.isPlaying){     
            ps.Pause();
            ps_lights_for_cover.Pause();
        }else{
            ps.Play();
            ps_lights_for_cover.Play();
        }
    }
    
    /// <summary>
    /// Stacks lines whose has_audio_counter is positive, in lightlines order, from y 0.03 downward
    /// in 0.24 steps, and sends the rest to -20. For example, if only the first and third are
    /// counted, they get 0.03 and -0.21.
    /// </summary>
    void update_light_line_positions(){
        float start_y = 0.03f;
        float gap = 0.24f;

        foreach(LightLineScript line in lightline_scripts){
            if(line.has_audio_counter > 0){
                line.target_y = start_y;
                start_y -= gap;   
            }else{
                line.target_y = -20;
            }
            
        }
    }

    /// <summary>
    /// Creates one clickable shelf per track, 0.2 apart starting at x 1.79, so the 13th lands at
    /// 1.79 + 12/5 = 4.19. From the ninth shelf on, the text is right-aligned. The shelf's last
    /// child SpriteRenderer receives the thumbnail, and its song_title_shelf stores the index used
    /// for jump_to_track.
    /// </summary>
    void init_song_selection (){
        int index = 0;
        
        foreach(AlbumTrack track in tracks){
            var new_shelf = Instantiate(smallsongtitle);
            new_shelf.GetComponentInChildren<TMP_Text>().SetText(track.title);
            if(index >= 8){
                new_shelf.GetComponentInChildren<TMP_Text>().alignment = TextAlignmentOptions.TopRight;
            }
            
            
            new_shelf.transform.position = new Vector3(1.79f + index/5f, -0.6f, 0);
            SpriteRenderer[] spriteRenderers = new_shelf.GetComponentsInChildren<SpriteRenderer>();
            
            spriteRenderers[spriteRenderers.Length-1].sprite = song_cover_thumbs[index];
            new_shelf.GetComponent<song_title_shelf>().track_index = index;
            index ++;
        }

    }

    /// <summary>
    /// Returns the last track whose start is at or before the clock rounded to whole seconds, so
    /// tracks must be in ascending order. At 149.4 s the clock rounds to 149 and 0 is returned; at
    /// 150 s, 1 is returned. Before second 1 nothing matches and 0 is returned.
    /// </summary>
    int get_current_track(){
        int index = 0;
        float seconds = lightlines[4].audiosource.time;

        int new_track = 0;
        foreach(AlbumTrack track in tracks){
            if(track.starts_at_seconds <= Mathf.Round(seconds)){
                new_track = index;
            }
            index ++;
        }
        
        return new_track;
    }
    
    /// <summary>
    /// Called by a shelf click; seeks every source to the track's start time.
    /// </summary>
    public void jump_to_track(int track_index){
        set_current_seconds(tracks[track_index].starts_at_seconds);
    }

    /// <summary>
    /// Maps a timeline fraction to seconds; 0.5 gives 2271 * 0.5 = 1135.5 s.
    /// </summary>
    public void set_current_seconds_percent(float percentage){
        float new_seconds = total_seconds * percentage;
        set_current_seconds(new_seconds);
    }
    /// <summary>
    /// Seeks and restarts each source whose clip is longer than the target and stops the others, so
    /// shorter clips fall silent past their end.
    /// </summary>
    public void set_current_seconds(float current_seconds){
        
        foreach(LightLine line in lightlines){
            if(line.audiosource.clip.length > current_seconds){
                line.audiosource.time = current_seconds;
                line.audiosource.Play();
            }else{
                line.audiosource.Stop();
            }
            
        }
    }
    
    /// <summary>
    /// Reads the same fifth source as the seeker and track detection, so every position readout
    /// shares one clock.
    /// </summary>
    public float get_current_seconds(){
        return lightlines[4].audiosource.time;

    }

    /// <summary>
    /// Maps the clock fraction onto the collider's width; at 1135.5 s the fraction is 0.5 and the
    /// seeker sits halfway between the ends. The distance equals the x span because both positions
    /// share y and z.
    /// </summary>
    void update_seeker(){
        float seek_percent = lightlines[4].audiosource.time/total_seconds;
        float x = Vector3.Distance(timeline_start_pos, timeline_end_pos)*seek_percent + timeline_start_pos.x;
        seeker.transform.position = new Vector3(x, timeline_start_pos.y, seeker.transform.position.z);
    }
    
    /// <summary>
    /// Draws the base line between the two x ends in the timeline's local space. It then adds one
    /// songlight marker per track at start / total_seconds of the width (the last track: 2084 /
    /// 2271 ≈ 0.92). Finally it draws a short fading tail 0.4 units past the end on timeline_end.
    /// </summary>
    void init_timeline(){
        
        LineRenderer lineRenderer = timeline.GetComponent<LineRenderer>();
        
            lineRenderer.useWorldSpace = false;
            lineRenderer.startWidth = 0.03f;
            lineRenderer.startColor = new Color(255,255,255,0.3f);
            lineRenderer.endWidth = 0.03f;
            lineRenderer.endColor = new Color(255,255,255,0.3f);
            lineRenderer.SetVertexCount(2);
            lineRenderer.SetPosition(0, new Vector3(timeline_start_pos.x, 0, -1));
            lineRenderer.SetPosition(1, new Vector3(timeline_end_pos.x, 0, -1));
        
        // create new lines at all the start points of the tracks 
            foreach(AlbumTrack track in tracks){
                GameObject newline = Instantiate(songlight);
                
                float distance = timeline_end_pos.x - timeline_start_pos.x;
                float end_percent = track.starts_at_seconds / (float)total_seconds;
                float x = distance * end_percent + timeline_start_pos.x;
                newline.transform.parent = timeline.transform;
                newline.transform.localPosition = new Vector3(x, 0, newline.transform.position.z);
                
            }
        
       
            LineRenderer lineRenderer2 = timeline_end.GetComponent<LineRenderer>();
            lineRenderer2.useWorldSpace = false;
            lineRenderer2.startWidth = 0.03f;
            lineRenderer2.startColor = new Color(255,255,255,0.1f);
            lineRenderer2.endWidth = 0f;
            lineRenderer2.endColor = new Color(255,255,255,0f);
            lineRenderer2.SetVertexCount(2);
            Vector3 beginpos =  new Vector3(timeline_end_pos.x, 0, -1);
            lineRenderer2.SetPosition(0, beginpos);
            Vector3 twopos = new Vector3(timeline_end_pos.x+0.4f, 0, -1);
            lineRenderer2.SetPosition(1, twopos);

    }

    /// <summary>
    /// Start times are written as minutes*60+seconds, e.g. (2*60)+30 = 150 s. Entries must stay in
    /// ascending start order for get_current_track, and their order sets the thumbnail and cover
    /// child indices.
    /// </summary>
    void init_album_tracks(){
       

        tracks = new List<AlbumTrack>();
        tracks.Add( new AlbumTrack("KEEP ON GOING", 1, 1) );
        tracks.Add( new AlbumTrack("A LIGHT LONG GONE", 2, (2*60)+30) );
        tracks.Add( new AlbumTrack("IN THE END", 3, (6*60)+4) );
        tracks.Add( new AlbumTrack("WHO WE ARE", 4, (8*60)+38) );
        tracks.Add( new AlbumTrack("REPEAT IT", 5, (12*60)+06) );
        tracks.Add( new AlbumTrack("TRUE HAPPINESS", 6, (14*60)+44) );
        tracks.Add( new AlbumTrack("FOLLOW YOU", 7, (17*60)+23) );
        tracks.Add( new AlbumTrack("BROKEN HEAVEN", 8, (20*60)+07) );
        tracks.Add( new AlbumTrack("MIDDLE ONE", 9, (22*60)+22) );
        tracks.Add( new AlbumTrack("STILLSTAND", 10, (25*60)+14) );
        tracks.Add( new AlbumTrack("DEVIL ON YOUR SHOULDER", 11, (28*60)+18) );
        tracks.Add( new AlbumTrack("BROKEN HEAVEN (REMIX)", 12, (30*60)+52) );
        tracks.Add( new AlbumTrack("WE SET SAIL", 13, (34*60)+44) );
               
    }

    /// <summary>
    /// Creates one labelled light line per LightLine, rotated -90° about z and spaced 0.24 apart
    /// upward from y -2.35. Each script gets that entry's audio source and mixer, and
    /// lightline_scripts keeps lightlines order.
    /// </summary>
    void init_light_lines(){
        lightline_scripts = new List<LightLineScript>();
        int index = 0;
        foreach(LightLine line in lightlines){
            var newline = Instantiate(lightline_prefab);
            newline.transform.position = new Vector3(-3.3f, index*0.24f -2.35f, -1);
            newline.GetComponentInChildren<TMP_Text>().SetText(line.name);

            Vector3 rotate = new Vector3(0,0,-90);
            newline.transform.Rotate(rotate);
            LightLineScript newscript = newline.GetComponent<LightLineScript>();
            newscript.audiosource = line.audiosource;
            newscript.mixer= line.audiomixer;
            lightline_scripts.Add(newscript);
            index++;
        }
    }
    

    /// <summary>
    /// Creates total_rays bars under raycollector with random starting heights; update_box_lines
    /// overwrites every height on the next fixed step.
    /// </summary>
    void init_rays (){
        for(int i = 0; i < total_rays; i++){
            var newbar = Instantiate(prayfab);
            newbar.transform.position = new Vector3(start_x+(i*0.1f), base_y, -0.1f);
            newbar.transform.localScale = new Vector3(0.1f, UnityEngine.Random.Range(0.2f,1.0f), 1.0f);
            newbar.transform.parent = raycollector.transform;
        }
    
    }

    /// <summary>
    /// The switching_titles flag stops a second coroutine from starting while one runs; FixedUpdate
    /// retries the rejected track on later steps.
    /// </summary>
    void switch_titles (int new_track ){
        if(switching_titles){
            return;
        }
        switching_titles = true;
        StartCoroutine(SwitchTitles(new_track));
    }
    bool switching_titles;
    /// <summary>
    /// Fades the old letters; if the ray animators are already enabled, it plays their retract clip
    /// and waits two seconds. It then moves current_track, swaps which song_covers child is active
    /// (child order must match tracks), shows the new title and restarts both ray animations. It
    /// waits two more seconds before clearing the guard, so a switch takes two or four seconds.
    /// </summary>
    IEnumerator SwitchTitles (int new_track ){

        fade_out_old_title();

        
        Animator am = songray_right.GetComponent<Animator>();
        Animator amleft = songray_left.GetComponent<Animator>();
        if(am.enabled && amleft.enabled){
            am.StopPlayback();
            am.Play("songray_right_retract", -1, 0f);
            amleft.StopPlayback();
            amleft.Play("songray_right_retract", -1, 0f);
            yield return new WaitForSeconds(2);
        }
        
        int previous_track = current_track;
        current_track = new_track;  

        var covers = GameObject.Find("song_covers");
        covers.transform.GetChild(previous_track).GetComponent<songCoverDisplay>().active = false;
        covers.transform.GetChild(current_track).GetComponent<songCoverDisplay>().active = true;
        

        if(current_track < tracks.Count){
            AlbumTrack track = tracks[current_track];

            


            display_title(track.title);

            am.enabled = true;
            am.StopPlayback();
            am.Play("songray_right", -1, 0f);

           

            amleft.enabled = true;
            amleft.StopPlayback();
            amleft.Play("songray_right", -1, 0f);
        }
        yield return new WaitForSeconds(2);
        switching_titles = false;

    }

    /// <summary>
    /// Each child holds one letter of the previous title and fades after |index - midpoint| / 7
    /// seconds, so letters vanish from the center outward. With 10 children, child 0 waits 5/7 ≈
    /// 0.71 s and child 5 does not wait.
    /// </summary>
    void fade_out_old_title(){

        int index = 0;
        int midpoint = songtitle_container.transform.childCount / 2;
        foreach(Transform child in songtitle_container.transform){
            float title_delay = 0;
            if(index < midpoint){
                title_delay = midpoint-index;
            }else{
                title_delay = index-midpoint;
            }
            StartCoroutine(FadeOutLetterWithAlpha(child.gameObject, index, title_delay/7f));
            index++;
        }
    }

    /// <summary>
    /// Creates one hidden songtitle copy per character, each holding the full title, and each copy
    /// fades in only its own character, so together the copies show the title. Delays follow the
    /// same center-out rule as fade_out_old_title; "IN THE END" (10 characters, midpoint 5) starts
    /// with character index 5.
    /// </summary>
    void display_title (string title){

        int index = 0;
        int midpoint = title.Length / 2;
        foreach(char letter in title){
                var newtitle = Instantiate(songtitle);
                newtitle.GetComponentInChildren<TMP_Text>().SetText(title);
                newtitle.transform.parent = songtitle_container.transform;
                newtitle.transform.position = songtitle.transform.position;
                
                // Alpha must be zeroed before the delayed fade starts, or every copy would show
                // the whole title at once.
                set_letters_alpha(newtitle, 0);
                float title_delay = 0;
                if(index < midpoint){
                    title_delay = midpoint-index;
                }else{
                    title_delay = index-midpoint;
                }

                StartCoroutine(FadeInLetterWithAlpha(newtitle, index, title_delay/7f));
                index ++;
                
        }
    }

    /// <summary>
    /// After the delay, it restarts the container's title_animation. It then raises one character's
    /// alpha by 1 per frame from 0 to 255 (256 frames). The null check lets the loop run on if the
    /// letter's object is destroyed meanwhile.
    /// </summary>
    IEnumerator FadeInLetterWithAlpha (GameObject container, int letter_index, float delay){
        yield return new WaitForSeconds(delay);

        // add title animation to first letter
        container.GetComponent<Animator>().StopPlayback();
        container.GetComponent<Animator>().Play("title_animation", -1, 0);


        Transform childtitle = container.transform.GetChild(0);
        int current_alpha = 0; 

        while(current_alpha <= 255){
      
            if(childtitle != null){
                set_letter_alpha(childtitle.gameObject, current_alpha, letter_index);
            }
            
            current_alpha ++;

                
            yield return null;

        }
        
    }

    /// <summary>
    /// Plays the reverse animation and lowers one character's alpha from 50 to 0 over 51 frames,
    /// then destroys that copy.
    /// </summary>
    IEnumerator FadeOutLetterWithAlpha(GameObject container, int letter_index, float delay){
        yield return new WaitForSeconds(delay);
        Transform childtitle = container.transform.GetChild(0);
        int current_alpha = 50; 
        
        
        container.GetComponent<Animator>().StopPlayback();
        container.GetComponent<Animator>().Play("title_animation_back", -1, 0);

        while(current_alpha >= 0){
            if(childtitle != null){
                set_letter_alpha(childtitle.gameObject, current_alpha, letter_index);
            }
            
            current_alpha --;
            yield return null;

        }

        
        Destroy(container);
        
        
    }

    /// <summary>
    /// Sets the four vertex alphas of one character quad to new_alpha, then multiplies the colors
    /// by white at new_alpha/255. The resulting alpha is new_alpha²/255 (128 gives about 64), and
    /// RGB is unchanged. Invisible characters such as spaces have no quad and are skipped.
    /// </summary>
    void set_letter_alpha(GameObject container, int new_alpha, int letter_index)
    {
        TMP_Text text = container.GetComponent<TMP_Text>();
        TMP_TextInfo textInfo = text.textInfo;
       
        
        if(textInfo.characterInfo[letter_index].isVisible == false){
                return;
        }
        Color32[] newVertexColors;
        var materialindex = textInfo.characterInfo[letter_index].materialReferenceIndex;
        newVertexColors = textInfo.meshInfo[materialindex].colors32;
        
        var vertexindex = textInfo.characterInfo[letter_index].vertexIndex;

        byte new_alpha_fixed = (byte)Mathf.Clamp(new_alpha, 0, 255);

        // set opacity
        newVertexColors[vertexindex + 0].a = new_alpha_fixed;
        newVertexColors[vertexindex + 1].a = new_alpha_fixed;
        newVertexColors[vertexindex + 2].a = new_alpha_fixed;
        newVertexColors[vertexindex + 3].a = new_alpha_fixed;

        // set color
        Color newcolor = new Color(1, 1, 1, new_alpha / 255f);
        newVertexColors[vertexindex + 0] = newcolor * newVertexColors[vertexindex + 0];
        newVertexColors[vertexindex + 1] = newcolor * newVertexColors[vertexindex + 1];
        newVertexColors[vertexindex + 2] = newcolor * newVertexColors[vertexindex + 2];
        newVertexColors[vertexindex + 3] =  newcolor * newVertexColors[vertexindex + 3];

        text.UpdateVertexData(TMP_VertexDataUpdateFlags.Colors32);
    }

    /// <summary>
    /// Forces a mesh rebuild so textInfo is current, then scales every visible character's vertex
    /// alpha by new_alpha/255 (0 hides all). Copying vertex 0's alpha to the other three keeps each
    /// quad uniform, and the length check skips characters missing from textInfo.
    /// </summary>
    void set_letters_alpha(GameObject container, int new_alpha)
    {
        TMP_Text text = container.GetComponentInChildren<TMP_Text>();
        text.ForceMeshUpdate();
        TMP_TextInfo textInfo = text.textInfo;
        int NumCharactersInText = text.text.Length;
        for (int letter_index = 0; letter_index < NumCharactersInText; letter_index++)
        {
            if(textInfo.characterInfo.Length > letter_index){
                if(textInfo.characterInfo[letter_index].isVisible == false){
                continue;
            }
            
            var materialindex = textInfo.characterInfo[letter_index].materialReferenceIndex;
            Color32 [] newVertexColors = textInfo.meshInfo[materialindex].colors32;
            
            
            var vertexindex = textInfo.characterInfo[letter_index].vertexIndex;

            // get the alpha of the current pixel
            byte oldalpha = newVertexColors[vertexindex].a;

            // set opacity
            newVertexColors[vertexindex + 0].a = oldalpha;
            newVertexColors[vertexindex + 1].a = oldalpha;
            newVertexColors[vertexindex + 2].a = oldalpha;
            newVertexColors[vertexindex + 3].a = oldalpha;

            // set color
            Color newcolor = new Color(1, 1, 1, new_alpha / 255f);
            newVertexColors[vertexindex + 0] = newcolor * newVertexColors[vertexindex + 0];
            newVertexColors[vertexindex + 1] = newcolor * newVertexColors[vertexindex + 1];
            newVertexColors[vertexindex + 2] = newcolor * newVertexColors[vertexindex + 2];
            newVertexColors[vertexindex + 3] =  newcolor * newVertexColors[vertexindex + 3];
            text.UpdateVertexData(TMP_VertexDataUpdateFlags.Colors32);
            }
        }
        
        

        text.UpdateVertexData(TMP_VertexDataUpdateFlags.Colors32);
    }
 
    /// <summary>
    /// Reads 256 bins of channel 0 from everything the listener hears, using a rectangular window,
    /// on every fixed step.
    /// </summary>
    void update_bars(){
        
            // 256 spectrum values
            float[] spectrum = new float[256];
            AudioListener.GetSpectrumData(spectrum, 0, FFTWindow.Rectangular);
            update_box_lines(spectrum);        
    }

    /// <summary>
    /// Uses only the first 45 bins for 90 bars. The first pass drives children 45 up to 89 and the
    /// second drives children 44 down to 0 from the same bins, so the lowest frequency sits in the
    /// center and both sides mirror. Bin values are scaled by 5 and capped at 1.5; e.g. 0.2 gives a
    /// bar 1.0 tall.
    /// </summary>
    void update_box_lines(float[] spectrum){

        //main rays
        int total_right_bars = raycollector.transform.childCount;
        int main_index = total_right_bars/2;
        for(int i = 0; i < total_right_bars/2; i++ ){
            Transform mainbox = raycollector.transform.GetChild(main_index);
            float value = spectrum[i];

            float bass = value * 5;
            if(bass > 1.5f){
                bass = 1.5f;
            }

            // Only the lowest bin drives raylight: its range rises 0.1 per step up to 3 on strong
            // bass and falls 0.01 per step toward about 1.5 otherwise, so it swells fast and
            // decays slowly.
            if(i == 0){
                if(bass > 0.5f && raylight.range < 3){
                        raylight.range += 0.1f;
                }
                if(bass < 0.5f && raylight.range > 1.51f){
                    raylight.range -= 0.01f;
                }
            }
            // The negative y scale flips the sprite, and its center is raised by half the height;
            // bass 1.0 centers it at base_y + 0.5.
            mainbox.localScale = new Vector3(0.1f, -bass, 1);
            mainbox.transform.position = new Vector3(mainbox.transform.position.x, base_y+(bass/2), -0.1f);

            // mirror rays
            Transform mirrorray = mirrorays.transform.GetChild(main_index);
            // The reflection is a third as tall, -(-bass)/3, with its center lowered below base_y
            // by half its height. Bass 1.0 gives a reflection 0.33 tall centered at base_y - 0.17.
            mirrorray.localScale = new Vector3(mainbox.localScale.x, -mainbox.localScale.y/3, mainbox.localScale.z);
            mirrorray.transform.position = new Vector3(mainbox.transform.position.x, base_y-(mirrorray.localScale.y/2), mainbox.transform.position.z);
            mirrorray.GetComponent<SpriteRenderer>().color = new Color(255, 255, 255, 0.3f);
            
             main_index += 1;
            
        }

        main_index = total_right_bars/2 - 1;

         for(int i = 0; i < total_right_bars/2; i++ ){
            Transform mainbox = raycollector.transform.GetChild(main_index);
            float value = spectrum[i];

            float bass = value * 5;
            if(bass > 1.5f){
                bass = 1.5f;
            }
           
            mainbox.localScale = new Vector3(0.1f, -bass, 1);
            mainbox.transform.position = new Vector3(mainbox.transform.position.x, base_y+(bass/2), -0.1f);

            // mirror rays
            Transform mirrorray = mirrorays.transform.GetChild(main_index);
            mirrorray.localScale = new Vector3(mainbox.localScale.x, -mainbox.localScale.y/3, mainbox.localScale.z);
            mirrorray.transform.position = new Vector3(mainbox.transform.position.x, base_y-(mirrorray.localScale.y/2), mainbox.transform.position.z);
            mirrorray.GetComponent<SpriteRenderer>().color = new Color(255, 255, 255, 0.3f);
            
            main_index -= 1;
            
        }

    }

    void change_pause(float adjust ){
        float mod = adjust*0.1f;
        float base_x = -0.3f;
        float left_bar_x = -0.2f;
        float right_mid = base_x+0.5f;
        float right_bar_x = base_x+0.6f;
        pauseline1.SetPosition(0, new Vector3(left_bar_x, 0,0));
        pauseline1.SetPosition(1, new Vector3(left_bar_x-mod, 0,0));
        pauseline2.SetPosition(0, new Vector3(right_bar_x, 0,0));
        pauseline2.SetPosition(1, new Vector3(right_bar_x-mod, 0,0));
        
        pauseline7.SetPosition(0, new Vector3(base_x, -1,0));
        pauseline7.SetPosition(1, new Vector3(base_x+mod, -1,0));
        pauseline8.SetPosition(0, new Vector3(right_mid, -1,0));
        pauseline8.SetPosition(1, new Vector3(right_mid+mod, -1,0));

        pauseline3.SetPosition(0, new Vector3(base_x, -1,0));
        pauseline3.SetPosition(1, new Vector3(base_x, adjust-1,0)); 

        pauseline4.SetPosition(0, new Vector3(left_bar_x,0,0));
        pauseline4.SetPosition(1, new Vector3(left_bar_x, -adjust,0)); 

        pauseline5.SetPosition(0, new Vector3(right_mid,-1,0));
        pauseline5.SetPosition(1, new Vector3(right_mid, adjust-1,0)); 

        pauseline6.SetPosition(0, new Vector3(right_bar_x,0,0));
        pauseline6.SetPosition(1, new Vector3(right_bar_x, -adjust,0)); 

    }


    /// <summary>
    /// One album entry; starts_at_seconds is its offset on the shared clock used for track
    /// detection, seeking and the timeline markers.
    /// </summary>
    private class AlbumTrack{
        public string title;
        public int number;
        public int starts_at_seconds;
        public AlbumTrack(string new_title, int new_number, int new_starts_at_seconds  ){
            title = new_title;
            number = new_number;
            starts_at_seconds = new_starts_at_seconds;


        }

    }
}
