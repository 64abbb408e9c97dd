/*
 * Tag value that marks grid cells as strategy header cells.
 */
namespace DormeMex.views {
    internal enum CellType {
        
        Header = 0,
    }
}
