namespace Bytescout.PDF
{
	/// <summary>
	/// The validation type
	/// </summary>
	public enum PasswordValidationType
	{
		/// <summary>
		/// Owner password used
		/// </summary>
		OwnerPassword = 2,
		/// <summary>
		/// User password used
		/// </summary>
		UserPassword = 1,
		/// <summary>
		/// The password is invalid
		/// </summary>
		Invalid = 0
	}
}
