// The engine stand-in is one static world (player loop, input, PlayerPrefs): tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
