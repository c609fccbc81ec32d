using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
    {
    /// <summary>
    /// A single user filter along with the result of the syntax check
    /// </summary>
    public interface IUserFilter
        {
        /// <summary>
        /// Label of the filter, which appears in the selection combo box.
        /// </summary>
        IStringParameter Label { get; }

        /// <summary>
        /// Filename of the filter
        /// </summary>
        IStringParameter FileName { get; }

        /// <summary>
        /// Rate of the filter
        /// </summary>
        INumericParameter Rate { get; }

        /// <summary>
        /// The filter's digital IQ table
        /// </summary>
        IUserFilterIQArrayParameter IQTable { get; }

        /// <summary>
        /// Error message for the filter
        /// </summary>
        IStringParameter ErrorMessage { get; }

        /// <summary>
        /// If there's an error, this will show the error dialog.
        /// </summary>
        void ShowErrorDialogIfError();
        }
    }
