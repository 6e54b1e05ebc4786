// Stand-in for TextMesh Pro: TMP_FontAsset (a font asset; no glyphs).
namespace TMPro
{
	public class TMP_FontAsset : UnityEngine.Object
	{
		public TMP_FontAsset() { }
	}
}
