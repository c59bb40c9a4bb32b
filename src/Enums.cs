// Enums that several of the game's files share.

/// <summary>
/// Face of a tile: the top and the four sides.
/// </summary>
public enum TileFace
{
	Top,
	Front,
	Right,
	Back,
	Left
}

/// <summary>
/// Where the game is; the editor is anywhere but the menu.
/// </summary>
public enum GameState
{
	Editor,
	Menu
}

/// <summary>
/// The editor's two modes: crafting the level, and testing it by playing.
/// </summary>
public enum EditModes
{
	Craft,
	Test
}

public enum EditSubModes
{
	None,
	MarkerEnd
}

/// <summary>
/// A step of a recorded playthrough; Start is the spawn.
/// </summary>
public enum Key
{
	Start = 0,
	Location
}

/// <summary>
/// Kind of tile, stored as its number in TileData.t. Solid is the name the blend strips use for a
/// normal, sculpted tile.
/// </summary>
public enum TileType
{
	Normal = 0,
	Solid = Normal,
	Water = 1,
	Lava = 2,
	Bridge = 3,
	Steps = 4
}

public enum TileGeoType
{
	Single
}

public enum TileSideType
{
	Normal,
	Beveled
}

/// <summary>
/// Stored as its number in TileData.mp.
/// </summary>
public enum TileMenuProp
{
}

/// <summary>
/// Visibility of a face: the default (0) is hidden.
/// </summary>
public enum Visibility
{
	Full = 1,
	Partial = 2
}

public enum MaterialCategories
{
	Grass,
	Dirt,
	Stone
}

/// <summary>
/// Blend-strip priority; priorities under 10 get strips, and None is above every priority.
/// </summary>
public enum MeshPriotiry
{
	First,
	Second,
	Third,
	Fourth,
	Fifth,
	Sixth,
	Seventh,
	Eigth,
	Ninth,
	None = 10
}

/// <summary>
/// Kind of prop; NONE for props that ask nothing of their tile.
/// </summary>
public enum PropType
{
	NONE,
	BRIDGE,
	STEPS,
	TRAVERSABLE
}

public enum MarkerType
{
	Exit,
	NPC,
	Enemy
}

public enum EnemyStates
{
	Idle,
	CombatPathfinding,
	CombatSteering,
	Attacking,
	Dead
}

public enum CombatType
{
	Melee,
	Ranged
}

/// <summary>
/// A charger's phase, set by number from its animation events.
/// </summary>
public enum ChargeState
{
	None = 0,
	BuildingUp = 1,
	Charging = 2,
	Resetting = 3
}

public enum DragonAttackType
{
	TailWhip
}

public enum EnemyType
{
}

/// <summary>
/// What an enemy marker's enemy does before it sees a player.
/// </summary>
public enum BehaviourType
{
	Idle,
	Patrol
}

public enum PatrolType
{
	Loop
}

public enum EffectType
{
	Poison
}

public enum StatType
{
	Strength,
	Defense,
	Luck,
	Endurance
}

public enum ItemType
{
	Axe,
	Boots,
	Bow,
	Chest,
	Club,
	Crossbow,
	Gloves,
	Helmet,
	Shield,
	Spear,
	Sword
}

public enum ItemRarity
{
}

public enum InteractiveObjectType
{
	EquipmentItem
}

/// <summary>
/// Direction of a gamepad move in the interface.
/// </summary>
public enum Navigation
{
	Left,
	Right
}

/// <summary>
/// Direction for stepping through a recorded playthrough.
/// </summary>
public enum TileNavigation
{
	None,
	Left,
	Right,
	Up,
	Down
}

public enum InputMode
{
	Mouse,
	Gamepad
}

public enum GamePadInput
{
	A,
	B,
	X,
	Y,
	START,
	BACK,
	LB,
	RB,
	LT,
	RT,
	DPAD_L,
	DPAD_R,
	DPAD_U,
	DPAD_D,
	LEFTSTICK,
	RIGHTSTICK,
	DPAD,
	BUMPERS,
	DPAD_LR,
	DPAD_UD,
	TRIGGERS
}

/// <summary>
/// Controller brand of the prompt images; 2 is Sony.
/// </summary>
public enum GamePadImages
{
}
