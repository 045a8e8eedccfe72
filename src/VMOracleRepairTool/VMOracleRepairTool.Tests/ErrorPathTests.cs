/*
 * Exercises the tool's failure paths. Each test builds a sample VM, removes or mismatches one
 * thing, runs the tool, then checks where the log stops and what the files still hold.
 */
namespace VMOracleRepairTool.Tests
{
    public class ErrorPathTests
    {
        /// <summary>
        /// Both rows must be rejected: setup 3470 even with Feature Release 4 installed, and setup
        /// 3471 with only Feature Release 2.
        /// </summary>
        [Theory]
        [InlineData("3470", "Feature Release 2, Feature Release 4")]
        [InlineData("3471", "Feature Release 2")]
        public void UnsupportedVersionOfEmpowerChangesNoFile(string setupVersion, string servicePacks)
        {
            using var vm = new EmpowerVm("Standalone", servicePacks, setupVersion);
            // Maps every file under the Oracle folder to its text, so the equality check catches
            // added, removed or edited files.
            var oracleFiles = () => Directory.GetFiles(vm.Oracle(""), "*", SearchOption.AllDirectories).ToDictionary(f => f, File.ReadAllText);
            var before = oracleFiles();
            vm.Start();

            Assert.EndsWith("Unsupported version of Empower" + Environment.NewLine, vm.Log);
            Assert.Equal(before, oracleFiles());
        }

        [Fact]
        public void MissingTnsNamesStopsTheRunBeforeTheServices()
        {
            using var vm = new EmpowerVm("Standalone", "Feature Release 2, Feature Release 4");
            File.Delete(vm.Admin("Oracle12c", "tnsnames.ora"));
            vm.Start();
            string log = vm.Log;

            Assert.Contains("*EditTNSNamesOra : Can not find file: ", log);
            // The lack of any StopService entry shows the run halted before it touched the
            // services.
            Assert.DoesNotContain("StopService", log);
        }

        [Fact]
        public void FailedPfileStepLeavesNoPasswordInTheFilesItLeaves()
        {
            using var vm = new EmpowerVm("Standalone", "Feature Release 2, Feature Release 4");
            File.Delete(vm.Oracle("Oracle12c/database/spfileEmpower.ora"));
            vm.Start();

            Assert.Contains("EditDatabaseFiles : Could not find file", vm.Log);
            // The pattern matches a SQLPlus user/password pair, which must not remain in the batch
            // file after the failure.
            Assert.DoesNotMatch(@"SQLPlus \w+/\w+", File.ReadAllText(vm.Oracle("Oracle12c/database/Createfile.bat")));
        }

        [Fact]
        public void ListenerThatIsNotInstalledIsTriedAgainAndEndsTheRun()
        {
            using var vm = new EmpowerVm("Client", "Feature Release 3");
            // With no status file, the listener counts as not installed, and reading its status
            // throws.
            File.Delete(vm.Services("OracleEmpower11g_4TNSListener"));
            vm.Start();
            string log = vm.Log;

            Assert.Contains("StopService   : OracleServiceEMPOWER Service Stopped", log);
            Assert.Contains("StopService   : ** Try Again **", log);
            Assert.DoesNotContain("StartService", log);
            // The missing end banner shows the retry ends the run instead of finishing it.
            Assert.DoesNotContain("END VM ORACLE REPAIR TOOL", log);
        }
    }
}
