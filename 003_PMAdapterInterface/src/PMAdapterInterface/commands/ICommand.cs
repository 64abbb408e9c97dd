using System;
using PMAdapterInterface.environment;

namespace PMAdapterInterface.commands
{
    /// <summary>
    /// Interface for commands.
    /// </summary>
    public interface ICommand
    {
        /// <summary>
        /// Raised when the command's state, such as Enabled, may have changed.
        /// </summary>
        event ChangesHandler Changed;

        /// <summary>
        /// Used to determine if this command is enabled
        /// </summary>
        bool Enabled { get;}

        /// <summary>
        /// Used to execute command.
        /// </summary>
        void Do();


        /// <summary>
        /// Runs the command with an argument, such as a drop target.
        /// </summary>
        void Do(object _data);
    }

    
    /// <summary>
    /// Interficial description for commands factory
    /// Used to manage collection of commands,
    /// so the other parts of application can get,
    /// for example refresh for any command, or
    /// get command to add a new strategy,
    /// or to manage signals.
    /// </summary>
    public interface ICommandsCollection
    {
        /// <summary>
        /// Get command from the commands collection with 
        /// ID specified.
        /// </summary>
        /// <param name="id">Command id to get.</param>
        /// <returns></returns>
        ICommand GetCommand(CommandID id);

        /// <summary>
        /// Create dynamic command
        /// </summary>
        /// <param name="id">Command id to get.</param>
        /// <param name="_context">Current context.</param>
        /// <returns></returns>
        IDynamicCommand CreateDynamicCommand(CommandID id,
            ICurrentContext _context);

        /// <summary>
        /// Refresh all commands.
        /// </summary>
        void Refresh();
    }

    /// <summary>
    /// Implementation of this interface allows brining
    /// drag-n-drop, among other functionality, to the commands
    /// system.
    /// </summary>
    public interface IDynamicCommand:IDisposable
    {
        /// <summary>
        /// Returns value representing allowed drag-and-drop
        /// destinitions.
        /// </summary>
        /// <param name="_context">Current context.</param>
        /// <returns></returns>
        DropDirection GetDropDirection(ICurrentContext _context);

        /// <summary>
        /// Performs the drop. The destination is expected to be one of the directions allowed by
        /// GetDropDirection.
        /// </summary>
        void Do(ICurrentContext _context, DropDirection _destination);
    }
}
