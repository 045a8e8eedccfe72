/*
 * Checks complete successful runs. On a standalone Feature Release 4 VM, both 12c homes, the
 * database domain and both services are expected to move to the computer named in the log. On a
 * client Feature Release 3 VM, only the host in the 11g homes changes. Each assertion reads the
 * log, the printed output or the files left afterwards.
 */
namespace VMOracleRepairTool.Tests
{
    // Full runs of the tool: each pauses twice for 15 s, as the tool does.
    public class RepairJobTests
    {
        [Fact]
        public void StandaloneFeatureRelease4PointsOracleAndTheDatabaseDomainAtTheComputer()
        {
            using var vm = new EmpowerVm("Standalone", "Feature Release 2, Feature Release 4");
            string output = vm.Start();
            // Expected values follow the computer name the log reports, not a fixed name.
            string log = vm.Log, computer = vm.Computer;

            Assert.Contains("***   START VM ORACLE REPAIR TOOL   ***", log);
            Assert.Contains("***   END VM ORACLE REPAIR TOOL   ***", log);
            foreach (string home in new[] { "Oracle12c", "Oracle12cClient" })
            {
                string tnsnames = File.ReadAllText(vm.Admin(home, "tnsnames.ora"));
                Assert.Contains("(ADDRESS = (PROTOCOL = TCP)(HOST = " + computer + ")(PORT = 1521))", tnsnames);
                Assert.Contains("(SERVICE_NAME = Empower." + computer + ")", tnsnames);
                // The old port 1522 address is kept as a commented-out line rather than dropped.
                Assert.Contains("# (ADDRESS = (PROTOCOL = TCP)(HOST = OLDHOST)(PORT = 1522))", tnsnames);
                // The backup keeps the original address unchanged.
                Assert.Contains("(HOST = OLDHOST)(PORT = 1521)", File.ReadAllText(vm.Admin(home, "tnsnames.bak")));
                Assert.Contains("TCP.INVITED_NODES = (localhost, " + computer + ")", File.ReadAllText(vm.Admin(home, "sqlnet.ora")));
            }

            // the pfile was rebuilt with the new domain before the database was started with it
            Assert.Contains("File created.", output);
            Assert.Contains("ORACLE instance started with db_domain " + computer + ".", output);
            // Shows the database was never started with the old domain.
            Assert.DoesNotContain("db_domain OLDHOST", output);
            Assert.Contains("*.db_domain='" + computer + "'", File.ReadAllText(vm.Oracle("Oracle12c/database/spfileEmpower.ora")));
            // After success, the database folder holds only the spfile, so the helper files
            // created along the way are gone.
            Assert.Equal(new[] { "spfileEmpower.ora" }, Directory.GetFiles(vm.Oracle("Oracle12c/database")).Select(Path.GetFileName));
            Assert.Empty(Directory.GetFiles(vm.Oracle("Oracle12c"), "change_db_domain.*"));

            foreach (string service in new[] { "OracleServiceEMPOWER", "OracleEmpowerOracle12cTNSListener" })
            {
                Assert.Contains("StopService   : " + service + " Service Stopped", log);
                Assert.Contains("StartService  : " + service + " Service Started", log);
                // The status file holds the enum name that the service controller writes.
                Assert.Equal("Running", File.ReadAllText(vm.Services(service)));
            }
        }

        [Fact]
        public void ClientFeatureRelease3PointsTheOracle11gHomesAtTheComputerOnly()
        {
            using var vm = new EmpowerVm("Client", "Feature Release 3");
            // Read before the run, so the later comparison proves that sqlnet.ora stays untouched
            // in both client homes.
            string sqlnet = File.ReadAllText(vm.Admin("Oracle11g_4", "sqlnet.ora"));
            string output = vm.Start();
            string log = vm.Log, computer = vm.Computer;

            foreach (string home in new[] { "Oracle11g_4", "Oracle11gClient_4" })
            {
                string tnsnames = File.ReadAllText(vm.Admin(home, "tnsnames.ora"));
                Assert.Contains("(HOST = " + computer + ")(PORT = 1521)", tnsnames);
                // Only the host changes on a client; the service name keeps the old domain.
                Assert.Contains("(SERVICE_NAME = Empower.OLDHOST)", tnsnames);
                Assert.Equal(sqlnet, File.ReadAllText(vm.Admin(home, "sqlnet.ora")));
            }
            // A client run skips the spfile step and never starts a database instance.
            Assert.DoesNotContain("CreateSPFile", log);
            Assert.DoesNotContain("ORACLE instance", output);
            Assert.Contains("StopService   : OracleEmpower11g_4TNSListener Service Stopped", log);
            Assert.Contains("StartService  : OracleEmpower11g_4TNSListener Service Started", log);
            Assert.Contains("***   END VM ORACLE REPAIR TOOL   ***", log);
        }
    }
}
