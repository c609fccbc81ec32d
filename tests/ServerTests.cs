/*
 * Checks the instrument state database and its cells, mostly by building an
 * InstrumentStateDatabase with a null argument and cells on it directly, then asserting on values,
 * SetVal results and counts of change events. Settings is a small cell tree on one database, used
 * by the XML tests for save, restore and defaults. The other tests each build their own object on
 * which a single behavior is checked, and the last one runs remote commands through
 * AcquisitionTests.WithScope. The state used is created within each test, apart from the static
 * RSASystem.System, which the option test resets.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.RSA.Options;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Lancer.Tests
{
    public class ServerTests
    {
        [Fact]
        public void TransactionNotifiesOnceAfterwardsUpdatesDependantAndQuantizes()
        {
            InstrumentStateDatabase db = new InstrumentStateDatabase(null);
            NumericCell span = new NumericCell(db, "span", 10m, 10m);
            // Limits of 1 to 100, so 500 below is brought down to 100.
            span.MaximumDecimal = 100m;
            span.MinimumDecimal = 1m;
            BooleanCell source = new BooleanCell(db, "source", false, false);
            BooleanCell target = new BooleanCell(db, "target", false, false);
            // Links target to source: setting source is later seen in target.
            new BooleanLinkCell(db, "link", target, source);

            int valueNotifies = 0, maxNotifies = 0, targetNotifies = 0;
            span.ValueChanged += (s, e) => valueNotifies++;
            span.MaximumChanged += (s, e) => maxNotifies++;
            target.ValueChanged += (s, e) => targetNotifies++;

            // Inside the transaction no change event fires and target is not yet updated.
            using (db.BeginTransaction())
            {
                Assert.Equal(SetVal.OK, span.SetValueDecimal(20m));
                Assert.Equal(SetVal.OK, span.SetValueDecimal(30m));
                source.Value = true;
                Assert.Equal(0, valueNotifies);
                Assert.False(target.Value);
            }
            // The two span sets give one ValueChanged after the transaction, and the link has now
            // set target.
            Assert.Equal(1, valueNotifies);
            Assert.Equal(0, maxNotifies);
            Assert.True(target.Value);
            Assert.Equal(1, targetNotifies);

            // 500 is above the maximum of 100, so it is quantized to 100 and reported as
            // Quantized.
            Assert.Equal(SetVal.Quantized, span.SetValueDecimal(500m));
            Assert.Equal(100m, span.ValueDecimal);
            // 1000 is also quantized to 100, which is the current value, so no change is reported
            // and only the 500 set added an event: 2 in all.
            Assert.Equal(SetVal.QuantizedNoChange, span.SetValueDecimal(1000m));
            Assert.Equal(2, valueNotifies);
        }

        /// <summary>
        /// Three cells under a composite and one enum cell outside it, all on the same database.
        /// </summary>
        private class Settings
        {
            public NumericCell Frequency;
            public StringCell Title;
            public BooleanCell Enabled;
            public EnumCell<SaveAction> Action;

            public Settings(InstrumentStateDatabase db)
            {
                CompositeCell group = new CompositeCell(db, "group");
                group.AddChild(Frequency = new NumericCell(db, "freq", 1000000000m, 1000000000m));
                group.AddChild(Title = new StringCell(db, "title", "none", "none"));
                group.AddChild(Enabled = new BooleanCell(db, "enabled", false, false));
                Action = new EnumCell<SaveAction>(db, "action", SaveAction.SaveSetup, SaveAction.SaveSetup);
            }
        }

        [Fact]
        public void SaveRestoreAndDefaultThroughXml()
        {
            Settings a = new Settings(new InstrumentStateDatabase(null));
            a.Frequency.SetValueDecimal(2400000000m);
            a.Title.Value = "band";
            a.Enabled.Value = true;
            a.Action.Value = SaveAction.SaveTrace;

            StringBuilder xml = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(xml))
            {
                // Saving through the frequency cell's database writes every cell, Action included
                // although it sits outside the group.
                a.Frequency.ISDB.Save(writer, SaveSubset.All);
            }

            InstrumentStateDatabase db = new InstrumentStateDatabase(null);
            Settings b = new Settings(db);
            int notifies = 0;
            b.Title.ValueChanged += (s, e) => notifies++;
            db.Restore(XmlReader.Create(new StringReader(xml.ToString())), SaveSubset.All);
            Assert.Equal(2400000000m, b.Frequency.ValueDecimal);
            Assert.Equal("band", b.Title.Value);
            Assert.True(b.Enabled.Value);
            Assert.Equal(SaveAction.SaveTrace, b.Action.Value);
            // Restore fired Title's ValueChanged once.
            Assert.Equal(1, notifies);

            // Default puts every cell back to the values given when it was built.
            db.Default(SaveSubset.All);
            Assert.Equal(1000000000m, b.Frequency.ValueDecimal);
            Assert.Equal("none", b.Title.Value);
            Assert.False(b.Enabled.Value);
            Assert.Equal(SaveAction.SaveSetup, b.Action.Value);

            // Dropping the last 40 characters leaves the XML unfinished, and Restore throws an
            // XmlException whose message starts with Restore Error.
            string broken = xml.ToString().Substring(0, xml.Length - 40);
            XmlException error = Assert.Throws<XmlException>(() => db.Restore(XmlReader.Create(new StringReader(broken)), SaveSubset.All));
            Assert.StartsWith("Restore Error", error.Message);
        }

        /// <summary>
        /// A source asked for again while its removal is pending stays, and the removal is dropped
        /// (it was queued to be added a second time and confirming that threw).
        /// </summary>
        [Fact]
        public void SourceAskedForAgainWhileQueuedForRemovalStays()
        {
            AcquisitionSourceInformation source = new AcquisitionSourceInformation(Identifier.NewIdentifier(), "RFInputSource");
            AnalysisChainCell chain = new AnalysisChainCell(new InstrumentStateDatabase(null), Identifier.NewIdentifier(), "Analysis", null, source);
            // Marks the initial source as added, so the chain starts with no pending changes.
            chain.MarkAllChangesCompleted();

            Assert.Equal(SetVal.OK, chain.RequestRemoveSource(source.Identifier));
            // Adding the source back while its removal is queued cancels the removal.
            Assert.Equal(SetVal.OK, chain.RequestAddSource(ref source));
            Assert.Empty(chain.SourcesToBeRemoved);
            chain.MarkAllChangesCompleted();
            // After the commit the chain holds the single source.
            Assert.Single(chain.Sources);
        }

        /// <summary>
        /// An enum value string that names no member is refused when set and skipped when restored
        /// (the cell was set to the enum's first member instead).
        /// </summary>
        [Fact]
        public void EnumValueNamingNoMemberIsRefusedAndSkippedOnRestore()
        {
            Settings a = new Settings(new InstrumentStateDatabase(null));
            a.Action.Value = SaveAction.SaveTrace;
            StringBuilder xml = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(xml))
            {
                a.Frequency.ISDB.Save(writer, SaveSubset.All);
            }

            // Setting a name with no member throws, while RestoreValue with it leaves the value as
            // it was.
            Assert.Throws<ArgumentException>(() => a.Action.SetValueString("NoSuchAction"));
            a.Action.RestoreValue("NoSuchAction");
            Assert.Equal(SaveAction.SaveTrace, a.Action.Value);

            a.Action.Value = SaveAction.ExportSetup;
            // The saved XML is edited so the action names no member; restoring keeps ExportSetup
            // rather than the value in the file.
            a.Frequency.ISDB.Restore(XmlReader.Create(new StringReader(xml.ToString().Replace(">SaveTrace<", ">NoSuchAction<"))), SaveSubset.All);
            Assert.Equal(SaveAction.ExportSetup, a.Action.Value);
        }

        /// <summary>
        /// A setup file whose last flush fails on a full device is reported as not written (the
        /// close dropped the error).
        /// </summary>
        [Fact]
        public void SetupFileThatCannotBeFlushedIsNotClosedAsGood()
        {
            PersistDocument document = new PersistDocument();
            // On Linux, /dev/full opens for writing but every write fails with no space left, so
            // Open2 succeeds and the error shows when Close flushes.
            Assert.True(document.Open2("/dev/full", PersistDocument.OpenMode.Write));
            Assert.Throws<IOException>(() => document.Close());
        }

        [Fact]
        public void OptionKeyIsRefusedAndOptionsStayAsTheyWere()
        {
            LancerSystem system = new LancerSystem();
            EnabledOptionsEx options = (EnabledOptionsEx)system.Options.EnabledOptions;
            // A hardware option enabled before the key, whose state must survive the refusal.
            system.EnableHardwareOption((int)LancerHardwareOptions.Preamp);
            string[] before = options.EnabledOptionsStrings;

            // The key is refused by SetOptionKey returning false.
            Assert.False(system.SetOptionKey("0123-4567-89AB-CDEF"));

            Assert.Equal(before, options.EnabledOptionsStrings);
            Assert.Null(system.OptionKey);
            Assert.False(options.Enabled);
            Assert.True(options.HardwareOptionEnabled((int)LancerHardwareOptions.Preamp));
            // Every software option stays disabled after the refused key.
            foreach (LancerSoftwareOptions option in Enum.GetValues(typeof(LancerSoftwareOptions)))
            {
                Assert.False(options.SoftwareOptionEnabled((int)option));
            }
            // Resets the static RSASystem.System to null before the test ends.
            RSASystem.System = null;
        }

        /// <summary>
        /// Three markers added, the last one (the active one) turned off and on again: only the
        /// reference marker is active, not both.
        /// </summary>
        [Fact]
        public void MarkerTurnedOffAndOnLeavesOneActiveMarker()
        {
            // A markers cell with no domain descriptions; the assertion shows it holds five
            // markers.
            MarkersCell markers = new MarkersCell(new InstrumentStateDatabase(null), new IXDomainDescription[0]);
            markers.EnableNextMarker();
            markers.EnableNextMarker();
            markers.EnableNextMarker();
            // Index 2 is the third marker, the last one enabled.
            markers.Markers[2].Enabled = false;
            markers.Markers[2].Enabled = true;
            // Only the first marker is active after the third is turned off and on.
            Assert.Equal(new[] { true, false, false, false, false }, Array.ConvertAll(markers.Markers, m => m.Active));
        }

        /// <summary>
        /// A spectrogram line at 0 dBm converted to dBuA/m and back, as the lines kept are when the
        /// power units change, is at 0 dBm again (it came back 8.8 dB off).
        /// </summary>
        [Fact]
        public void SpectrogramLineKeepsItsLevelOverDbuaPerMetre()
        {
            Zalrotor.RF.Lancer.Measurements.SpectrogramLine line = new Zalrotor.RF.Lancer.Measurements.SpectrogramLine();
            line.Units = UnitsType.dBuAPerMeter;
            line.Units = UnitsType.dBm;
            // Two unit changes convert the line out and back; element 0 must be 0 to three decimal
            // places.
            Assert.Equal(0, line[0], 3);
        }

        /// <summary>
        /// A setup saved with a flat -20 dBm mask over the spectrum's Trace 1 (the stand-in scope's 21 MHz
        /// tone at -10 dBm) and recalled after a 0 dBm mask was loaded: the search fails at the tone again.
        /// </summary>
        [Fact]
        public void SetupRecallGivesBackTheSearchsLimitMask()
        {
            string mask = Path.Combine(Path.GetTempPath(), "lancer-setup-mask"), setup = Path.Combine(Path.GetTempPath(), "lancer-mask.Setup");
            // Each mask is one upper segment at a flat level from 0 to 6e9 Hz: -20 dBm in one
            // file, 0 dBm in the other.
            File.WriteAllText(mask + "-20.csv", "abs,2,1,Hz,dBm,\nupper,2\n0,-20,\n6e9,-20,\n");
            File.WriteAllText(mask + "0.csv", "abs,2,1,Hz,dBm,\nupper,2\n0,0,\n6e9,0,\n");
            // Feeds the search from Trace 1, loads the -20 dBm mask, saves the setup, loads the 0
            // dBm mask, recalls the setup, then enables the search, acquires once and queries
            // fail, report and error.
            string log = AcquisitionTests.WithScope<RemoteSpectrumJob>("SEARch:MATCh:FEED:RF \"Trace 1:Trace 1\"\nSEARch:SELect:FEED RF\nSEARch:LIMit:MASK:LOAD:OUTSide \"" + mask + "-20.csv\"\nMMEMory:SAVE:SETup \"" + setup +
                "\"\nSEARch:LIMit:MASK:LOAD:OUTSide \"" + mask + "0.csv\"\nMMEMory:LOAD:SETup \"" + setup + "\"\nSEARch:ENABle 1\nINIT:IMM\n*WAI\nSEARch:FAIL?\nSEARch:REPort?\nSYST:ERR?");
            // A fail flag of 1, the 21 MHz tone in the report and an empty error queue show that
            // the recall brought back the -20 dBm mask.
            Assert.True(log.StartsWith("1;") && log.Contains("2.100000000E+07") && log.Contains(";0,\"No error\";"), log);
        }
    }
}
