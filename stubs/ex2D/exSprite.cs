// Stand-in for the ex2D sprite plug-in: sprites, sprite fonts and borders only hold the values the game
// sets (text, colour, size, scale, sprite index); nothing is drawn.
using UnityEngine;

// The values every ex2D sprite has.
public class exSpriteBase : MonoBehaviour {
	public Color color = Color.white;
	public Vector2 scale = Vector2.one;
	public float width;
	public float height;
}

// A sprite cut from an atlas.
public class exSprite : exSpriteBase {
	public exAtlas atlas;
	public int index = -1;

	public void SetSprite(exAtlas _atlas, int _index, bool _useTextureSize = false) {
		atlas = _atlas;
		index = _index;
	}
}

// A text drawn with a bitmap font.
public class exSpriteFont : exSpriteBase {
	public string text = "";
}

// A nine-sliced frame (gauges and bars set its width, height or scale).
public class exSpriteBorder : exSpriteBase {
}

// A texture atlas: only the names of its sprites, in index order (the scene gives them).
public class exAtlas : ScriptableObject {
	public System.Collections.Generic.List<string> spriteNames = new System.Collections.Generic.List<string>();

	public int GetIndexByName(string _name) {
		return spriteNames.IndexOf(_name);
	}
}

namespace ex2D {
	// The plug-in's namespace: some scripts say "using ex2D;" though the types above are global.
	public static class exVersion {
		public const string version = "stand-in";
	}
}
