/// <summary>
/// Stand-in accessor for the library's hidden error messages. The texts themselves stay hidden: each
/// member returns a placeholder made from its name ("#Name").
/// </summary>
internal static class ErrorMessages
{
	internal static string ArgumentCountMismatch { get { return "#ArgumentCountMismatch"; } }
	internal static string DefinedNameValueMustStartedWithEqualsSign { get { return "#DefinedNameValueMustStartedWithEqualsSign"; } }
	internal static string FunctionNotSupported { get { return "#FunctionNotSupported"; } }
	internal static string HyperLinkAddressNotSet { get { return "#HyperLinkAddressNotSet"; } }
	internal static string IllegalReference { get { return "#IllegalReference"; } }
	internal static string InvalidPropertyValue { get { return "#InvalidPropertyValue"; } }
	internal static string LogicError { get { return "#LogicError"; } }
	internal static string MessageFifth { get { return "#MessageFifth"; } }
	internal static string MessageSixth { get { return "#MessageSixth"; } }
	internal static string NotEnoughArguments { get { return "#NotEnoughArguments"; } }
	internal static string PasswordError { get { return "#PasswordError"; } }
	internal static string ProtectionError { get { return "#ProtectionError"; } }
	internal static string ReferenceError { get { return "#ReferenceError"; } }
	internal static string SheetIsProtected { get { return "#SheetIsProtected"; } }
	internal static string SheetProtec { get { return "#SheetProtec"; } }
	internal static string SheetSizeLimitExceeded { get { return "#SheetSizeLimitExceeded"; } }
	internal static string TextTooLong { get { return "#TextTooLong"; } }
	internal static string TooFewArguments { get { return "#TooFewArguments"; } }
	internal static string TooManyArguments { get { return "#TooManyArguments"; } }
	internal static string UnsupportedReferenceStyle { get { return "#UnsupportedReferenceStyle"; } }
	internal static string WorkbookNameNotFound { get { return "#WorkbookNameNotFound"; } }
	internal static string WorksheetProtected { get { return "#WorksheetProtected"; } }
	internal static string WrongArgumentCount { get { return "#WrongArgumentCount"; } }
	internal static string ciq { get { return "#ciq"; } }
	internal static string cir { get { return "#cir"; } }
	internal static string cis { get { return "#cis"; } }
	internal static string civ { get { return "#civ"; } }
	internal static string ciz { get { return "#ciz"; } }
	internal static string cja { get { return "#cja"; } }
	internal static string cjb { get { return "#cjb"; } }
	internal static string cjf { get { return "#cjf"; } }
	internal static string cjg { get { return "#cjg"; } }
	internal static string cji { get { return "#cji"; } }
	internal static string cjj { get { return "#cjj"; } }
	internal static string cm_NegativeOutOfRange { get { return "#cm_NegativeOutOfRange"; } }
}
