/*
 * Declares part of the partial CP949 class, with an empty public constructor.
 */
namespace PDFCore.Font
{
    partial class CP949 
    {
        public CP949()
        {
        
        }
    }
}
