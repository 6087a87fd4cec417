/*
 * Animates one song shelf. While the mouse is over its collider, each fixed step raises the cover
 * image alpha toward 1 in 0.01 steps, the title text alpha in 0.1 steps and the highlighter length
 * toward 0.7 in 0.05 steps. After the mouse leaves, these reverse, with the image resting at 0.5
 * rather than 0. A click seeks the RayMan object's rayman script to track_index, which
 * rayman.init_song_selection sets.
 */
using UnityEngine;
using TMPro;

public class song_title_shelf : MonoBehaviour
{
    public SpriteRenderer songcoverdisplay;
    private bool mouseentered;
    private float imagealpha = 0.5f;
    private float textalpha;
    public LineRenderer highlighter_line;
    private float highlighter_line_width;
    public TMP_Text tmptext;

    public int track_index;

  
    // Start is called before the first frame update
    void Start()
    {
        highlighter_line.useWorldSpace = false;
        highlighter_line.startWidth = 0.19f;
        highlighter_line.startColor = new Color(255,255,255,0.3f);
        highlighter_line.endWidth = 0.19f;
        highlighter_line.endColor = new Color(255,255,255,0f);
        highlighter_line.SetVertexCount(2);
    }

    void FixedUpdate()
    {   
        //update image
        if(mouseentered){
            if(imagealpha < 1.0f){
                imagealpha += 0.01f;
            }
        }else{
            if(imagealpha > 0.5f){
            imagealpha -= 0.01f;
            }
        }

        // update text
        if(mouseentered){
            if(textalpha < 1.0f){
                textalpha += 0.1f;
            }
        }else{
            if(textalpha > 0){
            textalpha -= 0.1f;
            }
        }
        songcoverdisplay.color = new Color(255,255,255,imagealpha);

        // change highlight
        if(mouseentered){
            // The highlighter is a vertical line whose length is this width; when shrinking it is
            // clamped at 0.
            if(highlighter_line_width < 0.7f){
                highlighter_line_width += 0.05f;
                
            }
        }else{
            if(highlighter_line_width > 0){
                    highlighter_line_width -= 0.05f;
                }
                if(highlighter_line_width < 0){
                    highlighter_line_width = 0;
                }
        }
        highlighter_line.SetPosition(0, new Vector3(0, 0, -1));
        highlighter_line.SetPosition(1, new Vector3(0, highlighter_line_width, -1));

        // change text alpha
        tmptext.color = new Color(255,255,255,textalpha);

        
    }

    /// <summary>
    /// Looks up the object named RayMan on each click, so an object with that name carrying a
    /// rayman component must exist.
    /// </summary>
    void OnMouseDown(){
        // start playing on the selected track
        GameObject.Find("RayMan").GetComponent<rayman>().jump_to_track(track_index);
    }
    
    private void OnMouseEnter() {
        mouseentered = true;
    }
    private void OnMouseExit() {
        mouseentered = false;
    }



    
}
