namespace LANTAVIA.Libraries.ProcessModel
{
	/// <summary>
	/// What a caller registers to hear of changed tags; triggers compare by reference.
	/// </summary>
	public class CProcessTrigger
	{
		private string m_Aspect = string.Empty;

		public CProcessTrigger(string aspect)
		{
			m_Aspect = aspect;
		}

		public string Aspect
		{
			get { return m_Aspect; }
		}
	}
}
