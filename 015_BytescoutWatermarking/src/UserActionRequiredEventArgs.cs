/*
 * Error callback that receives the file and the exception; abort is passed by reference, so the
 * handler can set it.
 */
using System;

namespace Bytescout.Watermarking
{
	public delegate void UserActionRequiredEventHandler(string processedFile, Exception e, ref bool abort);
}
