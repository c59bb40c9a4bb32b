/*
 * Sets the renderer's material to index 0 when false, index 1 when true.
 */
using UnityEngine;

public class SwitchMaterialEffect : MonoBehaviour
{
  public Renderer _renderer;
  public Material[] _materials;

  public void Switch(bool state)
  {
    _renderer.material = _materials[state ? 1 : 0];
  }
}
