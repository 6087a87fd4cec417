using UnityEngine;

public class songCoverDisplay : MonoBehaviour
{   
    private SpriteRenderer sr;
    public bool active;
    private float imagealpha;
    // Start is called before the first frame update
    void Start()
    {
       sr = GetComponent<SpriteRenderer>(); 
       sr.color = new Color(255,255,255,0);
    }

    // Update is called once per frame
    void Update()
    {
        // The cover steps 0.1 per frame up to about 0.6 while active and back down to 0 otherwise.
        if(active){
            if(imagealpha < 0.6f){
                imagealpha += 0.1f;
            }
        }else{
            if(imagealpha > 0.0f){
                imagealpha -= 0.1f;
            }
        }
        // Stepping down by 0.1 can overshoot below zero, so it is clamped.
        if(imagealpha < 0){
            imagealpha = 0;
        }
        sr.color = new Color(255,255,255,imagealpha);
    }
}
