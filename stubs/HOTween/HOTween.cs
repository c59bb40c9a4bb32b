// Stand-in for the HOTween tweening library: the game's scripts only import its namespace.
namespace Holoville.HOTween
{
	public static class HOTween { }
}
