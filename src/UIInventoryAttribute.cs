/*
 * Shows one item attribute bonus as a "+N" label, placing its root along Y with Populate or along
 * X with PopulateX, and hiding it when the value is zero. When ignore is false, the plus and minus
 * markers are first cleared with Compare(0) and set again from the compare value once the label is
 * updated. Awake builds the background colors, and Compare tints the background only after Awake
 * has run.
 */
using UnityEngine;

public class UIInventoryAttribute : MonoBehaviour
{
    public UILabel attributeText;

    public GameObject minus;

    public GameObject plus;

    public GameObject root;

    public UISprite back;

    /// <summary>
    /// Three white tints of rising opacity, built in Awake; Compare only ever uses the fully opaque
    /// one at index 2.
    /// </summary>
    private Color[] backState;

    private void Awake()
    {
        this.backState = new Color[3];
        this.backState[0] = new Color(1f, 1f, 1f, 0.2f);
        this.backState[1] = new Color(1f, 1f, 1f, 0.5f);
        this.backState[2] = new Color(1f, 1f, 1f, 1f);
    }

    public void Populate(int val, int pos, int compare = 0, bool ignore = true)
    {
        // pos moves the root on the Y axis only; X and Z are reset to zero.
        this.root.transform.localPosition = new Vector3(0f, pos, 0f);
        if (!ignore)
        {
            this.Compare(0);
        }
        // A zero value means no bonus, so the label is cleared and the whole root deactivated.
        if (val != 0)
        {
            this.attributeText.text = string.Format("+{0}", val);
            this.root.SetActive(true);
        }
        else
        {
            this.attributeText.text = string.Empty;
            this.root.SetActive(false);
        }
        if (!ignore)
        {
            this.Compare(compare);
        }
    }

    public void PopulateX(int val, int pos, int compare = 0, bool ignore = true)
    {
        this.root.transform.localPosition = new Vector3(pos, 0f, 0f);
        if (!ignore)
        {
            this.Compare(0);
        }
        if (val != 0)
        {
            this.attributeText.text = string.Format("+{0}", val);
            this.root.SetActive(true);
        }
        else
        {
            this.attributeText.text = string.Empty;
            this.root.SetActive(false);
        }
        if (!ignore)
        {
            this.Compare(compare);
        }
    }

    /// <summary>
    /// A compare of -1 shows the minus marker, 1 shows the plus marker, and any other value hides
    /// both; markers left unassigned are skipped.
    /// </summary>
    public void Compare(int compare)
    {
        if (this.minus != null)
        {
            this.minus.SetActive(compare == -1);
        }
        if (this.plus != null)
        {
            this.plus.SetActive(compare == 1);
        }
        if (this.back != null && this.backState != null)
        {
            // The background turns opaque white whatever the compare value is.
            this.back.color = this.backState[2];
        }
    }
}
