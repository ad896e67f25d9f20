/// <summary>
/// Supplies ProviderBase with a new ProviderOptions created by its parameterless constructor.
/// </summary>
internal class DefaultProvider : ProviderBase {
    public DefaultProvider() : base(new ProviderOptions()) {
    }
}
