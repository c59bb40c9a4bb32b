/*
 * Holds one gamepad layout: button indices and axis names read from JSON, which are then
 * specialized for a single joystick. The default constructor sets every button to -1 and every
 * axis to a name template with a {0} slot. The copying constructor fills the joystick number into
 * those templates and builds two lookup tables that are left out of JSON. One table maps each
 * input to a key code offset by that joystick's start in IC.inst, and the other maps each input to
 * a prompt sprite name. IC.inst must exist before that constructor runs.
 */
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;

public class ControllerProfile {
	
	public int platform;
	//brand, 2 = sony
	public int brand;
	public string name;
	public bool dpadAxis;
	public bool triggerButtons;
	//buttons
	public int facebutton_A;
	public int facebutton_B;
	public int facebutton_X;
	public int facebutton_Y;
	public int start;
	public int back;
	public int bumper_L;
	public int bumper_R;
	public int trigger_L;
	public int trigger_R;
	public int dpad_L;
	public int dpad_R;
	public int dpad_U;
	public int dpad_D;
	public int stick_L;
	public int stick_R;
				
	//axes control
	public string jLT;
	public string jRT;
	public string jLH;
	public string jLV;
	public string jRH;
	public string jRV;
	public string DPAD_H;
	public string DPAD_V;
	
	//these are not serialized in the JSONs
	[JsonIgnore]
	public Dictionary<GamePadInput, int> tags;
	/// <summary>
	/// Filled only by LoadImages, so a profile made by the default constructor or by JSON has this
	/// as null until LoadImages is called.
	/// </summary>
	[JsonIgnore]
	public Dictionary<GamePadInput, string> sprites;
	
	/// <summary>
	/// Stays -1 until the copying constructor sets the joystick number, which is then used as the
	/// index into IC.inst.joystickKeyCodeStart.
	/// </summary>
	[JsonIgnore]
	public int id;
	
