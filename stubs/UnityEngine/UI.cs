// Stand-in for the Unity engine's UI: the parts that src/ sets, with nothing drawn.
namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
	}

	public class Slider : Behaviour
	{
		public float value;
	}

	public class Image : Behaviour
	{
	}
}
