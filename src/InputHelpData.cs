/*
 * Stores the controls for a help display as parallel lists: gamepad buttons with their
 * descriptions, and keyboard text, mouse sprite and description lists. Entries at the same index
 * belong together, so each Add method appends to every list of its set at once.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class InputHelpData
{
    public InputMode inputType;
    public List<GamePadInput> gamepadInput = new List<GamePadInput>();
    public List<string> gamepadDescription = new List<string>();

    public List<string> mkbInputText = new List<string>();
    public List<string> mouseSprite = new List<string>();
    public List<string> mkbDescription = new List<string>();

    public Dictionary<GamePadInput, string> GetControllerDisplay()
    {
        Dictionary<GamePadInput, string> retVal = new Dictionary<GamePadInput, string>();

        for (int i = 0; i < this.gamepadInput.Count; i++)
        {
            // Pairs entries by index; a button listed twice makes Dictionary.Add throw
            // ArgumentException.
            retVal.Add(this.gamepadInput[i], this.gamepadDescription[i]);
        }

        return retVal;
    }

    public void AddGamepadEntry(GamePadInput input, string description)
    {
        this.gamepadInput.Add(input);
        this.gamepadDescription.Add(description);
    }

    public void AddMouseEntry(string key, string mouse, string description)
    {
        this.mkbInputText.Add(key);
        this.mouseSprite.Add(mouse);
        this.mkbDescription.Add(description);
    }
}
