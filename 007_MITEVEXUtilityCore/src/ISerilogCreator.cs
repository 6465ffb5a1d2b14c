using Serilog.Events;

namespace MITEVEX.Utility.Core
{
	/// <summary>
	/// Builds the Serilog logger that <see cref="Logger"/> writes to, and tells where its files are.
	/// Each program supplies its own (SeriloggerW10 in the WPF programs).
	/// </summary>
	public interface ISerilogCreator
	{
		string Prefix { get; set; }
		string Folder { get; set; }
		string File { get; set; }
		string FileCom { get; set; }
		string FullPath { get; }
		string FullPathCom { get; }
		string DatabaseFullPath { get; set; }
		LogEventLevel LogLevel { get; }

		Serilog.ILogger Create();
		void ChangeLogLevel(LogEventLevel level);
		void ChangeLogLevelCom(LogEventLevel level);
		void DefaultLogLevel();
	}
}