	public ControllerProfile() {
		
		id = -1;
		platform = -1;
		brand = -1;
		name = string.Empty;
		dpadAxis = false;
		triggerButtons = false;
		facebutton_A = -1;
		facebutton_B = -1;
		facebutton_X = -1;
		facebutton_Y = -1;
		start = -1;
		back = -1;
		bumper_L = -1;
		bumper_R = -1;
		trigger_L = -1;
		trigger_R = -1;
		dpad_L = -1;
		dpad_R = -1;
		dpad_U = -1;
		dpad_D = -1;
		stick_L = -1;
		stick_R = -1;
		
		// {0} is replaced in the copying constructor, so with joystick 2 "J{0}_LT" becomes
		// "J2_LT".
		jLT = "J{0}_LT";
		jRT = "J{0}_RT";
		jLH = "J{0}_LEFT_HORIZONTAL";
		jLV = "J{0}_LEFT_VERTICAL";
		jRH = "J{0}_RIGHT_HORIZONTAL";
		jRV = "J{0}_RIGHT_VERTICAL";
		DPAD_H = "J{0}_DPAD_H";
		DPAD_V = "J{0}_DPAD_V";
		
	}
	/// <summary>
	/// Copies a profile for the given joystick.
	/// </summary>
	/// <param name="joystick"></param>
	/// <param name="from"></param>
	public ControllerProfile(int joystick, ControllerProfile from) {
		// from.name is read here first, so a null from throws at this line.
		UnityEngine.Debug.LogError(" *** Creating " + from.name + " for joystick " + joystick);
		
		// id is set before the axis formatting and LoadInputTags, because both of them read it.
		this.id = joystick;
		this.platform = from.platform;
		this.brand = from.brand;
		this.name = from.name;
		this.dpadAxis = from.dpadAxis;
		this.triggerButtons = from.triggerButtons;
		this.facebutton_A = from.facebutton_A;
		this.facebutton_B = from.facebutton_B;
		this.facebutton_X = from.facebutton_X;
		this.facebutton_Y = from.facebutton_Y;
		this.start = from.start;
		this.back = from.back;
		this.bumper_L = from.bumper_L;
		this.bumper_R = from.bumper_R;
		this.trigger_L = from.trigger_L;
		this.trigger_R = from.trigger_R;
		this.dpad_L = from.dpad_L;
		this.dpad_R = from.dpad_R;
		this.dpad_U = from.dpad_U;
		this.dpad_D = from.dpad_D;
		this.stick_L = from.stick_L;
		this.stick_R = from.stick_R;
		
		// If the source name holds no {0}, for example because it was formatted already,
		// string.Format returns it unchanged.
		this.jLT = string.Format(from.jLT, id);
		this.jRT = string.Format(from.jRT, id);
		this.jLH = string.Format(from.jLH, id);
		this.jLV = string.Format(from.jLV, id);
		this.jRH = string.Format(from.jRH, id);
		this.jRV = string.Format(from.jRV, id);
		this.DPAD_H = string.Format(from.DPAD_H, id);
		this.DPAD_V = string.Format(from.DPAD_V, id);
		// The tags come first and the images second, but neither reads the other; LoadInputTags
		// needs a valid id index into IC.inst.joystickKeyCodeStart.
		this.LoadInputTags();
		this.LoadImages();
	}
	/// <summary>
	/// These need to wait until after Input Control is initialized!
	/// </summary>
	public void LoadInputTags() {
		
		// A new dictionary is built on each call, so calling it again replaces the old one instead
		// of throwing on duplicate Add. For example, with a start of 350 and facebutton_A of 0, A
		// maps to 350.
		this.tags = new Dictionary<GamePadInput, int>();
		
		this.tags.Add(GamePadInput.A, this.facebutton_A + IC.inst.joystickKeyCodeStart[id]);
		this.tags.Add(GamePadInput.B, this.facebutton_B + IC.inst.joystickKeyCodeStart[id]);
		this.tags.Add(GamePadInput.X, this.facebutton_X + IC.inst.joystickKeyCodeStart[id]);
		this.tags.Add(GamePadInput.Y, this.facebutton_Y + IC.inst.joystickKeyCodeStart[id]);
		
		this.tags.Add(GamePadInput.START, this.start+ IC.inst.joystickKeyCodeStart[id]);
		this.tags.Add(GamePadInput.BACK, this.back + IC.inst.joystickKeyCodeStart[id]);

		this.tags.Add(GamePadInput.LB, this.bumper_L + IC.inst.joystickKeyCodeStart[id]);	
		this.tags.Add(GamePadInput.RB, this.bumper_R + IC.inst.joystickKeyCodeStart[id]
		              );
		this.tags.Add(GamePadInput.LT, this.trigger_L + IC.inst.joystickKeyCodeStart[id]);
		this.tags.Add(GamePadInput.RT, this.trigger_R + IC.inst.joystickKeyCodeStart[id]);
		
		this.tags.Add(GamePadInput.DPAD_L, this.dpad_L + IC.inst.joystickKeyCodeStart[id]);
		this.tags.Add(GamePadInput.DPAD_R, this.dpad_R + IC.inst.joystickKeyCodeStart[id]);
		this.tags.Add(GamePadInput.DPAD_U, this.dpad_U + IC.inst.joystickKeyCodeStart[id]);
		this.tags.Add(GamePadInput.DPAD_D, this.dpad_D + IC.inst.joystickKeyCodeStart[id]);
		
		this.tags.Add(GamePadInput.LEFTSTICK, this.stick_L + IC.inst.joystickKeyCodeStart[id]);
		this.tags.Add(GamePadInput.RIGHTSTICK, this.stick_R + IC.inst.joystickKeyCodeStart[id]);
		
		
	}
	/// <summary>
	/// Loads the dictionary with matching sprites names,
	/// using the controller brand to pick the proper prompt icon.
	/// </summary>
	public void LoadImages() {
		// brand 2 selects the sony face-button icons, and any other value, including the default
		// -1, falls back to the xb ones.
		this.sprites = new Dictionary<GamePadInput, string>();
		
		if (this.brand == 2) {
			
			this.sprites.Add(GamePadInput.A, "sony_facebutton_a");
			this.sprites.Add(GamePadInput.B, "sony_facebutton_b");
			this.sprites.Add(GamePadInput.X, "sony_facebutton_x");
			this.sprites.Add(GamePadInput.Y, "sony_facebutton_y");

		} else {
			
			this.sprites.Add(GamePadInput.A, "xb_facebutton_a");
			this.sprites.Add(GamePadInput.B, "xb_facebutton_b");
			this.sprites.Add(GamePadInput.X, "xb_facebutton_x");
			this.sprites.Add(GamePadInput.Y, "xb_facebutton_y");
		}
		
		// These entries are the same for every brand. DPAD, BUMPERS, DPAD_LR, DPAD_UD and TRIGGERS
		// appear only here and have no key code in tags.
		this.sprites.Add(GamePadInput.START, "xb_start");
		this.sprites.Add(GamePadInput.DPAD, "xb_d-pad");
		this.sprites.Add(GamePadInput.LEFTSTICK, "xb_left_thumbstick");
		this.sprites.Add(GamePadInput.RIGHTSTICK, "xb_left_rightstick");
		this.sprites.Add(GamePadInput.LB, "xb_left_bumper");
		this.sprites.Add(GamePadInput.RB, "xb_right_bumper");
		this.sprites.Add(GamePadInput.BACK, "xb_back");
		this.sprites.Add(GamePadInput.BUMPERS, "xb_bumpers");
		this.sprites.Add(GamePadInput.DPAD_LR, "xb_d-pad_LR");
		this.sprites.Add(GamePadInput.DPAD_UD, "xb_d-pad_UD");
		this.sprites.Add(GamePadInput.LT, "xb_left_trigger");
		this.sprites.Add(GamePadInput.RT, "xb_right_trigger");
		this.sprites.Add(GamePadInput.TRIGGERS, "xb_triggers");
		// The cast to GamePadImages logs the brand's member name, or the bare number when no
		// member matches.
		UnityEngine.Debug.LogError(" Sprites Loaded " + (GamePadImages)this.brand);
	}
}
