/// <summary>
/// The saved state of the dragon encounter.
/// </summary>
public class DragonSave
{
	public float health;
}
