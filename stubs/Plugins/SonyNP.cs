// Stand-in for the namespace of Sony's NP toolkit (Sony.NP), which the game imports and does not use: a namespace exists only while it holds a type.
namespace Sony.NP
{
	public static class Main
	{
	}
}
