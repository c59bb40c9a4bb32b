/*
 * Mask tile that adds itself to LevelManager's mask list on Awake, or destroys itself if no
 * LevelManager exists, and removes itself again when destroyed. A trigger entry turns off its
 * collider and fades the mask to white over one second, then swaps in the white material;
 * Reset(true) turns the collider back on and sets the colour to black.
 */
using UnityEngine;

public class TileMask : MonoBehaviour {

	public Renderer _mask;

	public Collider _collider;

	public Material _maskWhite;
	
	void Awake() {
		if(LevelManager.inst) {

			LevelManager.inst._maskTiles.Add(this);

			_mask.enabled = true;

		} else {
			Destroy(gameObject);
		}
	}

	public void Reset(bool state) {
		_collider.enabled = state; 

		if(state) {
			_mask.material.SetColor("_Color",Color.black);
		}
	}

	void OnTriggerEnter(Collider trigger) {
		// The collider is turned off first, so a second trigger cannot start another fade.
		if(_collider != null) {
			_collider.enabled = false; 
		}

		if(_mask != null) {

			_mask.material.colorTo(1,Color.white,"_Color").setOnCompleteHandler(SetWhite);

		}
	
	}

	void OnDestroy() {
		Go.killAllTweensWithTarget(_mask);

		if(LevelManager.inst != null) {
			LevelManager.inst._maskTiles.Remove(this);
		}

	}

	void SetWhite(AbstractGoTween tween) {
		if(_mask!=null) {
			_mask.material = _maskWhite;
		}
	}


}
