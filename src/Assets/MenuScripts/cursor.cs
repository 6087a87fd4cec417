/*
 * Hides the system cursor and makes this object follow the mouse in world space at z = -1. Its
 * child particle system emits only while the pointer moves more than 0.01 units per frame.
 */
using UnityEngine;

public class cursor : MonoBehaviour
{
    Vector3 last_pos;
    ParticleSystem ps;
    // Start is called before the first frame update
    void Start()
    {
        // Seeding last_pos here keeps the first frame from counting as movement.
        last_pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        ps = GetComponentInChildren<ParticleSystem>();
        Cursor.visible = false;
        
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 p = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        this.gameObject.transform.position = new Vector3(p.x, p.y, -1);
        var emission = ps.emission;
        if(Vector3.Distance(p, last_pos) < 0.01f){
            emission.rateOverTime = 0;
        } else {
            emission.rateOverTime = 10;
        }
        last_pos = p;
    }
}
