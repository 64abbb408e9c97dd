using System;

namespace PMAdapterInterface.commands
{
    /// <summary>
    /// Drag-n'-drop parameter mean to describe where drop
    // can take place from the current position. For example,
    // it means that one can drag row from symbol grid 
    // up or down, but not "into".
    /// </summary>
    [Flags]
    public enum DropDirection
    {
        None=0,
        Up=1,
        Into=2,
        Down=4,
    }
}
