namespace Org.BouncyCastle.Bcpg
{
    interface IBcpgKey
    {
        string Format
        {
            get;
        }
    }

    /**
    * basic packet for user attributes.
    */
    enum UserAttributeSubpacketTag
    {
        /// <summary>
        /// OpenPGP user attribute subpacket type; 1 is the image attribute code.
        /// </summary>
        ImageAttribute = 1
    }
}
