[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SidexisSlidaConfiguration.Tests {
    using System;
    using System.Diagnostics;
    using System.IO;
    using NetNGOptMan;
    using SIDEXISNG;
    using SidexisSlidaConfiguration.Exceptions;
    using Xunit;

    public class SidexisSlidaConfigurationTests : IDisposable {
        /// <summary>
        /// Field initializers run before the constructor body, so this holds the directory from
        /// before the switch, and Dispose can restore it.
        /// </summary>
        private readonly string _previousDirectory = Environment.CurrentDirectory;
        /// <summary>
        /// A new GUID directory per test means each test starts with no ini or XML files, so state
        /// from one test never leaks into another.
        /// </summary>
        private readonly string _workingDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        /// <summary>
        /// The stub resolves relative file names at each call, so reads made through it see
        /// whatever the sync wrote into the current directory.
        /// </summary>
        private readonly OptionsManager _optMan = new OptionsManager();

        public SidexisSlidaConfigurationTests() {
            Directory.CreateDirectory(_workingDirectory);
            // From here on, the stub's relative ini names and the relative XML path used by Sync
            // both resolve inside the temporary directory.
            Environment.CurrentDirectory = _workingDirectory;
            Environment.SetEnvironmentVariable("SIDEXIS_OPTIONSMANAGER", typeof(OptionsManager).AssemblyQualifiedName);
        }

        public void Dispose() {
            Environment.CurrentDirectory = _previousDirectory;
            Environment.SetEnvironmentVariable("SIDEXIS_OPTIONSMANAGER", null);
            // The recursive delete removes every ini and XML file the test produced, along with
            // the directory.
            Directory.Delete(_workingDirectory, true);
        }

        /// <summary>
        /// Sync("") gives an empty &lt;SlidaConfiguration/&gt; root, which is used where only the
        /// Sidexis 4 path matters.
        /// </summary>
        private static void WriteConfiguration(string elements) {
            File.WriteAllText("SidexisSlidaConfiguration.xml", "<SlidaConfiguration>" + elements + "</SlidaConfiguration>");
        }

        private static void Sync(string elements) {
            WriteConfiguration(elements);
            new SlidaConfigurationCreator().SyncSlidaConfiguration("SidexisSlidaConfiguration.xml");
        }

        private static string Partners(params string[] partners) {
            return "<CommunicationPartners>" + string.Concat(partners) + "</CommunicationPartners>";
        }

        private static string Partner(string name, string mailbox, string flags = "") {
            return "<CommunicationPartner><PartnerName>" + name + "</PartnerName><MailboxFilename>" + mailbox + "</MailboxFilename>" + flags + "</CommunicationPartner>";
        }

        private string Get(string option) {
            // With a null default, a key that was never written reads as null, which is what
            // Assert.Null checks for.
            return _optMan.GetOption(option, null);
        }

        [Fact]
        public void InMailboxElementsLandInTheirKeys() {
            Sync("<InMailbox><MailboxFile>in.sld</MailboxFile><SingleOrderAccept>true</SingleOrderAccept>"
                + "<OrdersCanBeAcceptedHere>false</OrdersCanBeAcceptedHere><AcceptOrdersAfterPatientLogin>true</AcceptOrdersAfterPatientLogin></InMailbox>");
            // Location/Net is only expected when an InMailbox element is present; compare the Null
            // check for it in the partner-only test. The booleans in the XML show up as "1" and
            // "0".
            Assert.Equal("1", Get("sifiledb.ini/Location/Net"));
            Assert.Equal("in.sld", Get("sifiledb.ini/FromStation0/File"));
            Assert.Equal("1", Get("sifiledb.ini/Dialogues/AutoSelectSingleReq"));
            Assert.Equal("1", Get("sifiledb.ini/MultiStations/SetRequest"));
            Assert.Equal("0", Get("sifiledb.ini/MultiStations/GetRequest"));
            Assert.Equal("1", Get("sidexis.ini/CONFIG/AutoGetTakeReq"));
        }

        [Fact]
        public void NewPartnersGetTheNextStationsAndAKnownPartnerKeepsItsStation() {
            // Partners are numbered from 1 in XML order. Praxis gets ToStation1 and OffManName
            // with no suffix, and Labor gets ToStation2 and OffManName2. Labor has no IsAccounting
            // element, so its MakesMoney is "0".
            Sync(Partners(Partner("Praxis", "praxis.sld", "<IsAccounting>true</IsAccounting>"), Partner("Labor", "labor.sld")));
            Assert.Equal("praxis.sld", Get("sifiledb.ini/ToStation1/File"));
            Assert.Equal("labor.sld", Get("sifiledb.ini/ToStation2/File"));
            Assert.Equal("Praxis", Get("sifiledb.ini/OfficeManagement/OffManName"));
            Assert.Equal("Labor", Get("sifiledb.ini/OfficeManagement/OffManName2"));
            Assert.Equal("1", Get("sifiledb.ini/Praxis/MakesMoney"));
            Assert.Equal("0", Get("sifiledb.ini/Labor/MakesMoney"));
            Assert.Null(Get("sifiledb.ini/Location/Net"));

            // The second sync matches Praxis by name and overwrites its station 1 file. Because
            // the partner is already known, no ToStation3 is created.
            Sync(Partners(Partner("Praxis", "praxis2.sld")));
            Assert.Equal("praxis2.sld", Get("sifiledb.ini/ToStation1/File"));
            Assert.Null(Get("sifiledb.ini/ToStation3/File"));
        }

        [Fact]
        public void NewPartnerWithTheMailboxFileOfAnotherIsRefused() {
            Sync(Partners(Partner("Praxis", "praxis.sld")));
            // Labor is a new name, but it uses the mailbox file Praxis already holds, so the sync
            // throws with ErrorCode 80.
            var e = Assert.Throws<MailboxFileAlreadyExistsException>(() => Sync(Partners(Partner("Labor", "praxis.sld"))));
            Assert.Equal(80, e.ErrorCode);
        }

        [Theory]
        [InlineData(null, "1")]
        [InlineData("9.2", "1")]
        [InlineData("9.1", null)]
        public void ThreeDOptionsAreWrittenWithoutSidexis4OrFromVersion92(string sidexisVersion, string receiveVolume) {
            // The null row leaves ModulesPath unset. With the stub, options that have no slash go
            // to [Options] in OptionsManager.ini.
            if (sidexisVersion != null) {
                _optMan.SetOption("ModulesPath", "Sidexis4");
                _optMan.SetOption("SidexisInfo", "<SIDEXISINFO version=\"" + sidexisVersion + "\"/>");
            }
            // Expected results: ReceiveVolume is "1" without Sidexis 4 and for version 9.2, and it
            // stays unwritten for 9.1.
            Sync(Partners(Partner("Praxis", "praxis.sld", "<SlidaExportOption>1</SlidaExportOption>")));
            Assert.Equal(receiveVolume, Get("sifiledb.ini/Praxis/ReceiveVolume"));
        }

        [Fact]
        public void SyncCommandReachesSidexis4() {
            _optMan.SetOption("ModulesPath", "Sidexis4");
            Sync("");
            // The option name is taken as it stands. The command lands in the stub's [Options]
            // section.
            Assert.Equal("SyncSLIDASettingsToSidexis4", Get("{4F7310B1-1C46-4A7E-95C8-32FCECE48034}"));
        }

        [Fact]
        public void RefusedSyncEndsWithCannotMake() {
            // ModulesPath is written through _optMan before the switch, so this write succeeds.
            // Only the sync's own writes go through the refusing manager.
            _optMan.SetOption("ModulesPath", "Sidexis4");
            Environment.SetEnvironmentVariable("SIDEXIS_OPTIONSMANAGER", typeof(RefusingOptionsManager).AssemblyQualifiedName);
            var e = Assert.Throws<SynchronizationException>(() => Sync(""));
            Assert.Equal(82, e.ErrorCode);
        }

        [Fact]
        public void WithoutOptionsManagerTheRunEndsWithNotReady() {
            // With no manager named, the run fails with ErrorCode 21.
            Environment.SetEnvironmentVariable("SIDEXIS_OPTIONSMANAGER", null);
            var e = Assert.Throws<CustomizedException>(() => Sync(""));
            Assert.Equal(21, e.ErrorCode);
        }

        [Fact]
        public void XmlThatBreaksTheSchemaIsRefusedBeforeAnythingIsWritten() {
            // The partner lacks PartnerName. Validation throws ErrorCode 13 before any
            // sifiledb.ini exists.
            var e = Assert.Throws<ConfigValidationFailedException>(() => Sync(Partners("<CommunicationPartner><MailboxFilename>praxis.sld</MailboxFilename></CommunicationPartner>")));
            Assert.Equal(13, e.ErrorCode);
            Assert.False(File.Exists("sifiledb.ini"));
        }

        [Fact]
        public void RunOfTheProgramLogsToAFileInLocalApplicationData() {
            WriteConfiguration(Partners(Partner("Praxis", "praxis.sld")));
            // Runs the built executable under mono with no arguments. It finds the XML written
            // above in its working directory and inherits SIDEXIS_OPTIONSMANAGER from this
            // process.
            var startInfo = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SidexisSlidaConfiguration.exe") + "\"");
            startInfo.UseShellExecute = false;
            startInfo.WorkingDirectory = _workingDirectory;
            // On Mono, LocalApplicationData follows XDG_DATA_HOME, so the log file lands under the
            // temporary directory and is deleted with it.
            startInfo.EnvironmentVariables["XDG_DATA_HOME"] = _workingDirectory;
            using (Process process = Process.Start(startInfo)) {
                // The process must exit before ExitCode is read and before the log file is
                // complete.
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }
            string log = File.ReadAllText(Path.Combine(_workingDirectory, "SidexisSlidaConfiguration", "SidexisSlidaConfiguration.log"));
            Assert.Contains("Creating partner Praxis, mailbox praxis.sld", log);
        }

        /// <summary>
        /// Restating IOptionsManager makes interface calls to SetOption reach the hiding method
        /// below, which always returns 1. SetOptionLong still calls the base SetOption, so it
        /// writes normally.
        /// </summary>
        public class RefusingOptionsManager : OptionsManager, IOptionsManager {
            public new int SetOption(string strOption, string strValue) {
                return 1;
            }
        }
    }
}
