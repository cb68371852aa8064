using System.Threading;

namespace Quanotra.Payment.Shell
{
	/// <summary>
	/// This class manages the application's lifetime.
	/// </summary>
	public class ProgramLifetimeManager
	{
		private static ProgramLifetimeManager instance;

		/// <summary>
		/// The application's cancellation token source.
		/// </summary>
		private readonly CancellationTokenSource CancellationSource;


		private ProgramLifetimeManager()
		{
			// The process has one source. Every token comes from it, so Exit stops both the key
			// loop in RunServer and the listening module.
			this.CancellationSource = new CancellationTokenSource();
		}


		/// <summary>
		/// Gets a cancellation token to cooperatively signal cancellations.
		/// </summary>
		public CancellationToken GetToken()
		{
			return this.CancellationSource.Token;
		}


		/// <summary>
		/// Exit the application.
		/// </summary>
		public void Exit()
		{
			// Cancellation is one-way. A second Exit call has no further effect, and the source is
			// never replaced.
			this.CancellationSource.Cancel();
		}


		/// <summary>
		/// Gets the program's lifetime manager instance.
		/// </summary>
		public static ProgramLifetimeManager Instance
		{
			get
			{
				if (ProgramLifetimeManager.instance == null)
				{
					ProgramLifetimeManager.instance = new ProgramLifetimeManager();
				}

				return ProgramLifetimeManager.instance;
			}
		}
	}
}
