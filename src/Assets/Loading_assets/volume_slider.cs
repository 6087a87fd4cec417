using UnityEngine;

/// <summary>
/// Shows the knob and four sprites while hovered or dragged, then fades them out, and maps knob x
/// in [-0.5, 0.5] to AudioListener.volume 0..1.
/// </summary>
public class volumeslider : MonoBehaviour {
	
	//Public Vars
	public GameObject knob;
	public SpriteRenderer sprite1;
    public SpriteRenderer sprite2;
    public SpriteRenderer sprite3;
    public SpriteRenderer sprite4;
    public AudioListener al;


    public bool is_mouse_down = false;
    public bool is_mouse_over = false;
	private SpriteRenderer knobren;
	private float currentalpha = 0.5f;


    void Start()
	{
        knobren = knob.GetComponentInChildren<SpriteRenderer>();
	}
	
	void Update()
	{
		if (is_mouse_over == true || is_mouse_down == true)
        {
			// Fade-in steps 0.1 a frame and fade-out 0.01, so hiding takes ten times the frames
			// that showing does.
			if (currentalpha < 1.0f)
			    currentalpha = currentalpha + 0.1f;
		} else 
		if (currentalpha > 0.0f)
			currentalpha = currentalpha - 0.01f;

		knobren.color = new Color(255, 255, 255, currentalpha);
		sprite1.color = new Color(255, 255, 255, currentalpha);
		sprite2.color = new Color(255, 255, 255, currentalpha);
		sprite3.color = new Color(255, 255, 255, currentalpha);
		sprite4.color = new Color(255, 255, 255, currentalpha);

		if (is_mouse_down)
			update_seeker_and_volume();

        if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            AudioListener.volume = Mathf.Clamp(AudioListener.volume - 0.1f, 0, 1);
			// Knob x is the volume minus 0.5, so volume 0.9 puts it at 0.4. Alpha jumps to 1 so
			// the change is seen.
			knob.transform.position = new Vector3(-0.5f + AudioListener.volume, knob.transform.position.y, knob.transform.position.z);
			currentalpha = 1.0f;
        }

        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            AudioListener.volume = Mathf.Clamp(AudioListener.volume + 0.1f, 0, 1);
			knob.transform.position = new Vector3(-0.5f + AudioListener.volume, knob.transform.position.y, knob.transform.position.z);
			currentalpha = 1.0f;
        }

    }

	
	void OnMouseEnter()
	{
		is_mouse_over = true;
	}

    void OnMouseExit()
    {
		is_mouse_over = false;
    }
	
	void OnMouseDown()
	{
		update_seeker_and_volume();
		// Moving first lets the click itself set the volume. While the flag holds, Update follows
		// the drag.
		is_mouse_down = true;
	}

	void OnMouseUp()
	{
		is_mouse_down = false;
	}
	
	void update_seeker_and_volume()
	{
		//We get the mouse position on our scene
		Vector3 mousepos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		
		// The span is 1, so the volume is the clamped mouse x plus 0.5: x -0.25 gives 0.25, and
		// anything past either end pins to 0 or 1.
		float left_limit = -0.5f;
		float right_limit = 0.5f;
		
		float length = right_limit - left_limit; //We calculate the length
		
		//We get what is the distance from the left border to the mouse x
		float inverselerp = (Mathf.Clamp(mousepos.x,left_limit,right_limit) - left_limit) / (length);
		
		//We get what is the point result using the left border as reference
		float result = Mathf.Clamp(left_limit + (length * inverselerp), left_limit, right_limit);
		
		//We move our seeker to that point
		knob.transform.position = new Vector3(result, knob.transform.position.y, knob.transform.position.z);
		
		//We set the volume to that amount
		AudioListener.volume = inverselerp;
	}

}
