/*
 * Checks what DatabaseHelper reads at startup by running it in a fresh AppDomain for each case.
 * Load writes a temporary config file, points the Mono registry to a unique path and passes the
 * server flag as domain data. Describe then runs inside that domain and joins every DatabaseHelper
 * property into one pipe-separated string for comparison.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Xunit;
using static TemplatesInstaller.DatabaseHelper;

namespace TemplatesInstaller {
	public class DatabaseHelperTests {
		const string baseKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\IxveLor\DoctorsOffice";

		// Loads DatabaseHelper afresh, as a new process would.
		static string Load(int isServer, string dataSource) {
			// The unique path is also the domain's friendly name, which Describe stores as
			// InstallationDirectory.
			string directory = Path.GetTempPath() + Guid.NewGuid();
			File.WriteAllText(directory + @"\DoctorsOffice.exe.config", "<add connectionString=\"Data Source=" + dataSource + "\"/>");
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", directory);
			AppDomain domain = AppDomain.CreateDomain(directory, null, AppDomain.CurrentDomain.SetupInformation);
			domain.SetData("IsServer", isServer);
			domain.DoCallBack(Describe);
			return (string)domain.GetData("Loaded");
		}

		static void Describe() {
			AppDomain domain = AppDomain.CurrentDomain;
			// These registry values are written before this domain first uses DatabaseHelper.
			Registry.SetValue(baseKey, "IsServer", domain.GetData("IsServer"));
			Registry.SetValue(baseKey, "InstallationDirectory", domain.FriendlyName);
			domain.SetData("Loaded", string.Join("|", IsServer, ProgramDirectory == domain.FriendlyName, BaseConnectionString,
				string.Join(",", Array.ConvertAll(Users, u => u.Name + "/" + u.UserType + "/" + u.DoctorIndex)), string.Join(",", Logins),
				string.Join(",", Array.ConvertAll(Doctors, d => d + "/" + d.doctorIndex)), DoctorCount, GetDoctorSubKey(3)));
		}

		[Fact]
		public void UnreachableServerGivesOneUser() {
			// Port 1 with a one-second timeout fails quickly, leaving one Secretary user at index
			// 0 and no doctors.
			Assert.Equal("False|True|Data Source=127.0.0.1,1;Connect Timeout=1|Impossibile connettersi al server/Secretary/0|Impossibile connettersi al server||0|" + baseKey + @"\3", Load(0, "127.0.0.1,1;Connect Timeout=1"));
		}

		[Fact]
		public void LoadsUsersAndDoctorsFromServer() {
			// The stub prints its listening port on its first output line.
			Process server = Process.Start(new ProcessStartInfo("python3", "sqlserver.py 0 MedicalCabinet.sql") { WorkingDirectory = "../../../../stubs", UseShellExecute = false, RedirectStandardOutput = true });
			try {
				string port = server.StandardOutput.ReadLine();
				Assert.Equal("True|True|Data Source=127.0.0.1," + port + "|admin/Admin/0,bianchi/Doctor/2,rossi/Doctor/1,segreteria/Secretary/0|admin,bianchi,rossi,segreteria|bianchi/2,rossi/1|2|" + baseKey + @"\3", Load(1, "127.0.0.1," + port));
			} finally {
				// Killing the stub in finally stops it even when the assertion fails.
				server.Kill();
			}
		}
	} // end class DatabaseHelperTests
} // end namespace
