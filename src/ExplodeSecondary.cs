/*
 * Dims the light by 6 intensity per second, clamped to 0..5, so full intensity fades out in about
 * 0.83 seconds.
 */
using UnityEngine;

public class ExplodeSecondary : MonoBehaviour
{
    public Light theLight;

    void Update()
    {
        if (theLight != null)
        {
            theLight.intensity = Mathf.Clamp(theLight.intensity - Time.deltaTime * 6, 0f, 5f);
        }
    }
}
