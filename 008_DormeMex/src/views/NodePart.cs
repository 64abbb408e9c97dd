/*
 * Says which part of a tree node is meant: none, the top or the bottom.
 */
namespace DormeMex.views
{
    public enum NodePart
    {
        None = 0,
        Top = 1,
        Bottom = 2,
    }
}
