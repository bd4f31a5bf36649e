// Stand-in for the NGUI interface library's UIAtlas: a texture of sprites. A reference atlas hands
// every request on to its replacement, which is how the game swaps in the atlas of a language.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	/// <summary>
	/// The atlas this one stands for; null when it holds its own sprites.
	/// </summary>
	public UIAtlas replacement;
}
