/*
 * Loads installation settings and user accounts once, when DatabaseHelper is first used, and
 * exposes them as static data. The static constructor reads two registry values, takes a
 * connection string from the installed program's config file, then queries the Users table. Each
 * user row becomes a User, and rows whose type is Doctor also become a Doctor. If the query fails,
 * the class still initialises, holding a single placeholder user and no doctors.
 */
using System;
using System.IO;
using System.Data.SqlClient;
using System.Collections.Generic;
using Microsoft.Win32;

namespace TemplatesInstaller {
	public static class DatabaseHelper {
		private static bool isServer = false;
		private static string programDirectory;
		private static string[] logins = null;
		private static string tempDirectory = Path.GetTempPath();
		private static string baseKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\IxveLor\DoctorsOffice";
		
		public static User[] Users { get; private set; }
		public static int DoctorCount { get; private set; }
		public static string BaseConnectionString { get; private set; }
		public static Doctor[] Doctors { get; private set; }
		public static User CurrentUser { get; set; }

		static DatabaseHelper() {
			isServer = (int)Registry.GetValue(baseKey, "IsServer", 0) == 1;
			programDirectory =  (string)(Registry.GetValue(baseKey, "InstallationDirectory", ""));			

			string connstr = File.ReadAllText(programDirectory + @"\DoctorsOffice.exe.config");			
			// The text is cut from just after the equals sign and quote up to the next quote, so
			// `connectionString="Data Source=SRV;Initial Catalog=X"` yields `Data
			// Source=SRV;Initial Catalog=X`.
			BaseConnectionString = connstr.Substring(connstr.IndexOf("=\"Data Source=") + 2);	
			BaseConnectionString = BaseConnectionString.Remove(BaseConnectionString.IndexOf('"'));

			List<User> users = new List<User>();
			List<Doctor> doctors = new List<Doctor>();
			

			using (SqlConnection cn = new SqlConnection(BaseConnectionString + ";uid=UsersReader;pwd=<password>"))
			using (SqlCommand cm = new SqlCommand("SELECT LoginName, DoctorIndex, UserType FROM Users ORDER BY LoginName", cn)) {
				try {
					cn.Open();
					// The database is switched after opening, so the query runs against
					// MedicalCabinet whatever catalog the config names.
					cn.ChangeDatabase("MedicalCabinet");
					SqlDataReader reader = cm.ExecuteReader();
					while (reader.Read()) {
						User u = new User {
							DoctorIndex = (int)reader["DoctorIndex"],
							Name = reader["LoginName"].ToString(),
							UserType = (UserType)(int)reader["UserType"]
						};				
						// aggiungi	alla tabella	
						users.Add(u);
						// se è un dottore aggiungi anche a doctors
						if (u.UserType == UserType.Doctor) {							
							doctors.Add(new Doctor(u.Name, u.DoctorIndex));
						}
					}
					reader.Close();
					reader.Dispose();
				} catch {
					users.Add(new User { Name = "Impossibile connettersi al server" });
				}
			}
			Users = users.ToArray();
			// Logins keeps the same order as Users, which is sorted by LoginName.
			logins = users.ConvertAll(u => u.Name).ToArray();
			Doctors = doctors.ToArray();
			DoctorCount = doctors.Count;
		}
		
		public static string[] Logins {
			get {return logins;}
		}

		public static bool IsServer {
			get {return isServer;}
		}

		public static string ProgramDirectory {
			get {return programDirectory;}
		}
		
		/// <summary>
		/// Doctor 3 maps to the base key with "\3" appended.
		/// </summary>
		public static string GetDoctorSubKey(int doctorIndex) {
			return baseKey + @"\" + doctorIndex;
		}
		
		public static bool BillingIsShared { get; set; }
	} // end class DatabaseHelper
	

	public class Doctor	{
		public string fullName;
		public int doctorIndex;
		

		public Doctor(string fullName, int doctorIndex)	{
			this.fullName = fullName;
			this.doctorIndex = doctorIndex;
		}
		

		public override string ToString()	{
			return fullName;
		}
	} // end class Doctor

	public class User {
		public string Name { get; set; }
		public int DoctorIndex { get; set; }
		public UserType UserType { get; set; }
	} // end class User
		
	public enum UserType {Secretary = 0, Doctor = 1, Admin = 2};
} // end namespace
