/*
 * Scrolls texture offsets on the material, but only while LevelManager.inst is in the Test edit
 * mode, and at most once every updateTime seconds.
 */
using UnityEngine;

public class MoveUVs : MonoBehaviour
{
    public Material _material;
    public Vector2 speedUV = new Vector2(0.03f, 0.035f);
    public float updateTime = 0.025f;
    private float nextUpdate = 0f;

    public string[] properties;

    void Update()
    {
        if (LevelManager.inst != null && LevelManager.inst.currentEditMode == EditModes.Test && nextUpdate < Time.time)
        {
            for (int i = 0; i < properties.Length; i++)
                _material.SetTextureOffset(properties[i], Time.time * speedUV);
            nextUpdate = Time.time + updateTime;
        }
    }
}
