/*
 * Pairs an object number with a name.
 */
namespace PDFCore
{
    class PDFObjectReference
    {
        public int ObjectID = -1;
        public string Name = "";
    }
}
