// Stand-in for the Spine runtime's Skeleton: there are no bones or slots to pose here, so the setup pose changes nothing.
namespace Spine
{
    public class Skeleton
    {
        public void SetToSetupPose() { }
    }
}
