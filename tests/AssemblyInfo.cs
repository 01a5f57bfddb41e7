// The programs' parts meet in one static container (ServiceLocator.Current), so the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
