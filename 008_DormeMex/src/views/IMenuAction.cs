/*
 * A single action that a menu entry runs through Do.
 */
namespace DormeMex.views
{
    public interface IMenuAction
    {
        void Do();
    }
}
