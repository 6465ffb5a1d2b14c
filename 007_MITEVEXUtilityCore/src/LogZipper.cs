/*
 * Packs the newest or all log files, optional communication logs and database files into a zip for
 * a bug report. ZipLastLog first runs ZipLogInit for checks and cleanup, then pauses Logger so the
 * files are released. ZipLogStart then writes a .enc copy of each file and adds it as an entry,
 * and logging restarts in finally. The .enc copies stay in the log folder until Dispose deletes
 * them. The static Zip and UnZip helpers work on their own.
 */
using System;
using System.IO;
using System.Linq;
using System.IO.Compression;
using System.Collections.Generic;

namespace MITEVEX.Utility.Core
{
	public sealed class LogZipper : IDisposable
	{
		// ZipLastLog C/D ------------------------------------------------------------
		public string ZipLastLog(bool reverse, bool comFile, bool allLogs, string logFileNamePrefix = "")
		{
			// With the default empty prefix the archive path is Logger.Folder plus "log.zip"; a
			// prefix such as "dev_" gives "dev_log.zip". Any old archive there is deleted first,
			// because Create mode fails on an existing file.
			string logZipFile = ZipLogInit(logFileNamePrefix);
			if (String.IsNullOrEmpty(logZipFile))
				return null;

			try
			{
				Logger.F("LOG_ZIPPER | Pausing logging");
				// Closes the loggers and blocks their re-creation until BugReportStop, so the log
				// files can be read. Logger calls made meanwhile, including those inside
				// ZipLogStart, print to the console.
				Logger.BugReportStart();

				bool zipped = false;
				using (var zip = ZipFile.Open(logZipFile, ZipArchiveMode.Create))
				{
					zipped = ZipLogStart(zip, logZipFile, reverse, comFile, allLogs);
				}

				// The path is returned only when ZipLogStart added at least one entry; otherwise
				// the method falls through to null even though an empty archive was written.
				if (zipped && File.Exists(logZipFile))
				{
					Logger.F("LOG_ZIPPER | Returning {zip}", logZipFile);
					return logZipFile;
				}
			}
			catch (Exception ex)
			{
				Logger.E("LOG_ZIPPER | Generic", ex, "ZipLastLog");
			}
			finally
			{
				Logger.BugReportStop();
				Logger.F("LOG_ZIPPER | Restarted logging");
			}

			return null;
		}

		public bool ZipLastLog(string zipFile, bool reverse, bool comFile, bool allLogs)
		{
			try
			{
				// Called without a prefix, ZipLogInit only checks the folder, lists files and
				// deletes leftover .enc copies, and its result is not used. Update mode keeps any
				// entries already in zipFile.
				ZipLogInit();

				Logger.F("LOG_ZIPPER | Pausing logging");
				Logger.BugReportStart();

				bool zipped = false;
				using (var zip = ZipFile.Open(zipFile, ZipArchiveMode.Update))
				{
					zipped = ZipLogStart(zip, zipFile, reverse, comFile, allLogs);
				}

				if (zipped && File.Exists(zipFile))
				{
					Logger.F("LOG_ZIPPER | Returning {zip}", zipFile);
					return true;
				}
			}
			catch (Exception ex)
			{
				Logger.E("LOG_ZIPPER | Generic", ex, "ZipLastLog");
			}
			finally
			{
				Logger.BugReportStop();
				Logger.F("LOG_ZIPPER | Restarted logging");
			}

			return false;
		}

		/// <summary>
		/// Deletes the .enc copies that ZipLogStart left in the log folder, so call it after
		/// zipping is finished. Errors here are logged, not thrown.
		/// </summary>
		public void Dispose()
		{
			// CLEANING .TMP
			try
			{
				if (string.IsNullOrWhiteSpace(Logger.Folder))
				{
					Logger.E("LOG_ZIPPER | Logger not inited", null, "Dispose");
					return;
				}

				if (!Directory.Exists(Logger.Folder))
				{
					Logger.E("LOG_ZIPPER | Logger folder not exists", null, "Dispose");
					return;
				}

				foreach (var logFileSingle in Directory.GetFiles(Logger.Folder, "*.enc"))
					File.Delete(logFileSingle);
			}
			catch (Exception ex)
			{
				Logger.E("LOG_ZIPPER | Failed disposing", ex, "Dispose");
			}
		}


