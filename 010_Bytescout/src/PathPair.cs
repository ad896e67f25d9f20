/*
 * Owns two GraphicsPath objects and disposes whichever are non-null; Reset drops both references
 * without disposing them, so a later Dispose leaves them alone.
 */
using System;
using System.Drawing.Drawing2D;

internal class PathPair : IDisposable
{
    public GraphicsPath FirstPath;
    public GraphicsPath SecondPath;
    public PathPair(GraphicsPath first, GraphicsPath second)
    {
        FirstPath = first;
        SecondPath = second;
    }

    public void Reset()
    {
        FirstPath = null;
        SecondPath = null;
    }

    public void Dispose()
    {
        if (((FirstPath) != null))
        {
            FirstPath.Dispose();
        }
        if (((SecondPath) != null))
        {
            SecondPath.Dispose();
        }
    }
}
