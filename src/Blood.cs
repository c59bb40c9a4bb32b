/*
 * A pooled blood effect. Play moves it into place and starts every particle system, then after
 * reQueueTime seconds RequeueBlood stops them, parks the object at (0, 200, 0) and returns it to
 * PoolManager under the id it was played with.
 */
using UnityEngine;
using Pathfinding.Serialization.JsonFx;

public class Blood : MonoBehaviour
{
    public ParticleSystem[] particleBits;

    public Transform _transform;

    public float reQueueTime = 3f;
    private int cachedID = -1;

    public void Play(int id, Vector3 pos)
    {
        _transform.position = pos;
        cachedID = id;

        for (int i = 0; i < particleBits.Length; i++)
            particleBits[i].Play();

        // Invoke looks the method up by name, so renaming RequeueBlood would silently stop the
        // effect from returning to the pool.
        Invoke("RequeueBlood", reQueueTime);
    }
    void RequeueBlood()
    {
        for (int i = 0; i < particleBits.Length; i++)
            particleBits[i].Stop();

        _transform.position = new Vector3(0, 200f, 0);

        PoolManager.inst.PutBlood(cachedID, this);
    }
    public void SetParent(Transform parent)
    {
        _transform.parent = parent;
    }
    public void Kill()
    {
        Destroy(gameObject);
    }
}
