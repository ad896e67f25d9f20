/*
 * Stack that can prepend a one-time text prefix to the next pushed item.
 */
using System.Collections;
using System.Text;
namespace Bytescout.Spreadsheet
{
	internal class PrefixedStack : Stack
	{
		internal string Prefix = "";

		/// <summary>
		/// When a prefix is pending, the pushed item becomes a StringBuilder holding the prefix and
		/// obj.ToString(), so obj must not be null.
		/// </summary>
		public override void Push(object obj)
		{
			if (Prefix != "")
			{
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.Append(Prefix);
				stringBuilder.Append(obj.ToString());
				base.Push(stringBuilder);
				// Clearing the prefix means it applies to one push only.
				Prefix = "";
			}
			else
			{
				base.Push(obj);
			}
		}
	}
}
