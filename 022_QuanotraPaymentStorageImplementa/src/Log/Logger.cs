/*
 * Writes timestamped log lines for each issuer to two Trace listeners: a text file under Log named
 * after the current day, and a DefaultTraceListener. The first message for an issuer creates both
 * listeners, records the issuer and starts a background purge of old or oddly named log files.
 * Later messages look the listeners up by name in the process-wide Trace.Listeners collection.
 * Exceptions are logged with their type, message and stack trace, walking inner exceptions and
 * indenting aggregate children. Disposing one issuer or all of them closes and removes their
 * listeners, so the next message recreates them.
 */
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Storage.Exceptions;
using Quanotra.Payment.Storage.File;
using Quanotra.Payment.Storage.Implementation.File;
using Quanotra.Payment.Storage.Log;

using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace Quanotra.Payment.Storage.Implementation.Log
{
	// NOTE: Two listeners because DefaultTraceListener seems to stop writing to the text file
	//			 at random
	internal class Logger : ILogger
	{
		/// <summary>
		/// PurgeLogs deletes log files whose name date is more than this many days before now. A
		/// file dated 91 days back is removed, and one dated 90 days back is removed as soon as the
		/// current time is past midnight.
		/// </summary>
		private static readonly int ExpirationDays = 90;

		/// <summary>
		/// Used as a set of issuers whose listeners are registered; key and value are both the
		/// issuer.
		/// </summary>
		private readonly ConcurrentDictionary<string, string> Issuers;

		public Logger()
		{
			this.Issuers = new ConcurrentDictionary<string, string>();
			// Makes every listener flush after each write, so lines reach the file as they are
			// written.
			Trace.AutoFlush = true;
		}

		/// <summary>
		/// Flushes and closes every Trace listener in the process, not only the ones this logger
		/// added.
		/// </summary>
		~Logger()
		{
			Trace.Flush();
			Trace.Close();
		}

		public void WriteLine(IUserConfig config, Exception ex, int depth = 0)
		{
			// Two spaces per nesting level, so depth 2 gives four spaces.
			var indent = new string(' ', depth * 2);

			this.WriteLine(config);

			while (ex != null)
			{
				this.WriteIndentedLines(config, indent, ex.GetType ().FullName);
				this.WriteIndentedLines(config, indent, ex.Message);
				this.WriteIndentedLines(config, indent, ex.StackTrace);
				this.WriteLine(config);
				this.WriteLine(config);

				// Children of an aggregate are logged one level deeper, and then the loop stops
				// instead of following InnerException.
				if (ex is AggregateException)
				{
					foreach (var subEx in ((AggregateException) ex).InnerExceptions)
					{
						this.WriteLine(config, subEx, depth + 1);
					}
					break;
				}

				ex = ex.InnerException;
			}
		}

		public void WriteLine(IUserConfig config, string format, params object[] args)
		{
			this.WriteLine(config, string.Format(CultureInfo.InvariantCulture, format, args));
		}

		public void WriteLine(IUserConfig config)
		{
			this.WriteLine (config, "");
		}

		public void WriteLine(IUserConfig config, string message)
		{
			if (config == null)
			{
				return; // Without issuer, we can't properly log with parallel software
			}
			
			// Registers the issuer's listeners on first use. A FileOperationException from
			// creating the log file is raised here, outside the try below.
			this.CheckListeners(config);

			// Time + Message
			var log = string.Format(
				"[{0}] {1}",
				DateTime.Now.ToString("HH:mm:ss:fff", CultureInfo.InvariantCulture),
				message);

			try
			{
				// Listeners are found by name in the global collection. Any failure, including a
				// missing listener, is swallowed, so writing never throws from this point.
				Trace.Listeners[GetTextListenerName (config.Issuer)].WriteLine(log);
				Trace.Listeners[GetDefaultListenerName (config.Issuer)].WriteLine(log);
				Trace.Flush();
			}
			catch (Exception)
			{
				//Ignore exceptions
			}
		}

		public void Dispose(string issuer)
		{
			if (Issuers.ContainsKey (issuer))
			{
				this.RemoveDefaultListener (issuer);
				this.RemoveTextListener (issuer);

				// Forgetting the issuer makes the next message for it recreate both listeners and
				// run another purge.
				this.Issuers.TryRemove (issuer, out _);
			}
		}

		public void Dispose()
		{
			foreach (var issuer in this.Issuers.Keys)
			{
				this.RemoveDefaultListener (issuer);
				this.RemoveTextListener (issuer);
			}
			this.Issuers.Clear();
		}

		// Private
		private void CheckListeners(IUserConfig config)
		{
			if (!this.Issuers.ContainsKey(config.Issuer))
			{
				this.AddDefaultListener(config);
				this.AddTextListener(config);
				this.Issuers.TryAdd(config.Issuer, config.Issuer);
				
				// Fire and forget
				this.PurgeLogs(config).ConfigureAwait(false);
			}
		}

		private string GetTextListenerName(string issuer)
		{
			return string.Format (CultureInfo.InvariantCulture, "Quanotra.Payment.Log.Text-{0}", issuer);
		}

		private string GetDefaultListenerName(string issuer)
		{
			return string.Format (CultureInfo.InvariantCulture, "Quanotra.Payment.Log.Default-{0}", issuer);
		}

		private void AddDefaultListener(IUserConfig config)
		{
			var listener = new DefaultTraceListener
			{
				Name = this.GetDefaultListenerName(config.Issuer)
			};
			
			Trace.Listeners.Add(listener);
		}

		private void RemoveDefaultListener(string issuer)
		{
			var name = this.GetDefaultListenerName(issuer);
			this.RemoveListener (name);
		}

		private void AddTextListener(IUserConfig config)
		{
			// The file name is fixed when the listener is created, so a listener kept across
			// midnight keeps writing to the previous day's file.
			var filePath = SystemPaths.GetRealPath (config, SystemPaths.CombinePath (
				"Log", DateTime.Now.ToString ("yyyy-MM-dd", CultureInfo.InvariantCulture) + ".txt"));

			// Creates the Log directory and an empty file before the listener opens it.
			this.CreateLogFile(filePath);

			var listener = new TextWriterTraceListener(filePath)
			{
				Name = this.GetTextListenerName(config.Issuer)
			};
			
			Trace.Listeners.Add(listener);
		}

		private void RemoveTextListener(string issuer)
		{
			var name = this.GetTextListenerName(issuer);
			this.RemoveListener(name);
		}

		private void RemoveListener(string name)
		{
			// Closing before removal releases the listener's file handle.
			Trace.Listeners[name].Close();
			Trace.Listeners.Remove(name);
		}

		private void WriteIndentedLines(IUserConfig config, string indent, string text)
		{
			if (text == null)
			{
				return;
			}

			// CRLF is collapsed first so a Windows line break yields one line and not an extra
			// empty one; a lone CR or LF still splits.
			text = text.Replace("\r\n", "\n");
			var lines = text.Split(new[] { '\n', '\r' });

			foreach (var line in lines)
			{
				this.WriteLine(config, indent + line);
			}
		}

		private void CreateLogFile(string filePath)
		{
			if (!System.IO.File.Exists(filePath))
			{
				try
				{
					Directory.CreateDirectory(Path.GetDirectoryName(filePath));
					var file = System.IO.File.Create(filePath);
					file.Close();
				}
				catch (Exception ex)
				{
					throw new FileOperationException(
						string.Format(CultureInfo.InvariantCulture, "Cannot create the file located at {0}", filePath), ex);
				}
			}
		}

		private Task PurgeLogs(IUserConfig config)
		{
			return Task.Run(() =>
			{
				try
				{
					var directory = SystemPaths.GetRealPath (config, "Log");
					var filesPaths = Directory.GetFiles (directory);

					foreach (var filePath in filesPaths)
					{
						var fileName = Path.GetFileNameWithoutExtension(filePath);

						try
						{
							DateTime fileDate;
							// When the name does not parse, fileDate keeps its default value and
							// the file is deleted either way; for example notes.txt is removed.
							var isPurgeable =
								DateTime.TryParseExact(
									fileName,
									"yyyy-MM-dd",
									CultureInfo.InvariantCulture,
									DateTimeStyles.None,
									out fileDate);

							// Delete all files that doesn't follow the default name format
							// Delete all old files
							if ((DateTime.Now - fileDate).TotalDays > ExpirationDays || !isPurgeable)
							{
								System.IO.File.Delete(filePath);
							}
						}
						catch (Exception ex)
						{
							// A failure on one file is reported to the console, and the loop moves
							// on to the next file.
							Console.WriteLine("Error purging the {0} log:", fileName);
							Console.WriteLine(ex.GetFullMessage());
						}
					}
				}
				catch (Exception ex)
				{
					// Reached when the Log directory cannot be resolved or listed; in that case
					// nothing is deleted.
					Console.WriteLine("Error purging logs:");
					Console.WriteLine(ex.GetFullMessage());
				}
			});
		}
	}
}
