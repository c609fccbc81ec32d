using System;

using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.GPDigitalDemodAnalysis;
using System.Resources;


namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// Holds the user symbol map settings for the digital demodulation analysis, with one child
    /// parameter cell per modulation type, indexed by the enum value of GPModulationType.
    /// </summary>
    public class UserSymbolMapParametersCells : CompositeCell, IUserSymbolMapParameters
    {
        public UserSymbolMapParametersCells(InstrumentStateDatabase ISDB, string name, IAnalysis analysis)
            : base(ISDB, name)
        {
            m_analysis = analysis;
            SaveFileExtension = "txt";
            // These arrays start empty; their Count is grown one element at a time as values are
            // parsed, so no fixed size is assumed here.
            UserInputSymbolMap = new IntArray(0);
            m_userSymVal = new IntArray(0);
            m_symValhexBackup = new IntArray(0);

            // Children are created last so that m_analysis is already set when each per-type cell
            // is built.
            CreateChildren();
        }

        /// <summary>
        /// Standard for ISDBCompositeItems to create any child cells during construction. 
        /// </summary>
        /// <remarks>NOTE: This independent method allows someone to override
        /// child creation without having to reimplement the entire constructor.
        /// </remarks>
        public override void CreateChildren()
        {
            base.CreateChildren();
            #region UserInputSymbomMap
            m_userInputSymbolMapUse = new BooleanCell(ISDB, "userInputSymbolMapUse", false, false);
            m_userInputSymbolMapUse.SetDisplayAttributes("User Input Symbol Map Use");
            // Need to save the value of User Input Symbol Map Use to get Trace output to match the automation process requirements 
            m_userInputSymbolMapUse.SaveSubsetMembership = m_userInputSymbolMapUse.SaveSubsetMembership | SaveSubset.AllPersistent;
            this.AddChild(m_userInputSymbolMapUse);
            m_userInputSymbolMapFilename = new StringCell(ISDB, "userInputSymbolMapFileName", string.Empty, string.Empty);
            m_userInputSymbolMapFilename.SetDisplayAttributes("User Input Symbol Map FileName");
            // Need to save the value of User Input Symbol Map to get Trace output to match the automation process requirements 
            m_userInputSymbolMapFilename.SaveSubsetMembership = m_userInputSymbolMapFilename.SaveSubsetMembership | SaveSubset.AllPersistent;
            this.AddChild(m_userInputSymbolMapFilename);
            m_userInputSymbolMapFilenameForPIMMEMory = new StringCell(ISDB, "userInputSymbolMapFileNameForPIMMEMory", "fromHI", "fromHI");
            m_userInputSymbolMapFilenameForPIMMEMory.SetDisplayAttributes("User Input Symbol Map FileName for PI MMEMory");
            // Don't save this 
            m_userInputSymbolMapFilenameForPIMMEMory.Savable = false;
            // Need the update function for PI MMEM load or RUN 
            m_userInputSymbolMapFilenameForPIMMEMory.UpdateFunction = new Cell.CellUpdateFunction(UpdateUserInputSymbolMapFilenameForPIMMEMory);
            // The cell is made dependent on itself so that a write from outside runs its update
            // function, which copies the filename and turns the map on.
            m_userInputSymbolMapFilenameForPIMMEMory.MakeDependentOn(m_userInputSymbolMapFilenameForPIMMEMory);
            this.AddChild(m_userInputSymbolMapFilenameForPIMMEMory);

            m_userInputSymbolMapUseToRUN = new BooleanCell(ISDB, "userInputSymbolMapUseToRUN", false, false);
            m_userInputSymbolMapUseToRUN.SetDisplayAttributes("User Symbol Map Use To RUN");
            // DNS          
            m_userInputSymbolMapUseToRUN.SaveSubsetMembership = 0;
            m_userInputSymbolMapUseToRUN.UpdateFunction = new Cell.CellUpdateFunction(UpdateDoRestoreUserSymbolMapToRUN);
            // Self-dependency again, so that setting the trigger to true runs
            // UpdateDoRestoreUserSymbolMapToRUN.
            m_userInputSymbolMapUseToRUN.MakeDependentOn(m_userInputSymbolMapUseToRUN);
            this.AddChild(m_userInputSymbolMapUseToRUN);

            m_userSymbolMapParameterErrMessage = new StringCell(ISDB, "userSymbolMapParameterErrMessage", string.Empty, string.Empty);
            this.AddChild(m_userSymbolMapParameterErrMessage);
            #endregion UserInputSymbomMap

            // Remember the number of modulation types
            int sumbolToSymVal = LargestEnumValueGPModulationType() + 1;// length of m_userSymbolMapParameters[]                                            
            m_userSymbolMapParameters = new IUserSymbolMapParameter[sumbolToSymVal];
            for (int i = 0; i < sumbolToSymVal; i++)
            {
                UserSymbolMapParametersCell usymparacell = new UserSymbolMapParametersCell(ISDB, "userSymbolMapParameters_" + i.ToString(), m_analysis);
                m_userSymbolMapParameters[i] = usymparacell;
                this.AddChild(usymparacell);
            }
        }

        #region UserSymbolMapNewInterface PI I/F
        IBooleanParameter IUserSymbolMapParameters.UserInputSymbolMapUse
        {
            get {
                return m_userInputSymbolMapUse;
            }
        }
        IStringParameter IUserSymbolMapParameters.UserInputSymbolMapFilename
        {
            get { 
                return m_userInputSymbolMapFilename;
            }
        }
        IStringParameter IUserSymbolMapParameters.UserInputSymbolMapFilenameForPIMMEMory
        {
            get
            {
                return m_userInputSymbolMapFilenameForPIMMEMory;
            }
        }
        IBooleanParameter IUserSymbolMapParameters.UserInputSymbolMapUseToRUN
        {
            get
            {
                return m_userInputSymbolMapUseToRUN;
            }
        }
        IStringParameter IUserSymbolMapParameters.UserSymbolMapParameterErrMessage
        {
            get
            {
                return m_userSymbolMapParameterErrMessage;
            }
        }
        IntArray IUserSymbolMapParameters.UserInputSymbolMap{
            get{
                return UserInputSymbolMap;
            }
        }
        GPModulationType IUserSymbolMapParameters.CurrentModulationType
        {
            get
            {
                return CurrentModulationType;
            }
            set
            { 
                CurrentModulationType = value;
            }
        }
        IUserSymbolMapParameter[] IUserSymbolMapParameters.UserSymbolMapParameters { 
            get{ 
                return m_userSymbolMapParameters;
            }
        }
         string IUserSymbolMapParameters.SaveFileExtension { 
            get{ 
                return SaveFileExtension;
            }
        }
        // end of PI I/F
        #endregion UserSymbolMapNewInterface PI I/F

        private void UpdateDoRestoreUserSymbolMapToRUN(Cell _cell)
        {
            // If User Symbol Map use-to-RUN is True then we need to load the file.
            if (ISDB.CellChangeReasonIncludes(m_userInputSymbolMapUseToRUN, ChangeReason.ValueChanged) && m_userInputSymbolMapUseToRUN.Value)
            {
                // All three flags are true here: both per-type settings are copied, and the file
                // is read.
                DoUserSymbolMapRestore(m_userInputSymbolMapFilename.Value, true, true, true,
                    ref m_userSymbolMapParameters);
                m_userInputSymbolMapUseToRUN.Value = false;
            } 
        }

        private void UpdateUserInputSymbolMapFilenameForPIMMEMory(Cell _cell)
        {
            // The value "fromHI" is the default marker and means keep the filename already chosen;
            // any other value is taken as an explicit filename.
            if (m_userInputSymbolMapFilenameForPIMMEMory.Value == "fromHI") //use latest file as it is
                return;

            m_userInputSymbolMapFilename.Value = m_userInputSymbolMapFilenameForPIMMEMory.Value; // explicit filename as argument from GPIB
            m_userInputSymbolMapUse.Value = true; // enable latest filename
            return;
        }
        
        /// <summary>
        /// Only the use flag is cleared here; the stored filename and the parsed map are kept.
        /// </summary>
        private void CancelUserSymbolMapUse()
        {
            m_userInputSymbolMapUse.Value = false;
        }

        /// <summary>
        /// Loads the user symbol map of the current modulation type from the given file.
        /// </summary>
        private void DoUserSymbolMapRestore(string filename, bool userInputSymbolMapUseChanged, bool userInputSymbolMapFilenameChanged, bool willRUN, ref IUserSymbolMapParameter[] userSymbolMapParameters)
        {
            // don't want to carry any error messages forward
            m_userSymbolMapParameterErrMessage.Value = string.Empty;

            // Description: Allow user to specify user symbol maps. The format of the user defined symbol map file is:

            // mod type
            // bin symbol value
            // bin symbol value
            // mod type

            // BPSK
            // 0
            // 1
            // BPSK
            // 
            // QPSK
            // 11
            // 10
            // 01
            // 00
            // QPSK
            
            // Tab characters are acceptable field separators
            // Blank lines are acceptable anywhere


            // SEE IF A SYMBOL MAP EXISTS.  IF IT EXISTS, CREATE A READER FOR IT.
            filename.Contains("." + SaveFileExtension);
            // The extension is accepted only if the first ".txt" in the name is at its very end.
            // For "map.txt" the index 3 equals 7 - 4; "map.txt.bak" and "a.txt.txt" are rejected.
            int extLen = ("." + SaveFileExtension).Length;
            int indOfExtInFile = filename.Length - extLen;
            char[] tmpExtFilter = new char[extLen];
            // This copies exactly three characters, so it assumes the extension is three
            // characters long; a shorter SaveFileExtension would throw IndexOutOfRangeException
            // here.
            tmpExtFilter[0] = '.'; tmpExtFilter[1] = SaveFileExtension.ToCharArray()[0]; tmpExtFilter[2] = SaveFileExtension.ToCharArray()[1]; tmpExtFilter[3] = SaveFileExtension.ToCharArray()[2]; 
            string strExtFilter = new string(tmpExtFilter);
            int indOfExtBeg = filename.IndexOf(strExtFilter);

            if (indOfExtInFile != indOfExtBeg) // file extension must be "*.txt"
            {
                // A bad extension stops the load only when the file would be read; when only the
                // mode changes, the filename is not checked.
                if (willRUN)
                {
                    try
                    {
                        if(filename==string.Empty)
                            throw this.LoadException("user symbol map not identified", false);
                        else
                            throw this.LoadException(string.Format("file extension should be {0}", SaveFileExtension.ToString()), false);
                    }
                    catch (System.Exception ex)
                    {
                        m_userSymbolMapParameterErrMessage.Value = ex.Message;
                        return;
                    }
                }
            }



            // reader stays null when willRUN is false. The loop below then reads nothing and moves
            // straight on to storing the settings.
            System.IO.TextReader reader = null;
            try
            {
                if (willRUN) // not to create a reader in pure MODE change cases
                    reader = new System.IO.StreamReader(filename);
            }
            catch (System.Exception e)
            {
                m_userSymbolMapParameterErrMessage.Value = e.Message;
                return;
            }

            m_loadLinenumber = 0;
            bool uservalcandidateextracted=false;

            try
            {
                // to support multiple modulation maps for different modulation types
                while (true)
                {
                    // It is set to true before the willRUN branch, so without a run the first pass
                    // breaks out at once.
                    uservalcandidateextracted=true;

                    //GET A LINE AND KEEP IT IN THE LWORK
                    string[] lwork = null;
                    if(willRUN)
                    {   
                        lwork = GetUserSymbolMap(reader, CurrentModulationType);
                        // A block counts as complete only when its start and end labels match and
                        // at least one value was read.
                        uservalcandidateextracted = m_modTypeS== m_modTypeE && m_userSymVal.Count>0;

                        if (lwork == null)
                        {
                            if (uservalcandidateextracted)
                                return;
                            
                            // Reaching end of file with no complete block for the current type is
                            // reported as an error, together with the last line number read.
                            throw this.LoadException(string.Format("data missing from user symbol map file for {0} at line {{0}}", AttributedEnum.ToStringAbbreviated(CurrentModulationType)), true); // {0} is added
                        }
                    }

                    if(uservalcandidateextracted) // we find good user symmap value
                        break;
                }

                // Remember all user symbolmaps at least the one may not be good for saving
                this.storeUserSymbolMapParameters(CurrentModulationType, userInputSymbolMapUseChanged, userInputSymbolMapFilenameChanged, ref userSymbolMapParameters);
                
                // Remember the user symbolmap of current modulation type in the case of load or run
                if ( willRUN && m_modTypeS == CurrentModulationType)
                    this.storeUserSymbolMap(CurrentModulationType, m_userSymVal, ref UserInputSymbolMap); 
            }
            catch (System.Exception ex)
            {
                m_userSymbolMapParameterErrMessage.Value = ex.Message;
                return;
            }
            finally
            {
                // Disposed in finally, so every early return and every exception still closes the
                // file.
                if (reader != null)
                    reader.Dispose();
            }
        }

        /// <summary>
        /// modType is used as an array index, so it must be a defined enum value no greater than
        /// the largest one.
        /// </summary>
        private void storeUserSymbolMapParameters(GPModulationType modType, bool userInputSymbolMapUseChanged, bool userInputSymbolMapFilenameChanged, ref IUserSymbolMapParameter[] userSymbolMapParameters)
        {
            int sym_val = (int)modType;
            if (userInputSymbolMapUseChanged)
                userSymbolMapParameters[sym_val].UserSymbolMapUse.SetValue(m_userInputSymbolMapUse.Value);

            if (userInputSymbolMapFilenameChanged)
                userSymbolMapParameters[sym_val].UserSymbolMapFilename.SetValue(m_userInputSymbolMapFilename.Value);   // may be empty, in which case if m_userInputSymbolMapUse is true => actual empty case (something wrong)
        }

        /// <summary>
        /// The target is resized to the source Count before copying, so a shorter new map leaves no
        /// old values behind.
        /// </summary>
        private void storeUserSymbolMap(GPModulationType modType, IntArray userSymVal, ref IntArray UserInputSymbolMap)
        {
            int maxsymvallength = userSymVal.Count;
            UserInputSymbolMap.Count = maxsymvallength;

            for (int i = 0; i < maxsymvallength; i++)
                UserInputSymbolMap[i] = userSymVal[i];
        }

        /// <summary>
        /// Scans lines until it finds a label, symbol values and then the same label again, and
        /// returns the line with the closing label. It returns null at end of file. The start/end
        /// labels, the parsed values, the hex backup and the digit mode are all reset at the start
        /// of each call.
        /// </summary>
        private string[] GetUserSymbolMap(System.IO.TextReader reader, GPModulationType modulationTypeToSearch)
        {
            m_modTypeS = (GPModulationType)(-1);
            m_modTypeE = (GPModulationType)(-1);

            m_userSymVal.Clear();

            m_symValhexBackup.Clear(); // digit mode sensitive backup
          
            bool modLineFound = false;

            // Every block starts in binary mode; it switches to hex only after a token that is not
            // binary.
            m_digitMode = GPSymbolReadout.Binary;


            while (true)
            {
                string[] lwork = this.GetLine(reader);

                if (lwork == null)
                    return lwork;
                int lworklength = lwork.Length;

                for (int i = 0; i < lworklength; i++)
                {
                    // find the modType
                    GPModulationType modTypeFromWorkS = (GPModulationType)(-1);
                    // skip whitespace
                    if (lwork[i] != " " && lwork[i] != "\t" && lwork[i] != s_nl && lwork[i] != s_empty)
                    {
                        //go to next line because it is a comment
                        if (lwork[i].Length >= 2 && lwork[i][0] == s_comment[0] && lwork[i][1] == s_comment[1])
                            i = lworklength;
                        else
                        {
                            // If find the modType
                            if (IsModTypeLabelToSearch(lwork[i], modulationTypeToSearch, out modTypeFromWorkS)) // a valid line corresponding a modulation type
                            {
                                if (!modLineFound) // first one found
                                {
                                    m_modTypeS = modTypeFromWorkS;
                                    modLineFound = true;
                                }
                                else if (m_modTypeS == modTypeFromWorkS && m_userSymVal.Count > 0)
                                {
                                    //CHECK USER DEFINED MAP
                                    if (CheckUserSymMap(modulationTypeToSearch,m_userSymVal))
                                    {
                                        m_modTypeE = modTypeFromWorkS;
                                        // Good second line for symmap
                                        return lwork;
                                    } 
                                }
                                else // no symbol values found between the mod type labels
                                { 
                                    // A label followed straight by another label with no values is
                                    // either an error or, on the other branch, a reset that starts
                                    // the search again from scratch.
                                    if (m_modTypeS == m_modTypeE && m_userSymVal.Count == 0) // for the case that valid map comes
                                        throw this.LoadException(string.Format("data for {0} missing from user symbol map file at line {{0}}", AttributedEnum.ToStringAbbreviated(CurrentModulationType)), true);
                                    else // may the 2nd valid map mod type may not match
                                    {
                                        m_modTypeS = (GPModulationType)(-1);
                                        m_modTypeE = (GPModulationType)(-1);
                                        m_userSymVal.Clear();
                                        modLineFound = false;

                                        m_digitMode = GPSymbolReadout.Binary;
                                    }
                                }
                            }
                            // At least begin mod line found or it is still looking for rquired mod type
                            // May continue because of comment line or somehting else
                            else if (modLineFound)
                            {
                                // not mod type label line parsing starts
                                // after find mod, if it is not valid symbol value nor mod type tag, it is an error
                                if (!IsValidSymValLine(lwork[i],modulationTypeToSearch,ref m_userSymVal) && !IsValidSymValLine(lwork[i],modulationTypeToSearch, ref m_userSymVal))
                                    throw this.LoadException(string.Format("unrecognized character in symbol map file for {0} at line {{0}}. Use only bin or hex.", AttributedEnum.ToStringAbbreviated(CurrentModulationType)), true); // {0} is added
                            }

                        } // comment or not
                    }  //skip whitespace
                } // list in a line
            } // loop for getting user map from file
        }

        /// <summary>
        /// Throws on a wrong count, an out-of-range value or a duplicate; it returns true only when
        /// all checks pass. Example: QPSK needs exactly 4 values, each from 0 to 3, with no
        /// repeats.
        /// </summary>
        private bool CheckUserSymMap(GPModulationType modulationTypeToSearch, IntArray userSymValArray)
        {
            string symlabel;
            int symnumber;
            int symvaluearmax, symvaluearmin;
            ModTypeInfoForUseSymMap(modulationTypeToSearch, out symlabel, out symnumber, out symvaluearmax, out symvaluearmin);


            // Check user symmap number
            if (m_userSymVal.Count < symnumber)
                throw this.LoadException("not enough symbols in user symbol map at line {0}", true);
            else if (m_userSymVal.Count > symnumber)
                throw this.LoadException("too many symbols in user symbol map at line {0}", true);

            // Check symVal Value Range
            for (int j = 0; j < symnumber; j++)
                if (userSymValArray[j] > symvaluearmax || userSymValArray[j] < symvaluearmin)
                    throw this.LoadException(string.Format("symbol {0} value out of range for {1} at line {{0}}. Range: {2} - {3}", j.ToString(), AttributedEnum.ToStringAbbreviated(CurrentModulationType), symvaluearmin.ToString(), symvaluearmax.ToString()), true);

            // Check duplication in symmap
            for (int j = 0; j < symnumber; j++)
                for (int k = j+1; k < symnumber; k++)
                    if (userSymValArray[j] == userSymValArray[k])
                        throw this.LoadException("duplicate values in user symbol map at line {0}", true);

            return true;
        }

        /// <summary>
        /// Appends the parsed value to the shared m_userSymVal. The userSymVal parameter is not
        /// used.
        /// </summary>
        private bool IsValidSymValLine(string splitLine, GPModulationType modulationTypeToSearch, ref IntArray userSymVal) // foreach line, asked if it is valid symbol number and find the numbers
        { 
            if (splitLine.Length <= 0)
                return false;
            int symVal = -1;

            if (m_digitMode == GPSymbolReadout.Binary) // hex number can have 0(or 1) followed by Hex Value Num
            { 
                // All-binary values so far are also kept reread as hex in m_symValhexBackup. On
                // the first token that is not binary, that backup replaces the list, so earlier
                // lines such as "10" become 16 instead of 2.
                if (!IsBinValue(splitLine, modulationTypeToSearch, out symVal))// not a bin symbol value, it may be a hex value => switch the digit mode using the pending hex values
                {
                    //erase all existing user val candidates, because the bin values detected so far are read again as hex
                    m_digitMode = GPSymbolReadout.Hex;
                    m_userSymVal.Clear();
                    m_userSymVal.Count = m_symValhexBackup.Count;
                    m_userSymVal.CopyFrom(m_symValhexBackup);

                    m_symValhexBackup.Clear();
                    // In the case it is a hex value, it goes to the hex check below also
                }
                else // value determined as bin
                {
                    // The list grows by one, and the new last slot is then filled.
                    m_userSymVal.Count = m_userSymVal.Count + 1;
                    m_userSymVal[m_userSymVal.Count - 1] = symVal;
                    return true;
                }

            }
            if (m_digitMode == GPSymbolReadout.Hex)// both in initial hex mode and after the mode switch
            {
                if (!IsHexValue(splitLine, modulationTypeToSearch, out symVal))// if it is not a hexvalue found either, delete it
                    return false;
                m_userSymVal.Count = m_userSymVal.Count + 1;
                m_userSymVal[m_userSymVal.Count - 1] = symVal;
                return true;
            }
        
            return true;
        }

        private bool IsBinValue(string splitLine, GPModulationType modulationTypeToSearch, out int userSymVal)
        {
            userSymVal = -1;
            if (splitLine.Length <= 0)
                return false;
            string lwork = new string(splitLine.ToCharArray());

            string symlabel;
            int symnumber;
            int symvaluearmax, symvaluearmin;
            ModTypeInfoForUseSymMap(modulationTypeToSearch, out symlabel, out symnumber,out symvaluearmax,out symvaluearmin );

            // while valid register in work
#region bin check
            int tolength = lwork.Length;
            char[] workchar = new char[tolength];
            int idx = 0;
            for (idx = 0; idx < tolength; idx++)
            {
                // The first character that is not '0' or '1' rejects the whole token. If it starts
                // a "##" glued to the digits, an error asks for a space before it.
                if (lwork[idx] < c_binMin || lwork[idx] > c_binMax) // bin check
                {
                    if (canDiscardComment(idx, lwork))
                        throw this.LoadException(string.Format("add a space before ## at line {0} (to comment a line starting with bin symbol value)", "{0}"), true);
                    return false;
                }
                else
                {
                    workchar[idx] = lwork[idx];
                }
            }
#endregion bin check
            int len = idx; // end of valid bin characters or idx=tolength as end of a line
            string strsubbin = new string(workchar, 0, len);
            
            // convert as BIN type, and as HEX type for the backup
            int i;
            int valBincal = 0;
            int valHexcal = 0;
            for (i = 0; i < strsubbin.Length; i++) 
            {
                int val = strsubbin[i] - c_binMin;
                if (val > d_binMax || val < d_binMin) // bin check
                    return false;
                // Each digit is weighed both as binary and as hex. Example: "101" gives 5 in
                // binary and 257 in hex.
                double power_2 = Math.Pow(2, strsubbin.Length - i - 1); // {2^2, 2^1, 2^0} convert to bin value
                double power_16 = Math.Pow(16, strsubbin.Length - i - 1); // {16^2, 16^1, 16^0} convert to hex value
                int power_2_int = (int)power_2; // power 2 to make it binary
                int power_16_int = (int)power_16; // to convert to hex
                valBincal += val * power_2_int;
                valHexcal += val * power_16_int;
            }
            userSymVal = valBincal;
            // The hex reading is kept in case a later token forces hex mode.
            m_symValhexBackup.Count = m_symValhexBackup.Count + 1;
            m_symValhexBackup[m_symValhexBackup.Count - 1] = valHexcal;
            return true;
        }

        /// <summary>
        /// True when "##" starts exactly at startidx.
        /// </summary>
        private bool canDiscardComment(int startidx,string lwork)
        {
            if (lwork.Length >= startidx + s_comment.Length)
                if (startidx == lwork.IndexOf(s_comment, startidx, s_comment.Length)) // startidx is end of a valid hex char. idx=tolength as end of a line
                    return true;
            return false;
        }


        private bool IsHexValue(string splitLine, GPModulationType modulationTypeToSearch, out int userSymVal) // after digitmode switching found
        {
            userSymVal = -1;
            if (splitLine.Length <= 0)
                return false;
            
            // The token is upper-cased so that 'a' to 'f' are accepted as well.
            string lwork = new string(splitLine.ToUpper().ToCharArray());

            string symlabel;
            int symnumber;
            int symvaluearmax, symvaluearmin;
            ModTypeInfoForUseSymMap(modulationTypeToSearch, out symlabel, out symnumber, out symvaluearmax, out symvaluearmin);

            // while valid register in work
#region hex check
            int tolength = lwork.Length;
            char[] workchar = new char[tolength];
            int datacount = 0;
            int idx = 0;
            for (idx = 0; idx < tolength; idx++)
            {
                if ((lwork[idx] <= c_hexDecMax && lwork[idx] >= c_hexDecMin) || (lwork[idx] <= c_hexRomanMax && lwork[idx] >= c_hexRomanMin))
                {
                    workchar[idx] = lwork[idx];
                    datacount++;
                }
                else
                {
                    if (canDiscardComment(idx, lwork))
                        throw this.LoadException(string.Format("add a space before ## at line {0} (to comment a line starting with hex symbol value)", "{0}"), true);
                    return false;
                }
            }
#endregion hex check
            int len = idx; // end of valid hex characters or idx=tolength as end of a line
            string strsub = new string(workchar, 0, len);

            // convert as hex type 
            int i;
            int valHexcal = 0;
            for (i = 0; i < strsub.Length; i++) 
            {
                int val = 0;
                if (strsub[i] <= c_hexDecMax)
                    val = strsub[i] - c_hexDecMin;
                else if (strsub[i] >= c_hexRomanMin)
                {
                    // Equals 15 - 5 = 10, the value of 'A'; adding the letter offset gives 'B' =
                    // 11 up to 'F' = 15.
                    val = d_hexMax - (c_hexRomanMax - c_hexRomanMin); // value of 'A'
                    val += strsub[i] - c_hexRomanMin;
                }

                if (val > d_hexMax || val < d_hexMin) // HEX check
                    return false;

                // There is no length limit, so about eight or more hex digits go past the int
                // range.
                double power_16 = Math.Pow(16, strsub.Length - i - 1); // {16^2, 16^1, 16^0} convert to hex value 
                int power_16_int = (int)power_16; // to convert to hex
                valHexcal += val * power_16_int;
            }
            userSymVal = valHexcal;
            return true;
        }

        /// <summary>
        /// Matches only the label of the type being searched, and only as a prefix of the token.
        /// The label must end the token or be followed by a space; a glued '#' is an error, and any
        /// other following character means no match.
        /// </summary>
        private bool IsModTypeLabelToSearch(string splitLine, GPModulationType modulationTypeToSearch, out GPModulationType modType)
        {
            string lwork = new string(splitLine.ToCharArray());

            string symlabel;
            int symnumber;
            int symvaluearmax, symvaluearmin;
            ModTypeInfoForUseSymMap(modulationTypeToSearch, out symlabel, out symnumber, out symvaluearmax, out symvaluearmin);

            int startIdx = 0;
            if (lwork.Length >= startIdx + symlabel.Length)
                if (startIdx == lwork.IndexOf(symlabel, startIdx, symlabel.Length))
                {
                    if (lwork.Length > startIdx + symlabel.Length && lwork[startIdx + symlabel.Length] != ' ')
                        if (lwork[startIdx + symlabel.Length] == '#')
                            throw this.LoadException(string.Format("add a space before ## at line {0} (to comment a line starting with mod type label)", "{0}"), true);
                        else
                        {
                            modType = (GPModulationType)(-1);
                            return false;
                        }

                    modType = modulationTypeToSearch;
                    return true;

                }


            modType = (GPModulationType)(-1);
            return false;
        }

        /// <summary>
        /// Gives each type its file label, symbol count (a power of two) and value range 0 to
        /// count-1. Example: 16QAM has 1&lt;&lt;4 = 16 symbols with values 0 to 15. Unlisted types
        /// get an empty label and a count of 0.
        /// </summary>
        private void ModTypeInfoForUseSymMap(GPModulationType CurrentModulationType, out string label, out int symNum, out int symValmax, out int symValmin) // common part independent to client apps
        {
            switch (CurrentModulationType)
            {
                case GPModulationType.QPSK:
                    label = new string(("QPSK").ToCharArray());
                    symNum = 0x1 << 2;
                    symValmax = symNum - 1;
                    symValmin = 0;
                    break;
                case GPModulationType.EightPSK: // 8PSK
                    label = new string(("8PSK").ToCharArray());
                    symNum = 0x1 << 3;
                    symValmax = symNum - 1;
                    symValmin = 0;
                    break;
                case GPModulationType.D8PSK:
                    label = new string(("D8PSK").ToCharArray());
                    symNum = 0x1 << 3;
                    symValmax = symNum - 1;
                    symValmin = 0;
                    break;
                case GPModulationType.DQPSK:
                    label = new string(("DQPSK").ToCharArray());
                    symNum = 0x1 << 2;
                    symValmax = symNum - 1;
                    symValmin = 0;
                    break;
                case GPModulationType.PIOverFourDQPSK:
                    label = new string(("PI/4DQPSK").ToCharArray());
                    symNum = 0x1 << 2;
                    symValmax = symNum - 1;
                    symValmin = 0;
                    break;
                case GPModulationType.PIOverTwoDBPSK:
                    label = new string(("PI/2DBPSK").ToCharArray());
                    symNum = 0x1 << 1;
                    symValmax = symNum - 1;
                    symValmin = 0;
                    break;
                case GPModulationType.BPSK:
                    label = new string(("BPSK").ToCharArray());
                    symNum = 0x1 << 1;
                    symValmax = symNum - 1;
                    symValmin = 0;
                    break;
                case GPModulationType.OQPSK:
                case GPModulationType.SOQPSK:
                    if (CurrentModulationType == GPModulationType.OQPSK)
                        label = new string(("OQPSK").ToCharArray());
                    else
                        label = new string(("SOQPSK").ToCharArray());
                    symNum = 0x1 << 2;
                    symValmax = symNum - 1;
                    symValmin = 0;
                    break;
                case GPModulationType.SBPSK:
                    label = new string(("SBPSK").ToCharArray());
                    symNum = 0x1 << 1;
                    symValmax = symNum - 1;
                    symValmin = 0;
                    break;
                case GPModulationType.QAM16:
                    label = new string(("16QAM").ToCharArray());
                    symNum = 0x1 << 4;
                    symValmax = symNum - 1;
                    symValmin = 0;
                    break;
                case GPModulationType.QAM32:
                    label = new string(("32QAM").ToCharArray());
                    symNum = 0x1 << 5;
                    symValmax = symNum - 1;
                    symValmin = 0;
                    break;
                case GPModulationType.QAM64:
                    label = new string(("64QAM").ToCharArray());
                    symNum = 0x1 << 6;
                    symValmax = symNum - 1;
                    symValmin = 0;
                    break;
                case GPModulationType.QAM128:
                    label = new string(("128QAM").ToCharArray());
                    symNum = 0x1 << 7;
                    symValmax = symNum - 1;
                    symValmin = 0;
                    break;
                case GPModulationType.QAM256:
                    label = new string(("256QAM").ToCharArray());
                    symNum = 0x1 << 8;
                    symValmax = symNum - 1;
                    symValmin = 0;
                    break;
                case GPModulationType.MSK_HP:
                    label = new string(("MSK").ToCharArray());
                    symNum = 0x1 << 1;
                    symValmax = symNum - 1;
                    symValmin = 0;
                    break;
                case GPModulationType.FSK2:
                    label = new string(("2FSK").ToCharArray());
                    symNum = 0x1 << 1;
                    symValmax = symNum - 1;
                    symValmin = 0;
                    break;
                case GPModulationType.FSK4:
                    label = new string(("4FSK").ToCharArray());
                    symNum = 0x1 << 2;
                    symValmax = symNum - 1;
                    symValmin = 0;
                    break;
                case GPModulationType.FSK8:
                    label = new string(("8FSK").ToCharArray());
                    symNum = 0x1 << 3;
                    symValmax = symNum - 1;
                    symValmin = 0;
                    break;
                case GPModulationType.FSK16:
                    label = new string(("16FSK").ToCharArray());
                    symNum = 0x1 << 4;
                    symValmax = symNum - 1;
                    symValmin = 0;
                    break;
                case GPModulationType.CPM:
                    label = new string(("CPM").ToCharArray());
                    symNum = 0x1 << 2;
                    symValmax = symNum - 1;
                    symValmin = 0;
                    break;
                case GPModulationType.C4FM:
                    label = new string(("C4FM").ToCharArray());
                    symNum = 0x1 << 2;
                    symValmax = symNum - 1;
                    symValmin = 0;
                    break;
                // An empty label matches every token in IsModTypeLabelToSearch.
                default:
                    label = new string(("").ToCharArray());
                    symNum = 0;
                    symValmax = -1; // invalid numbers
                    symValmin = -1;
                    break;
            }
        }

        /// <summary>
        /// Skips empty lines, counting each one, and returns null at end of file. Tabs become
        /// spaces and the line is split on single spaces.
        /// </summary>
        private string[] GetLine(System.IO.TextReader reader)
        {
            string[] lwork;

            // Read a non-blank line. 
            string line;
            do
            {
                line = reader.ReadLine();
                m_loadLinenumber++;
            }
            while (line == string.Empty);
            if (line == null)
            {
                return null;
            }

            // Convert any tabs to spaces.
            char[] lwork2 = new char[line.Length];
            int idx;
            for (idx = 0; idx < line.Length; idx++)
            {
                if (line[idx] == s_tab[0])
                    lwork2[idx] = s_space[0];
                else
                    lwork2[idx] = line[idx];
            }
            line = new string(lwork2);

            lwork = line.Split(' ');

            // Return the split string.
            return lwork;
        }

        private System.Exception LoadException(string msg, bool addLineNo)
        {
            string fullMsg;
            // m_loadLinenumber already equals the number of the line that was read by GetLine.
            // The message must hold a "{0}" placeholder for the line number.
            if(addLineNo)
                fullMsg = new string(string.Format(msg, m_loadLinenumber.ToString()).ToCharArray());
            else
                fullMsg = new string(msg.ToCharArray());

            return new System.InvalidOperationException(fullMsg);
        }

        /// <summary>
        /// Enum.GetValues lists values by their unsigned magnitude, not in the order they are
        /// declared, so the maximum is found by scanning all of them.
        /// </summary>
        private int LargestEnumValueGPModulationType()
        {
            int maxEnum = -1;
            var values = Enum.GetValues(typeof(GPModulationType));
            // may not use the order of enum definition
            foreach (int enumValue in values)
            {
                if (maxEnum < enumValue)
                    maxEnum = enumValue;
            }
            return maxEnum;
        }

        #region private data

        private const string s_tab = "\t";
        private const string s_nl = "\r\n";
        private const string s_space = " ";
        private const string s_empty = "";
        private const string s_comment = "##";
        private const char c_binMin = '0';
        private const char c_binMax = '1';
        private const int d_binMin = 0;
        private const int d_binMax = 1;
        private const char c_hexDecMin = '0';
        private const char c_hexDecMax = '9';
        private const char c_hexRomanMin = 'A';
        private const char c_hexRomanMax = 'F';
        private const int d_hexMin = 0;
        private const int d_hexMax = 15;

        private IUserSymbolMapParameter[] m_userSymbolMapParameters;
        public string SaveFileExtension; // not static        
        public IntArray UserInputSymbolMap; // one userInputSymbolMapp for efficiency
        public GPModulationType CurrentModulationType; //NOT IN ISDB

        private IAnalysis m_analysis;
        private StringCell m_userInputSymbolMapFilename; // Cell replaces StringParameter
        private StringCell m_userInputSymbolMapFilenameForPIMMEMory; // Cell replaces StringParameter
        private BooleanCell m_userInputSymbolMapUse; // Cell replaces BooleanParameter
        private BooleanCell m_userInputSymbolMapUseToRUN; // Cell using PIMMEM
        private StringCell m_userSymbolMapParameterErrMessage;
        private int m_loadLinenumber;
        private GPModulationType m_modTypeS;
        private GPModulationType m_modTypeE;
        private IntArray m_userSymVal;
        private IntArray m_symValhexBackup;
        private GPSymbolReadout m_digitMode;

        #endregion

    }
}
