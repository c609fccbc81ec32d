/*
 * Builds the audio demodulation settings as named cells in the instrument state database and
 * exposes them through IAudioDemodSettings. The constructor registers the group as "adCells" and
 * calls CreateChildren inside an implicit database transaction. CreateChildren runs the base
 * setup, adds the group to the application setup save subset, then creates six cells and adds each
 * as a child. The interface properties hand back those same cell objects typed as setting
 * interfaces, so callers work on the database-backed cells directly. The cell fields and the code
 * using them sit in two partial declarations.
 */
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.Sources;

namespace Zalrotor.RF.Lancer.DigitizerSource
{
    /// <summary>
    /// This class represents the Lancer Audio Demodulator Settings cells. 
    /// </summary>
    /// 
    public partial class AudioDemod : SettingsBase, IAudioDemodSettings
    {
        #region Audio Demod settings cells
        /// <summary>
        /// These stay null until CreateChildren runs; the constructor calls it, so the properties
        /// return live cells once construction finishes.
        /// </summary>
        EnumCell<AudioDemodulationMode>   mode;
        EnumCell<AudioDemodulationStatus> status;
        BooleanCell   enable;
        NumericCell   ifBW;
        NumericCell   offsetF;
        NumericCell   gain;
        #endregion Audio Demod settings cells
    }

    #region Audio demod partial class
    public partial class AudioDemod : SettingsBase, IAudioDemodSettings
    {
        public AudioDemod(InstrumentStateDatabase db, IAcqSource parent) : base(db, "adCells", string.Empty, parent)
        {
            // The using block disposes the transaction object only after every cell has been
            // created and added.
            using (db.BeginImplicitTransaction())
            {
                CreateChildren();
            }
        }

        /// <summary>
        /// Creates the audio demodulation settings cells.
        /// </summary>
        public override void CreateChildren()
        {
            // Base setup runs before this group's own cells are added.
            base.CreateChildren();

            // The |= adds the ApplicationSetup flag while keeping any subset flags already set.
            this.SaveSubsetMembership |= SaveSubset.ApplicationSetup;

            #region create audio demod cells
            // Each cell gets a short name within the group and the same value for both value
            // arguments; the bandwidth cell is named "bw" and the offset cell "offset".
            this.mode = new EnumCell<AudioDemodulationMode>(ISDB, 
                                                            "mode",
                                                            Zalrotor.RF.Lancer.Sources.AudioDemodulationMode.AM, 
                                                            Zalrotor.RF.Lancer.Sources.AudioDemodulationMode.AM);
            this.AddChild(this.mode);

            this.status = new EnumCell<AudioDemodulationStatus>(ISDB,
                                                                "status",
                                                                Zalrotor.RF.Lancer.Sources.AudioDemodulationStatus.Disabled, 
                                                                Zalrotor.RF.Lancer.Sources.AudioDemodulationStatus.Disabled);
            this.AddChild(this.status);
            
            
            this.enable = new BooleanCell(this.ISDB
                                        , "enable"
                                        , false
                                        , false);
            this.AddChild(this.enable);

            this.ifBW = new NumericCell(this.ISDB
                                      , "bw"
                                      , 0
                                      , 0);
            this.AddChild(this.ifBW);

            this.offsetF = new NumericCell(this.ISDB
                                         , "offset"
                                         , 0
                                         , 0);
            this.AddChild(this.offsetF);

            this.gain = new NumericCell(this.ISDB
                                      , "gain"
                                      , 0
                                      , 0);

            this.AddChild(this.gain); 
            #endregion create audio demod cells
        }

        #region IAudioDemodSettings members

        public IEnumSetting<AudioDemodulationMode> AudioDemodulationMode
        {
            get { return this.mode; }
        }

        /// <summary>
        /// Status is exposed through a read-only setting interface, although the stored cell is an
        /// EnumCell.
        /// </summary>
        public IEnumReadOnlySetting<AudioDemodulationStatus> AudioDemodulationStatus
        {
            get { return this.status; }
        }

        public IBooleanSetting Enable
        {
            get { return this.enable; }
        }

        public INumericSetting RequestedIFBandwidth
        {
            get { return this.ifBW; }
        }

        public INumericSetting TuningOffsetFrequency
        {
            get { return this.offsetF; }
        }

        public INumericSetting AudioGain
        {
            get { return this.gain; }
        }

        #endregion IAudioDemodSettings
    }

    #endregion Audio demod partial class
}