		// ZIP C/D --------------------------------------------------------------
		public static void Zip(byte[] contentToZip, string fullZipPath)
		{
			string tmpPath = null;
			try
			{
				// The bytes go through a temporary file because the path overload builds the entry
				// from a file on disk.
				tmpPath = Path.GetTempFileName();
				File.WriteAllBytes(tmpPath, contentToZip);

				Zip(tmpPath, fullZipPath);
			}
			catch (Exception ex)
			{
				if (!string.IsNullOrWhiteSpace(tmpPath) && File.Exists(tmpPath))
					File.Delete(tmpPath);

				throw ex;
			}
		}

		public static void Zip(string fullSourcePath, string fullZipPath)
		{
			if (String.IsNullOrEmpty(fullZipPath))
				throw new ArgumentNullException("Zip path missing");
			if (String.IsNullOrEmpty(fullSourcePath))
				throw new ArgumentNullException("Source path missing");

			// ZIP
			using (var zip = ZipFile.Open(fullZipPath, ZipArchiveMode.Create))
			{
				// The entry is named after the zip file minus its last extension, e.g.
				// "out/report.txt.zip" holds one entry "report.txt".
				zip.CreateEntryFromFile(fullSourcePath, Path.GetFileNameWithoutExtension(fullZipPath), CompressionLevel.Optimal);
			}
		}

		public static string UnZip(string fullZipPath)
		{
			if (String.IsNullOrEmpty(fullZipPath))
				throw new ArgumentNullException("Zip path missing");

			// UNZIP
			string tempFolder = Path.GetTempFileName();
			File.Delete(tempFolder);
			Directory.CreateDirectory(tempFolder);
			using (var zip = ZipFile.Open(fullZipPath, ZipArchiveMode.Read))
			{
				zip.ExtractToDirectory(tempFolder);
				return tempFolder;
			}
		}


		// LOG ZIPPER ---------------------------------------------------------------------------
		private string ZipLogInit(string logZipFileNamePrefix = null)
		{
			try
			{
				if (string.IsNullOrWhiteSpace(Logger.Folder))
				{
					Logger.E("LOG_ZIPPER | Logger not inited", null, "ZipLogInit");
					return null;
				}

				if (!Directory.Exists(Logger.Folder))
				{
					Logger.E("LOG_ZIPPER | Logger folder not exists", null, "ZipLogInit");
					return null;
				}

				string logZipFile = null;
				// A null prefix means checks only and a null return. Any non-null prefix, even an
				// empty one, builds the archive path and removes a stale archive.
				if (!(logZipFileNamePrefix is null))
				{
					logZipFile = Path.Combine(Logger.Folder, logZipFileNamePrefix + "log.zip");
					if (File.Exists(logZipFile))
						File.Delete(logZipFile);
				}

				// LOG FILES
				foreach (var log in Directory.GetFiles(Logger.Folder))
				{
					FileInfo info = new FileInfo(log);
					Logger.W("LOG_ZIPPER | Log files: " + log + " " + info.Length.ToString("N"), "ZipLogInit");
				}

				// DB FILES
				if (!string.IsNullOrWhiteSpace(Logger.DatabaseFullPath))
				{
					if (!File.Exists(Logger.DatabaseFullPath))
						Logger.E("LOG_ZIPPER | Can't zip database '" + Logger.DatabaseFullPath + "'", null, "ZipLogInit");

					string dir = Path.GetDirectoryName(Logger.DatabaseFullPath);

					if (Directory.Exists(dir))
					{
						Logger.W("LOG_ZIPPER | DB files in " + dir + ": ", "ZipLogInit");

						foreach (var log in Directory.GetFiles(dir))
						{
							FileInfo info = new FileInfo(log);
							Logger.W("LOG_ZIPPER | DB files: " + log + " " + info.Length.ToString("N0"), "ZipLogInit");
						}
					}
					else
						Logger.E("LOG_ZIPPER | DB files not found. Directory not existent", null, "ZipLogInit");
				}

				// .TMP
				foreach (var logFileSingle in Directory.GetFiles(Logger.Folder, "*.enc"))
				{
					Logger.W("LOG_ZIPPER | Logs cleaning: " + logFileSingle, "ZipLogInit");
					File.Delete(logFileSingle);
				}

				// ZIP
				return logZipFile;
			}
			catch (Exception ex)
			{
				Logger.E("LOG_ZIPPER | Failed log zipping checks", ex, "ZipLogInit");
				return null;
			}
		}


