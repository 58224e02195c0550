// Replacement for the sprite/GUI plugin: the packed-atlas sprite.
public class PackedSprite : SpriteBase
{
	public UVAnimation[] textureAnimations { get { return animations; } }
}
