// Stand-in for Unity's UI package (UnityEngine.UI): the slider and the text label as plain
// components that hold their values; nothing is drawn.
namespace UnityEngine.UI {
	public class Slider : Behaviour {
		public float value;
		public float maxValue;
	}

	public class Text : Behaviour {
		public string text;
	}
}
