using System;

namespace LANTAVIA.Libraries.ProcessModel
{
	/// <summary>
	/// Error of one tag in an order; an empty text means success.
	/// </summary>
	[Serializable]
	public class CProcessTagErrorCode
	{
		private string m_ErrorText = string.Empty;

		public CProcessTagErrorCode()
		{
		}

		/// <summary>
		/// A new success code each time, since holders set their text on it.
		/// </summary>
		public static CProcessTagErrorCode SuccessCode
		{
			get { return new CProcessTagErrorCode(); }
		}

		public string ErrorText
		{
			get { return m_ErrorText; }
			set { m_ErrorText = value; }
		}

		public void Clear()
		{
			m_ErrorText = string.Empty;
		}
	}
}