		private bool ZipLogStart(ZipArchive zip, string zipFile, bool reverse, bool comFile, bool allLogs)
		{
			List<string> logFiles = new List<string>();
			bool zipped = false;

			// LOG
			if (!allLogs)
			{
				// Without allLogs only the name that sorts last is taken, e.g. app_2.log over
				// app_1.log; an empty folder adds nothing.
				string logFile = Directory.GetFiles(Logger.Folder, "*.log").OrderBy(s => s).LastOrDefault();
				if (!string.IsNullOrWhiteSpace(logFile))
					logFiles.Add(logFile);
			}
			else
				foreach (var log in Directory.GetFiles(Logger.Folder, "*.log"))
					logFiles.Add(log);

			// LOGCOM
			if (comFile)
			{
				if (!allLogs)
				{
					string logFile = Directory.GetFiles(Logger.Folder, "*.logcom").OrderBy(s => s).LastOrDefault();
					if (!string.IsNullOrWhiteSpace(logFile))
						logFiles.Add(logFile);
				}
				else
					foreach (var log in Directory.GetFiles(Logger.Folder, "*.logcom"))
						logFiles.Add(log);
			}

			// DB
			if (!string.IsNullOrWhiteSpace(Logger.DatabaseFullPath))
			{
				if (!allLogs)
				{
					if (!File.Exists(Logger.DatabaseFullPath))
						Logger.E("LOG_ZIPPER | Can't zip database '" + Logger.DatabaseFullPath + "'", null, "ZipLogStart");
					else
					{
						logFiles.Add(Logger.DatabaseFullPath);
						Logger.I("LOG_ZIPPER | Added to zip database " + Logger.DatabaseFullPath, "ZipLogStart");
					}
				}
				else if (allLogs)
				{
					string dir = Path.GetDirectoryName(Logger.DatabaseFullPath);
					if (Directory.Exists(dir))
						foreach (var log in Directory.GetFiles(dir, "*.db3"))
						{
							logFiles.Add(log);
							Logger.I("LOG_ZIPPER | Added to zip database " + log, "ZipLogStart");
						}
				}
			}

			// COMPRESSION
			foreach (var logFile in logFiles)
			{
				// Database files, matched by extension regardless of case, are copied byte for
				// byte and are not inverted even when reverse is set.
				if (Path.GetExtension(logFile).ToUpperInvariant() == ".DB3")
				{
					// ZIP CREATION
					var logFileSingle = Path.Combine(Logger.Folder, Path.GetFileName(logFile) + ".enc");
					File.Copy(logFile, logFileSingle);
					zip.CreateEntryFromFile(logFileSingle, Path.GetFileName(logFileSingle), CompressionLevel.Optimal);
					Logger.F("LOG_ZIPPER | Zipped db={Db} into {Zip}", logFileSingle, zipFile);

					zipped = true;
				}
				else
				{
					// Text logs get their .enc copy beside the source. Whitespace-only lines are
					// dropped, and every kept line ends with CR LF whatever its original ending.
					var logFileSingle = logFile + ".enc";
					using (StreamReader txtIn = File.OpenText(logFile))
					using (FileStream txtOut = new FileStream(logFileSingle, FileMode.OpenOrCreate))
					{
						string line;
						do
						{
							line = txtIn.ReadLine();

							if (!string.IsNullOrWhiteSpace(line))
							{
								var bytes = System.Text.Encoding.UTF8.GetBytes(line);

								// \r
								byte c13 = 13;
								// \n
								byte c10 = 10;

								if (reverse)
								{
									// Reverse complements every byte, line ends included: 'A' 0x41
									// becomes 0xBE, CR 13 becomes 242 and LF 10 becomes 245.
									// Complementing again restores the text.
									for (int i = 0; i < bytes.Length; i++)
										bytes[i] = (byte)~bytes[i];
									c13 = (byte)~c13;
									c10 = (byte)~c10;
								}

								txtOut.Write(bytes, 0, bytes.Length);
								txtOut.WriteByte(c13);
								txtOut.WriteByte(c10);
							}
						}
						while (line != null);
					}

					// ZIP CREATION
					zip.CreateEntryFromFile(logFileSingle, Path.GetFileName(logFileSingle), CompressionLevel.Optimal);
					Logger.F("LOG_ZIPPER | Zipped log={Log} into {Zip}", logFileSingle, zipFile);

					zipped = true;
				}
			}

			return zipped;
		}
	}
}
