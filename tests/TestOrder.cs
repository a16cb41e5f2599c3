using Xunit;

// The licensing client's key codec works in static buffers and the tests share one sample database:
// the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
