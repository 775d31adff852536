/*
 * Persists a list of PhysicalMouse objects as XML in one file under the local application data
 * folder, using streams opened by the injected factory. Retrieve returns an empty list in three
 * cases: the file is missing, the file is empty, or reading or deserializing fails, in which case
 * the error is logged. Put creates the folder if needed, truncates the file and writes the whole
 * list. Destroy deletes the file and then its folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Globalization;
using NLog;
using Rentalor.UI.Devices.Mice;

namespace Rentalor.UI.Devices
{
	/// <summary>
	/// Keeps mouse settings as XML in the user's local application data folder, in
	/// Rentalor\RentalorDevices.xml.
	/// </summary>
	internal class FileMouseCollectionStore : IMouseCollectionStore
	{
		public FileMouseCollectionStore(IFileStreamFactory fileStreamFactory)
		{
			FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Rentalor", "RentalorDevices.xml");
			this.FileStreamFactory = fileStreamFactory;
		}

		public IFileStreamFactory FileStreamFactory { get; set; }
		public string FilePath { get; set; }

		private static Logger Log { get; } = LogManager.GetCurrentClassLogger();

		public IReadOnlyCollection<PhysicalMouse> Retrieve()
		{
			if (!File.Exists(FilePath))
			{
				return new List<PhysicalMouse>();
			}

			try
			{
				using (var reader = new StreamReader(FileStreamFactory.CreateFileStream(FilePath)))
				{
					var serializedXml = reader.ReadToEnd();
					// An empty file yields an empty list without logging anything; deserializing
					// empty text would throw and reach the catch below.
					if (string.IsNullOrEmpty(serializedXml))
					{
						return new List<PhysicalMouse>();
					}
					var serializer = new XmlSerializer(typeof(List<PhysicalMouse>));
					using (StringReader stringReader = new StringReader(serializedXml))
					{
						return (List<PhysicalMouse>)serializer.Deserialize(stringReader);
					}
				}

			}
			catch (Exception ex)
			{
				Log.Error(ex);
			}

			return new List<PhysicalMouse>();
		}

		public void Put(List<PhysicalMouse> collection)
		{
			var directory = Path.GetDirectoryName(FilePath);
			if (!Directory.Exists(directory))
			{
				Directory.CreateDirectory(directory);
			}

			try
			{
				using (var writer = new StreamWriter(this.FileStreamFactory.CreateFileStream(FilePath)))
				{
					// Truncating first discards previous contents, so a shorter document leaves no
					// stale bytes past its end, whatever mode the factory opened the stream in.
					writer.BaseStream.SetLength(0);
					writer.BaseStream.Flush();

					var serializer = new XmlSerializer(typeof(List<PhysicalMouse>));
					using (StringWriter sw = new StringWriter(CultureInfo.InvariantCulture))
					{
						serializer.Serialize(sw, collection);
						writer.Write(sw.ToString());
					}
				}
			}
			catch (Exception ex)
			{
				// Write failures are only logged, so callers of Put get no exception or result to
				// check.
				Log.Error(ex);
			}
		}

		public void Destroy()
		{
			File.Delete(FilePath);
			// Directory.Delete without the recursive flag throws if anything else remains in the
			// folder.
			Directory.Delete(Path.GetDirectoryName(FilePath));
		}
	}
}
