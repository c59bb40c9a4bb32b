using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class SpawnEffect : MonoBehaviour
{
    public Light effectLight;
    public float lightMaxValue = 4f;

    /// <summary>
    /// Start runs as a coroutine. The light rises by 4 per second to lightMaxValue (about 1 second
    /// for the default 4), then falls by 2 per second to 0. After one more second the object
    /// destroys itself.
    /// </summary>
    IEnumerator Start()
    {
        while (effectLight.intensity < lightMaxValue)
        {
            yield return null;
            effectLight.intensity += Time.deltaTime * 4f;
        }

        while (effectLight.intensity > 0f)
        {
            yield return null;
            effectLight.intensity -= Time.deltaTime * 2f;
        }
        yield return new WaitForSeconds(1f);

        Destroy(gameObject);
    }
}
