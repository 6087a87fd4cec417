/*
 * Handles input on the seek bar. The arrow keys move the shared clock 10 seconds either way
 * through rayman, and a click seeks to the clicked fraction of the bar. While the bar is hovered,
 * a mouse marker follows the cursor's x at the seeker's height and grows to a 0.2 y scale in 0.02
 * steps, shrinking back afterwards.
 */
using UnityEngine;

public class timeline : MonoBehaviour
{   
    public GameObject rayman;
    rayman raymanscript;
    
    public GameObject mousepos;
    public GameObject seeker;
    private bool mouseentered;
    private float mouseposscale;

    private Collider2D collider;
    // Start is called before the first frame update
    void Start()
    {
       collider = gameObject.GetComponent<Collider2D>();
       raymanscript = rayman.GetComponent<rayman>();
    }

    void FixedUpdate()
    {
        if(mouseentered){
            if(mouseposscale < 0.2f){
                mouseposscale += 0.02f;
            }
        }else{
            if(mouseposscale > 0){
            mouseposscale -= 0.02f;
            }
        }
              
        if(mouseposscale < 0){
            mouseposscale = 0;
        }
        mousepos.transform.localScale = new Vector3(1, mouseposscale, 1);
    }

    void Update(){

        if(Input.GetKeyDown(KeyCode.RightArrow)){
            
           // Reads from and writes back to the fifth light line clock; set_current_seconds stops
           // any source too short for the new time.
           float secs =  raymanscript.get_current_seconds();
           secs += 10;
           raymanscript.set_current_seconds(secs);
        }
        if(Input.GetKeyDown(KeyCode.LeftArrow)){
            float secs = raymanscript.get_current_seconds();
           secs -= 10;
           raymanscript.set_current_seconds(secs);
        }
    } 


    private void OnMouseEnter() {
        mouseentered = true;
    }
    private void OnMouseExit() {
        mouseentered = false;
    }

    private void OnMouseOver() {
        Vector3 worldpos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        mousepos.transform.position = new Vector3(worldpos.x, seeker.transform.position.y, mousepos.transform.position.z);

    }

    /// <summary>
    /// Uses rayman's collider-derived ends, so clicks map onto the same span the seeker moves
    /// along. With ends at 1.7 and 4.35, a click at x 3.025 gives 1.325 / 2.65 = 0.5, which is
    /// 1135.5 s.
    /// </summary>
    void OnMouseDown(){
        // convert mouse coordinates to world
        Vector3 worldpos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        float leftmostpos = raymanscript.timeline_start_pos.x;
        float distance = raymanscript.timeline_end_pos.x - leftmostpos;
        float clickposx = worldpos.x - leftmostpos;

        float ratio = clickposx/distance;

        raymanscript.set_current_seconds_percent(ratio);

    }
}
