/*
 * Spins the assigned transform ten degrees backward about its up axis each physics step.
 */
using UnityEngine;

public class MapLoadingIcon : MonoBehaviour {

    public Transform _transform;
	void FixedUpdate () {
        _transform.Rotate(Vector3.up * -10);
	}

}
