/*
 * Reports a file and its exception; the handler writes abort back through the ref parameter.
 */
using System;

namespace Bytescout.Watermarking
{
	public delegate void UserActionRequiredEventHandler(string fileName, Exception exception, ref bool abort);
}
