/*
 * Stamps the sprite of each modification that matches an upgrade onto the item's texture, then
 * rebuilds the item mesh.
 */
using System;
using System.Linq;
using UnityEngine;

public class BladeCreator : ItemCreator
{
	[Serializable]
	public class Modification
	{
		public ITEM_UPGRADES appliesTo;

		public Sprite sprite;
	}

	[Header("Mods")]
	public Modification[] modifications;

	public Color[] colorsToIgnore;

	public void ApplyModification(ITEM_UPGRADES _upgrade)
	{
		Modification[] array = modifications;
		foreach (Modification modification in array)
		{
			if (modification.appliesTo == _upgrade)
			{
				print("MONGO");
				UpdateTexture(modification.sprite, colorsToIgnore);
			}
		}
		// The mesh is rebuilt even when no modification matches.
		UpdateItemMesh();
	}

	private void UpdateTexture(Sprite _sprite, Color[] _ignoreColors)
	{
		for (int i = 0; i < Mathf.RoundToInt(_sprite.rect.width); i++)
		{
			for (int j = 0; j < Mathf.RoundToInt(_sprite.rect.height); j++)
			{
				Color pixel = _sprite.texture.GetPixel(Mathf.RoundToInt(_sprite.rect.x + (float)i), Mathf.RoundToInt(_sprite.rect.y + (float)j));
				// Exact color matches are skipped and keep the existing texel. A sprite at rect
				// (32, 0) sized 16x16 reads texels 32 to 47 and writes them to 0 to 15.
				if (!_ignoreColors.Contains(pixel))
				{
					_texture.SetPixel(i, j, pixel);
				}
			}
		}
	}
}
