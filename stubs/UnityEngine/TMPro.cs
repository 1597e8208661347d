// Stand-in for TextMesh Pro's text components: they hold their text, size and material; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_Text : Graphic
	{
		public string text;
		public float fontSize = 36;
		public Material fontSharedMaterial;
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}
}
