/*
 * Chooses whether a workspace is created new or loaded from a file.
 */
namespace DormeMex
{
    public enum WspCreateType
    {
        New,
        Load
    }
}
