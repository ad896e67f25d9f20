namespace Org.BouncyCastle.Asn1.Cmp
{
    /// <summary>
    /// Numbers are the PKIStatus integers carried in CMP messages, so they must not change; 0 and 1
    /// both mean granted.
    /// </summary>
    enum PkiStatus
	{
		/**
		 * you got exactly what you asked for 
		 */
		Granted = 0,
		/**
		 * you got something like what you asked for; the
		 * requester is responsible for ascertaining the differences
		 */
		GrantedWithMods = 1,
		/**
		 * you don't get it, more information elsewhere in the message
		 */
		Rejection = 2,
		/** 
		 * the request body part has not yet been processed, expect to
		 * hear more later (note: proper handling of this status
		 * response MAY use the polling req/rep PKIMessages specified
		 * in Section 5.3.22; alternatively, polling in the underlying
		 * transport layer MAY have some utility in this regard)
		 */
		Waiting = 3,
		/**
		 * this message contains a warning that a revocation is
		 * imminent
		 */
		RevocationWarning = 4,
		/**
		 * notification that a revocation has occurred
		 */
		RevocationNotification = 5,
	}
}
