/*
 * Loads six hex textures from Resources when the class is first used, and lazily builds one sprite
 * per HexType from them. getHexSprite returns the same Sprite instance for a type on every call
 * after the map is built.
 */
using System.Collections.Generic;

using UnityEngine;


namespace Assets
{
	public class SpriteManager
	{
		public static Texture2D blueHex = Resources.Load("images/hex_blue") as Texture2D;
		public static Texture2D redHex = Resources.Load("images/hex_red") as Texture2D;
		public static Texture2D greenHex = Resources.Load("images/hex_green") as Texture2D;
		public static Texture2D magentaHex = Resources.Load("images/hex_magenta") as Texture2D;
		public static Texture2D rubbleHex = Resources.Load("images/hex_stone2") as Texture2D;
		public static Texture2D selectedHex = Resources.Load("images/hex_yellow") as Texture2D;

		/// <summary>
		/// Stays null until the first getHexSprite call or an explicit initHexSprites call builds
		/// it.
		/// </summary>
		private static Dictionary<HexType, UnityEngine.Sprite> hexSpriteMap = null; 
		
		public SpriteManager ()
		{
		}
		
		public static void initHexSprites() {
			// A new dictionary each call means a repeat call rebuilds all sprites instead of
			// throwing on duplicate Add keys.
			hexSpriteMap = new Dictionary<HexType, Sprite>();

			// Each sprite covers the whole texture, with its pivot at the centre (0.5, 0.5).
			hexSpriteMap.Add(HexType.BLUE, Sprite.Create(blueHex, new Rect(0,0,blueHex.width, blueHex.height), new Vector2(0.5f, 0.5f)));
			hexSpriteMap.Add(HexType.RED, Sprite.Create(redHex, new Rect(0,0,redHex.width, redHex.height), new Vector2(0.5f, 0.5f)));
			hexSpriteMap.Add(HexType.GREEN, Sprite.Create(greenHex, new Rect(0,0, greenHex.width, greenHex.height), new Vector2(0.5f, 0.5f)));
			hexSpriteMap.Add(HexType.MAGENTA, Sprite.Create(magentaHex, new Rect(0,0, magentaHex.width, magentaHex.height), new Vector2(0.5f, 0.5f)));
			hexSpriteMap.Add(HexType.RUBBLE, Sprite.Create(rubbleHex, new Rect(0,0,rubbleHex.width, rubbleHex.height), new Vector2(0.5f, 0.5f)));
			hexSpriteMap.Add(HexType.SELECTED, Sprite.Create(selectedHex, new Rect(0,0,selectedHex.width, selectedHex.height), new Vector2(0.5f, 0.5f)));
		}

		public static Sprite getHexSprite(HexType ht) {
			if(hexSpriteMap == null) {
				initHexSprites();
			}
			// A HexType with no entry throws KeyNotFoundException.
			return hexSpriteMap[ht];
		}

		
	}
}
