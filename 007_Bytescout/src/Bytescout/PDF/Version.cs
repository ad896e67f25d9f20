using System;

namespace Bytescout.PDF
{
	/// <summary>
	/// The PDF document version
	/// </summary>
	public enum Version
	{
		/// <summary>
		/// v. 1.6
		/// </summary>
		v16 = 6,
		/// <summary>
		/// v. 1.5
		/// </summary>
		v15 = 5,
		/// <summary>
		/// v. 1.4
		/// </summary>
		v14 = 4,
		/// <summary>
		/// v. 1.3
		/// </summary>
		v13 = 3,
		/// <summary>
		/// v. 1.2
		/// </summary>
		v12 = 2,
		/// <summary>
		/// v. 1.1
		/// </summary>
		v11 = 1,
		/// <summary>
		/// v. 1.0
		/// </summary>
		v10 = 0
	}
}
