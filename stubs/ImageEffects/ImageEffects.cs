// Stand-ins for components that the game only holds a reference to and never calls: the Vignetting
// image effect of Unity's standard assets and the FogOfWar effect. Empty components.
using UnityEngine;

public class Vignetting : MonoBehaviour { }

public class FogOfWar : MonoBehaviour { }
