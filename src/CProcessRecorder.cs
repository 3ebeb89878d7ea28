/*
 * Keeps a flat list of recorded values per client, tag transaction id and property, so a client's
 * changes to tags can be undone. A tag reports each change through RecordValue. The first change
 * keeps the old value, and a change back to that value drops the record again. RestoreValue turns
 * a client's records into a CProcessOrder of old values, Delete drops records, and GetValue reads
 * the recorded value in place of the tag's current one. Clients are dot-separated names matched by
 * IsContained, and Register sets the client that the tag-only RecordValue files under.
 */
using System;
using System.Collections;
using LANTAVIA.Libraries.Core;

namespace LANTAVIA.Libraries.ProcessModel
{
	/// <summary>
	/// Class encapsulates recording process environment.
	/// </summary>
	internal class CProcessRecorder : IProcessHistory
	{
		//----------------------------------------------------------------------------
		// Protected types
		//----------------------------------------------------------------------------
		protected enum eProperty
		{
			/// <summary>
			/// Its value is the bit position tested in m_Filter.
			/// </summary>
			rpValue = 0,
		}

		//----------------------------------------------------------------------------
		// Private types
		//----------------------------------------------------------------------------		
		private struct TRecordItem
		{
			/// <summary>
			/// client is the full client name matched by IsContained; prcValue holds the value from
			/// before the client's change.
			/// </summary>
			public string					client;
			public IProcessTransId		transId;
			public eProperty				property;
			public CProcessValue			prcValue;

			public TRecordItem(string client, IProcessTransId transId, eProperty property, CProcessValue prcValue)
			{
				this.client = client;
				this.transId = transId;
				this.property = property;
				this.prcValue = prcValue;
			}
		}
		//----------------------------------------------------------------------------
		// Private members
		//----------------------------------------------------------------------------
		private string			m_Client = string.Empty;
		/// <summary>
		/// Bit mask of the properties that are recorded; IsRecordable tests a property's bit.
		/// </summary>
		private CBitmask		m_Filter = null;
		/// <summary>
		/// Records are kept in the order they were made; Restore relies on a later record for the
		/// same transaction id following an earlier one.
		/// </summary>
		private ArrayList	m_RecordList = new ArrayList();
		
		//----------------------------------------------------------------------------
		// Constructor
		//----------------------------------------------------------------------------
		public CProcessRecorder()
		{
			// Mask 1 sets bit 0, the position of rpValue, so value recording is enabled.
			uint state = 1;
	
			m_Filter = new CBitmask(state);
		}

		//----------------------------------------------------------------------------
		// Private methods
		//----------------------------------------------------------------------------
		private bool IsRecordable(eProperty property) { return m_Filter.IsSet((int)property); }

		//----------------------------------------------------------------------------
		// Private methods
		//----------------------------------------------------------------------------
		private bool IsContained(string item, string client)
		{
			// A client with more than two dot-parts matches only itself, while a shorter one
			// matches every name starting with it. For example, A.B covers A.B.x and A.B.y, but
			// A.B.x covers only A.B.x.
			string[] parts = client.Split('.');

			if (parts.Length > 2) return item == client;
			return item.StartsWith(client);
		}
		private string GetContainingClient(string client)
		{
			string[] parts = client.Split('.');

			// Takes the first two parts, e.g. A.B.x gives A.B; fewer than two parts give the empty
			// string.
			return parts.Length < 2 ? string.Empty : parts[0] + "." + parts[1];
		}

		//----------------------------------------------------------------------------
		// Protected methods
		//----------------------------------------------------------------------------
		protected void Add(string client, IProcessTransId transId, eProperty property, CProcessValue prcValue)
		{
			m_RecordList.Add(new TRecordItem(client, transId, property, prcValue));
		}

		//----------------------------------------------------------------------------
		// Protected methods
		//----------------------------------------------------------------------------
		protected int Find(IProcessTransId transId, eProperty property, int pos)
		{
			// Linear scan from pos; transaction ids are compared by IsEqual, and -1 means no
			// match.
			for (int i=pos; i<m_RecordList.Count; i++)
			{
				TRecordItem rec = (TRecordItem)m_RecordList[i];
				if (rec.transId.IsEqual(transId) && rec.property == property) return i;
			}
			return -1;
		}

