/*
 * Holds a step's tile, item and colliders, and switches every collider on or off together.
 */
using UnityEngine;
public class StepPiece : MonoBehaviour {
    public Tile _tile;
    public Collider[] _colliders;
    public Transform _item;

    public void SetColliders(bool state) {
        for (int i = 0; i < _colliders.Length; i++) {
            _colliders[i].enabled = state;
        }
    }
}
