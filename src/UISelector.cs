/*
 * Shows one entry of listDescriptions at a time, steps it left or right through ChangeSelection
 * within the list bounds, and sizes its highlight, strip, buttons and title from controlWidth.
 */
using UnityEngine;

// the selector allows you to scroll through a list of values between boundaries

[ExecuteInEditMode]
public class UISelector : MonoBehaviour
{
    private int oldWidth = 0;

	public static UISelector current = null;
	public string[] listDescriptions;
	public int startIndex;
	public int controlWidth = 500;
	
	public Transform _highlight;
	public Transform _strip;
	public Transform _buttonLeft;
	public Transform _buttonRight;
	public Transform _title;
	public UILabel _labelTitle;
	public UILabel _labelDescription;
	
	private UISelectorButton uiButtonLeft;
	private UISelectorButton uiButtonRight;

	void Awake()
	{
		uiButtonLeft = _buttonLeft.GetComponent<UISelectorButton>();
		uiButtonRight = _buttonRight.GetComponent<UISelectorButton>();
        SetListDescription();
    }
	
	void Update()
	{
		// The layout is redone only when the width has changed and lies strictly between 400 and
		// 800; other widths keep the last layout.
		if (controlWidth != oldWidth
        && controlWidth > 400
        && controlWidth < 800)
		{
            float width = controlWidth;
			_highlight.localScale = new Vector3(width, 60.0f, 1.0f);
            // For a width of 500, halfWidth is 250, so the buttons sit at -243 and 243 and the
            // title sits at -10.
            float halfWidth = Mathf.Round(width * 0.5f);
            _buttonLeft.localPosition = new Vector3(-halfWidth + 7.0f, 0.0f, 0.0f);
            _buttonRight.localPosition = new Vector3(halfWidth - 7.0f, 0.0f, 0.0f);
            _strip.localScale = new Vector3(width - 180.0f, 50.0f, 1.0f);
            _title.localPosition = new Vector3(-halfWidth + 240.0f, 0.0f, 0.0f);
			oldWidth = controlWidth;
		}
	}

    private void SetListDescription(int dir = 0)
    {
        // Clamping keeps the index inside the list, so a step past either end stays on the first
        // or last entry.
        startIndex = Mathf.Clamp(startIndex + dir, 0, listDescriptions.Length - 1);
        _labelDescription.text = listDescriptions[startIndex];
    }
	
	public void ChangeSelection(int dir)
	{
        SetListDescription(dir);
        // Each button is disabled at its own end of the list.
        uiButtonLeft.isEnabled = startIndex > 0;
        uiButtonRight.isEnabled = startIndex < listDescriptions.Length - 1;
	}
}
