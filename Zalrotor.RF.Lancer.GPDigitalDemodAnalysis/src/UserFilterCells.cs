/*
 * Keeps user-defined demod filters as database cells: eight UserFilterCell children, three
 * numbered filters plus an "Other" filter for each of the measurement and reference paths. When a
 * filter's fileName changes, UserFilterCell.Update reads the text file into a rate and an I/Q tap
 * table, or clears them when the name is empty. On a load failure it only stores error text, which
 * ShowErrorDialogIfError later raises. UserFiltersCell.Update sets each "Other" filter's label
 * from its file name. It also puts only the filter currently chosen by the GPDD MeasurementFilter
 * or ReferenceFilter into the saved setup. Both constructors call CreateChildren themselves, and
 * CreateDependencies names the cells whose changes Update checks through CellChangeReasonIncludes.
 */
namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    #region Using directives

    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.Globalization;
    using Zalrotor.RF.RSA.Shared;
    using Zalrotor.RF.RSA.Server;

    #endregion

    /// <summary>
    /// Composite cell that holds User Filters.
    /// </summary>
    public class UserFiltersCell : CompositeCell, IUserFilters
    {
        #region Data

        // Components
        private GPDigitalDemodParameterCells m_gpddParams;
        /// <summary>
        /// The numbered filters start with fixed labels; the two "Other" filters start with an
        /// empty label that Update fills in from the chosen file's name.
        /// </summary>
        private UserFilterCell m_userMeasFilter1;
        private UserFilterCell m_userMeasFilter2;
        private UserFilterCell m_userMeasFilter3;
        private UserFilterCell m_userMeasFilterOther;
        private UserFilterCell m_userRefFilter1;
        private UserFilterCell m_userRefFilter2;
        private UserFilterCell m_userRefFilter3;
        private UserFilterCell m_userRefFilterOther;

        #endregion Data

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the UserFiltersCell class. 
        /// This is the constructor used to create a cell which will hold a value.
        /// </summary>
        /// <param name="db">The instrument state database that the this belongs to.</param>
        /// <param name="name">The name of this cell.</param>
        /// <param name="gpddParams">GPDD parameters.</param>
        public UserFiltersCell(InstrumentStateDatabase db, string name, GPDigitalDemodParameterCells gpddParams)
            : base(db, name)
        {
            // Stored before anything else because CreateDependencies and Update read the GPDD
            // MeasurementFilter and ReferenceFilter cells through it.
            m_gpddParams = gpddParams;

            CreateChildren();
        }

        #endregion Constructors

        /// <summary>
        /// Creates the child objects of this cell.
        /// </summary>
        public override void CreateChildren()
        {
            // The base runs first, then each filter is created and added as a child. The arguments
            // are the cell name, a long name used in the file cell's display text, and the
            // starting label.
            base.CreateChildren();

            m_userMeasFilter1 = new UserFilterCell(
                ISDB, 
                "userMeasFilter1", 
                "User Meas Filter 1",
                "Meas Filter 1");
            AddChild(m_userMeasFilter1);

            m_userMeasFilter2 = new UserFilterCell(
                ISDB, 
                "userMeasFilter2", 
                "User Meas Filter 2", 
                "Meas Filter 2");
            AddChild(m_userMeasFilter2);

            m_userMeasFilter3 = new UserFilterCell(
                ISDB, 
                "userMeasFilter3", 
                "User Meas Filter 3",
                "Meas Filter 3");
            AddChild(m_userMeasFilter3);

            // The initial label is empty on purpose; it only gets a value when a file name is set.
            m_userMeasFilterOther = new UserFilterCell(
                ISDB, 
                "userMeasFilterOther", 
                "User Meas Filter Other", 
                "");
            AddChild(m_userMeasFilterOther);

            m_userRefFilter1 = new UserFilterCell(
                ISDB, 
                "userRefFilter1", 
                "User Ref Filter 1",
                "Ref Filter 1");
            AddChild(m_userRefFilter1);

            m_userRefFilter2 = new UserFilterCell(
                ISDB, 
                "userRefFilter2", 
                "User Ref Filter 2",
                "Ref Filter 2");
            AddChild(m_userRefFilter2);

            m_userRefFilter3 = new UserFilterCell(
                ISDB, 
                "userRefFilter3", 
                "User Ref Filter 3", 
                "Ref Filter 3");
            AddChild(m_userRefFilter3);

            m_userRefFilterOther = new UserFilterCell(
                ISDB, 
                "userRefFilterOther",
                "User Ref Filter Other",
                "");
            AddChild(m_userRefFilterOther);
        }

        /// <summary>
        /// Create the dependencies between cells.
        /// </summary>
        public override void CreateDependencies()
        {
            base.CreateDependencies();

            // These four cells are the ones Update inspects: the two "Other" file names drive the
            // labels, and the two GPDD filter selections drive save membership.
            MakeDependentOn(m_userMeasFilterOther.FileName);
            MakeDependentOn(m_userRefFilterOther.FileName);
            MakeDependentOn(m_gpddParams.MeasurementFilter);
            MakeDependentOn(m_gpddParams.ReferenceFilter);
        }

        /// <summary>
        /// Peforms the updating for this cell.
        /// </summary>
        public override void Update()
        {
            #region Other User Filters

            // Set label for Other user meas filter
            if (ISDB.CellChangeReasonIncludes(
                m_userMeasFilterOther.FileName, ChangeReason.ValueChanged))
            {
                // The label is the bare file name. For example, a path ending in "rrc.txt" gives
                // the label "rrc", and an empty file name gives an empty label.
                string filterLabel = Path.GetFileNameWithoutExtension(m_userMeasFilterOther.FileName.Value);
                m_userMeasFilterOther.Label.Value = filterLabel;
            }

            // Set label for Other user ref filter
            if (ISDB.CellChangeReasonIncludes(
                m_userRefFilterOther.FileName, ChangeReason.ValueChanged))
            {
                string filterLabel = Path.GetFileNameWithoutExtension(m_userRefFilterOther.FileName.Value);
                m_userRefFilterOther.Label.Value = filterLabel;
            }

            #endregion Other User Filters

            #region Meas Filter

            // All four measurement filters lose the SavedSetup bit first, then only the selected
            // one gets it back, so at most one is saved. For example, switching from User1 to
            // User3 clears filter 1 and marks filter 3.
            if (ISDB.CellChangeReasonIncludes(
                m_gpddParams.MeasurementFilter, ChangeReason.ValueChanged))
            {
                // turn off all meas saves
                m_userMeasFilter1.SaveSubsetMembership &= ~SaveSubset.SavedSetup;
                m_userMeasFilter2.SaveSubsetMembership &= ~SaveSubset.SavedSetup;
                m_userMeasFilter3.SaveSubsetMembership &= ~SaveSubset.SavedSetup;
                m_userMeasFilterOther.SaveSubsetMembership &= ~SaveSubset.SavedSetup;

                // Any filter type other than the four user types matches no case, so every
                // measurement user filter stays out of the saved setup.
                switch (m_gpddParams.MeasurementFilter.Value)
                {
                    case GPFilterType.User1:
                        m_userMeasFilter1.SaveSubsetMembership |= SaveSubset.SavedSetup;
                        break;
                    case GPFilterType.User2:
                        m_userMeasFilter2.SaveSubsetMembership |= SaveSubset.SavedSetup;
                        break;
                    case GPFilterType.User3:
                        m_userMeasFilter3.SaveSubsetMembership |= SaveSubset.SavedSetup;
                        break;
                    case GPFilterType.UserOther:
                        m_userMeasFilterOther.SaveSubsetMembership |= SaveSubset.SavedSetup;
                        break;
                }
            }
            
            #endregion Meas Filter

            #region Ref Filter

            // Works the same way for the reference path, using the ReferenceFilter selection and
            // the four reference filter cells.
            if (ISDB.CellChangeReasonIncludes(
                m_gpddParams.ReferenceFilter, ChangeReason.ValueChanged))
            {
                // turn off all ref saves
                m_userRefFilter1.SaveSubsetMembership &= ~SaveSubset.SavedSetup;
                m_userRefFilter2.SaveSubsetMembership &= ~SaveSubset.SavedSetup;
                m_userRefFilter3.SaveSubsetMembership &= ~SaveSubset.SavedSetup;
                m_userRefFilterOther.SaveSubsetMembership &= ~SaveSubset.SavedSetup;

                switch (m_gpddParams.ReferenceFilter.Value)
                {
                    case GPFilterType.User1:
                        m_userRefFilter1.SaveSubsetMembership |= SaveSubset.SavedSetup;
                        break;
                    case GPFilterType.User2:
                        m_userRefFilter2.SaveSubsetMembership |= SaveSubset.SavedSetup;
                        break;
                    case GPFilterType.User3:
                        m_userRefFilter3.SaveSubsetMembership |= SaveSubset.SavedSetup;
                        break;
                    case GPFilterType.UserOther:
                        m_userRefFilterOther.SaveSubsetMembership |= SaveSubset.SavedSetup;
                        break;
                }
            }
            
            #endregion Ref Filter

            // The base update runs after the labels and save flags are set.
            base.Update();
        }

        #region UserFilter accessors

        /// <summary>
        /// These explicit implementations return the same child cells as interfaces; the public
        /// properties below return the concrete UserFilterCell type for server-side code.
        /// </summary>
        IUserFilter IUserFilters.UserMeasFilter1
        {
            get { return m_userMeasFilter1; }
        }

        IUserFilter IUserFilters.UserMeasFilter2
        {
            get { return m_userMeasFilter2; }
        }

        IUserFilter IUserFilters.UserMeasFilter3
        {
            get { return m_userMeasFilter3; }
        }

        IUserFilter IUserFilters.UserMeasFilterOther
        {
            get { return m_userMeasFilterOther; }
        }

        IUserFilter IUserFilters.UserRefFilter1
        {
            get { return m_userRefFilter1; }
        }

        IUserFilter IUserFilters.UserRefFilter2
        {
            get { return m_userRefFilter2; }
        }

        IUserFilter IUserFilters.UserRefFilter3
        {
            get { return m_userRefFilter3; }
        }

        IUserFilter IUserFilters.UserRefFilterOther
        {
            get { return m_userRefFilterOther; }
        }

        #endregion UserFilter accessors

        public UserFilterCell UserMeasFilter1
        {
            get { return m_userMeasFilter1; }
        }

        public UserFilterCell UserMeasFilter2
        {
            get { return m_userMeasFilter2; }
        }

        public UserFilterCell UserMeasFilter3
        {
            get { return m_userMeasFilter3; }
        }

        public UserFilterCell UserMeasFilterOther
        {
            get { return m_userMeasFilterOther; }
        }

        public UserFilterCell UserRefFilter1
        {
            get { return m_userRefFilter1; }
        }

        public UserFilterCell UserRefFilter2
        {
            get { return m_userRefFilter2; }
        }

        public UserFilterCell UserRefFilter3
        {
            get { return m_userRefFilter3; }
        }

        public UserFilterCell UserRefFilterOther
        {
            get { return m_userRefFilterOther; }
        }
    }

    /// <summary>
    /// Composite cell that holds a UserFilter.
    /// </summary>
    public class UserFilterCell : CompositeCell, IUserFilter
    {
        #region Constants

        /// <summary>
        /// A line counter of zero means nothing has been read yet. Error code 115 is the code given
        /// to the fired Error. Files are accepted only with 1 to 1024 taps, both limits included.
        /// </summary>
        const int NoLoadTargetLineNumber = 0;
        const decimal NoRateValue = 0m;
        const int LoadUserFilterErrorCode = 115;
        static int MinNumberOfTaps = 1;
        static int MaxNumberOfTaps = 1024;

        #endregion Constants

        #region Data

        // Initialization data
        private string m_longName;
        private string m_initialLabel;

        // Components
        private StringCell m_label;
        private StringCell m_fileName;
        private NumericCell m_rate;
        private UserFilterIQArrayCell m_iqTable;
        private StringCell m_errorMessage;

        /// <summary>
        /// Counts every line Load reads, including skipped blank and '#' lines; it is reset at the
        /// start of each load and is written only here.
        /// </summary>
        private int m_loadLineNumber;

        #endregion Data

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the UserFilterCell class.
        /// </summary>
        /// <param name="db">Database to use.</param>
        /// <param name="name">Name to use.</param>
        /// <param name="longName">Description of filter.</param>
        /// <param name="initialLabel">Initial value for label.</param>
        public UserFilterCell(
            InstrumentStateDatabase db, 
            string name, 
            string longName,
            string initialLabel)
            : base(db, name)
        {
            // Both values must be stored before CreateChildren, which uses them for the label's
            // value and the file cell's display text.
            m_longName = longName;
            m_initialLabel = initialLabel;

            CreateChildren();
        }

        #endregion Constructors

        /// <summary>
        /// Create the child members of this cell.
        /// </summary>
        public override void CreateChildren()
        {
            base.CreateChildren();

            m_label = 
                new StringCell(ISDB, "label", m_initialLabel, m_initialLabel);
            m_label.Defaultable = false;
            AddChild(m_label);

            // Only fileName is marked for the saved setup. Rate, IQ table and error message are
            // marked not savable; they are rebuilt by Update when fileName changes rather than
            // stored.
            m_fileName =
                new StringCell(ISDB, "fileName", string.Empty, string.Empty);
            m_fileName.Defaultable = false;
            m_fileName.SetDisplayAttributes(m_longName + " File");
            m_fileName.SaveSubsetMembership |= SaveSubset.SavedSetup;
            AddChild(m_fileName);

            // A rate of 0 means no filter is loaded; a successful load always stores a rate above
            // 0.
            m_rate = new NumericCell(ISDB, "rate", NoRateValue, NoRateValue);
            m_rate.Defaultable = false;
            m_rate.Savable = false;
            AddChild(m_rate);

            // The table starts empty and defaults to empty, matching the zero rate.
            m_iqTable = 
                new UserFilterIQArrayCell(
                    ISDB, 
                    "iqTable",
                    new RSAArray<UserFilterIQ>(new UserFilterIQ[0]),
                    new RSAArray<UserFilterIQ>(new UserFilterIQ[0]));
            m_iqTable.Defaultable = false;
            m_iqTable.Savable = false;
            AddChild(m_iqTable);

            m_errorMessage =
                new StringCell(ISDB, "errorMessage", string.Empty, string.Empty);
            m_errorMessage.Defaultable = false;
            m_errorMessage.Savable = false;
            AddChild(m_errorMessage);
        }

        /// <summary>
        /// Create the dependencies between cells.
        /// </summary>
        public override void CreateDependencies()
        {
            base.CreateDependencies();

            MakeDependentOn(m_fileName);
        }

        /// <summary>
        /// Peforms the updating for this cell.
        /// </summary>
        public override void Update()
        {
            // Work is done only when the file name value itself changed; other changes pass
            // straight to the base update.
            if (ISDB.CellChangeReasonIncludes(m_fileName, ChangeReason.ValueChanged))
            {
                // An empty name unloads the filter: rate back to its default of 0, an empty tap
                // table, and no error.
                if (m_fileName.Value == string.Empty) 
                {
                    m_rate.Value = m_rate.DefaultValue;
                    m_iqTable.SetValFromIQLists(
                        new List<double>(), new List<double>());
                    m_errorMessage.Value = string.Empty;
                }
                else
                {
                    // On any failure Load only sets the error message, so the rate and table keep
                    // whatever the previous successful load left.
                    Load(m_fileName.Value);
                }
            }

            base.Update();
        }

        #region UserFilter accessors

        IStringParameter IUserFilter.Label
        {
            get { return m_label; }
        }

        IStringParameter IUserFilter.FileName
        {
            get { return m_fileName; }
        }

        INumericParameter IUserFilter.Rate
        {
            get { return m_rate; }
        }

        IUserFilterIQArrayParameter IUserFilter.IQTable
        {
            get { return m_iqTable; }
        }

        IStringParameter IUserFilter.ErrorMessage
        {
            get { return m_errorMessage; }
        }

        /// <summary>
        /// Update never calls this; a caller must invoke it after setting fileName to show a load
        /// error. It fires an Error with code 115 and the stored text.
        /// </summary>
        public void ShowErrorDialogIfError()
        {
            // Empty text means the last load worked or the filter was cleared.
            string errorMessage = m_errorMessage.Value;
            if (errorMessage != string.Empty)
            {
                Error error = new Error(
                    new InvalidOperationException(), LoadUserFilterErrorCode, errorMessage);
                error.Fire(null);
            }
        }

        public StringCell Label
        {
            get { return m_label; }
        }

        public StringCell FileName
        {
            get { return m_fileName; }
        }

        public NumericCell Rate
        {
            get { return m_rate; }
        }

        public UserFilterIQArrayCell IQTable
        {
            get { return m_iqTable; }
        }

        public StringCell ErrorMessage
        {
            get { return m_errorMessage; }
        }

        #endregion UserFilter accessors

        #region Private data

        // line must be of the form: I,Q, or: I
        private void Load(string fileName)
        {
            // Resets the counter so each load counts lines from the start of the file.
            m_loadLineNumber = NoLoadTargetLineNumber;

            System.IO.TextReader inputStream;
            try
            {
                // Every exception from opening the file is reported with the same "not found"
                // text, and rate and table stay unchanged.
                inputStream = new System.IO.StreamReader(fileName);
            }
            catch
            {
                string errorMessage = string.Format("user filter file {0} not found", fileName);
                m_errorMessage.Value = errorMessage;
                return;
            }

            // The using block closes the reader on every exit, including the early returns and the
            // catch path.
            using (inputStream)
            {
                try
                {
                    // get rate, remember number of taps
                    string[] line = GetLine(inputStream);
                    // The first data line holds the rate; only its first comma field is read. A
                    // file with no data lines makes GetLine return null, and the resulting
                    // exception ends in the format error message below.
                    double rate = Convert.ToDouble(line[0].Trim(), CultureInfo.InvariantCulture);

                    List<double> iList = new List<double>();
                    List<double> qList = new List<double>();
                    // Each remaining data line is one tap; the loop ends when GetLine returns null
                    // at end of file.
                    while (true)
                    {
                        line = GetLine(inputStream);
                        if (line == null)
                        {
                            break;
                        }
                        double i, q;
                        // A line with no comma is a real-only tap. For example, "0.5" gives I=0.5
                        // and Q=0.
                        if (line.Length == 1)
                        {
                            i = Convert.ToDouble(line[0].Trim(), CultureInfo.InvariantCulture);
                            q = 0.0;
                        }
                        else
                        {
                            // With a comma, only the first two fields are used and any more are
                            // ignored. For example, "0.1,-0.2" gives (0.1,-0.2), ",0.3" gives
                            // (0,0.3) and "0.4," gives (0.4,0); a bare "," throws and ends in the
                            // format error.
                            string iString = line[0].Trim();
                            string qString = line[1].Trim();

                            if (iString == string.Empty)
                            {
                                i = 0.0;
                                q = Convert.ToDouble(qString, CultureInfo.InvariantCulture);
                            }
                            else if (qString == string.Empty)
                            {
                                i = Convert.ToDouble(iString, CultureInfo.InvariantCulture);
                                q = 0.0;
                            }
                            else
                            {
                                i = Convert.ToDouble(iString, CultureInfo.InvariantCulture);
                                q = Convert.ToDouble(qString, CultureInfo.InvariantCulture);
                            }
                        }
                        iList.Add(i);
                        qList.Add(q);
                    }

                    // sanity check of user data
                    if (rate <= 0.0 ||
                        iList.Count < MinNumberOfTaps ||
                        MaxNumberOfTaps < iList.Count)
                    {
                        // Rejects a rate of zero or less and a tap count outside 1 to 1024. For
                        // example, a file with 1025 tap lines is refused, and the previous filter
                        // stays loaded.
                        string errorMessage = string.Format("problem with user filter file {0}", fileName);
                        m_errorMessage.Value = errorMessage;
                        return;
                    }

                    // Rate and table are only replaced after the whole file parsed and passed the
                    // checks, and the error is cleared at the same moment.
                    m_rate.Value = rate;
                    m_iqTable.SetValFromIQLists(iList, qList);
                    m_errorMessage.Value = string.Empty;
                }
                catch
                {
                    // Catches any parse failure, such as a bad number, a missing rate line or a
                    // blank-field line, and keeps the previous rate and table.
                    string errorMessage = string.Format("user filter file {0}\r\n" +
                        "cannot be read. Please check format.", fileName);
                    m_errorMessage.Value = errorMessage;
                    return;
                }
            }
        }

        /// <summary>
        /// Skips empty lines and any line containing '#' anywhere, so "0.1,0.2 # tap" is dropped
        /// entirely. A line of only spaces is not skipped; its empty field then fails to convert in
        /// Load.
        /// </summary>
        private string[] GetLine(TextReader reader)
        {
            const char comma = (char)0x2C;

            string line;
            do
            {
                line = reader.ReadLine();
                if (line == null)
                {
                    return null;
                }
                ++m_loadLineNumber;

            } while (line == string.Empty || line.IndexOf("#") >= 0);

            // Plain comma split with no quoting or escaping; trimming of each field is left to the
            // caller.
            return line.Split(comma);
        }

        #endregion Private data
    }
}
