// Stand-in for the Spine runtime's Skeleton: there are no bones or slots to pose here, so it only records that the setup pose was asked for.
namespace Spine
{
    public class Skeleton
    {
        /// <summary>How many times the setup pose was applied (nothing else changes: nothing is drawn).</summary>
        public int SetupPoseCount { get; private set; }
        public void SetToSetupPose() => SetupPoseCount++;
    }
}
