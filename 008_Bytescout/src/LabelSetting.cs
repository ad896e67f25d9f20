/// <summary>
/// A setting of kind Label whose Label property reads and writes biju.
/// </summary>
internal class LabelSetting : SettingBase
{
	/// <summary>
	/// The kind is fixed here, so callers pass only the context.
	/// </summary>
	internal LabelSetting(SettingsContext context) : base(context, SettingKind.Label) {}

	public string Label
	{
		get { return this.biju; }
		set { this.biju = value; }
	}
}
