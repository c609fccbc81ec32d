/*
 * Drives an AnalysisDataStateMachine against Moq mocks of its data source, the source's events
 * object, one measurement and the results parameter, and checks when the machine tells the source
 * it may release a record set. StartRunning wires the mocks, initializes the machine and runs it
 * until it waits for data. DataReady feeds a record by raising the event on the events mock, and
 * Released counts the FinishedWithData calls recorded on the source mock. State and release checks
 * poll through WaitFor rather than asserting as soon as a call returns. The mocks are fields, so
 * setup and verification in a test see the same objects.
 */
using System;
using System.Linq;
using System.Threading;
using Moq;
using Xunit;
using Zalrotor.RF.RSA.RTL;
using Zalrotor.RF.RSA.Shared;

namespace Lancer.Tests
{
    public class RtlTests
    {
        /// <summary>
        /// Returned as the analysis ID, so FinishedWithData can be verified against it.
        /// </summary>
        private readonly Identifier m_analysisId = Identifier.NewIdentifier();
        /// <summary>
        /// DefaultValue.Mock makes members with no setup return further mocks rather than null.
        /// </summary>
        private readonly Mock<IDataSource> m_source = new Mock<IDataSource> { DefaultValue = DefaultValue.Mock };
        /// <summary>
        /// Handed back by Register, so DataReady raised on it reaches the machine.
        /// </summary>
        private readonly Mock<IDataSourceEvents> m_events = new Mock<IDataSourceEvents>();
        private readonly Mock<IMeasurementInternal> m_meas = new Mock<IMeasurementInternal> { DefaultValue = DefaultValue.Mock };
        /// <summary>
        /// Its ResultsConsumed event is what lets the machine move from Sync back to RunWaitData
        /// and release the record.
        /// </summary>
        private readonly Mock<IResultsCollectionParameter> m_results = new Mock<IResultsCollectionParameter> { DefaultValue = DefaultValue.Mock };

        /// <summary>
        /// Builds a primary analysis, sets up the mocks, then initializes, adds and selects the
        /// measurement and sends a run message, returning once the machine waits for data.
        /// </summary>
        private AnalysisDataStateMachine StartRunning()
        {
            var analysis = new Mock<IAnalysisInternal> { DefaultValue = DefaultValue.Mock };
            analysis.Setup(a => a.ID).Returns(m_analysisId);
            analysis.Setup(a => a.PrimaryAnalysis).Returns(true);
            m_source.Setup(s => s.Register(It.IsAny<IAnalysisInternal>())).Returns(m_events.Object);
            m_source.Setup(s => s.Active).Returns(true);
            m_meas.Setup(m => m.Type.MeasurementIdentifier).Returns("Meas");
            // One acquisition needed and FullResultsComplete from ProcessRecord make each record a
            // whole result, so one DataReady takes the machine to Sync.
            m_meas.Setup(m => m.NumberAcquisitionsNeeded).Returns(1);
            m_meas.Setup(m => m.ProcessRecord(It.IsAny<string>(), It.IsAny<int>(), It.IsAny<IRecordSetCollection>(),
                It.IsAny<IRecordInformation>(), It.IsAny<bool>(), out It.Ref<bool>.IsAny)).Returns(ProcessDataResult.FullResultsComplete);

            var machine = new AnalysisDataStateMachine(new Mock<IStateDatabase>().Object, null);
            // Initialize reports success as a bool; the later calls go to a machine that
            // initialized.
            Assert.True(machine.Initialize(m_source.Object, null, analysis.Object, 0, m_results.Object));
            machine.AddMeasurement(m_meas.Object);
            machine.SetPrimaryMeasurement(m_meas.Object);
            machine.SendRunMessage(false, ReanalysisSelection.Current, 1, true);
            WaitFor(() => InState(machine, DataStateMachine.DataAnState.RunWaitData));
            return machine;
        }

        /// <summary>
        /// Raises DataReady for the given record set with reason AllComplete; only the record set
        /// ID varies between calls.
        /// </summary>
        private void DataReady(int recordSetId)
        {
            m_events.Raise(e => e.DataReady += null, new SrcDataReadyEventArgs(m_source.Object, 0, recordSetId, 0,
                SrcDataReadyEventArgs.DataReadyReason.AllComplete, 1e-3, 0, 0, 0m, default(TimeStamp)));
        }

        private int Released
        {
            // Counts every FinishedWithData call by method name, whatever its arguments, and the
            // count grows over the whole test.
            get { return m_source.Invocations.Count(i => i.Method.Name == "FinishedWithData"); }
        }

        private static bool InState(AnalysisDataStateMachine machine, DataStateMachine.DataAnState state)
        {
            // The two state enums are compared by converting the data state to the base enum.
            return machine.CurState == (StateMachineBase.AnState)state;
        }

        /// <summary>
        /// Polls every 10 ms for up to 10 seconds; the final Assert evaluates the condition again,
        /// so a timeout fails the test.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!condition() && DateTime.Now < end)
            {
                Thread.Sleep(10);
            }

            Assert.True(condition());
        }

        [Fact]
        public void DataReadyIsProcessedAndReleasedUntilStopOrAbort()
        {
            AnalysisDataStateMachine machine = StartRunning();
            try
            {
                // The measurement gets the record; the data is held until its results are consumed.
                DataReady(5);
                WaitFor(() => InState(machine, DataStateMachine.DataAnState.Sync));
                m_meas.Verify(m => m.ProcessRecord(It.IsAny<string>(), It.IsAny<int>(), It.IsAny<IRecordSetCollection>(),
                    machine, false, out It.Ref<bool>.IsAny), Times.Once());
                // Nothing is released while the results are still unconsumed.
                Assert.Equal(0, Released);
                m_results.Raise(r => r.ResultsConsumed += null, EventArgs.Empty);
                WaitFor(() => Released == 1 && InState(machine, DataStateMachine.DataAnState.RunWaitData));
                m_source.Verify(s => s.FinishedWithData(m_analysisId, 5), Times.Once());

                // A stop after the current record waits for that record, then releases it.
                machine.SendStopMessage(DataStateMachine.StopWhen.CurrentRecordComplete, false);
                // Time for the machine to stop if it were going to; it must not stop before a
                // record arrives.
                Thread.Sleep(200);
                Assert.False(machine.Stopped);
                DataReady(7);
                WaitFor(() => InState(machine, DataStateMachine.DataAnState.Sync));
                m_results.Raise(r => r.ResultsConsumed += null, EventArgs.Empty);
                // Released reaches 2 because the count includes the release of record 5.
                WaitFor(() => machine.Stopped && Released == 2);
                m_source.Verify(s => s.FinishedWithData(m_analysisId, 7), Times.Once());

                // An abort stops a running machine without waiting for data.
                machine.SendRunMessage(false, ReanalysisSelection.Current, 2, true);
                WaitFor(() => InState(machine, DataStateMachine.DataAnState.RunWaitData));
                machine.SendStopMessage(DataStateMachine.StopWhen.Abort, false);
                WaitFor(() => machine.Stopped);
                m_meas.Verify(m => m.Abort(), Times.AtLeastOnce());
                // Two calls in all, for records 5 and 7; the abort processed no record.
                m_meas.Verify(m => m.ProcessRecord(It.IsAny<string>(), It.IsAny<int>(), It.IsAny<IRecordSetCollection>(),
                    machine, false, out It.Ref<bool>.IsAny), Times.Exactly(2));
            }
            finally
            {
                // Disposed in finally so a failed assertion still shuts the machine down.
                machine.Dispose();
            }
        }
    }
}
