using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// A node links one result source to one search operation.
	/// </summary>
	public interface ISearchNode : IDisposable
	{
		/// <summary>
		/// Source of the node. This could ultimately be 
		/// different type of result source. Right now 
		/// this is the limit result source which has
		/// information about the measurement and result.
		/// </summary>
		ResultLimitInformation Source
		{
			get;
			set;
		}

		string MeasurementName{get;}
		string ResultName{get;}
        ISearchOperation SearchOperation
        {
            get;
        }

        /// <summary>
        /// The string uses the operation's Output format, for example Spectrum:Mask.
        /// </summary>
        void SetSearchOperation(string searchOpOutput);

		/// <summary>
		/// True when a result exists for this node.
		/// </summary>
		IBooleanParameter ResultAvailable{get;}

		IBooleanParameter SearchEnabled{get;}

		event EventHandler NodeChanged;
	}
}
