/*
 * Waits one second, then loads the "ALightLongGone" scene in the background with activation held
 * back. Meanwhile two progress lines stretch vertically to follow the load progress. When loading
 * reaches 0.9, it waits another second and fades a black sprite to opaque before allowing the
 * switch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class intromaster : MonoBehaviour
{
    public GameObject lineleft, lineright;
    public SpriteRenderer black;
    float black_alpha;
    float current_progress_scale;
    float current_progress;
    AsyncOperation asyncLoad;
    // Start is called before the first frame update
    void Start()
    {
        // Starts the load coroutine. FixedUpdate shows progress once asyncLoad exists.
        StartCoroutine(LoadAsyncScene());
    }

    void FixedUpdate() {
        if(asyncLoad != null){
            // Grows by at most 0.1 per fixed step and never past the reported progress. With
            // activation held, Unity stops progress at 0.9, so the lines top out there.
            current_progress_scale = Mathf.Clamp(current_progress_scale + 0.1f, 0, asyncLoad.progress);
            lineleft.transform.localScale = new Vector3(1f, current_progress_scale, 1f); 
            lineright.transform.localScale = new Vector3(1f, current_progress_scale, 1f); 
        }
    }

    IEnumerator LoadAsyncScene(){
        yield return new WaitForSeconds(1); // delay so that ps can start in time for music
        asyncLoad = SceneManager.LoadSceneAsync("ALightLongGone");
        // Holding activation lets the fade finish before the new scene appears.
        asyncLoad.allowSceneActivation = false;
        while (!asyncLoad.isDone){
             // full fade
            if(asyncLoad.progress >= 0.9f){
                yield return new WaitForSeconds(1);
                // Raises alpha by 0.1 per frame, reaching opaque after about 10 frames.
                while(black_alpha < 1)
                {
                    black_alpha += 0.1f;
                    black.color = new Color(0, 0, 0, black_alpha);
                    yield return null;
                }
                asyncLoad.allowSceneActivation = true;
            }
            yield return null;
            
        }
    }
}
