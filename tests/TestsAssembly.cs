using Xunit;

// The tests share process-wide state: the app (Application.Current, CMCSWIFT_DATA, MAUI's dependency resolver), the
// stand-in device's port 2200 and the discovery services file. They run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
