/*
 * A read-only grid that shows one row per detected pulse and one column per pulse result type,
 * with each cell's value formatted to fit the column width. Initialize builds the columns and tags
 * each with a ColumnInformation; the Parameters, Results, ResultsToSynchronize and Analysis
 * setters then register change handlers with the notify helper. Results notifications drive
 * UpdateResults, which resizes or blanks rows and rewrites cells inside an ISDB transaction, while
 * each column's visibility follows its enable parameter. Selection runs both ways: the pulse
 * number and result type parameters pick a cell through SelectResult, and a cell the user selects
 * is written back to those parameters, with flags to stop feedback loops. Initialize must run
 * before Parameters is set, because that setter reads the column tags.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
	public class ResultsGrid : DataGridView
	{
		#region Private Variables
		/// <summary>
		/// Stored in each column's Tag to link the column to its result type and to the boolean
		/// parameter that controls its visibility.
		/// </summary>
		class ColumnInformation
		{
			public PulseResultType ResultType;
			/// <summary>
			/// Null until the Parameters setter fills it in; while it is null, OnParametersChanged
			/// hides the column.
			/// </summary>
			public IBooleanParameter EnabledParameter;
		}
		#endregion

		#region Private Variables
		private IsdbNotifyHelper helper = new IsdbNotifyHelper();
		/// <summary>
		/// Holds the collection given to ResultsToSynchronize; OnResultsChanged reports back to it
		/// after each update is drawn.
		/// </summary>
		private ResultsConsumerSynchronization synchronizer = new ResultsConsumerSynchronization();
		private IResultsTableParameters parameters;
		private IResultsTableResults results;
		private IPulseParameters analysisParams;

		/// <summary>
		/// Zero-based row index of the pulse chosen in the analysis parameters;
		/// OnPulseNumberValueChanged updates it.
		/// </summary>
		private int pulseNumber;

		/// <summary>
		/// Trigger time span from the previous UpdateResults; if the span changes, RowCount is
		/// reset instead of old rows being kept.
		/// </summary>
		private double currentTimeSpan;
		/// <summary>
		/// Set by DeselectCell so that its own select and deselect steps are not written back to
		/// the parameters in OnSelectionChanged.
		/// </summary>
		private bool m_ignoreSelectionChanges;
		/// <summary>
		/// Result type the user clicked that the parameter refused as disabled; while it is set,
		/// SelectResult selects this column instead of the parameter's value.
		/// </summary>
		private PulseResultType? m_resultTypeNotAllowed = null;
		/// <summary>
		/// Set when a result-type selection could not be applied yet; OnSelectionChanged retries
		/// SelectResult while it is set, and SelectResult clears it once the pulse row exists.
		/// </summary>
		private bool m_resultTypePending;

		/// <summary>
		/// True while a results handler runs UpdateResults, so selection changes caused by
		/// rewriting rows are not pushed into the parameters.
		/// </summary>
		private bool m_resultsChangedHandler;
		/// <summary>
		/// Mode of the last update, so that a column resize redraws the same set of rows.
		/// </summary>
		private bool m_lastCompleteResults;
		#endregion

		#region Constructors
		public ResultsGrid()
		{
			// TR-7 Prevent flickering on screen update
			SetStyle (ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			UpdateStyles();
			
			// Sets the fixed grid behaviour; the read-only "new" properties at the end of the
			// class expose these values without setters.
			InitializeGuardedProperties();
		}

		#endregion

		#region Public ResultTableMethods
		/// <summary>
		/// Must be called before Parameters is set. It creates one column per result type, each 84
		/// pixels wide, and the cell formatting measures text against this width.
		/// </summary>
		public void Initialize()
		{
			PulseResultType[] resultTypes = PulseResults.GetResultTypes();
			
			// Update Column Information
			ColumnCount = resultTypes.Length;
			for (int i=0; i<resultTypes.Length; i++)
			{
				DataGridViewColumn column = Columns[i];
				column.Name = AttributedEnum.ToStringAbbreviated(resultTypes[i]);
				column.Width = 84;
				column.SortMode = DataGridViewColumnSortMode.NotSortable;

				ColumnInformation colInfo = new ColumnInformation();
				colInfo.EnabledParameter = null;
				colInfo.ResultType = resultTypes[i];

				column.Tag = colInfo;
			}		
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		 Browsable(false)]
		public IResultsTableParameters Parameters
		{
			set
			{
				// Power-unit changes trigger a full redraw, and each column's enable parameter is
				// routed to OnParametersChanged. The final call applies the current visibility at
				// once.
				parameters = value;
				helper.Add(parameters.PowerUnits, 
						   new EventHandler(OnCompleteResultsChanged),
						   false);

				EventHandler eventHandler = new EventHandler(OnParametersChanged);
				foreach(DataGridViewColumn column in Columns)
				{
					ColumnInformation colInfo = column.Tag as ColumnInformation;
					if (colInfo != null)
					{
						IBooleanParameter enableParam = parameters.GetEnableParameter(colInfo.ResultType);
						colInfo.EnabledParameter = enableParam;
						helper.Add(enableParam, eventHandler, false);
					}
				}
				helper.Initialize();

				OnParametersChanged(null, EventArgs.Empty);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		 Browsable(false)]
		public IResultsTableResults Results
		{
			set
			{
				results = value;
				// A pulse count of zero marks the result-type selection as pending, and
				// reprocessed results trigger a full redraw.
				helper.Add(results.TotalNumOfPulses, 
						   new EventHandler(OnTotalNumberPulsesChanged),
						   false);
				helper.Add(results.ResultsReprocessed, 
						   new EventHandler(OnCompleteResultsChanged),
						   false);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		 Browsable(false)]
		public IResultsCollectionParameter ResultsToSynchronize
		{
			set
			{
				synchronizer.ResultsToSynchronize = value;
				helper.Add(value, "ResultsChanged", new EventHandler(OnResultsChanged), true);
				helper.Initialize();
			}
		}		

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		 Browsable(false)]
		public IPulseParameters Analysis
		{
			set
			{
				analysisParams = value;
				// Both subscriptions lead to SelectResult, so the highlighted cell follows the
				// pulse number and the result type.
				helper.Add(analysisParams.ZeroBasedPulseNumber, 
						   new EventHandler(OnPulseNumberValueChanged),
						   true);
				helper.Add(analysisParams.ResultType, 
						   new EventHandler(OnResultTypeValueChanged),
						   true);
				helper.Initialize();
			}
		}

		#endregion

		#region Dispose
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The subscriptions and the synchronizer are released only on explicit disposal.
				synchronizer.Dispose();
				helper.Dispose();
			}
			base.Dispose (disposing);
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// With completeResults false, only the last NumberNewPulses rows are refilled; with true,
		/// every row is refilled and surplus rows may be blanked.
		/// </summary>
		private void UpdateResults(bool completeResults)
		{
			m_lastCompleteResults = completeResults;

			using (ITransaction transaction = RSASystem.System.ISDB.BeginTransaction())
			{
				#region Only update the results that have changed

				// A changed trigger time span clears sameTimeSpan, which makes the code below set
				// RowCount to the new count.
				double timeSpan = results.TriggerPosition.TimeSpan.Length;
				bool sameTimeSpan = (timeSpan==currentTimeSpan);
				currentTimeSpan = timeSpan;

				int min = (int)analysisParams.PulseNumber.Minimum;

				int rows = (int)results.TotalNumOfPulses.ValueDecimal;
				int resultsToCheck = (int)results.NumberNewPulses.ValueDecimal;

				
				// Invalid results should not update the rows shown.
				if (!results.ResultsAreValid.Value)
				{
					// Invalid results empty the grid: rows becomes 0 and the forced RowCount reset
					// removes every row.
					rows = 0; // Garbage results
					sameTimeSpan = false;
				}

				// If there is a time/span mismatch to what was last shown then update all results
				if (completeResults && rows < RowCount && rows > 0 && RowCount - rows > RowCount/5)
				{
					// Example: RowCount 100 and a complete update with 70 rows gives 100-70=30,
					// which is more than 100/5=20, so the grid is cut to 70 rows; with 90 rows, 10
					// is not more than 20, so rows 90 to 99 are blanked and kept.
					sameTimeSpan = false;
				}

				// Rows are kept only when the count shrank under the same span; a partial update
				// leaves the extra rows untouched. A growing count, an equal count or a changed
				// span resets RowCount.
				if (rows < RowCount && sameTimeSpan)
				{
					if (completeResults)
					{
						// We need to erase the rows that are beyond the current produced set
						String[] empty = new String[ColumnCount];
						for (int col=0; col<empty.Length; col++)
						{
							empty[col] = "";
						}
						// Clears rows from the last one down to index rows, and writes a header
						// only when it differs from the current one.
						for (int row=RowCount-1; row>rows-1; row--)
						{
							Rows[row].SetValues(empty);
							string emptyHeader = "";
							if ((string)Rows[row].HeaderCell.Value != emptyHeader)
							{
								Rows[row].HeaderCell.Value = emptyHeader;
							}
						}
					}
				}
				else
				{
					RowCount = rows;
				}

				#endregion


				#region Update the rows with the latest results
				ISinglePulseResultCollection singlePulseResults = results.SinglePulseResultsArray;

				String[] rowData = new String[ColumnCount];

				if (completeResults)
				{
					// In complete mode the loop below starts at row 0.
					resultsToCheck = rows;
				}

				{
					Graphics g = null;
					try
					{
						// If this fails, g stays null and every valid result falls to the plain
						// ToString() branch without any width fitting.
						g = CreateGraphics();
					}
					catch
					{
						// Does not appear we can get a Graphics object
						// All this does is constrain some rows to fit less text, protect against exceptions
					}
					try
					{

					// If there are more new pulses than rows, the start index is negative; those
					// indices are skipped by the pulse >= 0 test.
					for (int pulse=rows-resultsToCheck; pulse<rows; pulse++)
					{
						if (pulse >=0)
						{
							for (int col=0; col<ColumnCount; col++)
							{
								string cellText = "";

								ColumnInformation colInfo = Columns[col].Tag as ColumnInformation;

								int width = Columns[col].Width;
								// Untagged columns and columns of zero width get empty text.
								if (colInfo != null && width > 0)
								{
									IScalarResult result = singlePulseResults.GetResult(colInfo.ResultType, pulse);
									
									if (result != null && result.Status != ResultStatus.Invalid && g != null)
									{
										// First checks whether the integer part alone, at 15
										// significant digits, fits the column; if it does not, the
										// cell shows "..." instead of a misleading truncated
										// number.
										string[] s = result.ToStrings(RoundMode.Significant, 15);
										int firstDecimalLoc = s[0].IndexOf('.');
										int numChars;
										if (firstDecimalLoc >= 0)
										{
											string test = s[0].Substring(0, firstDecimalLoc);
											numChars = DataGridViewCell.MeasureTextSize(g, test, Font, TextFormatFlags.Default).Width;
										}
										else
										{
											numChars = DataGridViewCell.MeasureTextSize(g, s[0], Font, TextFormatFlags.Default).Width;
										}
										if (numChars> width)
										{
											cellText = "...";
										}
										else
										{
											// If the 7-digit text with its unit fits, the search
											// starts at 15 digits, otherwise at 6, and it counts
											// down to the first length that fits. Example: 7
											// digits measuring 90 px in an 84 px column leads to
											// trying 6, 5 and so on. If none fits, the 1-digit
											// text is kept.
											s = result.ToStrings(RoundMode.Significant, 7); 
											cellText = s[0] + " " + s[1];

											//If 7 digits causes us to overrun the width, cut precision back
											//else if it didnt overrun width, spin precision up till digit width + unit width
											Size sizeOfText; 
											int precision;
											if (((sizeOfText = DataGridViewCell.MeasureTextSize(g, cellText, Font, TextFormatFlags.Default)).Width < width))
											{
												precision = 15;
											}
											else
											{
												precision = 6;
											}

											for (int digits=precision; digits>0; digits--)
											{
												s = result.ToStrings(RoundMode.Significant, digits);
												cellText = s[0] + " " + s[1];
												
												if ((sizeOfText = DataGridViewCell.MeasureTextSize(g, cellText, Font, TextFormatFlags.Default)).Width < width)
												{
													break; // Found the highest precision that fits
												}
											}
										}
									}
									else
									{
										// No Result, display the English value
										cellText = result != null ? result.ToString() : "";
									}
								}
								// Invalid status, a missing Graphics object or a null result ends
								// here, giving result.ToString() or empty text.
								rowData[col] = cellText;
							}

							if (pulse < Rows.Count)
							{
								Rows[pulse].SetValues(rowData);

								// The header shows the pulse index shifted by PulseNumber.Minimum
								// (minimum 1 and index 0 gives "1"); a trailing "*" marks a pulse
								// with an acquisition gap.
								string pulseText = (min + pulse).ToString();
								PulseDetails? details = results.SinglePulseResultsArray.GetDetails(pulse);
								if (details.HasValue)
								{
									if (details.Value.AcquisitionGap)
									{
										pulseText += "*";
									}
								}

								if ((string)Rows[pulse].HeaderCell.Value != pulseText)
								{
									Rows[pulse].HeaderCell.Value = pulseText;
								}
							}
						}
					}
					}
					finally
					{
						if (g != null)
						{	
							g.Dispose();
						}
					}
				}
				#endregion
			}
		}

		/// <summary>
		/// Selects the cell at the pulse row in the first visible column of the wanted result type,
		/// or clears the selection in that row if no such column is visible. If the row does not
		/// exist yet, nothing changes and m_resultTypePending keeps its value, so
		/// OnSelectionChanged will try again.
		/// </summary>
		private void SelectResult()
		{
			if (analysisParams==null || results == null)
			{
				return;
			}

			int totalPulses = (int)results.TotalNumOfPulses.ValueDecimal;
			if (totalPulses == 0)
			{
				// Currently no pulses to select
				return;
			}

			int pulseNum = pulseNumber;
			int resultCol = -1;
			// A type that was refused as disabled overrides the parameter value, so the user's
			// clicked column stays highlighted.
			PulseResultType resultType = m_resultTypeNotAllowed== null ? analysisParams.ResultType.Value : m_resultTypeNotAllowed.Value;

			{
				for (int i=0; i<ColumnCount; i++)
				{
					ColumnInformation colInfo = Columns[i].Tag as ColumnInformation;

					if (Columns[i].Visible && colInfo.ResultType == resultType)
					{
						resultCol = i;
						break;
					}
				}
				

				if (pulseNum < RowCount && resultCol != -1 && resultCol < ColumnCount)
				{
					m_resultTypePending = false;
					Rows[pulseNum].Cells[resultCol].Selected = true;
				}
				else if(pulseNum<RowCount)
				{
					m_resultTypePending = false;
					DeselectCell(pulseNum);
				}
			}
		}

		/// <summary>
		/// With MultiSelect off, selecting the first visible cell clears any other selection, and
		/// deselecting it then leaves the grid with nothing selected.
		/// </summary>
		private void DeselectCell(int row)
		{
			m_ignoreSelectionChanges = true;
			for (int col=0; col<ColumnCount; col++)
			{
				if (Columns[col].Visible)
				{
					Rows[row].Cells[col].Selected = true;
					Rows[row].Cells[col].Selected = false;
					break;
				}
			}
			m_ignoreSelectionChanges = false;
		}
		#endregion
		#region IResultsTableHandlers
		/// <summary>
		/// Shows a column only when its enable parameter is true, and reselects the cell of the
		/// active result type in the current pulse row.
		/// </summary>
		private void OnParametersChanged(object sender, EventArgs e)
		{
			if (parameters == null)
			{
				return;
			}

			for (int i=0; i<Columns.Count; i++)
			{
				ColumnInformation colInfo = Columns[i].Tag as ColumnInformation;

				if (colInfo != null)
				{
					bool visible = colInfo.EnabledParameter == null ? false : colInfo.EnabledParameter.Value;
					Columns[i].Visible = visible;

					if ((visible && colInfo.ResultType == analysisParams.ResultType.Value) && 
						 pulseNumber < RowCount)
					{
						Rows[pulseNumber].Cells[i].Selected = true;
					}
				}
			}
		}

		/// <summary>
		/// The notify argument says whether the results are complete; if it is absent, an
		/// incremental update is done. The synchronizer is told only after drawing has finished.
		/// </summary>
		private void OnResultsChanged(object sender, EventArgs e)
		{
			if (parameters == null || results == null)
			{
				return;
			}

			bool completeResults = false;
			ClientNotifyArgs ce = e as ClientNotifyArgs;
			if (ce!=null && ce.Argument != null)
			{
				completeResults = (bool)ce.Argument;
			}

			m_resultsChangedHandler = true;
			UpdateResults(completeResults);
			m_resultsChangedHandler = false;

			synchronizer.ReportResulstConsumed();

		}

		/// <summary>
		/// Power-unit changes and reprocessing change every value's text, so all rows are formatted
		/// again.
		/// </summary>
		private void OnCompleteResultsChanged(object sender, EventArgs e)
		{
			if (parameters == null || results == null)
			{
				return;
			}			
			m_resultsChangedHandler = true; //only complete results for this handler
			UpdateResults(true);
			m_resultsChangedHandler = false;
		}

		private void OnPulseNumberValueChanged(object sender, EventArgs e)
		{
			pulseNumber = (int)analysisParams.ZeroBasedPulseNumber.ValueDecimal;
			SelectResult();
		}
		
		private void OnResultTypeValueChanged(object sender, EventArgs e)
		{			
			// A new explicit result type replaces any previously refused one.
			m_resultTypeNotAllowed = null;
			m_resultTypePending = true;
			SelectResult();
		}

		/// <summary>
		/// With no pulses left, the selection is marked pending so it is applied again when rows
		/// come back.
		/// </summary>
		private void OnTotalNumberPulsesChanged(object sender, EventArgs e)
		{
			if (results.TotalNumOfPulses.ValueDecimal == 0)
			{
				m_resultTypePending = true;
			}
		}
		#endregion

		#region DataGridViews
		/// <summary>
		/// A user's selection writes its row to the pulse number and its column's type to
		/// ResultType. A refused type is remembered in m_resultTypeNotAllowed so SelectResult keeps
		/// that column.
		/// </summary>
		protected override void OnSelectionChanged(EventArgs e)
		{
			base.OnSelectionChanged (e);

			if (m_ignoreSelectionChanges == false && m_resultsChangedHandler == false)
			{
				if (SelectedCells.Count > 0)
				{
					// We will only allow for 1 selection at this point in time
					DataGridViewCell cell = SelectedCells[0];
					if (analysisParams != null)
					{
						analysisParams.ZeroBasedPulseNumber.Value = cell.RowIndex;

						PulseResultType col = SelectedResultType;
						SetVal res = analysisParams.ResultType.SetValue(col);
						if (res == SetVal.NoChangeDisabled)
						{
							m_resultTypeNotAllowed = col;
						}
						else m_resultTypeNotAllowed = null;
					}
				}
			}

			if (m_resultTypePending)
			{
				// If a setting was ignored because of sequencing issues, then lets try now
				SelectResult();
			}
		}

		/// <summary>
		/// A click on a row header changes only the pulse number, and the result type stays as it
		/// was.
		/// </summary>
		protected override void OnRowHeaderMouseClick(DataGridViewCellMouseEventArgs e)
		{
			base.OnRowHeaderMouseClick (e);

			if (analysisParams != null)
			{
				analysisParams.ZeroBasedPulseNumber.Value = e.RowIndex;
			}
		}

		private PulseResultType SelectedResultType
		{
			get
			{
				// Falls back to (PulseResultType)0 when nothing is selected or the column has no
				// tag.
				PulseResultType type = (PulseResultType) 0;

				if (SelectedCells.Count > 0)
				{
					int col = SelectedCells[0].ColumnIndex;
					ColumnInformation colInfo = Columns[col].Tag as ColumnInformation;
					
					if (colInfo != null)
					{
						type = colInfo.ResultType;
					}
				}
				return type;
			}
		}
		#endregion

		#region Debugging
		/// <summary>
		/// Because of the Conditional attribute, calls to this method are compiled only when the
		/// DEBUG_FILE symbol is defined.
		/// </summary>
		[Conditional("DEBUG_FILE")]
		private void OutputSelected(string msg)
		{
			if (SelectedCells.Count > 0) 
			{
				int col = SelectedCells[0].ColumnIndex;
				int row = SelectedCells[0].RowIndex;

				DebugFile.dfile.Write(msg + " Selected row:" + row + " col:" + col);
			}
			else
			{
				DebugFile.dfile.Write(msg + " None Selected");
			}
		}
		#endregion

		#region Guarded DataGridView Properties

		private void InitializeGuardedProperties()
		{
			base.ReadOnly = true;
			base.ShowCellErrors = false;
			base.ShowCellToolTips = false;
			base.ShowEditingIcon = false;
			base.AllowUserToAddRows = false;
			base.AllowUserToDeleteRows = false;
			base.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			base.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllHeaders;
			base.RowHeadersWidth = 70;		// Fixed based on width wanted, adjusted from 55 to ensure NonChannel Power Density Displatys Within grid
			base.MultiSelect = false;
			base.SelectionMode = DataGridViewSelectionMode.CellSelect;
		}

		/// <summary>
		/// Redraws with the last update mode so that cell text is fitted again to the new layout.
		/// </summary>
		void UpdateResultsOnGridChanged()
		{
			if (parameters == null || results == null)
			{
				return;
			}
			
			m_resultsChangedHandler = true;
			UpdateResults(m_lastCompleteResults);
			m_resultsChangedHandler = false;
		}

		protected override void OnColumnWidthChanged(DataGridViewColumnEventArgs e)
		{
			base.OnColumnWidthChanged (e);
			UpdateResultsOnGridChanged();
		}
		
		/// <summary>
		/// These "new" properties hide the base setters and are kept out of the designer, so the
		/// values set in InitializeGuardedProperties cannot be changed through this type.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)]
		public new DataGridViewColumnCollection Columns
		{
			get {return base.Columns;}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		 Browsable(false)]
		public new bool ReadOnly
		{
			get {return base.ReadOnly;}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)]
		public new bool ShowCellErrors
		{
			get {return base.ShowCellErrors;}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)]
		public new bool ShowCellToolTips
		{
			get {return base.ShowCellToolTips;}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)]
		public new bool ShowEditingIcon
		{
			get {return base.ShowEditingIcon;}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)]
		public new bool AllowUserToAddRows
		{
			get {return base.AllowUserToAddRows;}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)]
		public new bool AllowUserToDeleteRows
		{
			get {return base.AllowUserToDeleteRows;}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)]
		public new DataGridViewColumnHeadersHeightSizeMode ColumnHeadersHeightSizeMode 
		{
			get {return base.ColumnHeadersHeightSizeMode;}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)]
		public new DataGridViewAutoSizeRowsMode AutoSizeRowsMode 
		{
			get {return base.AutoSizeRowsMode;}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)]
		public new int RowHeadersWidth
		{
			get {return base.RowHeadersWidth;}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)]
		public new bool MultiSelect 
		{
			get {return base.MultiSelect;}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)]
		public new DataGridViewSelectionMode SelectionMode
		{
			get {return base.SelectionMode;}
		}


		#endregion
	}
}
