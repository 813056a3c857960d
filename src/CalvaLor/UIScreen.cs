/*
 * Panel base whose Close leaves the GameObject in place rather than destroying it.
 */
namespace CalvaLor
{
    public abstract class UIScreen :  UIPanel
    {
        protected UIScreen()
        {
        }

        public override void Close()
        {
        }
    }
}
