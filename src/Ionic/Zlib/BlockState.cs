/*
 * Outcomes of one compression step. Members after NeedMore count up from zero, so FinishDone is 3.
 */
namespace Ionic.Zlib
{
    internal enum BlockState
    {
        NeedMore = 0,
        BlockDone,
        FinishStarted,
        FinishDone
    }
}
