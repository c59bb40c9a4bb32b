/*
 * Extends a ladder down from its origin to the tile surface below, turning on enough half-unit
 * pieces to reach it and sizing the capsule collider to match. It joins LevelManager's rebuild
 * list on Start and leaves it on destroy, and Rebuild runs the same path as OnTileChange.
 */
using UnityEngine;
using System.Collections.Generic;

public class Ladder : MonoBehaviour {
    public Tile _tile;
    public Prop ladderProp;
    public Transform ladderRoot;
    public GameObject[] ladderPieces;
    public int currentHeight;
    public Transform origin;
    public CapsuleCollider capsuleCollider;
    LayerMask tileMask;
    void Awake() {
        // The shift turns the layer index into a one-bit mask, so the raycast hits only tiles.
        tileMask = 1 << LayerMask.NameToLayer("Tile");
    }

    void Start() {
        if (LevelManager.inst != null) {
            if (!LevelManager.inst._itemsToRebuild.Contains(gameObject)) {
                LevelManager.inst._itemsToRebuild.Add(gameObject);
            }
        }
    }

    void OnDestroy() {
        if (LevelManager.inst != null) {
            if (LevelManager.inst._itemsToRebuild.Contains(gameObject)) {
                LevelManager.inst._itemsToRebuild.Remove(gameObject);
            }
        }
    }

    public void Rebuild() {
        OnTileChange();
    }

    public void OnTileChange() {
        // Falls back to the prop's tile; with no tile, nothing is rebuilt.
        if (_tile == null) {
            if (ladderProp != null) {
                _tile = ladderProp.tile;
            }
        }
        if (_tile != null) {
            RaycastHit hit;
            // A miss within 20 units leaves pieces and collider unchanged.
            if (Physics.Raycast(new Ray(origin.position, Vector3.down), out hit, 20, tileMask)) {
                float dist = origin.position.y - hit.point.y;
                // Each piece spans half a unit, clamped to 1..10: a 1.6 drop gives 3 pieces.
                int dropCount = Mathf.Clamp(Mathf.RoundToInt(dist / 0.5f), 1, 10);
                int counter = 0;
                while (dropCount > 0) {
                    ladderPieces[counter++].SetActive(true);
                    dropCount--;
                }
                // One half-unit taller than the active pieces: 3 pieces give 2.
                capsuleCollider.height = (counter + 1) * 0.5f;
                currentHeight = counter;
                if (counter > 3) {
                    // Each piece beyond three lowers the center by a quarter unit, so 5 pieces
                    // give -0.5; three or fewer keep it at 0.
                    capsuleCollider.center = new Vector3(capsuleCollider.center.x, (counter - 3) * -0.25f, capsuleCollider.center.z);
                }
                else {
                    capsuleCollider.center = new Vector3(capsuleCollider.center.x, 0f, capsuleCollider.center.z);
                }
                // Hides pieces left on by an earlier, taller build.
                if (counter < ladderPieces.Length) {
                    while (counter < ladderPieces.Length) {
                        ladderPieces[counter++].SetActive(false);
                    }
                }
            }
        }
    }
}
