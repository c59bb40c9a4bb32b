/*
 * A light flash that starts at zero on Awake and rises by 3 per second until it reaches 1, which
 * takes about 0.33 seconds. It holds for deadTime seconds, then falls by 2 per second to 0.
 * Finally it destroys its GameObject if destroyOnEnd is set.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class Magic : MonoBehaviour
{
    public new Light light;
    public float deadTime = 4f;
    public bool destroyOnEnd = true;

    void Awake()
    {
        light.intensity = 0f;
        StartCoroutine(DoMagic());
    }

    IEnumerator DoMagic()
    {
        while (light.intensity < 1f)
        {
            yield return null;
            light.intensity += Time.deltaTime * 3f;
        }

        yield return new WaitForSeconds(deadTime);

        while (light.intensity > 0f)
        {
            yield return null;
            light.intensity -= Time.deltaTime * 2f;
        }
        if (destroyOnEnd)
            Destroy(gameObject);
    }
}
