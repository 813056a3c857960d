/*
 * A plain pair of x and y, used as CCMoveTo's destination.
 */
namespace TKAction
{
	public struct CCPoint
	{
		public float x;
		public float y;

		public CCPoint(float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}
}
