using System;
using System.Windows.Forms;
using Evteria.RemoteOperator.Presenters;
using System.Xml.Serialization;
using Evteria.ComDriver;




namespace Evteria.RemoteOperator
{
    /// <summary>
    /// The Exception that the Remote Display control throws in failure events.
    /// </summary>
    public class RemoteDisplayException : Exception
    {
        /// <summary>
        /// The code lets callers tell failure kinds apart without parsing the message text.
        /// </summary>
        eRemotePlcException _errCode;

        /// <summary>
        /// Constructs a new Remote Display Exception.
        /// </summary>
        /// <param name="pExceptionMsg">The msg to be returned.</param>
        /// <param name="pErrCode">The error code the control has thrown the exception with.</param>
        public RemoteDisplayException(string pExceptionMsg, eRemotePlcException pErrCode) : base (pExceptionMsg)
        {
            _errCode = pErrCode;
        }

        /// <summary>
        /// Gets the Error code that the control has thrown the exception with.
        /// </summary>
        public eRemotePlcException ErrorCode
        {
            get { return _errCode; }
        }
    }

	/// <summary>
	/// SetCompatibleTextRenderingDefault must run before any window is created. Otherwise it throws
	/// InvalidOperationException.
	/// </summary>
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new MainForm());
		}
	}
}
