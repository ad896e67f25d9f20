/*
 * Lists four syntax values; CSharp is first, so it is the default.
 */
using System.CodeDom;
using System.Windows.Forms;
using System.CodeDom.Compiler;
using Microsoft.CSharp;

namespace Bytescout.BarCode
{
	public enum Syntax
	{
		CSharp,
		VBScript,
		JavaScript,
		CPP
	}
}
