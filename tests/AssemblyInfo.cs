// The engine stand-in, the message dispatcher and the managers are process-wide: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
