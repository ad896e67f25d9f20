using Xunit;

// The tests drive WinForms windows of the program: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
