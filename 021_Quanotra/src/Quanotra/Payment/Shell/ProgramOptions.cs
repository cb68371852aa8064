namespace Quanotra.Payment.Shell
{
	/// <summary>
	/// This class holds the current application options.
	/// </summary>
	public class ProgramOptions
	{
		private static ProgramOptions instance;


		/// <summary>
		/// Message logging stays off unless the -m option turns it on.
		/// </summary>
		private ProgramOptions()
		{
			ShowMessages = false;
		}


		/// <summary>
		/// Gets or sets the flag for whether message logging is enabled or disabled.
		/// </summary>
		public bool ShowMessages
		{
			get;
			set;
		}


		/// <summary>
		/// Gets the current program options.
		/// </summary>
		public static ProgramOptions Instance
		{
			get
			{
				if (ProgramOptions.instance == null)
				{
					ProgramOptions.instance = new ProgramOptions();
				}

				return ProgramOptions.instance;
			}
		}
	}
}
