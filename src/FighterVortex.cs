/*
 * Spins the assigned transform about its local up axis at _speed degrees per second, and destroys
 * its own GameObject four seconds after Start.
 */
using UnityEngine;

public class FighterVortex : MonoBehaviour
{
    public Transform _transform;    
    public float _speed = 100;

    private void Start ()
    {
        Destroy (gameObject, 4);
    }

    private void Update ()
    {
        _transform.Rotate (Vector3.up * Time.deltaTime * _speed);	
    }
}
