/// <summary>
/// Serializes an object to indented text, using a PropertyOrderMapper for the output.
/// </summary>
internal class ProfileSerializer
{
	public static string Serialize(object instanceOfT)
	{
		return Serializer.Serialize(instanceOfT, OutputFormat.Indented, new SerializerOptions
		{
			Mapper = new PropertyOrderMapper()
		});
	}
}
