using UnityEngine;

namespace TKAction
{
	/// <summary>
	/// Fades a sprite's alpha from one value to another; a destroyed sprite is left alone.
	/// </summary>
	public class CCActionSpriteAlpha : CCAction
	{
		private readonly float from;
		private readonly float to;
		private readonly SpriteRenderer sprite;

		public CCActionSpriteAlpha(float duration, float from, float to, SpriteRenderer sprite) : base(duration)
		{
			this.from = from;
			this.to = to;
			this.sprite = sprite;
		}

		public override void Update(float t)
		{
			if (sprite == null)
				return;
			Color c = sprite.color;
			c.a = from + (to - from) * t;
			sprite.color = c;
		}
	}
}