		//----------------------------------------------------------------------------
		// Protected methods
		//----------------------------------------------------------------------------
		protected int Find(string client, int pos)
		{
			for (int i=pos; i<m_RecordList.Count; i++)
			{
				TRecordItem rec = (TRecordItem)m_RecordList[i];
				if (IsContained(rec.client, client)) return i;
			}
			return -1;
		}

		//----------------------------------------------------------------------------
		// Protected methods
		//----------------------------------------------------------------------------
		protected int Find(string client, IProcessTransId transId, eProperty property, int pos)
		{
			for (int i=pos; i<m_RecordList.Count; i++)
			{
				TRecordItem rec = (TRecordItem)m_RecordList[i];
				if (IsContained(rec.client, client) && 
					rec.transId.IsEqual(transId) && rec.property == property) return i;
			}
			return -1;
		}

		//----------------------------------------------------------------------------
		// Protected methods
		//----------------------------------------------------------------------------
		protected bool BuildOrder(string client, eProperty property, CProcessOrder order)
		{
			// The order is rebuilt from scratch, and each matching record becomes an unnamed tag
			// carrying its transaction id and recorded value.
			order.Clear();
			
			for (int i=0; i<m_RecordList.Count; i++)
			{
				TRecordItem rec = (TRecordItem)m_RecordList[i];
				if (IsContained(rec.client, client) && rec.property == property)
				{
					CProcessTag				tag = new CProcessTag(string.Empty, rec.transId);
					
					order.AddTagValue(tag, rec.prcValue, false);
				}
			}
			order.SetReady();
			
			// False when the client has nothing recorded for the property.
			return order.Count > 0;
		}

		//----------------------------------------------------------------------------
		// Protected methods
		//----------------------------------------------------------------------------
		protected void Remove(string client, ArrayList transIds)
		{
			// Runs backwards so RemoveAt does not shift records not yet visited; each removed
			// transaction id is added to transIds once.
			for (int i=m_RecordList.Count-1; i>=0; i--)
			{
				TRecordItem rec = (TRecordItem)m_RecordList[i];
				if (IsContained(rec.client, client))
				{
					m_RecordList.RemoveAt(i);
					if (transIds.Contains(rec.transId) == false)
						transIds.Add(rec.transId);
				}
			}
		}

		//----------------------------------------------------------------------------
		// Protected methods
		//----------------------------------------------------------------------------
		protected void Remove(IProcessTransId transId)
		{
			for (int i=m_RecordList.Count-1; i>=0; i--)
			{
				// == on the interface type compares references, unlike the IsEqual used by Find.
				if (((TRecordItem)m_RecordList[i]).transId == transId) m_RecordList.RemoveAt(i);
			}
		}

		//----------------------------------------------------------------------------
		// Protected methods
		//----------------------------------------------------------------------------
		protected bool RecordProperty(string client, IProcessTransId transId, eProperty property, 
			CProcessValue oldValue, CProcessValue newValue)
		{
			// With no record yet, the old value is stored and true is returned. A record whose
			// value differs from the new value stays untouched and also returns true. A new value
			// equal to the recorded one means the tag is back at its original, so the record is
			// dropped and false is returned. E.g. 5 to 7 records 5, 7 to 9 keeps 5, and 9 to 5
			// removes the record.
			int pos = Find(client, transId, property, 0);	
			if (pos == -1) Add(client, transId, property, oldValue);
			else
			{
				if (((TRecordItem)m_RecordList[pos]).prcValue != newValue) return true;
				m_RecordList.RemoveAt(pos);
			}

			return (pos == -1);
		}

		//----------------------------------------------------------------------------
		// Protected methods
		//----------------------------------------------------------------------------
		protected bool Restore(string client, eProperty property, CProcessOrder order)
		{
			if (!BuildOrder(client, property, order)) return false;

			// search for the client caused event
			for (int i=0; i<order.Count; i++)
			{	
				// check for second step rerouting				
				IProcessTransId transId = order.GetTransId(i);

				// pos1 is this client's record and pos2 a later record by any client for the same
				// tag. When pos2 exists, the tag is taken out of the order and the later record
				// inherits this client's old value, so the later client restores to the original.
				// This client's own record is removed either way.
				int	pos1 = Find(client, transId, property, 0);
				int pos2 = Find(transId, property, pos1+1);
				if (pos2 != -1) 
				{
					TRecordItem		rec1 = (TRecordItem)m_RecordList[pos1];
					TRecordItem		rec2 = (TRecordItem)m_RecordList[pos2];
						
					// The order shrinks, so the next entry moves to this index.
					if (order.RemoveTag(new CProcessTag(string.Empty, rec1.transId))) i--;
					rec2.prcValue = rec1.prcValue;
					m_RecordList[pos2] = rec2;
				}

				m_RecordList.RemoveAt(pos1);
			}

			return true;
		}

