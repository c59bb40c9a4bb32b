/*
 * Holds references to a UI root, a vignette and a fog object.
 */
using UnityEngine;

public class TrailerCamera : MonoBehaviour {

	private bool rotating;
	private bool zooming;

	public GameObject uiRoot;
	public Vignetting vignette;
	public FogOfWar fog;

}
