using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	/// <summary>
	/// An action that sends the values of form fields to a URL.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class SubmitFormAction : Action
	{
		private readonly PdfDictionary2 _dictionary;

		public override ActionType Type => ActionType.SubmitForm;

		internal SubmitFormAction(PdfDictionary2 dictionary, IDocumentAccessor document) : base(document)
		{
			_dictionary = dictionary;
		}

		internal override Action CloneFor(IDocumentAccessor target)
		{
			PdfDictionary2 clone = new PdfDictionary2();
			clone.Set("Type", new PdfName2("Action"));
			clone.Set("S", new PdfName2("SubmitForm"));
			string[] keys = { "F", "Fields", "Flags" };
			for (int i = 0; i < keys.Length; i++)
			{
				IChainNode value = _dictionary[keys[i]];
				if (value != null)
					clone.Set(keys[i], value.Clone());
			}
			SubmitFormAction result = new SubmitFormAction(clone, target);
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
