using Xunit;

// The app keeps static settings and fixed device paths, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
