/*
 * A Windows Forms dialog that lets a user edit a table of points with one to three value columns
 * and hand it back through caller-supplied load, save and apply delegates. Initialize must run
 * after construction: it checks the metadata, sets up the columns and option radio buttons, and
 * creates the single extGain model, which is also the InternalTableEditorCell whose
 * OnChangeRequest events drive every display refresh through extGainCell_OnChangeRequest. Button
 * and radio handlers change extGain and rely on its events to update the view; most of them first
 * drop out while an edit is still being ended, or consume a pending LossOfFocusOccur flag. New,
 * Load and Cancel rebuild the segments through LoadTblInfoAndSegDta, while OK and Apply sort, back
 * up and pass the table to the apply delegate.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
public class TableEditor : System.Windows.Forms.Form, ITableEditor
{
	public class TestTableEditor
	{
	}

	/// <summary>
	/// Implementation of ISegment. This is the test part of table editor, not used by HI. 
	/// just used for testing.
	/// </summary>
	public class Segment : ISegment
	{
		private int m_number;
		private WhichLimit m_limitType;
		private Triplet[] m_points;

		/// <summary>
		/// Neither branch assigns a field, so for every editorUse value all fields keep their
		/// defaults until the property setters assign them.
		/// </summary>
		public Segment(String editorUse)
		{
			if ( editorUse == "limits" )
			{									
				return ;
			}
			else if ( editorUse == "gain/loss" )
			{
				return ;
			}
		}

		public int Number
		{
			get {return m_number;}
			set {m_number = value;}
		}
		public WhichLimit LimitType
		{
			get {return m_limitType;}
			set {m_limitType = value;}
		}
		public Triplet[] Points
		{
			get {return m_points;}
			set {m_points = value;}
		}
	}


	/// <summary>
	///  just used for testing.
	/// </summary>
	public class ValueInformation_notUse : IValueInformation
	{
		string					m_displayName;
		bool					m_sort;
		double					m_minimum;
		double					m_maximum;
		UnitsType				m_units;
		MetricPrefix			m_unitsPrefix;
		RoundMode				m_roundingMode;
		int						m_numberDigits;
		bool					m_duplicates;

		/// <summary>
		/// Both branches return without assigning anything, so every field starts at its default
		/// value whatever editorUse is.
		/// </summary>
		public ValueInformation_notUse(String editorUse)
		{
			if (editorUse == "limits")
			{	
				return ;
			}
			else if ( editorUse == "gain/loss" )
			{
				return ;
			}
		}

		public bool Absolute
		{
			// Absolute always reports true and its setter discards the value it is given.
			get {return true;}
			set {}
		}
		public string DisplayName
		{
			get {return m_displayName;}
			set {m_displayName = value;}		
		}
		public bool Sort
		{
			get {return m_sort;}
			set {m_sort = value;}
		}
		public double Minimum
		{
			get {return m_minimum;}
			set {m_minimum = value;}
		}
		public double Maximum
		{
			get {return m_maximum;}
			set {m_maximum = value;}
		}
		public UnitsType Units
		{
			get {return m_units;}
			set {m_units = value;}
		}
		public MetricPrefix UnitsPrefix
		{
			get {return m_unitsPrefix;}
			set {m_unitsPrefix = value;}
		}
		public RoundMode RoundingMode
		{
			get {return m_roundingMode;}
			set {m_roundingMode = value;}
		}
		public int NumberDigits
		{
			get {return m_numberDigits;}
			set {m_numberDigits = value;}
		}
		public bool DuplicatesAllowed
		{
			get {return m_duplicates;}
			set{m_duplicates = value;}
		}
	}

	
	/// <summary>
	///  just used for testing.
	/// </summary>
	public class TableInformation : ITableInformation
	{
		bool				m_supportRelative;
		bool				m_supportInterpolation;   
		bool				m_limitSegments;   
		int					m_numberColumns;
		int					m_maxNumberPoints;
		int					m_minNumberPoints;
		int					m_maxNumberSegments;
		IValueInformation	m_val1Information;
		IValueInformation	m_val2Information;
		IValueInformation	m_val3Information;

		/// <summary>
		/// As with the other nested holders, editorUse selects no behaviour here; the metadata is
		/// filled only through the setters below.
		/// </summary>
		public TableInformation(String editorUse)
		{
			if ( editorUse == "limits" )
			{								
				return ;
			}
			else if ( editorUse == "gain/loss" )
			{
				return ;
			}
		}

		public bool LimitSegments
		{
			get {return m_limitSegments;}
			set {m_limitSegments = value;}
		}
		public bool SupportRelative
		{
			get {return m_supportRelative;}
			set {m_supportRelative = value;}
		}
		public bool SupportInterpolation
		{
			get {return m_supportInterpolation;}
			set {m_supportInterpolation = value;}
		}

		public int NumberColumns
		{
			get {return m_numberColumns;}
			set {m_numberColumns = value;}
		}
		public int MaxNumberPoints
		{
			get {return m_maxNumberPoints;}
			set {m_maxNumberPoints = value;}
		}
		public int MinNumberPoints
		{
			get {return m_minNumberPoints;}
			set {m_minNumberPoints = value;}
		}
		public int MaxNumberSegments
		{
			get {return m_maxNumberSegments;}
			set {m_maxNumberSegments = value;}
		}
		public IValueInformation Val1Information
		{
			get {return m_val1Information;}
			set {m_val1Information = value;}
		}
		public IValueInformation Val2Information
		{
			get {return m_val2Information;}
			set {m_val2Information = value;}
		}
		public IValueInformation Val3Information
		{
			get {return m_val3Information;}
			set {m_val3Information = value;}
		}
	}


		#region Constants

		// the filter used on file open and file save as dialogs 
		private const string	filter = "(*.csv)|*.csv";
		
		// the default extension
		private const string	fileExt = ".csv";

		//the default filename for new file 
		private const string  defaultFilename = "Table1";
         private Button buttonDeletePoint;
         private Button buttonUndo;
         private ColumnHeader columnHeader1;
         private ColumnHeader columnHeader2;
         private MenuItem menuItem4;
         private MainMenu menu;
         private Button buttonNewTable;
         private Button buttonLoad;
         private MenuItem menuItemFileSaveAs;
         private MenuItem menuItemFile;
         private MenuItem menuItemFileNew;
         private MenuItem menuItemFileOpen;
         private MenuItem menuItemFileClose;
         private Button buttonNext;
         private Button buttonSaveAs;
         private Button buttonCancel;

		#endregion
		
		#region Member number pointers

		private INumericParameter				refLevel;
		private IInternalTableEditor				extGain;
        private InternalTableEditorCell extGainCell;
                
		/// <summary>
		/// The three notify helpers are created with the form and disposed in Dispose; their owner
		/// is this form alone.
		/// </summary>
		IsdbNotifyHelper					extGainHelper			= new IsdbNotifyHelper();
		IsdbNotifyHelper					unitsHelper				= new  IsdbNotifyHelper();
		IsdbNotifyHelper					acqSpanHelper			= new  IsdbNotifyHelper();

		#endregion

		#region Private filename property

		/// <summary>
		/// Holds the name used for the current table file; the constructor sets it to
		/// defaultFilename.
		/// </summary>
		private string Filename
		{
			get
			{
				return this.filename;
			}
			set
			{
				this.filename = value;
			}
		}
		#endregion
		#region IDispose Implementation
		// Response to IDispose.Dispose(), to cleanup service resources
		protected override void Dispose(bool disposing )
		{
			// Only on an explicit dispose are the helpers and the designer components released;
			// base.Dispose runs in both cases.
			if( disposing )
			{
				// clean up the delegate pointer
				extGainHelper.Dispose();
				unitsHelper.Dispose();
				acqSpanHelper.Dispose();

				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

        #region Editor controls

        private ColumnHeader columnHeader3;
        private Button buttonAdd;
        private Button OK_button;
        private Button Apply_button;
        private Button AddSegment;

        private Button DeleteSegment;
        private ComboBox comboBox_Segment;
        private RadioButton radioButton_UpperLimit;
        private RadioButton radioButton_LowerLimit;
        private Label errMsgBar;
        private RadioButton radioButton_Absolute;
        private RadioButton radioButton_Relative;
        private GroupBox groupBoxXAxisValues;
        private GroupBox groupBoxFreqInterpolation;
        private RadioButton radioButtonLinearInterpolation;
        private RadioButton radioButtonLogInterpolation;

		private	string  filename;
		/// <summary>
		/// The three delegates come from Initialize; a null delegate disables the buttons that
		/// would call it, and the file handlers also return early when theirs is null.
		/// </summary>
		private	LoadTableDelegate			m_loadDelegatePtr;
		private	SaveTableDelegate			m_saveDelegatePtr;
		private ApplyDelegate				m_applyDelegatePtr;
		private string						m_editorName;
		private string						m_tableName;
		
		/// <summary>
		/// The default table, absolute flag and interpolation are kept so File New and its resets
		/// can restore them at any later time.
		/// </summary>
		private ISegment[]					m_defaultTbale;
		private bool						m_defaultAbsolute;
		private XInterpolation				m_defaultInterpolation;
		
		/// <summary>
		/// Set when Initialize finds metadata the editor cannot handle; OK then closes without
		/// applying and clears the flag.
		/// </summary>
		private bool						m_illegalExit;

        private IContainer components;
        private ExtGainTable editTable;

        #endregion
  
        public TableEditor()
		{
			// Required by Visual Studio designer
			InitializeComponent();

			Filename = defaultFilename;
			errMsgBar.Text = "";

			// Undo is visible but starts disabled in the designer; it becomes enabled only through
			// the UndoAvailableChanged event.
			buttonUndo.Visible = true;

			comboBox_Segment.Visible = false;
			radioButton_LowerLimit.Visible = false;
			radioButton_UpperLimit.Visible = false;

			// With the File menu hidden, New, Open and Save As are reached through the buttons,
			// whose handlers add the edit and focus guards before calling the same functions.
			menuItemFile.Visible = false;

			// Every interactive control is registered with editTable through AddPeer, including
			// the OK and Cancel buttons.
			editTable.AddPeer(OK_button) ;
			editTable.AddPeer(Apply_button) ;

			editTable.AddPeer(AddSegment) ;
			editTable.AddPeer(DeleteSegment) ;
			editTable.AddPeer(comboBox_Segment) ;
			editTable.AddPeer(radioButton_UpperLimit) ;
			editTable.AddPeer(radioButton_LowerLimit) ;

			editTable.AddPeer(radioButton_Absolute) ;
			editTable.AddPeer(radioButton_Relative) ;
			editTable.AddPeer(radioButtonLinearInterpolation) ;
			editTable.AddPeer(radioButtonLogInterpolation) ;


			editTable.AddPeer(buttonDeletePoint) ;
			editTable.AddPeer(buttonUndo) ;
			editTable.AddPeer(buttonNewTable) ;
			editTable.AddPeer(buttonLoad) ;
			editTable.AddPeer(buttonSaveAs) ;
			
			editTable.AddPeer(buttonCancel) ;
			editTable.AddPeer(buttonAdd) ;

			buttonNext.Visible = false;
		}

		//called from hi, intial information setting.
		public void Initialize(String editorName, String tableName, ITableInformation metaData, Table initialTable, Table defaultTable, LoadTableDelegate loadDelegate, SaveTableDelegate saveDelegate, ApplyDelegate applyDelegate)
		{
			bool illegleFileExit = false;
			
			// A table needs a sort column: among the columns in use at least one must have Sort
			// set. For example, with two columns, Val1 unsorted and Val2 sorted the check passes;
			// with one column, Val1 alone must be sorted.
			if ( (!metaData.Val1Information.Sort) && (!metaData.Val2Information.Sort) && (!metaData.Val3Information.Sort) )
				illegleFileExit = true;
			
			
			if ((metaData.NumberColumns == 1) && (!metaData.Val1Information.Sort))
				illegleFileExit = true;
			
			if ((metaData.NumberColumns == 2) && (!metaData.Val1Information.Sort) && (!metaData.Val2Information.Sort))
				illegleFileExit = true;

			//init the title.
			this.Text = editorName;
			// For an editor name E and table name T the title becomes "E - T"; a null or empty
			// table name leaves just E.
			if ( (tableName != null) && (tableName != "") )
				this.Text = this.Text + " - " + tableName;

			m_editorName = editorName;
			m_tableName = tableName;
			m_defaultTbale = defaultTable.Segments;
			m_defaultAbsolute = defaultTable.Absolute;
			m_defaultInterpolation = defaultTable.XInterpolationType;
			
			m_loadDelegatePtr = loadDelegate;		
			if (m_loadDelegatePtr == null)
				buttonLoad.Enabled = false;	
			
			m_saveDelegatePtr =	saveDelegate;
			if (m_saveDelegatePtr == null)
				buttonSaveAs.Enabled = false;				
			
			m_applyDelegatePtr = applyDelegate;
			// Without an apply delegate, Save As, OK and Apply are all disabled, even if a save
			// delegate was given.
			if (m_applyDelegatePtr == null)
			{
				buttonSaveAs.Enabled = false;							
				OK_button.Enabled = false;
				Apply_button.Enabled = false;																
			}
			
			// Zero columns, more than one allowed segment or no sort column turns the dialog into
			// an OK-only screen; returning here means extGain is never created.
			if ( (metaData.NumberColumns == 0) || (metaData.MaxNumberSegments > 1 ) || (illegleFileExit) )
			{
				m_illegalExit = true;
				ForceExitEditorByOKButton();
										
				return;
			}

			// Columns and radio groups are set up before the model is created so the list view
			// shape matches the metadata when the first refresh fires.
			SetSegmentColumnToDisp(metaData);

			if (!metaData.SupportRelative)
			{
				radioButton_Relative.Visible = false;
				radioButton_Absolute.Visible = false;
				this.groupBoxXAxisValues.Visible = false;
			}
			
			if (!metaData.SupportInterpolation)
			{
				this.radioButtonLinearInterpolation.Visible = false;
				this.radioButtonLogInterpolation.Visible = false;
				this.groupBoxFreqInterpolation.Visible = false;
			}

			// The absolute and interpolation settings are pushed after the model exists, because
			// both helpers write into extGain before updating the radio buttons.
			CreateExtGainInstance(metaData, initialTable);

			radioButton_AbsoluteChecked(initialTable.Absolute);
			setInterpolation(initialTable.XInterpolationType);
			RefreshAddDeleteButton();
		}
		
		#region Implementation to deal with Table
		
		public Table Table
		{
			get
			{
				// Each read builds a new Table from the model's current segments via
				// tableSegments, so callers get a snapshot rather than a live view.
				return new Table(tableSegments, extGain.AbsoluteTable, extGain.Interpolation);
			}
		}
		#endregion

		#region System methos
		
		#region OnLoad
		// Called when the window appears. Implementation is typically to
		// inherit from the control and override this method
		protected override void OnLoad(System.EventArgs e)
		{	
            base.OnLoad(e);
			
			// Sizing is skipped in the designer. The minimum client area of 686 by 422 is grown by
			// both side borders horizontally and one border plus the caption height vertically;
			// for example, borders of 1 and a caption of 18 give a minimum of 688 by 441.
			if ( DesignMode == false )
			{
				int borderThickness, borderThicknessX, captionSize, extraWidth, extraHeight; 
				
				borderThickness = SystemInformation.BorderSize.Height;
				borderThicknessX = SystemInformation.BorderSize.Width;
				captionSize = SystemInformation.CaptionButtonSize.Height;
				extraWidth = 2* borderThicknessX;
				extraHeight = borderThickness + captionSize;
				MinimumSize = new System.Drawing.Size (686+extraWidth, 422+extraHeight)	;
			}
		}
		#endregion
		
		protected override void OnClosed(System.EventArgs e)
		{	
			base.OnClosed (e);			
		}

		#endregion

		#region  Event handler & function

        private void menuItemFileNew_Click(object sender, EventArgs e)
        {
            FileNew();
        }

        private void menuItemFileOpen_Click(object sender, EventArgs e)
        {
            FileOpen();
        }

        private void menuItemFileSaveAs_Click(object sender, EventArgs e)
        {
            FileSaveAs();
        }

        private void menuItemFileClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void buttonNewTable_Click(object sender, EventArgs e)
        {
			// The click is ignored while extGain still has edits to end, and a pending
			// loss-of-focus flag swallows exactly one click, the flag being cleared so the next
			// click goes through.
			if ( extGain.NumOfOkToEndEditing > 0 )
				return;

			if ( extGain.LossOfFocusOccur )
			{
				extGain.LossOfFocusOccur = false;	
				return;
			}
			
			// so that a new file click will not result in an undo all			
			FileNew();			
	
			// Clearing the deleted-points stack after loading the defaults stops a later Undo from
			// bringing back points of the table that was replaced.
			extGain.ClearDeletedPointsStack();

        }

        private void buttonLoad_Click(object sender, EventArgs e)
        {
			if ( extGain.NumOfOkToEndEditing > 0 )
				return;

			if ( extGain.LossOfFocusOccur )
			{
				extGain.LossOfFocusOccur = false;	
				return;
			}

			FileOpen();			
			
			extGain.ClearDeletedPointsStack();

		}

        private void buttonSaveAs_Click(object sender, EventArgs e)
        {
			 if ( extGain.NumOfOkToEndEditing > 0 )
				return;

			if ( extGain.LossOfFocusOccur )
			{
				extGain.LossOfFocusOccur = false;	
				return;
			}
			FileSaveAs();			

        }

        private void buttonNext_Click(object sender, EventArgs e)
        {
			// Advances the selection one row and wraps: with three rows and row 2 selected,
			// selectNext is 3, equal to the count, so row 0 is selected. With no selection, row 0
			// is selected first and then row 1 becomes the selection.
			if ( editTable.Items.Count == 0 )
				return;
			//none of item is selected
			if ( editTable.SelectedIndices.Count == 0 )
				editTable.Items[0].Selected = true;


			int selectNext = editTable.SelectedIndices[0] + 1;
			
			if ( selectNext == editTable.Items.Count )
				selectNext = 0;
			editTable.Items[selectNext].Selected = true;
        }

        private void buttonUndo_Click(object sender, EventArgs e)
        {
			if ( extGain.NumOfOkToEndEditing > 0 )
				return;

			if ( extGain.LossOfFocusOccur )
			{
				extGain.LossOfFocusOccur = false;	
				return;
			}

			extGain.Undo();
		}

		#region For TableEditor

		/// <summary>
		/// Every change in the model arrives here as a request code, and each branch updates only
		/// the part of the form that code affects; unknown codes are ignored.
		/// </summary>
		private void extGainCell_OnChangeRequest(object sender, ChangeRequestEventArgs e)
		{

			switch(e.Request)
			{
				case changeReasonTableEditor.SelectedSegmentIndexChanged:

					// An index of -1 means no segment remains, so the segment chooser and both
					// point buttons are hidden rather than recomputed.
					if (extGain.SelectedSegmentIndex == -1) //segment is deleted
					{
						comboBox_Segment.Visible = false;
						buttonAdd.Visible = false;
						buttonDeletePoint.Visible = false;
					}
					else 
					{
						RefreshAddDeleteButton();
					}

					break;

				//list is updated. 
				case changeReasonTableEditor.ValueChanged:

					RefreshListView();

					break;

				case changeReasonTableEditor.EditDoneToRefreshDisplay:

					RefreshListView();

					// A deferred Add Point from buttonAdd_Click is carried out only once the
					// pending edit has finished and the list has been redrawn, and the flag is
					// cleared afterwards so the next Add can start.
					if (extGain.WaitePreviousAddPoint )
					{
						ActualAddPointProcess();
						extGain.WaitePreviousAddPoint = false; //can add a new pointt 
					}
					break;

				case changeReasonTableEditor.SelectedLimitTypeChanged:

					RefreshRadioButtonLimitType();
					break;

				case changeReasonTableEditor.SegemntIsFullPoints:

					buttonAdd.Visible = false;
					break;

				case changeReasonTableEditor.SegmentIsFewToDeletePoint:

					buttonDeletePoint.Visible = false;	
					break;

				case  changeReasonTableEditor.PointsNumChanged:
					
					RefreshAddDeleteButton();
					RefreshListView();
					break;

				case changeReasonTableEditor.TooManyPoints:
		
					DisplayTableEditorDialog("File contains too many points. only the first " + 
						extGain.MetaDataHolder.MaxNumberPoints.ToString() + "points were loaded.", true);
					break;

#region for undo 20021228
				case changeReasonTableEditor.UndoAvailableChanged:

					buttonUndo.Enabled = extGain.UndoAvailable;
					
					break;
#endregion

				case changeReasonTableEditor.DetectedValueOutOfRange:

					// Minimum and maximum are rounded to three digits with the out-of-range
					// column's own rounding mode and prefix; each GetNumberString result is a
					// two-part string array whose parts are joined without a separator.
					FormattedDoubleNumber converter = new FormattedDoubleNumber();
					converter.NumberDigits = 3;
					converter.RoundingMode = extGain.DetectedDataOutOfRange.RoundingMode;
					converter.UnitsPrefix = extGain.DetectedDataOutOfRange.UnitsPrefix;
					
					string[] MinString = new string[2];
                    MinString = converter.GetNumberString(converter.RoundNumber(extGain.DetectedDataOutOfRange.Minimum), extGain.DetectedDataOutOfRange.Units);

					string[] MaxString = new string[2];
					MaxString = converter.GetNumberString(converter.RoundNumber(extGain.DetectedDataOutOfRange.Maximum),extGain.DetectedDataOutOfRange.Units);
                    DisplayTableEditorDialog("Table contains values outside the allowed range (" +
                        MinString[0] + MinString[1] + " to " + MaxString[0] + MaxString[1] + ").",
                        true);    
                     
                    break;

				case changeReasonTableEditor.SortKeyValIsDuplicated:

					// Both duplicate codes show the same rejection and redraw the list so the
					// rejected value no longer appears.
					DisplayTableEditorDialog("Edit/Add operation rejected. Can't have two points at the same X axis value.", true);
					
					RefreshListView(); 

					break;

				case changeReasonTableEditor.SortKeyValIsDuplicatedAfterAdjusted: 
					DisplayTableEditorDialog("Edit/Add operation rejected. Can't have two points at the same X axis value.", true);
					
					RefreshListView(); 
					break;
				default :
					break;
			}
		}

		private void timer_Tick(object sender, EventArgs e)
		{
			// Runs on each tick of a timer made by waite_tic and empties the message bar.
			errMsgBar.Text = "";
		}
		#endregion

		#region Various Functions

		//called by Event: File->New
		private void FileNew()
		{			
            // With no default table, New does nothing: CheckMinPointsToLoad with zero points
            // always reports too few, and no message is shown.
            if (m_defaultTbale == null)
            {
                CheckMinPointsToLoad(0, extGain.MinNumOfPointsEnableToDelete, false);
                return;
            }

			// Only the first default segment's point count is checked; if it is below the delete
			// minimum, New is abandoned without a message.
			if ( CheckMinPointsToLoad(m_defaultTbale[0].Points.Length , extGain.MinNumOfPointsEnableToDelete, false) )
			{
				return;
			}

			
			//no disp in case of initializing
			ISegment[] oldTable = Table.Segments;

			bool segMoved = LoadTblInfoAndSegDta(m_defaultTbale, null, true);//false in case of initializing
			if ( segMoved )
			{
				return;
			}
			
			// A positive result from SortPoint ends New before the defaults for absolute and
			// interpolation are applied, leaving those settings as they were.
			if ( extGain.SortPoint(true, false, true, 0, true) > 0 )
			{
				return;
			}
			
			if (!segMoved)
			{
				CheckDuplicateSortKey(true, oldTable);
			}

			setRelativeAbsoluteToDefault();
			setInterpolationToDefault();
			RefreshAfterLoad();
		}

		//Event: File->Open
		private void FileOpen()
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = filter;

			// Load starts in the folder FileNames reports for generated save names.
			dlg.InitialDirectory = FileNames.GeneratedSaveFilenameFolder;

			if (dlg.ShowDialog() == DialogResult.OK)
			{
				if (m_loadDelegatePtr == null)
					return;

				Table loadTable = null;
				ITableInformation loadMetaData = null;
				try
				{
					// Any exception from the load delegate is reported as a fatal Error; loadTable
					// is then still null and the method returns below.
					m_loadDelegatePtr(dlg.FileName,  extGain.MetaDataHolder, out loadTable);
				}
				catch(Exception e)
				{
					Error err = new Error(e, (int)LancerPIErrors.FatalError);
					err.Fire(null);
				}
				if ((loadTable == null) || (loadTable.Segments == null))
					return;

				// A loaded file must have a first segment with at least the delete minimum of
				// points; otherwise the load is dropped silently since dispErrMessage is false.
				if ( CheckMinPointsToLoad(loadTable.Segments[0].Points.Length , extGain.MinNumOfPointsEnableToDelete, false) )
				{
					return;
				}

				ISegment[] oldTable = Table.Segments;
				// loadMetaData is passed as null; the return value is true when a duplicate X
				// value made the previous segment come back, in which case the file's absolute and
				// interpolation settings are not applied.
				bool segMoved = LoadTblInfoAndSegDta(loadTable.Segments, loadMetaData, true); 

				if ( segMoved )
				{
					return;
				}

				// The file's absolute flag and interpolation are written to the model first, and
				// the radio buttons are then synced from the model.
				extGain.AbsoluteTable = loadTable.Absolute;
				extGain.Interpolation = loadTable.XInterpolationType;

				extGain.SortPoint(false, false, true, 0, false);

				if (!segMoved)
				{
					CheckDuplicateSortKey(true, oldTable);
				}

				radioButton_AbsoluteChecked(extGain.AbsoluteTable);
				setInterpolation(extGain.Interpolation);

				RefreshAfterLoad();
			}
		}

		//Event: File->SaveAs
		private void	FileSaveAs()
		{
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.Filter = filter;

            //2004-07-15: set save filename
			dlg.InitialDirectory = FileNames.GeneratedSaveFilenameFolder;
            // When generated names are enabled, the dialog is prefilled with a name built by
            // FileNames with the csv extension.
            if (FileNames.GeneratedSaveFilenameEnable)
                dlg.FileName = FileNames.GenerateSaveFilename(null, null, null, fileExt, true);
			
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				if (m_saveDelegatePtr == null)
					return;

				// Saving needs at least the delete minimum of points in the first segment; with a
				// minimum of 2 and one point the error is shown and nothing is written.
				if (tableSegments[0].Points.Length < extGain.MinNumOfPointsEnableToDelete)
				{
					DisplayTableEditorDialog(
						"Error: table must contain at least " + 
						extGain.MinNumOfPointsEnableToDelete.ToString() + " points",
						true);
                     
					return;
				}

				// The table is sorted before it is saved, and a positive SortPoint result cancels
				// the save.
				if (extGain.SortPoint(true, false, true, 0, true) > 0)
				{
					return;
				}

				Table 	saveTable = new Table(tableSegments,
					extGain.AbsoluteTable, extGain.Interpolation);

				try
				{
					// Save failures are reported as a fatal Error rather than passed to the
					// caller.
					m_saveDelegatePtr(dlg.FileName, extGain.MetaDataHolder, saveTable);
				
				}
				catch(Exception e)
				{
					Error err = new Error(e, (int)LancerPIErrors.FatalError);
					err.Fire(null);
				}
			}
		}
		
		#endregion

		#region Various functions
		//next include radio button for relative / absolute
		private void SetSegmentColumnToDisp(ITableInformation metaData)
		{
			// The upper/lower limit radios appear only for limit-segment tables.
			if (!metaData.LimitSegments)
			{
				
				this.radioButton_UpperLimit.Visible = false;
				this.radioButton_LowerLimit.Visible = false;
			}

			//clean up if this editor is for two column or one column
			if (metaData.NumberColumns <= 2)
			{
				// Columns are removed from the end: at most two columns drops the third header,
				// and one column also drops the second.
				editTable.Columns.Remove(columnHeader3);
			}

			if (metaData.NumberColumns == 1)
			{
				editTable.Columns.Remove(columnHeader2);
			}
		
			// Column widths are 150 for one or two columns and 100 for three, so three columns
			// take 300 in total against 300 for two.
			int width = 150;
			if ( metaData.NumberColumns > 2 )
				width = 100;

			if (metaData.NumberColumns > 0)
			{
				columnHeader1.Text = metaData.Val1Information.DisplayName;
				columnHeader1.Width = width;
			}

			if (metaData.NumberColumns > 1)
			{
				columnHeader2.Text = metaData.Val2Information.DisplayName;
				columnHeader2.Width  = width;

			}
			if (metaData.NumberColumns > 2)
			{
				columnHeader3.Text = metaData.Val3Information.DisplayName;
				columnHeader3.Width = width;
			}
		}
		//init / Load: caller : one inialition function, another event handler to load the initial file.
		private void CreateExtGainInstance(ITableInformation metaData, Table table)
		{
			// A table with no segments (an empty limit mask) starts as no table does: one segment
			// of default points.
			ISegment[] initTbl = table.Segments.Length > 0 ? table.Segments : null;

			// The model is created only once; later calls return here, so Initialize cannot
			// replace an existing model.
			if (	(extGain != null)			)
			{
				return ;
			}

			//generate instance.
			extGainCell  = new InternalTableEditorCell(metaData, table);
			// extGain and extGainCell refer to the same object; extGainCell keeps the concrete
			// type for the event subscription.
			extGain = extGainCell;
						
			extGain.InsertMode = false;
			
			// The segment buttons are hidden for one segment and for more, so segments cannot be
			// added or removed from this form.
			if(metaData.MaxNumberSegments == 1)
			{
				this.AddSegment.Visible = false;
				this.DeleteSegment.Visible = false;
			}
			else if(metaData.MaxNumberSegments >  1)
			{
				this.AddSegment.Visible = false;
				this.DeleteSegment.Visible = false;
			}
			
			// The initial segments are added before the change handler is attached, so the events
			// raised while loading them do not reach this form.
			bool hadDupDataBeforeLoading = SetInitialTable(initTbl, metaData);

            editTable.ExtGain = extGain;

			//do not waste event to filer because of initalizing.
			extGainCell.OnChangeRequest -= new InternalTableEditorCell.changeRequest(extGainCell_OnChangeRequest);
            if (extGain != null)
            {
                extGainCell.OnChangeRequest += new InternalTableEditorCell.changeRequest(extGainCell_OnChangeRequest);
            }

            // The first refresh is fired by hand because the events raised during loading were not
            // received.
            extGain.FireEvent(changeReasonTableEditor.EditDoneToRefreshDisplay);

            RefreshAfterLoad();

            // Sorting is skipped when the initial data already held a duplicate, since
            // CheckDuplicateSortKey has then put an empty segment in its place.
            if (!hadDupDataBeforeLoading)
            {
                if (extGain.SortPoint(true, false, true, 0, true) > 0)
                {
                    CheckDuplicateSortKey(false, null);
                }
            }
            RefreshAfterLoad();

            // The freshly loaded state becomes the backup that Cancel restores.
            extGain.BackupSegmentsAndTableInfo(false);
              
		}
		//caller: init / load / "File new / load". load is interupted at LoadTblInfoAndSegDta(...)
		private bool LoadTblInfoAndSegDta(ISegment[] segToDisp,ITableInformation tableInfoToDisp, bool cancelLoad)
		{
            
            // The old segments are read before cleanupSegments empties the model, so a duplicate
            // in the new data can restore them.
            ISegment[] oldSegments = Table.Segments;

			cleanupSegments();
            
 
			// A null or empty input still leaves one segment, created with empty points data.
			if ((segToDisp == null) || (segToDisp.Length == 0)) 
			{
				extGain.SegemntOpMode = SegmentOpModeType.AddingSegment;
				extGain.AddSegment(null, InitialPointsDataType.ExhibitEmptyPointsData); 
			}

			int i, numSeg;
			
            numSeg = 0;
			if (segToDisp != null)
				numSeg = segToDisp.Length;

			// The number of segments added is capped at the metadata maximum; for example, three
			// input segments with a maximum of 1 load only the first.
			if ( numSeg > extGain.MetaDataHolder.MaxNumberSegments)
				numSeg = extGain.MetaDataHolder.MaxNumberSegments;  
			
			bool segMoved = false;
			for (i = 0; i < numSeg; i++)
			{
				extGain.SegemntOpMode = SegmentOpModeType.AddingSegment;

				extGain.AddSegment(segToDisp[i],  InitialPointsDataType.AllowEmptyPointsData);  //add

                // The OR keeps the flag set once any segment triggered a restore.
                segMoved |= CheckDuplicateSortKey(cancelLoad, oldSegments);
			}
            
			RefreshAfterLoad();

			// True when a duplicate put the segments back, so callers return before applying the
			// rejected table's absolute and interpolation settings.
			return segMoved;
		}

        private string FormatNumber(double number, FormattedDoubleNumber format, string units)
        {
            // Joins the two strings from GetNumberString with a space and appends the units text
            // directly after the second.
            string[] formatted = format.GetNumberString(number);
            return formatted[0] + " " + formatted[1] + units;
        }

		#region Function used in creating ExtGain Object.
		private bool SetInitialTable(ISegment[] initTbl, ITableInformation userMetaData)
		{
			int i, numSeg;
            bool dupliateDetected = false;

			// At most one segment is set up: null input gives one empty-points segment, and longer
			// input is cut to its first segment.
			numSeg = 1;
			if (initTbl!= null)
				numSeg =  initTbl.Length;
			if ( numSeg > 1)
				numSeg = 1;

			// The loop stops as soon as a duplicate X value is found, and the result reports that
			// to CreateExtGainInstance.
			for (i = 0; (i < numSeg) && !dupliateDetected; i ++)
			{
				if ( i > 0)
				{
					AddSegmetItemInit(initTbl[i].Number);
				}
                
				extGain.SegemntOpMode = SegmentOpModeType.AddingSegment;

				if (initTbl == null)
					extGain.AddSegment(null, InitialPointsDataType.ExhibitEmptyPointsData);
                else
                {
                    extGain.AddSegment(initTbl[i], InitialPointsDataType.AllowEmptyPointsData); //add					
                }
				
				if (CheckDuplicateSortKey(false, null))
				{
					dupliateDetected = true;
				}
			}

            if (initTbl != null)
            {
                if (!dupliateDetected)
                {
					RefreshRadioButtonLimitType();
					//now, jus fix at 0, the first segment;
					comboBox_Segment.Text = comboBox_Segment.GetItemText(comboBox_Segment.Items[extGain.SelectedSegmentIndex]);
                }
            }

           
			// table too long evening case for the case of name file when it was not one point, and the point
			// somebody not listed in the table on factory side.
			if (initTbl != null)
			{
				
                //		just check first segment.
				if (!dupliateDetected)
				{	
                    if (initTbl.Length == 0)
                        return dupliateDetected;

					// A first segment longer than the maximum only triggers a notice with the
					// Cancel button hidden; the return value is the same whatever the dialog
					// result is.
					if (initTbl[0].Points.Length > userMetaData.MaxNumberPoints)
					{
						bool hideCancelButton = true;
						TableEditorOKCancelDialog errDlgForTooMany = new TableEditorOKCancelDialog(
							"File contains too many points. only the first " + 
							userMetaData.MaxNumberPoints.ToString() + "points were loaded." , hideCancelButton); 
		
						DialogResult result = errDlgForTooMany.ShowDialog();
						errDlgForTooMany.Dispose();
						if (result != DialogResult.OK)
						{
							return dupliateDetected;
						}
					}
				}
			}
			

			return dupliateDetected;
		}
		
		
		void UpdateCurrentSegment()
		{
			// Fires the three refresh events in a fixed order: limit type, then values, then
			// segment selection.
			if (extGain != null)
			{
				extGain.FireEvent(changeReasonTableEditor.SelectedLimitTypeChanged);
				extGain.FireEvent(changeReasonTableEditor.ValueChanged);
				extGain.FireEvent(changeReasonTableEditor.SelectedSegmentIndexChanged);
			}

		}
		private void RefreshRadioButtonLimitType()
		{
			WhichLimit limitType = extGain.GetLimitType( extGain.SelectedSegmentIndex);

			// Any other limit type leaves both radio buttons as they were.
			if (limitType == WhichLimit.Upper)
			{
				radioButton_UpperLimit.Checked = true;
			}
			else if (limitType == WhichLimit.Lower)
			{
				radioButton_LowerLimit.Checked = true;
			}
		}
		private void AddSegmetItemInit(int SuffixNumber)
		{
            // The parameter is overwritten, so every item name built here uses the suffix 1.
            SuffixNumber = 1;
			string itemName = "Segemnt" + SuffixNumber.ToString();
			comboBox_Segment.Items.Add(itemName);
			
		}
		private void cleanupSegments()
		{
			if( extGain.SegmentsCount > 0)
			{
				int segemnCounter = 0;

				// Deleting index 0 until the count reaches zero empties the model regardless of
				// how many segments it holds.
				while (extGain.SegmentsCount > 0)
				{
					extGain.DeleteSegment(0);
					segemnCounter ++;
				}
			}
		}
		#endregion

		#region Function: Refresh releted to Editror GUI
		//called at DisplayTableInfo and operation of add / del /change selectedSegment
		private void RefreshSegmentList()
		{
			if (extGain.SelectedSegmentIndex == -1 )
			{
				comboBox_Segment.Visible = false;
				return ;
			}

			comboBox_Segment.Visible = true;
			
			comboBox_Segment.Items.Clear();
			// Item names are numbered from 1 by position; three segments give the suffixes 1, 2
			// and 3.
			for (int i = 0; i < extGain.SegmentsCount; i++)
			{
				int suffiNumber = i + 1;
				string itemName = "Segemnt" + suffiNumber.ToString();

				comboBox_Segment.Items.Add(itemName);
			}
			
			comboBox_Segment.Text = comboBox_Segment.GetItemText(comboBox_Segment.Items[extGain.SelectedSegmentIndex]);
		}
		//called by event load.(load can not be inialization, it does not include creatEditor)
		private void RefreshAfterLoad()
		{
			// After a load the first segment is selected, and in each segment that had a selected
			// point the selection moves to the first point; segments with no selection keep -1.
			if (extGain.SelectedSegmentIndex != -1)
			{
				extGain.SelectedSegmentIndex = 0;

				for (int i = 0; i < extGain.SegmentsCount; i++)
				{
					if (extGain.GetSegment(i).LocalSelectedIndex != -1 )
						extGain.GetSegment(i).LocalSelectedIndex = 0;
				}
			}

			//-------------- GUI -------------------
			extGain.FireEvent(changeReasonTableEditor.SelectedSegmentIndexChanged);
			extGain.FireEvent(changeReasonTableEditor.ValueChanged); 
		}
		//this is function of GUI
		private void RefreshAddDeleteButton()
		{
			if (extGain.SelectedIndex == -1)
				buttonDeletePoint.Visible = false;
			else
				buttonDeletePoint.Visible = true;

			// Add is hidden once the point count reaches the maximum; with a maximum of 10 and 10
			// points it disappears.
			if (extGain.PointsCount >= extGain.MetaDataHolder.MaxNumberPoints)
				buttonAdd.Visible = false;
			else
				buttonAdd.Visible = true;
	
			// This check overrides the selection test above, so Delete is shown exactly when the
			// count exceeds the minimum: with a minimum of 2, two points hide it and three show
			// it.
			if (extGain.PointsCount <= extGain.MinNumOfPointsEnableToDelete) //2
				buttonDeletePoint.Visible = false;
			else
				buttonDeletePoint.Visible = true;
		
		}
	
		/// <summary>
		/// This function is used for manually solving  GUI conflict because the GUI is out of control.
		/// </summary>
		private void RefreshListView()
		{
			int sizeIncreasement = 1;
			//this is a trick to lead a refresh race. for listview that 
			//will appear partial erase or older picture.
            
			if (MaximizeBox)
			{
				MinimizeBox = true;
				MaximizeBox = true;
			}
			else
			{
				this.Width += sizeIncreasement;
				this.Height += sizeIncreasement;

				this.Width -= sizeIncreasement;
				this.Height -= sizeIncreasement;
			}
		}

		#endregion

		private void waite_tic(int tic)
		{
			// Each call makes a new timer that clears the message bar on every tick at the given
			// interval in milliseconds.
			System.Windows.Forms.Timer simpleTimer = new Timer();
			simpleTimer.Interval = tic;
			simpleTimer.Enabled = true;
			simpleTimer.Tick += new EventHandler(timer_Tick);    
		}
		
		private void DisplayTableEditorDialog(string msg, bool hideCancelButton)
		{
			TableEditorOKCancelDialog err = null;

			// Shows a modal message; the caller waits until it is closed, and the dialog is
			// disposed right after.
			err = new TableEditorOKCancelDialog(msg, hideCancelButton);
			
			err.ShowDialog();
			err.Dispose();						
		}

		#region Force Leave
		
		private void ForceExitEditorByOKButton()
		{			
			// Leaves only OK and the message bar visible; OK then sees m_illegalExit and closes
			// without applying.
			radioButton_LowerLimit.Visible = false;
			radioButton_UpperLimit.Visible = false;
			radioButton_Absolute.Visible = false;
			radioButton_Relative.Visible = false;
			radioButtonLinearInterpolation.Visible = false;
			radioButtonLogInterpolation.Visible = false;

			buttonAdd.Visible = false;
			comboBox_Segment.Visible = false;
			buttonDeletePoint.Visible = false;
			DeleteSegment.Visible = false;
			AddSegment.Visible = false;
			Apply_button.Visible = false;

			OK_button.Visible = true;
			buttonCancel.Visible = false;
			
			editTable.Visible = false;
			buttonNewTable.Visible = false;
			buttonLoad.Visible = false;
			buttonSaveAs.Visible = false;			
			buttonUndo.Visible = false;
			buttonNext.Visible = false;

			errMsgBar.Visible = true;
		}

		#endregion
		#endregion
		#endregion

	

		/// <summary>
		/// Scans the points of the model and stops at the first whose sort-key value is duplicated
		/// in any column; the result is true when one was found.
		/// </summary>
		private bool CheckDuplicateSortKey(bool cancelLoad, ISegment[] oldSegments)
		{
			bool ret = false;
			double val = 0; 

			for (int j = 0; (j < extGain.PointsCount) && (ret == false); j++)
			{
				ret = extGain.CheckDuplicateSortKeyValue(j, SortKeyColumnNo.AnyColumn, out val);
			}

			if (ret == true) 
			{	
				DisplayTableEditorDialog("Error: file not loaded. Table contains multiple points at the same X axis value.", true);
                // On a duplicate the model is emptied; with cancelLoad, the first old segment
                // comes back, or an empty segment if there was none, while without it an
                // empty-points segment is always added.
                if (cancelLoad)
                {
                    //recover the cleared points.
                    cleanupSegments();
                    if (oldSegments != null && oldSegments.Length > 0)
                    {
                        extGain.SegemntOpMode = SegmentOpModeType.AddingSegment;
                        extGain.AddSegment(oldSegments[0], InitialPointsDataType.AllowEmptyPointsData);  //add
                    }
                    else
                    {
                        extGain.SegemntOpMode = SegmentOpModeType.AddingSegment;
                        extGain.AddSegment(null, InitialPointsDataType.ExhibitEmptyPointsData); //add
                    }
                }
                else
                {
                    cleanupSegments();
                    extGain.SegemntOpMode = SegmentOpModeType.AddingSegment;
                    extGain.AddSegment(null, InitialPointsDataType.ExhibitEmptyPointsData); //add
                }

                RefreshAddDeleteButton();
			}
			return ret;
		}
		private void ActualAddPointProcess()
		{
			// Adding a point clears the undo stack for deletions, appends a point with all values
			// zero to the selected segment, moves the edit to the first column and enters insert
			// mode.
			extGain.ClearDeletedPointsStack();					

			extGain.AddPointState = AddPointStateMode.AddPointDone;
			extGain.AddPoint(0,0,0, true, extGain.GetSegment(extGain.SelectedSegmentIndex));
			extGain.SelectedSubitemColumn = 0;
			extGain.InsertMode = true;
		}
		private	 void notifyPointsToApplyIsLack()
		{
			DisplayTableEditorDialog(
				"Error: table must contain at least " + 
				extGain.MinNumOfPointsEnableToDelete.ToString() + "points",
				true);			
		}

		private void setRelativeAbsoluteToDefault()
		{
			radioButton_AbsoluteChecked(m_defaultAbsolute);
		}

		private void setInterpolationToDefault()
		{
			setInterpolation(m_defaultInterpolation);
		}

		private void radioButton_AbsoluteChecked(bool absolute)
		{
			extGain.AbsoluteTable = absolute;
			radioButton_Absolute.Checked = extGain.AbsoluteTable ;	
		}
		
		private void setInterpolation(XInterpolation interpolation)
		{
			extGain.Interpolation = interpolation;			
			radioButtonLinearInterpolation.Checked = (interpolation == XInterpolation.Linear ) ;	
			radioButtonLogInterpolation.Checked = (interpolation == XInterpolation.Logarithmic ) ;
		
		}
		/// <summary>
		/// Returns true when the load must be refused: zero points is always refused even with a
		/// minimum of 0, and with a minimum of 2, one point is refused while two are accepted.
		/// </summary>
		private bool CheckMinPointsToLoad(int numOfPointsToLoad, int MinNumberPoints, bool dispErrMessage)
		{		
			bool illegal = true;
			if (numOfPointsToLoad == 0 || numOfPointsToLoad < MinNumberPoints)
			{
				if (dispErrMessage)
				{	
					DisplayTableEditorDialog(
						"Error: file not loaded\nTable does not contain enough points.", 
						true);
				}
					
				return illegal;
			}
			return ! illegal;
		}


		private int tryToApply()
		{
			int ret = 0;
			
			// A positive SortPoint result aborts before the backup and is returned so OK keeps the
			// dialog open.
			if ((ret = extGain.SortPoint(true, false, true, 0, true)) > 0)
			{
				return ret;
			}

			// The backup is taken before the delegate runs, so Cancel later restores what was
			// applied.
			extGain.BackupSegmentsAndTableInfo(false);

			try
			{
				// Errors from the apply delegate are reported as a fatal Error and the method
				// still returns 0.
				m_applyDelegatePtr(new Table(tableSegments,
					extGain.AbsoluteTable, extGain.Interpolation));
			}
			catch (Exception e)
			{
				Error err = new Error(e, (int)LancerPIErrors.FatalError);
				err.Fire(null);
			}
			return ret;
		}
		#region sub component onwer ref:
		public INumericParameter ReferenceLevel
		{
			set {refLevel = value;}
		}

		#endregion

		private ISegment[] tableSegments
		{
			// Each read asks the model for its updated segments, so two reads can return different
			// arrays.
			get { 
				return extGain.UpdatedSegments();}
		}

		private void TableEditor_Load(object sender, EventArgs e)
		{
		
		}

		private void correctTable_SelectedIndexChanged(object sender, EventArgs e)
		{
		
		}

		private void buttonAdd_Click(object sender, EventArgs e)
		{
			if ( extGain == null)
			{
				return; //4 executed before load
			}

			if (extGain.WaitePreviousAddPoint)
				return; //4 user evening reasons.

			// If the current edit is not yet confirmed, the add is only flagged. It is carried out
			// later in the EditDoneToRefreshDisplay branch of extGainCell_OnChangeRequest, which then
			// clears the flag.
			if (extGain.AddPointState != AddPointStateMode.AddPointDone)
			{
				extGain.WaitePreviousAddPoint = true;
			}
			else
			{
				ActualAddPointProcess();
			}
		}

		private void buttonDeletePoint_Click(object sender, EventArgs e)
		{
			if (extGain.NumOfOkToEndEditing > 0 )
				return ;
			if (extGain.LossOfFocusOccur)
			{
				//to deal with lose cursor asynchnizing events.
				extGain.LossOfFocusOccur = false;	
				return;
			}

			if (extGain.InsertMode)
				return; //not supported mode.

			//to deal with delete after errbox cancel
			if (extGain.CancelAddPointDone)
			{
				extGain.CancelAddPointDone = false;
				return;
			}

			extGain.DeletePoint(extGain.SelectedPoint, true);
		}

        private void buttonCancel_Click(object sender, EventArgs e)
        {
			if (extGain.NumOfOkToEndEditing > 0 )
				return ;

			if (extGain.LossOfFocusOccur)
			{
				extGain.LossOfFocusOccur = false;	
				return;
			}


			extGain.ClearDeletedPointsStack();

			// The current absolute and interpolation settings are written back into the model and
			// the radios before the backed-up segments are reloaded.
			radioButton_AbsoluteChecked(extGain.AbsoluteTable);
			setInterpolation(extGain.Interpolation);

			ITableInformation backedInfo = extGain.BackupedTableInformation;
			ISegment [] backedSegments = extGain.BackupedSegments;
			// With a backup present, the columns are reset from the backed-up metadata and the
			// backed-up segments are reloaded without the restore-on-duplicate path, then the form
			// closes.
			if (backedInfo != null && backedSegments != null)
			{
				SetSegmentColumnToDisp(backedInfo);

				//sort when cancel ?
				bool sortWhenCancel = false;
				LoadTblInfoAndSegDta(backedSegments, backedInfo, sortWhenCancel );
			}

			this.Close();
        }

		private void buttonOK_Click(object sender, EventArgs e)
		{
			// OK skips the pending-edit check that the other buttons make and only consumes a
			// pending loss-of-focus flag.
			if (extGain != null && extGain.LossOfFocusOccur)
			{
				//to deal with lose cursor asynchnizing events.
				extGain.LossOfFocusOccur = false;	
				return;
			}
			

			if (!m_illegalExit)
			{
				bool tooFewPoints = false;

				// With too few points the message is shown and nothing is applied, but the form
				// still closes below; only a positive sort result keeps it open.
				if (extGain.PointsCount < extGain.MinNumOfPointsEnableToDelete)
				{
					notifyPointsToApplyIsLack();
					tooFewPoints = true;
				}
               
				if (!tooFewPoints)
				{
					extGain.ClearDeletedPointsStack();

					//sort
					//update global[current] segment

					if (tryToApply() > 0)
					{
						return;
					}
				}

			}

			m_illegalExit = false;

			this.Close();
		}

		private void buttonApply_Click(object sender, EventArgs e)
		{
			if (extGain.NumOfOkToEndEditing > 0 )
				return ;

			// Apply tests the point count before the focus flag, so a short table shows its
			// message even while that flag is pending.
			if (extGain.PointsCount < extGain.MinNumOfPointsEnableToDelete)
			{
				notifyPointsToApplyIsLack();
				return;

			}

			if (extGain.LossOfFocusOccur)
			{
				//to deal with lose cursor asynchnizing events.
				extGain.LossOfFocusOccur = false;	
				return;
			}

			tryToApply();					
		}

		private void buttonAddSegment_Click(object sender, EventArgs e)
		{
			
			if (extGain.NumOfOkToEndEditing > 0 )
				return ;
			if (extGain.InsertMode)
				return; //not alloed

			if (extGain.LossOfFocusOccur)
			{
				//to deal with lose cursor asynchnizing events.
				extGain.LossOfFocusOccur = false;	
				return;
			}

			extGain.ClearDeletedPointsStack();

			// The model chooses the new segment's index itself, starting it with empty points
			// data.
			extGain.SegemntOpMode = SegmentOpModeType.AddingSegment;

			//the index is set inside the object.
			extGain.AddSegment(null, InitialPointsDataType.ExhibitEmptyPointsData); //add
		}

		private void buttonDeleteSegment_Click(object sender, EventArgs e)
		{
			if (extGain.NumOfOkToEndEditing > 0 )
				return ;

			if (extGain.LossOfFocusOccur)
			{
				//to deal with lose cursor asynchnizing events.
				extGain.LossOfFocusOccur = false;	
				return;
			}
			extGain.ClearDeletedPointsStack();
			extGain.SegemntOpMode = SegmentOpModeType.DeletingSegment;
			extGain.DeleteSegment(extGain.SelectedSegmentIndex);
		}

		#region IHitTestAble comming together:
		private void radioButton_UpperLimit_CheckedChanged(object sender, EventArgs e)
        {
        	if (extGain.InsertMode)
				return; //not allowed

			if (extGain.NumOfOkToEndEditing > 0 )
				return ;

			if (extGain.LossOfFocusOccur)
			{
				//to deal with lose cursor asynchnizing events.
				extGain.LossOfFocusOccur = false;	
				return;
			}

			extGain.ClearDeletedPointsStack();

			// CheckedChanged fires for the button losing its check as well, so the limit type is
			// set only when this button becomes checked.
			if (radioButton_UpperLimit.Checked)
				extGain.SetLimitType(extGain.SelectedSegmentIndex, WhichLimit.Upper);
        }
		
		private void radioButton_LowerLimit_CheckedChanged(object sender, EventArgs e)
		{
			if (extGain.InsertMode)
				return; //not allowed

			if (extGain.NumOfOkToEndEditing > 0 )
				return ;

			if(extGain.LossOfFocusOccur)
			{
				//to deal with lose cursor asynchnizing events.
				extGain.LossOfFocusOccur = false;	
				return;
			}

			extGain.ClearDeletedPointsStack();

			if (radioButton_LowerLimit.Checked)
				extGain.SetLimitType(extGain.SelectedSegmentIndex, WhichLimit.Lower);
		}

		private void comboBox_Segment_SelectionChangeCommitted(object sender, EventArgs e)
		{
	
			if (extGain.NumOfOkToEndEditing > 0 )
				return ;

			if (extGain.LossOfFocusOccur)
			{
				//to deal with lose cursor asynchnizing events.
				extGain.LossOfFocusOccur = false;	
				return;
			}

			extGain.ClearDeletedPointsStack();
			
			// In insert mode the chooser is put back to the model's segment, because item names
			// follow indices and the row being inserted would otherwise not be kept.
			if (extGain.InsertMode)
			{
				//this is because name is determinded by index, if not back to 
				//orignal one, the item will not saved at event of InsertMode
				comboBox_Segment.SelectedIndex = extGain.SelectedSegmentIndex;
				//to resolve menu bug.
				comboBox_Segment.Text = comboBox_Segment.GetItemText(comboBox_Segment.Items[extGain.SelectedSegmentIndex]);
				return; //not alloed
			}

			
			extGain.SelectedSegmentIndex = comboBox_Segment.SelectedIndex;
			comboBox_Segment.Text = comboBox_Segment.SelectedText;
			
		}

		//radio checked
		private void radioButton_Absolute_CheckedChanged(object sender, EventArgs e)
		{
			if (extGain != null)
			{
				if (extGain.InsertMode)
					return; //not alloed

				if (extGain.NumOfOkToEndEditing > 0 )
					return ;

				// Here the undo stack is cleared before the loss-of-focus check, so even a
				// swallowed change empties it.
				extGain.ClearDeletedPointsStack();
				
				if ( extGain.LossOfFocusOccur )
				{
					//to deal with lose cursor asynchnizing events.
					extGain.LossOfFocusOccur = false;	
					return;
				}
			}
			// Only the Absolute button has this handler, so the Relative button is kept as its
			// opposite from here.
			extGain.AbsoluteTable = radioButton_Absolute.Checked;
			radioButton_Relative.Checked = (! radioButton_Absolute.Checked);
		}

		
		private void radioButtonLinearInterpolation_CheckedChanged(object sender, EventArgs e)
		{
			if (extGain != null)
			{
				if (extGain.InsertMode)
					return; //not alloed

				if (extGain.NumOfOkToEndEditing > 0 )
					return ;

				extGain.ClearDeletedPointsStack();

				if ( extGain.LossOfFocusOccur )
				{
					//to deal with lose cursor asynchnizing events.
					extGain.LossOfFocusOccur = false;	
					return;
				}
			}
			// Only the Linear button has a handler: checked means linear, unchecked means
			// logarithmic, and the Log button is set to the opposite.
			extGain.Interpolation = (radioButtonLinearInterpolation.Checked)?(XInterpolation.Linear):(XInterpolation.Logarithmic);
			radioButtonLogInterpolation.Checked = (! radioButtonLinearInterpolation.Checked);
			
		}


		#endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.buttonDeletePoint = new System.Windows.Forms.Button();
            this.buttonUndo = new System.Windows.Forms.Button();
            this.buttonNext = new System.Windows.Forms.Button();
            this.editTable = new Zalrotor.RF.RSA.HI.ExtGainTable();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.menu = new System.Windows.Forms.MainMenu(this.components);
            this.menuItemFile = new System.Windows.Forms.MenuItem();
            this.menuItemFileNew = new System.Windows.Forms.MenuItem();
            this.menuItemFileOpen = new System.Windows.Forms.MenuItem();
            this.menuItemFileSaveAs = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menuItemFileClose = new System.Windows.Forms.MenuItem();
            this.errMsgBar = new System.Windows.Forms.Label();
            this.buttonNewTable = new System.Windows.Forms.Button();
            this.buttonLoad = new System.Windows.Forms.Button();
            this.buttonSaveAs = new System.Windows.Forms.Button();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.OK_button = new System.Windows.Forms.Button();
            this.Apply_button = new System.Windows.Forms.Button();
            this.AddSegment = new System.Windows.Forms.Button();
            this.DeleteSegment = new System.Windows.Forms.Button();
            this.comboBox_Segment = new System.Windows.Forms.ComboBox();
            this.radioButton_UpperLimit = new System.Windows.Forms.RadioButton();
            this.radioButton_LowerLimit = new System.Windows.Forms.RadioButton();
            this.radioButton_Absolute = new System.Windows.Forms.RadioButton();
            this.radioButton_Relative = new System.Windows.Forms.RadioButton();
            this.groupBoxXAxisValues = new System.Windows.Forms.GroupBox();
            this.groupBoxFreqInterpolation = new System.Windows.Forms.GroupBox();
            this.radioButtonLogInterpolation = new System.Windows.Forms.RadioButton();
            this.radioButtonLinearInterpolation = new System.Windows.Forms.RadioButton();
            this.groupBoxXAxisValues.SuspendLayout();
            this.groupBoxFreqInterpolation.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonDeletePoint
            // 
            this.buttonDeletePoint.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonDeletePoint.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonDeletePoint.Location = new System.Drawing.Point(140, 26);
            this.buttonDeletePoint.Name = "buttonDeletePoint";
            this.buttonDeletePoint.Size = new System.Drawing.Size(75, 40);
            this.buttonDeletePoint.TabIndex = 41;
            this.buttonDeletePoint.Text = "Delete";
            this.buttonDeletePoint.Click += new System.EventHandler(this.buttonDeletePoint_Click);
            // 
            // buttonUndo
            // 
            this.buttonUndo.Enabled = false;
            this.buttonUndo.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonUndo.Location = new System.Drawing.Point(250, 26);
            this.buttonUndo.Name = "buttonUndo";
            this.buttonUndo.Size = new System.Drawing.Size(75, 40);
            this.buttonUndo.TabIndex = 42;
            this.buttonUndo.Text = "Undo";
            this.buttonUndo.Click += new System.EventHandler(this.buttonUndo_Click);
            // 
            // buttonNext
            // 
            this.buttonNext.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonNext.Location = new System.Drawing.Point(482, 375);
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Size = new System.Drawing.Size(26, 40);
            this.buttonNext.TabIndex = 11;
            this.buttonNext.TabStop = false;
            this.buttonNext.Text = "Next";
            this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
            // 
            // editTable
            // 
            this.editTable.AllowColumnReorder = true;
            this.editTable.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.editTable.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
            this.editTable.DoubleClickActivation = true;
            this.editTable.Font = new System.Drawing.Font("Tahoma", 12F);
            this.editTable.FullRowSelect = true;
            this.editTable.GridLines = true;
            this.editTable.HideSelection = false;
            this.editTable.Location = new System.Drawing.Point(362, 26);
            this.editTable.MultiSelect = false;
            this.editTable.Name = "editTable";
            this.editTable.Size = new System.Drawing.Size(308, 260);
            this.editTable.TabIndex = 43;
            this.editTable.UseCompatibleStateImageBehavior = false;
            this.editTable.View = System.Windows.Forms.View.Details;
            this.editTable.SelectedIndexChanged += new System.EventHandler(this.correctTable_SelectedIndexChanged);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Offset Freq";
            this.columnHeader1.Width = 150;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Amplitude";
            this.columnHeader2.Width = 150;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Phase";
            this.columnHeader3.Width = 100;
            // 
            // menu
            // 
            this.menu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemFile});
            // 
            // menuItemFile
            // 
            this.menuItemFile.Index = 0;
            this.menuItemFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemFileNew,
            this.menuItemFileOpen,
            this.menuItemFileSaveAs,
            this.menuItem4,
            this.menuItemFileClose});
            this.menuItemFile.Text = "&File";
            // 
            // menuItemFileNew
            // 
            this.menuItemFileNew.Index = 0;
            this.menuItemFileNew.Shortcut = System.Windows.Forms.Shortcut.CtrlN;
            this.menuItemFileNew.Text = "&New";
            this.menuItemFileNew.Click += new System.EventHandler(this.menuItemFileNew_Click);
            // 
            // menuItemFileOpen
            // 
            this.menuItemFileOpen.Index = 1;
            this.menuItemFileOpen.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
            this.menuItemFileOpen.Text = "&Open";
            this.menuItemFileOpen.Click += new System.EventHandler(this.menuItemFileOpen_Click);
            // 
            // menuItemFileSaveAs
            // 
            this.menuItemFileSaveAs.Index = 2;
            this.menuItemFileSaveAs.Text = "Save &As...";
            this.menuItemFileSaveAs.Click += new System.EventHandler(this.menuItemFileSaveAs_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 3;
            this.menuItem4.Text = "-";
            // 
            // menuItemFileClose
            // 
            this.menuItemFileClose.Index = 4;
            this.menuItemFileClose.Text = "&Close";
            this.menuItemFileClose.Click += new System.EventHandler(this.menuItemFileClose_Click);
            // 
            // errMsgBar
            // 
            this.errMsgBar.AutoSize = true;
            this.errMsgBar.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.errMsgBar.ForeColor = System.Drawing.Color.Red;
            this.errMsgBar.Location = new System.Drawing.Point(9, 0);
            this.errMsgBar.Name = "errMsgBar";
            this.errMsgBar.Size = new System.Drawing.Size(94, 14);
            this.errMsgBar.TabIndex = 39;
            this.errMsgBar.Text = "(error message)";
            // 
            // buttonNewTable
            // 
            this.buttonNewTable.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonNewTable.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonNewTable.Location = new System.Drawing.Point(30, 322);
            this.buttonNewTable.Name = "buttonNewTable";
            this.buttonNewTable.Size = new System.Drawing.Size(75, 40);
            this.buttonNewTable.TabIndex = 46;
            this.buttonNewTable.Text = "New Table";
            this.buttonNewTable.Click += new System.EventHandler(this.buttonNewTable_Click);
            // 
            // buttonLoad
            // 
            this.buttonLoad.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonLoad.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonLoad.Location = new System.Drawing.Point(143, 322);
            this.buttonLoad.Name = "buttonLoad";
            this.buttonLoad.Size = new System.Drawing.Size(75, 40);
            this.buttonLoad.TabIndex = 47;
            this.buttonLoad.Text = "Load...";
            this.buttonLoad.Click += new System.EventHandler(this.buttonLoad_Click);
            // 
            // buttonSaveAs
            // 
            this.buttonSaveAs.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonSaveAs.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonSaveAs.Location = new System.Drawing.Point(256, 322);
            this.buttonSaveAs.Name = "buttonSaveAs";
            this.buttonSaveAs.Size = new System.Drawing.Size(75, 40);
            this.buttonSaveAs.TabIndex = 48;
            this.buttonSaveAs.Text = "Save As...";
            this.buttonSaveAs.Click += new System.EventHandler(this.buttonSaveAs_Click);
            // 
            // buttonAdd
            // 
            this.buttonAdd.Location = new System.Drawing.Point(30, 26);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new System.Drawing.Size(75, 40);
            this.buttonAdd.TabIndex = 40;
            this.buttonAdd.Text = "Add Point";
            this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.Location = new System.Drawing.Point(595, 322);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 40);
            this.buttonCancel.TabIndex = 51;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // OK_button
            // 
            this.OK_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.OK_button.Location = new System.Drawing.Point(482, 322);
            this.OK_button.Name = "OK_button";
            this.OK_button.Size = new System.Drawing.Size(75, 40);
            this.OK_button.TabIndex = 50;
            this.OK_button.Text = "OK";
            this.OK_button.UseVisualStyleBackColor = true;
            this.OK_button.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // Apply_button
            // 
            this.Apply_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.Apply_button.Location = new System.Drawing.Point(369, 322);
            this.Apply_button.Name = "Apply_button";
            this.Apply_button.Size = new System.Drawing.Size(75, 40);
            this.Apply_button.TabIndex = 49;
            this.Apply_button.Text = "Apply";
            this.Apply_button.UseVisualStyleBackColor = true;
            this.Apply_button.Click += new System.EventHandler(this.buttonApply_Click);
            // 
            // AddSegment
            // 
            this.AddSegment.Location = new System.Drawing.Point(269, 376);
            this.AddSegment.Name = "AddSegment";
            this.AddSegment.Size = new System.Drawing.Size(91, 41);
            this.AddSegment.TabIndex = 49;
            this.AddSegment.TabStop = false;
            this.AddSegment.Text = "Add segment";
            this.AddSegment.UseVisualStyleBackColor = true;
            this.AddSegment.Click += new System.EventHandler(this.buttonAddSegment_Click);
            // 
            // DeleteSegment
            // 
            this.DeleteSegment.Location = new System.Drawing.Point(385, 377);
            this.DeleteSegment.Name = "DeleteSegment";
            this.DeleteSegment.Size = new System.Drawing.Size(91, 42);
            this.DeleteSegment.TabIndex = 50;
            this.DeleteSegment.TabStop = false;
            this.DeleteSegment.Text = "Delete segment";
            this.DeleteSegment.UseVisualStyleBackColor = true;
            this.DeleteSegment.Click += new System.EventHandler(this.buttonDeleteSegment_Click);
            // 
            // comboBox_Segment
            // 
            this.comboBox_Segment.FormattingEnabled = true;
            this.comboBox_Segment.Items.AddRange(new object[] {
            "Segment1"});
            this.comboBox_Segment.Location = new System.Drawing.Point(118, 381);
            this.comboBox_Segment.Name = "comboBox_Segment";
            this.comboBox_Segment.Size = new System.Drawing.Size(121, 22);
            this.comboBox_Segment.TabIndex = 51;
            this.comboBox_Segment.TabStop = false;
            this.comboBox_Segment.Text = " ---";
            this.comboBox_Segment.SelectionChangeCommitted += new System.EventHandler(this.comboBox_Segment_SelectionChangeCommitted);
            // 
            // radioButton_UpperLimit
            // 
            this.radioButton_UpperLimit.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Left));
            this.radioButton_UpperLimit.AutoSize = true;
            this.radioButton_UpperLimit.Location = new System.Drawing.Point(611, 382);
            this.radioButton_UpperLimit.Name = "radioButton_UpperLimit";
            this.radioButton_UpperLimit.Size = new System.Drawing.Size(83, 18);
            this.radioButton_UpperLimit.TabIndex = 55;
            this.radioButton_UpperLimit.Text = "Upper limit";
            this.radioButton_UpperLimit.UseVisualStyleBackColor = true;
            this.radioButton_UpperLimit.CheckedChanged += new System.EventHandler(this.radioButton_UpperLimit_CheckedChanged);
            // 
            // radioButton_LowerLimit
            // 
            this.radioButton_LowerLimit.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Left));
            this.radioButton_LowerLimit.AutoSize = true;
            this.radioButton_LowerLimit.Location = new System.Drawing.Point(521, 380);
            this.radioButton_LowerLimit.Name = "radioButton_LowerLimit";
            this.radioButton_LowerLimit.Size = new System.Drawing.Size(84, 18);
            this.radioButton_LowerLimit.TabIndex = 56;
            this.radioButton_LowerLimit.Text = "Lower limit";
            this.radioButton_LowerLimit.UseVisualStyleBackColor = true;
            this.radioButton_LowerLimit.CheckedChanged += new System.EventHandler(this.radioButton_LowerLimit_CheckedChanged);
            // 
            // radioButton_Absolute
            // 
            this.radioButton_Absolute.AutoSize = true;
            this.radioButton_Absolute.Checked = true;
            this.radioButton_Absolute.Location = new System.Drawing.Point(31, 38);
            this.radioButton_Absolute.Name = "radioButton_Absolute";
            this.radioButton_Absolute.Size = new System.Drawing.Size(73, 18);
            this.radioButton_Absolute.TabIndex = 44;
            this.radioButton_Absolute.TabStop = true;
            this.radioButton_Absolute.Text = "Absolute";
            this.radioButton_Absolute.UseVisualStyleBackColor = true;
            this.radioButton_Absolute.CheckedChanged += new System.EventHandler(this.radioButton_Absolute_CheckedChanged);
            // 
            // radioButton_Relative
            // 
            this.radioButton_Relative.AutoSize = true;
            this.radioButton_Relative.Location = new System.Drawing.Point(31, 75);
            this.radioButton_Relative.Name = "radioButton_Relative";
            this.radioButton_Relative.Size = new System.Drawing.Size(67, 18);
            this.radioButton_Relative.TabIndex = 45;
            this.radioButton_Relative.TabStop = true;
            this.radioButton_Relative.Text = "Relative";
            this.radioButton_Relative.UseVisualStyleBackColor = true;
            // 
            // groupBoxXAxisValues
            // 
            this.groupBoxXAxisValues.Controls.Add(this.radioButton_Absolute);
            this.groupBoxXAxisValues.Controls.Add(this.radioButton_Relative);
            this.groupBoxXAxisValues.Location = new System.Drawing.Point(205, 113);
            this.groupBoxXAxisValues.Name = "groupBoxXAxisValues";
            this.groupBoxXAxisValues.Size = new System.Drawing.Size(120, 115);
            this.groupBoxXAxisValues.TabIndex = 60;
            this.groupBoxXAxisValues.TabStop = false;
            this.groupBoxXAxisValues.Text = "X axis values";
            // 
            // groupBoxFreqInterpolation
            // 
            this.groupBoxFreqInterpolation.Controls.Add(this.radioButtonLogInterpolation);
            this.groupBoxFreqInterpolation.Controls.Add(this.radioButtonLinearInterpolation);
            this.groupBoxFreqInterpolation.Location = new System.Drawing.Point(30, 113);
            this.groupBoxFreqInterpolation.Name = "groupBoxFreqInterpolation";
            this.groupBoxFreqInterpolation.Size = new System.Drawing.Size(153, 115);
            this.groupBoxFreqInterpolation.TabIndex = 61;
            this.groupBoxFreqInterpolation.TabStop = false;
            this.groupBoxFreqInterpolation.Text = "Frequency Interpolation";
            // 
            // radioButtonLogInterpolation
            // 
            this.radioButtonLogInterpolation.Location = new System.Drawing.Point(26, 67);
            this.radioButtonLogInterpolation.Name = "radioButtonLogInterpolation";
            this.radioButtonLogInterpolation.Size = new System.Drawing.Size(121, 34);
            this.radioButtonLogInterpolation.TabIndex = 1;
            this.radioButtonLogInterpolation.TabStop = true;
            this.radioButtonLogInterpolation.Text = "Log (affects only Trace Correction)";
            this.radioButtonLogInterpolation.UseVisualStyleBackColor = true;
            // 
            // radioButtonLinearInterpolation
            // 
            this.radioButtonLinearInterpolation.AutoSize = true;
            this.radioButtonLinearInterpolation.Location = new System.Drawing.Point(26, 38);
            this.radioButtonLinearInterpolation.Name = "radioButtonLinearInterpolation";
            this.radioButtonLinearInterpolation.Size = new System.Drawing.Size(57, 18);
            this.radioButtonLinearInterpolation.TabIndex = 0;
            this.radioButtonLinearInterpolation.TabStop = true;
            this.radioButtonLinearInterpolation.Text = "Linear";
            this.radioButtonLinearInterpolation.UseVisualStyleBackColor = true;
            this.radioButtonLinearInterpolation.CheckedChanged += new System.EventHandler(this.radioButtonLinearInterpolation_CheckedChanged);
            // 
            // TableEditor
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.ClientSize = new System.Drawing.Size(696, 393);
            this.Controls.Add(this.groupBoxFreqInterpolation);
            this.Controls.Add(this.groupBoxXAxisValues);
            this.Controls.Add(this.errMsgBar);
            this.Controls.Add(this.radioButton_LowerLimit);
            this.Controls.Add(this.buttonNext);
            this.Controls.Add(this.buttonUndo);
            this.Controls.Add(this.buttonNewTable);
            this.Controls.Add(this.radioButton_UpperLimit);
            this.Controls.Add(this.buttonLoad);
            this.Controls.Add(this.buttonAdd);
            this.Controls.Add(this.buttonSaveAs);
            this.Controls.Add(this.comboBox_Segment);
            this.Controls.Add(this.buttonDeletePoint);
            this.Controls.Add(this.DeleteSegment);
            this.Controls.Add(this.AddSegment);
            this.Controls.Add(this.Apply_button);
            this.Controls.Add(this.OK_button);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.editTable);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Menu = this.menu;
            this.Name = "TableEditor";
            this.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.Text = "Table Editor";
            this.Load += new System.EventHandler(this.TableEditor_Load);
            this.groupBoxXAxisValues.ResumeLayout(false);
            this.groupBoxXAxisValues.PerformLayout();
            this.groupBoxFreqInterpolation.ResumeLayout(false);
            this.groupBoxFreqInterpolation.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

	}
}
