/*
 * Prints the settings DatabaseHelper exposes, then each doctor with the subkey GetDoctorSubKey
 * derives from that doctor's index.
 */
using System;

namespace TemplatesInstaller {
	class Program {
		static void Main() {
			Console.WriteLine("IsServer: {0}\nProgramDirectory: {1}\nBaseConnectionString: {2}\nLogins: {3}\nDoctorCount: {4}", DatabaseHelper.IsServer,
				DatabaseHelper.ProgramDirectory, DatabaseHelper.BaseConnectionString, string.Join(", ", DatabaseHelper.Logins), DatabaseHelper.DoctorCount);
			// Doctors may be empty, so this loop can print nothing.
			foreach (Doctor doc in DatabaseHelper.Doctors)
				Console.WriteLine(doc + ": " + DatabaseHelper.GetDoctorSubKey(doc.doctorIndex));
		}
	} // end class Program
} // end namespace
