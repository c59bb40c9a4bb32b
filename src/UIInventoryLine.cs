/*
 * Draws a connector line from a fixed start segment toward a target position, sizing a vertical
 * sprite and moving the end segment by the scroll-adjusted vertical gap. Outside gamepad input,
 * when that gap leaves the visible range the segments are hidden and an arrow shows the direction
 * of the off-screen target. When the gap comes back into range, the segments reappear and both
 * arrows are cleared.
 */
using UnityEngine;

public class UIInventoryLine : MonoBehaviour
{
    public UICharacterPanel charPanel;

    public Transform[] lineSegments;

    public UISprite vLine;

    public GameObject[] arrows;

    /// <summary>
    /// Overwritten on each Populate outside gamepad mode with the scroll-adjusted vertical gap.
    /// </summary>
    public float scaleFactor = 150f;

    public void Populate(Vector3 pos, float scrollY = 0f)
    {
        Vector3 offset = pos - this.lineSegments[0].localPosition;
        float scrollOffset = scrollY - 45f;
        // The gap is rounded, clamped between -3000 and the start segment's y, then made positive
        // as the sprite width; a gap of -120 gives width 120.
        this.vLine.width = Mathf.Abs(Mathf.Clamp(Mathf.RoundToInt(offset.y + scrollOffset), -3000, Mathf.RoundToInt(this.lineSegments[0].localPosition.y)));
        this.lineSegments[2].localPosition = new Vector3(this.lineSegments[2].localPosition.x, Mathf.Clamp(offset.y + 1f + scrollOffset, -3000f, this.lineSegments[0].localPosition.y), 0f);
        if (this.charPanel.owner.rpgCharacter.inputMode != InputMode.Gamepad)
        {
            this.scaleFactor = offset.y + scrollOffset;
            // Above 1 means the target lies above the start; below minus the screen height means
            // it lies far below.
            if (this.scaleFactor > 1f || this.scaleFactor < -Screen.height)
            {
                // Segments are switched off only while still active, so this runs once per exit
                // from range.
                if (this.lineSegments[0].gameObject.activeSelf)
                {
                    for (int i = 0; i < this.lineSegments.Length; i++)
                    {
                        this.lineSegments[i].gameObject.SetActive(false);
                    }
                }
                this.arrows[0].SetActive(this.scaleFactor > 1f);
                // The down arrow shows only when the gap is below the fixed -700 threshold.
                this.arrows[1].SetActive(this.scaleFactor < -700f);
            }
            else if (!this.lineSegments[0].gameObject.activeSelf)
            {
                for (int j = 0; j < this.lineSegments.Length; j++)
                {
                    this.lineSegments[j].gameObject.SetActive(true);
                }
                this.arrows[0].SetActive(false);
                this.arrows[1].SetActive(false);
            }
        }
    }
}
