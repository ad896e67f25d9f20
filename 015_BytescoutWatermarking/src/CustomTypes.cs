/*
 * Compile-time constants holding the product's name, version string and integer id.
 */
namespace Bytescout.Watermarking
{
	static class CustomTypes
	{
		public const string _PRODUCT_NAME_ = "Bytescout Watermarking SDK";
		public const string _PRODUCT_VERSION_ = "2.20";
		public const int _PRODUCT_ID_ = 12185;
	}
}
