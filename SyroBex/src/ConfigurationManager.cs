/*
 * Saves and loads any serializable object graph, such as a Configuration, as SOAP in a file. Both
 * methods catch every exception and report failure only as null or false.
 */
using System;
using System.Runtime.Serialization.Formatters.Soap;
using System.IO;

namespace SyroBex
{
	/// <summary>
	/// Provides a static interface to (de)serialize a object (graph)
	/// to/from a file.
	/// </summary>
	public class ConfigurationManager
	{
		public static object load(System.IO.FileInfo file)
		{
			try	{

				// A missing or unreadable file, or content that is not a valid SOAP graph, makes
				// load return null.
				using (Stream f = File.Open(file.FullName, FileMode.Open, FileAccess.Read)) {
					SoapFormatter formatter = new SoapFormatter();

					object obj = formatter.Deserialize(f);

					f.Close();

					return obj;
				}

			} catch (Exception) {

				return null;

			}
		}

		public static bool store(object obj, System.IO.FileInfo file)
		{
			try {

				// FileMode.Create replaces any existing file content.
				using (Stream f = File.Open(file.FullName, FileMode.Create, FileAccess.Write)) {
					SoapFormatter formatter = new SoapFormatter();

					formatter.Serialize(f, obj);
				
					f.Close();

					return true;
				}

			} catch (Exception) {

			    return false;

			}
		}
	}
}
