/// <summary>
/// Exception messages of the path primitives (the name gives the parameter and the message).
/// </summary>
internal static class Strings
{
	internal const string height___________Height_is_out_of_range = "Height is out of range";

	internal const string radiusX___________radiusX_out_of_range = "radiusX out of range";

	internal const string radiusY___________radiusY_out_of_range = "radiusY out of range";

	internal const string radius___________Specified_rectangle_is_too_small_for_rounded_corners = "Specified rectangle is too small for rounded corners";

	internal const string width___________Width_is_out_of_range = "Width is out of range";
}