		//----------------------------------------------------------------------------
		// Public methods
		//----------------------------------------------------------------------------
		public bool RecordValue(string client, CProcessTag tag, CProcessValue prcValue, bool isOldValue)
		{
			// Returns false when the rpValue bit is not set in the filter.
			if (!IsRecordable(eProperty.rpValue)) return false;
			
			// isOldValue tells whether prcValue is the old value with the tag already updated, or
			// the new value with the tag still holding the old one.
			CProcessValue	oldValue = isOldValue ? prcValue : tag.Value;
			CProcessValue	newValue = isOldValue ? tag.Value : prcValue;
			
			return RecordProperty(client, tag.TransId, eProperty.rpValue, oldValue, newValue);
		}

		//----------------------------------------------------------------------------
		// Public methods
		//----------------------------------------------------------------------------
		public bool RecordValue(CProcessTag tag, CProcessValue prcValue, bool isOldValue)
		{
			// The current client is rewritten to its first two parts plus the tag name, e.g. A.B.x
			// with tag T becomes A.B.T, and the record is filed under that name. A client with
			// fewer than two parts records nothing.
			string	client = GetContainingClient(m_Client);
	
			if (client == string.Empty) return false;
			Register(client + "." + tag.Name);
			if (m_Client == string.Empty) return false;
			
			return RecordValue(m_Client, tag, prcValue, isOldValue);
		}

		//----------------------------------------------------------------------------
		// Public methods
		//----------------------------------------------------------------------------
		public bool IsRecorded(string client) { return Find(client, 0) != -1; }

		//----------------------------------------------------------------------------
		// Public methods
		//----------------------------------------------------------------------------
		public bool RestoreValue(string client, CProcessOrder order)
		{
			return Restore(client, eProperty.rpValue, order);
		}

		//----------------------------------------------------------------------------
		// Public methods
		//----------------------------------------------------------------------------
		public ArrayList Delete(string client)
		{
			ArrayList	transIds = new ArrayList();

			// After the client's own records are dropped, every record from any client on the same
			// transaction ids goes too; those ids are returned.
			Remove(client, transIds);
			for (int i=0; i<transIds.Count; i++) Remove((IProcessTransId)transIds[i]);

			return transIds;
		}

		//----------------------------------------------------------------------------
		// Public methods
		//----------------------------------------------------------------------------
		public ArrayList Delete()
		{
			ArrayList transIds = new ArrayList();

			// Collects each distinct transaction id before clearing all records.
			for (int i=0; i<m_RecordList.Count; i++)
			{
				TRecordItem	rec = (TRecordItem)m_RecordList[i];
				if (transIds.Contains(rec.transId) == false) transIds.Add(rec.transId);
			}
			m_RecordList.Clear();

			return transIds;
		}

		//----------------------------------------------------------------------------
		// Public methods
		//----------------------------------------------------------------------------
		public bool IsRegistered(string client)
		{
			return m_Client == client;
		}

		//----------------------------------------------------------------------------
		// Public methods
		//----------------------------------------------------------------------------
		public string Register(string client)
		{
			string	oldClient = m_Client;

			m_Client = client;
			// Returns the previous client so a caller can put it back.
			return oldClient;
		}

		//----------------------------------------------------------------------------
		// Public methods
		//----------------------------------------------------------------------------
		public void Deregister()
		{
			m_Client = string.Empty;
		}

		//----------------------------------------------------------------------------
		// Public methods
		//----------------------------------------------------------------------------
		public CProcessValue GetValue(string client, CProcessTag tag)
		{
			for (int i=0; i<m_RecordList.Count; i++)
			{
				TRecordItem rec = (TRecordItem)m_RecordList[i];
				// An empty client matches records of every client. The first record for the tag's
				// transaction id wins; without one, the tag's current value is returned.
				if (client != string.Empty && client != rec.client) continue;
				if (tag.TransId.IsEqual(rec.transId)) return rec.prcValue;
			}
			return tag.Value;
		}
	}
}
