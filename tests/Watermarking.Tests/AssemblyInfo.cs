using Xunit;

// The engine keeps state in statics (licence flag, macro counters) and draws through libgdiplus,
// so the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
