/*
 * Extends processed trace cells with two enum cells, one for the multi-trace processing function
 * and one for the detection mode. It also rebuilds the trace settings description from them. Both
 * cells are added after the base children, and the description cell is made dependent on each one,
 * so either change refreshes the text. Defaults and cell names are virtual, so subclasses can
 * change them.
 */
using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public class FunctionDetectionProcessedTraceCells : ProcessedTraceCells
    {
        /// <summary>
        /// Holds the multi-trace processing function; allowed values are limited in CreateChildren.
        /// </summary>
        protected EnumCell<TraceProcessing> m_multiTraceProcessing;
        protected EnumCell<TraceDetection> m_detection;

        public FunctionDetectionProcessedTraceCells(InstrumentStateDatabase db, string name, string description, TraceSelection trace,
          string saveFileExtension, string recallFileExtension, bool defaultActive, bool defaultEnabled)
          : base(db, name, description, trace, saveFileExtension, recallFileExtension, defaultActive, defaultEnabled)
        {
        }
        /// <summary>
        /// Base children are created first so this class adds its cells after them.
        /// </summary>
        public override void CreateChildren()
        {
            base.CreateChildren();

            // Processing function
            m_multiTraceProcessing = new EnumCell<TraceProcessing>(base.ISDB, TraceProcessingCellName, DefaultProcessing, DefaultProcessing);
            // Limits choices to four processing functions regardless of what else the enum
            // defines.
            m_multiTraceProcessing.Range = new TraceProcessing[] { TraceProcessing.None, TraceProcessing.Average, TraceProcessing.MinHold, TraceProcessing.MaxHold };
            m_multiTraceProcessing.SetDisplayAttributes("Function");
            AddChild(m_multiTraceProcessing);

            // Detection
            m_detection = new EnumCell<TraceDetection>(base.ISDB, DetectionCellName, DefaultDetection, DefaultDetection);
            // Limits detection to these five modes.
            m_detection.Range = new TraceDetection[] { TraceDetection.PositiveAndNegativePeak, TraceDetection.Average, TraceDetection.PositivePeak, TraceDetection.NegativePeak, TraceDetection.Sample };
            m_detection.SetDisplayAttributes("Detection");
            AddChild(m_detection);
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();

            // Either enum change makes the settings description cell update.
            SettingsDescriptionCell.MakeDependentOn(m_multiTraceProcessing);
            SettingsDescriptionCell.MakeDependentOn(m_detection);
        }

        /// <summary>
        /// Returns the base description unless trace content is not Off and
        /// TraceProcessingCompleted accepts the current function. In that case the base text is
        /// replaced with detection text, a short function label and an optional count; for example,
        /// Average with counted processing on and 10 traces gives the detection text followed by "
        /// Avg 10".
        /// </summary>
        protected override string GetDerivedSettingsDescription()
        {
            string result = base.GetDerivedSettingsDescription();

            if (TraceContent.Value != TraceDataSource.Off)
            {
                // When counted processing is off, the count is empty, which leaves a trailing
                // space such as "Avg ".
                string numProcessedTraceString = EnableCountedTraceProcessing.Value ? NumberOfProcessedTraces.ToString() : string.Empty;

                if (TraceProcessingCompleted(m_multiTraceProcessing.Value))
                {
                    result = AttributedEnum.ToString(m_detection.Value) + " ";

                    if (m_multiTraceProcessing.Value == TraceProcessing.Average)
                    {
                        result += "Avg " + numProcessedTraceString;
                    }
                    else if (m_multiTraceProcessing.Value == TraceProcessing.MaxHold)
                    {
                        result += "Max " + numProcessedTraceString;
                    }
                    else if (m_multiTraceProcessing.Value == TraceProcessing.MinHold)
                    {
                        result += "Min " + numProcessedTraceString;
                    }
                    else
                    {
                        // Functions without a short label, such as None, fall back to the enum's
                        // attributed text.
                        result += AttributedEnum.ToString(m_multiTraceProcessing.Value);
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Subclasses override these to change the initial and default values passed to both cells.
        /// </summary>
        protected virtual TraceProcessing DefaultProcessing { get { return TraceProcessing.None; } }
        protected virtual TraceDetection DefaultDetection { get { return TraceDetection.PositivePeak; } }

        //Cell names are overwritable to maintain backwards compatibility
        protected virtual string TraceProcessingCellName { get { return "multiTrace"; } }
        protected virtual string DetectionCellName { get { return "detection"; } }
    }
}
