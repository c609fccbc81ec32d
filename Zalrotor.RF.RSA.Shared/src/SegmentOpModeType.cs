/*
 * Names the segment edit under way: adding 0, deleting 1, editing 2.
 */
namespace Zalrotor.RF.RSA.Shared
{
    public enum SegmentOpModeType
    {
        AddingSegment = 0,
        DeletingSegment = 1,
        EditingSegemnt = 2
    }

}
