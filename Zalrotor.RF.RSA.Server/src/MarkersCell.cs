using System;
using System.Collections.Specialized;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
	/// <summary>
	/// Owns one reference marker plus NumFreeMarkers free markers, the measurement views they track
	/// and the traces each view offers them.
	/// </summary>
	public class MarkersCell :
		CompositeCell,
		IMarkers
	{
	   #region Enumerations

		/// <summary>
		/// These are generic reail constants provided to MarkerCell.m_changeReason.
		/// They are not to be confused with the Change#s from MarkersCell. From CellChangeReason.cs:
		/// this Cell.m_changeReason member is a primitive 
		/// member for passing Change Reason information to ConstraintSolver and parent Cell objects.
		/// It is able to convey combinations of change reasons via binary operateors.
		/// It is cleared prior to each constraint evaluation cycle by ConstraintSolver.
		/// It is the responsibility of the Cell itself to send the change information back to the client
		/// in an encoded way without the help of a ChangeInfo data structure. And ChangeInfos
		/// are not to be created by cells.  ChangeInfos are created by ConstraintSolver from a
		/// combination of user supplied ChangeReason and Cell m_changeReason cell members.
		/// </summary>
		[Flags]public enum changeReason
		{
			/// <summary>
			/// Bits start at 1&lt;&lt;5, presumably leaving the low bits to the generic change
			/// reasons these are combined with.
			/// </summary>
			ActiveMarkerChanged					= 1<<5,
			MarkersAdded						= 1<<6,
			MarkersRemoved						= 1<<7,
			MeasurementViewsChanged				= 1<<8,
			TraceAssociationsChanged			= 1<<9,
		} // enum
		#endregion Enumerations

		#region data
		private EnumCell<MarkerMode> m_mode;
		private NumericCell m_peakThreshold;
		private NumericCell m_peakExcursion;
		private NumericCell m_dpxHitThreshold;
		private NumericCell m_dpxHitExcursion;
		private NumericCell m_dpxDensityThreshold;
		private NumericCell m_dpxDensityExcursion;
		private NumericCell m_dpxSmoothing;
		private BooleanCell m_dpxDensityMode;
		private IXDomainDescription[] m_xDomains;
		private MarkersCollectionCell m_markers;
		private StringCollection m_measurements = new StringCollection();
		private AssociatedTraces m_associatedTraces = new AssociatedTraces();
		#endregion data

		#region Implementaton of IMarkersCell

		/// <summary>
		/// The x domain descriptions the markers were created with
		/// </summary>
		public IXDomainDescription[] XDomains
		{
			get { return m_xDomains; }
		}

		/// <summary>
		/// The reference marker
		/// </summary>
		public IMarkerParameter ReferenceMarker
		{
			// Reference marker is always number 0, the first slot of the collection.
			get
			{
				IMarkerParameter returnMarker;
				using( ISDB.BeginImplicitTransaction() )
				{
					returnMarker = (IMarkerParameter)(m_markers[0]);
				}
				return returnMarker;
			}
		}

		/// <summary>
		/// This property returns the marker currently under user control.
		/// </summary>
		public IMarkerParameter ActiveMarker
		{
			// Returns null unless the collection's active marker is both enabled and flagged
			// active, so a disabled marker never surfaces here.
			get
			{
				IMarkerParameter retMarker;
				 using( ISDB.BeginImplicitTransaction() )
				{
					retMarker = null;
					MarkerCell m = m_markers.GetActive();
					if( ( m != null ) && ( m.Enabled ) && ( m.Active ) )
						retMarker = m;
				}
				return retMarker;
			}
		} // ActiveMarker property

		/// <summary>
		/// This property returns the total set of marker cells.
		/// The first element is always the Reference marker cell.
		/// </summary>
		public IMarkerParameter[] Markers
		{
			// Returns a fresh array, so callers may iterate it while enabling or disabling
			// markers.
			get
			{
				IMarkerParameter[] markers;
				using( ISDB.BeginImplicitTransaction() )
				{
					markers = m_markers.GetMarkers();
				}
				return markers;
			} // get
		} // Markers property

		/// <summary>
		/// This property returns the total number of marker cells.
		/// </summary>
		public int Count
		{
			get
			{
				int retCount;
				using( ISDB.BeginImplicitTransaction() )
				{
					retCount = m_markers.Count;
				}
				return retCount;
			} // get
		} // Count

	    /// <summary>
		/// This property returns the current mode of operation for markers.
		/// In normal mode each marker represents a unique location on the Measured 
		/// DisplayDataItem. In delta mode, one marker is designated as the reference
		/// marker, while any number of additional markers can represent locations
		/// relative to that reference marker.
		/// </summary>
		public IEnumParameter<MarkerMode> Mode
		{
			get { return m_mode; }
		} // mode

		/// <summary>
		/// Accessors for peak search paramenters
		/// </summary>
		public INumericParameter PeakThreshold { get { return m_peakThreshold; } }
		public INumericParameter PeakExcursion { get { return m_peakExcursion; } }


		/// <summary>
		/// Get the state parameters relating to DPx Search
		/// </summary>
		public INumericParameter DPxThreshold
		{
			// Density mode selects which threshold cell is exposed; the hit and density cells keep
			// their own values across mode switches.
			get { return m_dpxDensityMode.Value == false ? m_dpxHitThreshold : m_dpxDensityThreshold; }
		}

		public INumericParameter DPxExcursion
		{
			// Same switch as DPxThreshold, so threshold and excursion always come from the same
			// mode.
			get { return m_dpxDensityMode.Value == false ? m_dpxHitExcursion : m_dpxDensityExcursion; }
		}
		public INumericParameter DPxSmoothing { get { return m_dpxSmoothing; } }
		public IBooleanParameter DPxDensityMode { get { return m_dpxDensityMode; } } 

		/// <summary>
		/// This property returns the list of current measurements.
		/// </summary>
		public string[] Measurements
		{
			get
			{
				string[] retArray;
				 using( ISDB.BeginImplicitTransaction() )
				{
					// Copy taken inside the transaction so the caller gets a snapshot, not the
					// live collection.
					retArray = new string[m_measurements.Count];
					m_measurements.CopyTo(retArray, 0);
				}
				return retArray;
			} // get
		} // Measurements property
		#endregion Implementaton of IMarkersCell
		
		#region Public methods of IMarkersCell

		/// <summary>
		/// this method returns, the number of enabled markers
		/// </summary>
		/// <returns></returns>
		public int EnabledMarkerCount
		{
			// Assumes markers are enabled in order: counts up to the first disabled one, so a gap
			// makes later enabled markers uncounted. Example: enabled flags T,T,F,T gives 2.
			get
			{
				IMarkerParameter[] markers = Markers;
				for (int i = 0; i < markers.Length; i++)
				{
					if (markers[i].Enabled == false)
					{
						return i;
					}
				}
				return markers.Length;
			}
		}

		/// <summary>
		/// This method will add a new measurement to the set, for which
		/// markers will be active
		/// </summary>
		/// <param name="measurementViewIdentifier"></param>
		/// <param name="traces"></param>
		public void AddMeasurement(string measurementViewIdentifier, IMarkerTrace[] traces)
		{
			using( ISDB.BeginImplicitTransaction() )
			{
				// Adding a view that is already present does nothing, including not replacing its
				// traces or raising Change4.
				if (!m_measurements.Contains(measurementViewIdentifier))
				{
					// A null trace list still registers the view, just with no associated traces.
					if (traces != null)
					{
						foreach (IMarkerTrace t in traces)
						{
							m_associatedTraces.Add(measurementViewIdentifier, t);
						}
					}
					m_markers.AddMeasurement(measurementViewIdentifier);
					m_measurements.Add(measurementViewIdentifier);
					// Change4 is raised for both added and removed measurement views.
					Changed(ChangeReason.Change4);
				}
			}
		} // AddMeasurement method

		/// <summary>
		/// This method will remove a measurement from the set, for which
		/// markers will be active
		/// </summary>
		/// <param name="measurementViewIdentifier"></param>
		public void RemoveMeasurement(string measurementViewIdentifier)
		{
			using( ISDB.BeginImplicitTransaction() )
			{
				// Removing an unknown view does nothing and raises no change.
				if (m_measurements.Contains(measurementViewIdentifier))
				{
					m_associatedTraces.RemoveAll(measurementViewIdentifier);
					m_markers.RemoveMeasurement(measurementViewIdentifier);
					m_measurements.Remove(measurementViewIdentifier);
					Changed(ChangeReason.Change4);
				}
			}
		} // RemoveMeasurement method

		/// <summary>
		/// This method returns the marker corresponding to the
		/// specified marker number.
		/// </summary>
		/// <returns>The marker cell</returns>
		public IMarkerParameter GetMarker(int index)
		{
			IMarkerParameter returnMarker;
			using( ISDB.BeginImplicitTransaction() )
			{
				returnMarker = (IMarkerParameter)(m_markers[index]);
			}
			return returnMarker;
		}

		/// <summary>
		/// This method sets the capabilities related to markers in the measurement identified
		/// by the given view identifier.
		/// </summary>
		/// <param name="measurementViewIdentifier"></param>
		/// <param name="enabledModes"></param>
		public void SetAvailableMarkerCapabilities(string measurementViewIdentifier, AvailableMarkerCapabilities enabledModes)
		{
			// Upper bound is inclusive: covers marker 0 (reference) through NumFreeMarkers, i.e.
			// all five markers.
			for (int i = 0; i <= NumFreeMarkers; i++)
			{
				m_markers[i].SetAvailableMarkerCapabilities(measurementViewIdentifier, enabledModes);
			}
		}
	    
		/// <summary>
		/// This method will enable the next disabled marker
		/// </summary>
		public void EnableNextMarker()
		{
			// Enables only the first disabled marker and makes it active; does nothing when every
			// marker is already enabled.
			foreach (IMarkerParameter cell in Markers)
			{
				if (!cell.Enabled)
				{
					cell.Enabled = true;
					cell.Activate();
					return;
				}
			}
			return;
		}

		/// <summary>
		/// This method will disable the last marker that's still enabled
		/// </summary>
		public void DisableLastMarker()
		{
			IMarkerParameter[] markers = Markers;
			// Walks backwards so only the highest-numbered enabled marker is turned off; the
			// reference marker is disabled last.
			for (int i = markers.Length - 1; i >= 0; i--)
			{
				IMarkerParameter cell = markers[i];
				if (cell.Enabled)
				{
					cell.Enabled = false;
					break;
				}
			}
		}

		/// <summary>
		/// This method will disable all markers.
		/// </summary>
		public void DisableAllMarkers()
		{
			foreach (IMarkerParameter cell in Markers)
			{
				cell.Enabled = false;
			}
		}

		/// <summary>
		/// This method returns the marker trace that is associated with the given
		/// measurement - the one that is currently visible
		/// </summary>
		/// <param name="measurementViewIdentifier">the view identifier for the measurement
		/// we want the trace from</param>
		/// <param name="trace">the trace type we want</param>
		/// <returns></returns>
		public IMarkerTrace GetAssociatedTrace(string measurementViewIdentifier, TraceSelection trace)
		{
			// Returns null outside an active transaction rather than opening one.
			if (ISDB.TransactionActive)
				return m_associatedTraces.GetAssociatedTrace(measurementViewIdentifier, trace);
			else
				return null;
		}

		/// <summary>
		/// This event is raised whenever a new marker becomes active.
		/// </summary>
		public event EventHandler ActiveMarkerChanged
		{
			// Events map onto generic change numbers: Change1 active marker, Change2 added,
			// Change3 removed.
			add { addEvent(value, ChangeReason.Change1); }
			remove { removeEvent(value, ChangeReason.Change1); }
		}

		/// <summary>
		/// This event is rasised whenevera new marker collection is added
		/// </summary>
		public event EventHandler MarkersAdded
		{
			add { addEvent(value, ChangeReason.Change2); }
			remove { removeEvent(value, ChangeReason.Change2); }
		}

		/// <summary>
		/// This event is raised whenever a new marker collection is removed
		/// </summary>
		public event EventHandler MarkersRemoved
		{
			add { addEvent(value, ChangeReason.Change3); }
			remove { removeEvent(value, ChangeReason.Change3); }
		}
		#endregion Public methods of IMarkersCell

		#region constructors and overriden methods
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="db"></param>
		public MarkersCell(InstrumentStateDatabase db, IXDomainDescription[] xDomains)
			: base(db, "markers")
		{
			// Children must exist before _Initialize, which adds the marker collection after them.
			CreateChildren();
			_Initialize(xDomains);
		} // constructor

		/// <summary>
		/// CreateChildren
		/// </summary>
		public override void CreateChildren()
		{
			base.CreateChildren();

			m_mode = new EnumCell<MarkerMode>( ISDB, "mode" ,
				MarkerMode.Absolute, MarkerMode.Delta );
			// Mode changes must reach Update so setModeInternal can rewire the reference marker
			// links.
			MakeDependentOn(m_mode);
			AddChild(m_mode);

			m_peakThreshold = new NumericCell(
				ISDB, "peakThreshold", (decimal)(-150), (decimal)(-150) );
			m_peakThreshold.InitRange((decimal)(-170), (decimal)(130));
			m_peakThreshold.InitIncrementSize(IncrementPolicySet.Coarse, (decimal)(10));
			m_peakThreshold.InitIncrementSize(IncrementPolicySet.Fine, (decimal)(1));
			m_peakThreshold.SetDisplayAttributes("peakThreshold", "Peak Search Threshold", UnitsType.dBm);
			AddChild(m_peakThreshold);

			m_peakExcursion = new NumericCell(
				ISDB, "peakExcursion", (decimal)(6), (decimal)(6),
				0 );
			m_peakExcursion.InitRange((decimal)(0), (decimal)(100));
			m_peakExcursion.InitIncrementSize(IncrementPolicySet.Coarse, (decimal)(10));
			m_peakExcursion.InitIncrementSize(IncrementPolicySet.Fine, (decimal)(1));
			m_peakExcursion.SetDisplayAttributes("peakExcursion", "Peak Search Excursion", UnitsType.dB);
			AddChild(m_peakExcursion); 

			m_dpxHitThreshold = new NumericCell(ISDB, "dpxThreshold",
			                                    500, 500);
			m_dpxHitThreshold.InitRange(1, (decimal)50000);
			m_dpxHitThreshold.SetDisplayAttributes(new DisplayAttributes("dpxHitThreshold", "DPx Hit Count Threshold", UnitsType.None,
				MetricPrefix.None, RoundMode.Decimal, 0));
			AddChild(m_dpxHitThreshold);

			m_dpxDensityThreshold = new NumericCell(ISDB, "dpxDensityThreshold",
			                                        1, 1);
			m_dpxDensityThreshold.InitRange(0, 100);
			m_dpxDensityThreshold.SetDisplayAttributes(
				new DisplayAttributes("dpxDensityThreshold", "DPx Density Threshold", UnitsType.Percent,
				                      MetricPrefix.None, RoundMode.Decimal, 3));
			AddChild(m_dpxDensityThreshold);

			m_dpxHitExcursion = new NumericCell(ISDB, "dpxExcursion",
			                                    (decimal)(50), (decimal)(50));
			m_dpxHitExcursion.InitRange(1, (decimal)50000);
			m_dpxHitExcursion.SetDisplayAttributes(new DisplayAttributes("dpxExcursion", "DPx Hit Count Excursion", UnitsType.None,
				MetricPrefix.None, RoundMode.Decimal, 0));
			AddChild(m_dpxHitExcursion);

			m_dpxDensityExcursion = new NumericCell(ISDB, "dpxDensityExcursion",
			                                        1M / 10, 1M / 10 );
			m_dpxDensityExcursion.InitRange(0, 100);
			m_dpxDensityExcursion.SetDisplayAttributes(new DisplayAttributes(
				"dpxDensityExcursion", "DPx Density Excursion", UnitsType.Percent,
				MetricPrefix.None, RoundMode.Decimal, 3));
			AddChild(m_dpxDensityExcursion);

			m_dpxSmoothing = new NumericCell(ISDB, "dpxSmoothing",
			                                 (decimal)(5), (decimal)(5));
			m_dpxSmoothing.InitRange((decimal)(1), (decimal)(20));
			// Smoothing only takes whole values from 1 to 20.
			m_dpxSmoothing.IntegerMode = true;
			m_dpxSmoothing.SetDisplayAttributes("dpxSmoothing", "DPx Smoothing", UnitsType.None);
			AddChild(m_dpxSmoothing);

			m_dpxDensityMode = new BooleanCell(ISDB, "dpxDensityMode", false, false);
			// Density mode is not saved with the state, so it always restarts at false (hit-count
			// mode).
			m_dpxDensityMode.Savable = false;
			AddChild(m_dpxDensityMode);

		} // CreateChildren
		#endregion constructors and overriden methods

		public override void Update()
		{
			if (
				ISDB.CellChangeReasonIncludes(m_mode, ChangeReason.ValueChanged)
				)
			{
				// Only a value change of the mode cell triggers relinking; other changes pass
				// straight to the base update.
				setModeInternal(m_mode.Value);
			}

			base.Update();
		} 
		
		internal void MarkerIsActive(MarkerCell activeMarker)
		{
			//we need to set the active marker here
			m_markers.SetActive(activeMarker);

			// Change1 is the reason ActiveMarkerChanged subscribers listen for.
			Changed(ChangeReason.Change1);
		}
		#region private methods and members - responsible for markers initializations

		/// <summary>
		/// This method will set all the lists to handle the right number of markers - the max currently supported is 5, including the reference marker
		/// </summary>
		private void _Initialize(IXDomainDescription[] xDomains)
		{
			m_cellType = "Markers";
			m_xDomains = xDomains;
			 
			SetDisplayAttributes("M", string.Empty);
			m_markers = new MarkersCollectionCell( ISDB, "markers", this, xDomains,
				(NumFreeMarkers + 1) );
			m_markers.SetDisplayAttributes(ShortName, string.Empty);
			AddChild(m_markers);

			CreateMarkers();
		}

		/// <summary>
		/// This method creates the reference marker and the free markers
		/// </summary>
		private void CreateMarkers()
		{
			//create reference
			MarkerCell referenceMarker = new MarkerCell(ISDB, 0, true, m_associatedTraces, this, m_xDomains);
			// Display names derive from ShortName: "M" plus "R" for the reference, plus the number
			// for the others.
			referenceMarker.SetDisplayAttributes(ShortName + "R", string.Empty);
			// Must be set before AddMarker, which computes the slot as marker number minus this
			// offset.
			m_markers.FirstMarkerNumber = 0;
			// The reference marker never refers to another marker.
			referenceMarker.SetReferenceMarker(null);
			m_markers.AddMarker(referenceMarker);
			
			// Free markers 1..NumFreeMarkers start in normal mode linked to the reference marker.
			m_markers.AddMarkers(1, NumFreeMarkers, referenceMarker, MarkerMode.Absolute, m_measurements,
			                     m_associatedTraces);
			

		} // CreateMarkers

		private int NumFreeMarkers
		{
			get { return 4; }
		}

		private void setModeInternal(MarkerMode newMode)
		{
			m_markers.SetMode(newMode);
			// In delta mode free markers measure relative to marker 0; in normal mode their
			// reference is cleared to null.
			MarkerCell contextMarker = m_mode.Value == MarkerMode.Delta ? m_markers[0] : null;
			for (int i = 1; i <= NumFreeMarkers; i++)
			{
				m_markers[i].SetReferenceMarker(contextMarker);
			}
		} // setModeInternal
		#endregion private methods and members - responsible for markers initializations

		/// <summary>
		/// Internal class for keeping track of markers traces
		/// </summary>
		private class AssociatedTraces : IMarkerTraceAssociations
		{
			/// <summary>
			/// A dictionary of dictionaries
			/// keyed by measurement view id, maintained as a dictionary of trace keyed
			/// by TraceSelection 
			/// </summary>
			private ListDictionary m_measurementTraces = new ListDictionary();

			public AssociatedTraces()
			{}

			#region member management functions

			/// <summary>
			/// Adds a association to the collection.
			/// </summary>
			/// <param name="measurementView">the measurementview this association is for</param>
			/// <param name="trace">the trace associated</param>
			public void Add(string measurementView, IMarkerTrace trace)
			{
				// All access to the nested dictionaries goes through this one lock.
				lock (m_measurementTraces.SyncRoot)
				{
					if (m_measurementTraces.Contains(measurementView))
					{
						ListDictionary dict = (ListDictionary)m_measurementTraces[measurementView];
						if (dict != null)
						{
							// Keyed by TraceSelection, so each view holds at most one trace per
							// selection.
							if (!dict.Contains(trace.Trace))
							{
								dict.Add(trace.Trace, trace);
							}
							else
							{
								//overwrite the original trace - the updated trace, may  have new attributes.
								dict[trace.Trace] = trace;
							}
						}
					}
					else
					{
						ListDictionary lDict = new ListDictionary();
						lDict.Add(trace.Trace, trace);
						m_measurementTraces.Add(measurementView, lDict);
					}
				}
			}

			/// <summary>
			/// Removes an association from the collectin
			/// </summary>
			/// <param name="measurementView">the measurementview this association is for</param>
			/// <param name="trace">the trace associated</param>
			public void Remove(string measurementView, IMarkerTrace trace)
			{
				lock (m_measurementTraces.SyncRoot)
				{
					if (m_measurementTraces.Contains(measurementView))
					{
						ListDictionary dict = (ListDictionary)m_measurementTraces[measurementView];
						if (dict != null && dict.Contains(trace.Trace))
						{
							dict.Remove(trace.Trace);
						}
					}
				}
			}

			/// <summary>
			/// Removes all associations associated with the mmeasurement view
			/// </summary>
			/// <param name="measurementView"></param>
			public void RemoveAll(string measurementView)
			{
				lock (m_measurementTraces.SyncRoot)
				{
					if (m_measurementTraces.Contains(measurementView))
					{
						// Drops every trace for the view; unknown views are ignored.
						m_measurementTraces.Remove(measurementView);
					}
				}
			}
			#endregion

			#region assocaition find functions

			/// <summary>
			/// Gets the "active" trace based on the measurement view and the trace selection type
			/// </summary>
			/// <param name="measurementView">The measurmentview.</param>
			/// <param name="trace">Type of trace</param>
			/// <returns></returns>
			public IMarkerTrace GetAssociatedTrace(string measurementView, TraceSelection trace)
			{
				IMarkerTrace retTrace = null;
				lock (m_measurementTraces.SyncRoot)
				{
					if (m_measurementTraces.Contains(measurementView))
					{
						ListDictionary dict = (ListDictionary)m_measurementTraces[measurementView];
						if (dict != null && dict.Contains(trace))
						{
							// Returns null when the view or the selection is not registered.
							retTrace = dict[trace] as IMarkerTrace;
						}
					}
				}
				return retTrace;
			}

			/// <summary>
			/// Gets a list of the supported trace types for the current measurement view
			/// </summary>
			/// <param name="measurementView">The measurementView.</param>
			/// <returns></returns>
			public TraceSelection[] GetSupportedTraceSelections(string measurementView)
			{
				TraceSelection[] retList = null;
				lock (m_measurementTraces.SyncRoot)
				{
					// Indexing ListDictionary with a missing key yields null, so an unknown view
					// returns a null array rather than an empty one.
					ListDictionary dict = (ListDictionary)m_measurementTraces[measurementView];
					if (dict != null)
					{
						retList = new TraceSelection[dict.Keys.Count];
						dict.Keys.CopyTo(retList, 0);
					}
				}
				return retList;
			}

			/// <summary>
			/// Gets the active trace associated with the measurement view.
			/// </summary>
			/// <param name="measurementView"></param>
			/// <returns></returns>
			public TraceSelection GetActiveTrace(string measurementView)
			{
				// Falls back to the live trace when the view is unknown or no trace is active.
				TraceSelection retVal = TraceSelection.Default;
				lock(m_measurementTraces.SyncRoot)
				{
					ListDictionary dict = (ListDictionary) m_measurementTraces[measurementView];
					if (dict != null)
					{
						// If several traces are flagged active, the last one in the dictionary
						// wins.
						foreach (IMarkerTrace t in dict.Values)
						{
							if (t.TraceActive)
							{
								retVal = t.Trace;
							}
						}
					}
				}
				return retVal;
			}
			#endregion
		}
	}

	/// <summary>
	/// Internal class for keeping track of the marker collection
	/// </summary>
	internal class MarkersCollectionCell : CompositeCell
	{
		#region Implementaton of IMarkers
		/// <summary>
		/// This method returns the total set of markers.
		/// </summary>
		/// <returns>list of markers</returns>
		public IMarkerParameter[] GetMarkers()
		{
			IMarkerParameter[] list = new IMarkerParameter[m_markers.Count];
			for (int i = 0; i < m_markers.Count; i++)
				list[i] = m_markers[i];
			return list;
		}

		public int Count
		{
			get { return m_markers.Count; }
		}

		#endregion Implementaton of IMarkers

		#region listData

		/// <summary>
		/// Markers collection, where marker number can be greater than the total count from the containing array.  The array always starts at zero
		/// The number of markers is limited by the total array size, but the marker number can be anything, the idea here is that, for DPX, we don't clear the
		/// markers when the hit count is changed.  This will allow us to keep track of markers outside the display range.
		/// </summary>
		private RSAArray<MarkerCell> m_markers;

		/// <summary>
		/// This method returns a marker with the index
		/// </summary>
		/// <param name="index">index we want</param>
		/// <returns>The marker</returns>
		public MarkerCell this[int index]
		{
			get
			{
				// Marker numbers are offset by m_firstMkrNumber. Example: with offset 0, marker 3
				// is slot 3; past the last slot the result is null.
				int i = index - m_firstMkrNumber;
				return i < m_markers.Count ? m_markers[i] : null;
			}
		}

		/// <summary>
		/// This method sets the marker mode for all the markers
		/// </summary>
		/// <param name="mode"></param>
		public void SetMode(MarkerMode mode)
		{
			foreach (MarkerCell m in m_markers)
				m.Mode = mode;
		}

		/// <summary>
		/// This method adds a new marker.
		/// </summary>
		/// <param name="cell">A reference to the marker cell.</param>
		public void AddMarker(MarkerCell cell)
		{
			int index = cell.MarkerNumber - m_firstMkrNumber;
			// The slot is overwritten without a check, so a duplicate marker number replaces the
			// earlier cell in the array.
			m_markers[index] = cell;
			AddChild(cell);
		}

		/// <summary>
		/// This method adds markers.
		/// </summary>
		/// <param name="startMarkerNumber">The initial marker number.</param>
		/// <param name="endMarkerNumber">The second marker number.</param>
		/// <param name="referenceMarker">The reference marker.</param>
		/// <param name="mode">The marker mode.</param>
		/// <param name="measViews">existing measurement views</param>
		public void AddMarkers(
			int startMarkerNumber, int endMarkerNumber, MarkerCell referenceMarker,
			MarkerMode mode, StringCollection measViews, IMarkerTraceAssociations traceAssociations)
		{
			// A range that is reversed or runs past the last slot is ignored as a whole.
			if ((startMarkerNumber > endMarkerNumber)
				|| (endMarkerNumber >= (m_firstMkrNumber + m_markers.Count)))
				return;
			// If any slot in the range is already filled, no markers are added at all, so the
			// operation is all or nothing.
			for (int i = startMarkerNumber; i <= endMarkerNumber; i++)
				if (m_markers[i - m_firstMkrNumber] != null)
					return;

			MarkerCell markerCell = null;
			for (int i = startMarkerNumber; i <= endMarkerNumber; i++)
			{
				markerCell = new MarkerCell(
					ISDB, i, false, traceAssociations, m_parent, m_xDomains);
				markerCell.SetReferenceMarker(referenceMarker);
				markerCell.Mode = mode;
				markerCell.SetDisplayAttributes(
					ShortName + i.ToString(), string.Empty);
				if (measViews != null)
				{
					foreach (string measurementViewIdentifier in measViews)
					{
						markerCell.AddMeasurement(measurementViewIdentifier);
					}
				}

				m_markers[i - m_firstMkrNumber] = markerCell;
				AddChild(markerCell);

			} // for
			// AddMarkers

		} // method


		/// <summary>
		/// This method removes the markers with the number above the given value
		/// </summary>
		/// <param name="markerNumber">cutoff marker number</param>
		public void RemoveAbove(int markerNumber)
		{
			// Keeps markers up to and including markerNumber. Example: offset 0, markerNumber 2
			// keeps slots 0..2 and disposes the rest.
			int firstMarkerToDelete = markerNumber - m_firstMkrNumber + 1;
			if (firstMarkerToDelete < 0)
				firstMarkerToDelete = 0;
			for (int i = firstMarkerToDelete; i < m_markers.Count; i++)
				m_markers[i].Dispose();
			// Shrinking the count drops the disposed cells from the array.
			m_markers.Count = firstMarkerToDelete;
		}

		/// <summary>
		/// This property sets the first marker number
		/// </summary>
		public int FirstMarkerNumber
		{
			set { m_firstMkrNumber = value; }
		}

		/// <summary>
		/// The offset of the first marker in the marker collection
		/// </summary>
		private int m_firstMkrNumber;
		private MarkersCell m_parent;
		private MarkerCell m_active;
		private IXDomainDescription[] m_xDomains;

		#endregion listData

		#region public methods
		/// <summary>
		/// This method adds a single measurement to all markers.
		/// </summary>
		/// <param name="measurementViewIdentifier"></param>
		public void AddMeasurement(string measurementViewIdentifier)
		{
			foreach (MarkerCell cell in m_markers)
			{
				cell.AddMeasurement(measurementViewIdentifier);
			}
		}

		/// <summary>
		/// This method removes a single measurement from all the markers
		/// </summary>
		/// <param name="measurementViewIdentifier"></param>
		public void RemoveMeasurement(string measurementViewIdentifier)
		{
			foreach (MarkerCell cell in m_markers)
			{
				cell.RemoveMeasurement(measurementViewIdentifier);
			}
		}

		/// <summary>
		/// This method sets the marker with the given number as the active marker.
		/// </summary>
		/// <param name="markerNumber"></param>
		public MarkerCell SetActive(int markerNumber)
		{
			MarkerCell foundCell = null;
			try
			{
				// An index that fails falls through as null, so SetActive picks the first enabled
				// marker instead.
				foundCell = this[markerNumber];
			}
			catch{}
			return SetActive(foundCell);
		}

		/// <summary>
		/// This method searches for an enabled marker that can be set as active.
		/// </summary>
		/// <param name="activeMarker"></param>
		public MarkerCell SetActive(MarkerCell activeMarker)
		{
			MarkerCell foundCell = null;
			// Clears Active on every other marker; a disabled requested marker leaves all inactive
			// until the fallback below.
			if (activeMarker != null)
			{
				foreach (MarkerCell cell in m_markers)
				{
					if (activeMarker == cell && activeMarker.Enabled)
					{
						cell.Active = true;
						foundCell = cell;
					}
					else
					{
						cell.Active = false;
					}
				}
			}
			else
			{
				foreach (MarkerCell cell in m_markers)
				{
					cell.Active = false;
				}
			}

			// Fallback: the first enabled marker becomes active. If none is enabled, m_active
			// becomes null.
			if (foundCell == null)
			{
				foreach (MarkerCell cell in m_markers)
				{
					if (cell.Enabled)
					{
						foundCell = cell;
						foundCell.Active = true;
						break;
					}
				}
			}

			m_active = foundCell;
			return foundCell;
		}

		public MarkerCell GetActive()
		{
			return m_active;
		}
		#endregion public methods

		/// <summary>
		/// This function initializes the object tree
		/// </summary>
		/// <param name="db"></param>
		public MarkersCollectionCell(
			InstrumentStateDatabase db, string name,
			MarkersCell parent, IXDomainDescription[] xDomains,
			int numMarkers)
			: base(db, name)
		{
			m_markers = new RSAArray<MarkerCell>(numMarkers);
			// The count is set to full size up front, so slots exist, empty, before markers are
			// added.
			m_markers.Count = numMarkers;
			m_cellType = "Markers";
			m_parent = parent;
			m_xDomains = xDomains;
		}//constructor

	} // class MarkersCollectionCell


	public class IndexedCompositeCell : CompositeCell, IParameterCollection
	{
		public IndexedCompositeCell(InstrumentStateDatabase db, string name)
			: base(db, name)
		{ }

		public IndexedCompositeCell(InstrumentStateDatabase db, string name,
			bool notifyParent, NotifyPriority priority,
			CollectionNotifyPolicy policy, bool makeParent)
			: base(db, name, notifyParent, priority, policy, makeParent)
		{ }


		/// <summary>
		/// Indexer that retrives a measurement item given its identifier
		/// </summary>
		public IParameter GetItem(Identifier id)
		{
			Cell retVal;
			using (ISDB.BeginImplicitTransaction())
			{
				// Lookup is by child name, using the identifier's string form.
				retVal = FindChild(id.ToString());
			}
			// A child that is not an IParameter comes back as null, same as a missing one.
			return retVal as IParameter;
		}

		public IParameter GetItem(string id)
		{
			Cell retVal;
			using (ISDB.BeginImplicitTransaction())
			{
				retVal = FindChild(id);
			}
			
			return retVal as IParameter;
		}

		public int Count
		{
			get
			{
				int retVal;
				using (ISDB.BeginImplicitTransaction())
				{
					retVal = Children.Count;
				}
				return retVal;
			}
		}

		/// <summary>
		/// Event the clients add via an EventHandler delegate
		/// to be alerted when the number of items changes
		/// </summary>
		public event EventHandler CountChanged
		{
			add
			{
				// Change1 and Change2 both signal a count change, so one handler is registered for
				// both.
				addEvent(value, ChangeReason.Change1);
				addEvent(value, ChangeReason.Change2);
			}
			remove
			{
				removeEvent(value, ChangeReason.Change1);
				removeEvent(value, ChangeReason.Change2);
			}
		}

	}
}
