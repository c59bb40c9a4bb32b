/*
 * On click, an enabled button sends a step of -1 or +1 to its selector.
 */
using System;

public class UISelectorButton : UIButton
{
	public UISelector _selector;

    private int selectDirection = 0;


	void Awake()
	{
        selectDirection = name.Contains("Left") ? -1 : 1;
    }

	void OnClick()
	{
		if (isEnabled)
            _selector.ChangeSelection(selectDirection);
    }
}
