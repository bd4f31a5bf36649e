using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The sprites of one sheet under Resources, found by name.
/// </summary>
public class SpriteSheet
{
	private Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();

	public static SpriteSheet load(string name)
	{
		SpriteSheet sheet = new SpriteSheet();
		Sprite[] sprites = Resources.LoadAll<Sprite>(name);
		if (sprites != null)
		{
			foreach (Sprite sprite in sprites)
			{
				sheet._sprites[sprite.name] = sprite;
			}
		}
		return sheet;
	}

	/// <summary>
	/// Null when the sheet has no sprite of that name.
	/// </summary>
	public Sprite getSpriteByName(string name)
	{
		Sprite sprite;
		return _sprites.TryGetValue(name, out sprite) ? sprite : null;
	}
}
