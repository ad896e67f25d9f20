using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	/// <summary>
	/// An action that updates the display with a transition effect.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class TransitionAction : Action
	{
		private readonly PdfDictionary2 _dictionary;

		public override ActionType Type => ActionType.Transition;

		internal TransitionAction(PdfDictionary2 dictionary, IDocumentAccessor document) : base(document)
		{
			_dictionary = dictionary;
		}

		internal override Action CloneFor(IDocumentAccessor target)
		{
			PdfDictionary2 clone = new PdfDictionary2();
			clone.Set("Type", new PdfName2("Action"));
			clone.Set("S", new PdfName2("Trans"));
			string[] keys = { "Trans" };
			for (int i = 0; i < keys.Length; i++)
			{
				IChainNode value = _dictionary[keys[i]];
				if (value != null)
					clone.Set(keys[i], value.Clone());
			}
			TransitionAction result = new TransitionAction(clone, target);
			if (_dictionary["Next"] != null)
			{
				for (int i = 0; i < Next.Count; i++)
					result.Next.Add(Next[i]);
			}
			return result;
		}

		internal override PdfDictionary2 GetDictionary()
		{
			return _dictionary;
		}
	}
}
