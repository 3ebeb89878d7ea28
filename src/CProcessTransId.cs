using System;
using System.Threading;

namespace LANTAVIA.Libraries.ProcessModel
{
	/// <summary>
	/// Transaction id of a tag. Mirror ids are numbered from 1 by Create; ids compare by mirror id.
	/// </summary>
	[Serializable]
	public class CProcessTransId : IProcessTransId
	{
		/// <summary>
		/// One shared instance: tags test it by reference.
		/// </summary>
		public static readonly IProcessTransId cInvalid = new CProcessTransId(0);
		public static readonly IProcessTransId cMinValue = new CProcessTransId(0);
		public static readonly IProcessTransId cMaxValue = new CProcessTransId(int.MaxValue);

		private static int m_LastId = 0;

		private int m_MirrorId = 0;
		private int m_ServerId = 0;
		private string m_ServerKey = string.Empty;
		private bool m_Suspend = false;

		protected CProcessTransId(int mirrorId)
		{
			m_MirrorId = mirrorId;
		}

		/// <summary>
		/// Starts the numbering again.
		/// </summary>
		public static void Init()
		{
			m_LastId = cMinValue.MirrorId;
		}

		/// <summary>
		/// The next id; past cMaxValue the id is not valid.
		/// </summary>
		public static IProcessTransId Create()
		{
			return new CProcessTransId(Interlocked.Increment(ref m_LastId));
		}

		public int MirrorId
		{
			get { return m_MirrorId; }
		}

		public int ServerId
		{
			get { return m_ServerId; }
			set { m_ServerId = value; }
		}

		public string ServerKey
		{
			get { return m_ServerKey; }
			set { m_ServerKey = value; }
		}

		/// <summary>
		/// Create hands out each mirror id once, so every valid id is unique.
		/// </summary>
		public bool IsUnique
		{
			get { return IsValid; }
		}

		/// <summary>
		/// The server has given the id its key.
		/// </summary>
		public bool IsDefined
		{
			get { return m_ServerKey != string.Empty; }
		}

		public bool IsValid
		{
			get { return m_MirrorId > cMinValue.MirrorId && m_MirrorId <= cMaxValue.MirrorId; }
		}

		public bool Suspend
		{
			get { return m_Suspend; }
			set { m_Suspend = value; }
		}

		public bool IsEqual(IProcessTransId transId)
		{
			return transId != null && transId.MirrorId == m_MirrorId;
		}

		public override bool Equals(object obj)
		{
			return IsEqual(obj as IProcessTransId);
		}

		public override int GetHashCode()
		{
			return m_MirrorId;
		}

		public override string ToString()
		{
			return m_ServerKey == string.Empty ? m_MirrorId.ToString() : m_MirrorId + ":" + m_ServerKey;
		}

		/// <summary>
		/// A copy, so suspending it leaves the original alone.
		/// </summary>
		public IProcessTransId Clone()
		{
			return (IProcessTransId)MemberwiseClone();
		}
	}
}
