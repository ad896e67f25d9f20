/*
 * Names four directions, with horizontal ones as 0 and 1 and vertical ones as 2 and 3.
 */
namespace Bytescout.TableDetectorPT
{
    public enum Dir
    {
        Right = 0,
        Left = 1,
        Down = 2,
        Up = 3
    }
}
