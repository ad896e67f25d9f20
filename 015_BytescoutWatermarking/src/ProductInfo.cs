/// <summary>
/// Compile-time constants naming the product, its version and build, plus a GUI suffix.
/// </summary>
internal static class ProductInfo
{
   public const string ProductName = "Bytescout Watermarking SDK";
   public const string ProductVersion = "2.20";
   public const int BuildNumber = 12185;
   public const string GuiSuffix = "_FORGUI";
}
