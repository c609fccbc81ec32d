// The program keeps its system in statics (RSASystem.System, ApplicationInformation): tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
