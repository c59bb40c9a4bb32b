/*
 * Unity behaviour that checks keys every frame: P plays the assigned character animation and C
 * saves a screenshot. CamShake starts a coroutine that waits out a delay and then shakes the
 * assigned camera transform.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class EndFrameAnimation : MonoBehaviour
{
    public Animation character;
    public Transform cam;    

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.P))
        {                        
            character.Play();
        }
        if (Input.GetKeyDown(KeyCode.C))
        {
            // The second argument is the supersize factor, so the saved image is four times the
            // screen resolution in each dimension.
            Application.CaptureScreenshot("Doit.png",4);
        }
    }

    public void CamShake()
    {
        // Passes zero delay and a one-second duration, which replaces the 0.6 default.
        StartCoroutine( ShakeCameraNow(0, 0.2f, 1f) );
    }

    IEnumerator ShakeCameraNow( float delay, float mag = 0.2f, float dur = 0.6f ) 
    {
        yield return new WaitForSeconds(delay);
        // The horizontal offset is a quarter of the vertical one, so with mag 0.2 the shake is
        // 0.05 across by 0.2 up.
        cam.shake( dur, new Vector3(mag*0.25f,mag,0), GoShakeType.Position, 1, true );
    }
}
