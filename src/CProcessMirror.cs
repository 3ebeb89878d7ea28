using System;
using System.IO;
using System.Collections;
using LANTAVIA.Libraries.Core;
using LANTAVIA.Libraries.EventLog;

namespace LANTAVIA.Libraries.ProcessModel
{
	/// <summary>
	/// CProcessMirror registers and manages groups, blocks and tags
	/// </summary>
	public abstract class CProcessMirror : CProcessTransSource, IProcessMirrorGlobalData
	{
		//
		// Events, EventHandlers & Delegates
		//

		// Methods

		internal delegate bool DoProcessOrderDelegate(CProcessOrder order);


		//
		// Private definitions
		//
		
		protected internal enum eRepResult
		{
			pmAgain,
			pmCancel,
			pmDone
		}

		private enum eState
		{
			pmsNotifyChange,
			pmsMadeUpNotify,
			pmsReadProtect,
			pmsWriteProtect,
			pmsCancelOnRWFails
		}


		//
		// Public declarations
		//


		//
		// protected declarations
		//

		// returns an empty MirrorBlock
		protected abstract CProcessBlock CreateBlock();
		// returns an empty MirrorGroup
		protected abstract CProcessGroup CreateGroup();


		//
		// private declarations
		//

		// bitmask for operating the mirror
		private CBitmask m_State = new CBitmask();

		// list of all groups
		private CProcessGroupList m_Groups = new CProcessGroupList();

		// list of all root groups {sensdesk,cfc charts,...}
		private CProcessGroupList m_RootGroups = new CProcessGroupList();

		// list of all blocks
		private CProcessBlockList m_Blocks = new CProcessBlockList();

		// recorder for the parameter history
		private CProcessRecorder m_Recorder = null;

		// variable for a recurring read order
		private CProcessOrder m_CyclicReadOrder	= null;

		// is this a nested transaction ?
		// yes -> the order isn't posted
		private int m_Nested = 0;


		//
		// Methods - private, internal, protected
		//

		private CProcessMirror() : base(null)
		{
		}


		/// <summary>
		/// constructor
		/// </summary>
		public CProcessMirror(CProcessTransServer server) : base(server)
		{
		}


		// create all groups from grouptable

		private bool CreateGroups(CProcessModelBase modelBase, CProcessGroupTable table)
		{
			CTraceLog.TraceCC(this.EventLog, "Creating groups");
			// get nr of groups
			int nGroups = table.GroupCount;
			bool nRet = true;
			// group count
			int nCreated = 0									; 
			// root group count
			int nRootCount = 0								; 
			int nIndex = 0;
			// not allocated?
			if (nRet = m_Groups.Alloc(nGroups))
			{
				// create all instances first
				for (nIndex = 0; nIndex < nGroups; nIndex++)
				{
					// get data from tables and factory
					string ident = table.GetGroupId(nIndex);
					string name = table.GetGroupName(nIndex);
					table.GetGroupType(nIndex);
					
					// now can the group be created	
					CProcessGroup group = CreateGroup();
					if (!group.Create(modelBase, ident, m_Blocks))
					{
						// Trace: error creating the group
						CTraceLog.TraceErrorCC(this.EventLog, "Error creating group {0}\n", name);
					}
					else
					{
						// add to the mirror
						group.Init(modelBase);
						m_Groups.Add(group);

						if (group.IsRoot)
							nRootCount++;

						nCreated++;
					}
				}
			}
			// Trace: alle groups created
			CTraceLog.TraceCC(this.EventLog, "{0} of {1} groups created", nCreated, nGroups);

			// alloc roorgroup list
			if (nRootCount > 0)
			{
				// The root list is only allocated here; it is filled later in MakeNavigationTrees,
				// once the trees have been built.
				nRet &= m_RootGroups.Alloc(nRootCount);
			}
	
			return nRet;
		}


		private bool CreateBlockList(CProcessModelBase modelBase, CProcessBlockTable table, CProcessBlockList blocks, bool reserve)
		{
			if (!table.Open())
			{
				CTraceLog.TraceErrorCC(this.EventLog, "Error opening block table\n");
				return false;
			}

			// get nr of blocks
			int nBlocks = table.BlockCount;
			// not allocated?
			bool nRet = true;
			if (nRet = blocks.Alloc(nBlocks, true))
			{
				nRet &= CreateBlocks(modelBase, table, blocks);
			}

			CTraceLog.TraceCC(this.EventLog, "Blocks created");
			table.Close();

			return nRet;
		}


		private bool CreateBlockList(CProcessModelBase modelBase, CProcessBlockTable table, CProcessBlockList blocks)
		{
			return CreateBlockList(modelBase, table, blocks, false);
		}


		private CProcessTag GetTag(IProcessTransId transId)
		{
			return m_Blocks.GetTag(transId);
		}


		private CProcessBlockList GetListToRegister(CProcessKey[] blockKeys)
		{
			// all blocks?
			if (blockKeys == null || (blockKeys.Length == 1 && blockKeys[0].IsEmpty))
			{
				return m_Blocks;
			}
			// no, make a subset of blocklist
			CProcessBlockList blocks = new CProcessBlockList();
			blocks.Alloc(blockKeys.Length);
			for (int nBlock = 0; nBlock < blockKeys.Length; nBlock ++)
			{
				int nPos = m_Blocks.Find(blockKeys[nBlock]);
				if (nPos != -1)
				{
					blocks.Add(m_Blocks[nPos]);
				}
			}
			return blocks;
		}


		private bool Register(CProcessKey[] blockKeys, string[] names, CProcessBlock.eRegType regType, CProcessTrigger trigger, bool notify)
		{
			if (m_Blocks.Count == 0)
			{
				CTraceLog.TraceErrorCC(this.EventLog, "No blocks defined at register");
				return false;
			}

			bool nRet = false;
			lock(this)
			{
				try
				{
					// get block list
					CProcessBlockList blocks = GetListToRegister(blockKeys);
					// Success means only that at least one block was selected, even if no block
					// registration itself succeeded.
					nRet = blocks.Count > 0;

					// block register
					for (int nBlock = 0; nBlock < blocks.Count; nBlock ++)
					{
						CProcessBlock block = blocks[nBlock];
						if (block != null)
						{
							bool nOk = false;
							if (regType == CProcessBlock.eRegType.rtTag)
							{
								nOk = block.Register(names, trigger);
							}
							else
							{
								if (names != null && names.Length == 1)								
								{
									nOk = block.Register(names[0], regType, trigger);
								}
							}

							if (nOk)
							{
								m_State.Set((int)eState.pmsNotifyChange);
							}
						}
					}

					// Notification
					if (nRet)
					{
						if (notify)
						{
							// When the cyclic order is in flight, the rebuild is deferred by
							// setting pmsMadeUpNotify instead of changing the order's tag list
							// under it.
							if (m_CyclicReadOrder.IsNotProcessed)
							{
								NotifyChange(m_CyclicReadOrder);
							}
							else
							{
								m_State.Set((int)eState.pmsMadeUpNotify);
							}
						}
					}
				}
				catch (Exception ex)
				{
					CTraceLog.TraceErrorExceptionCC(this.EventLog, ex);
				}
			}
			return nRet;
		}


		private bool Deregister(CProcessKey[] blockKeys, string[] names, CProcessBlock.eRegType regType, CProcessTrigger trigger, bool notify)
		{
			bool nRet = false;
			lock(this)
			{
				try
				{
					// get block list
					CProcessBlockList blocks = GetListToRegister(blockKeys);
					nRet = blocks.Count > 0;

					// block Deregister
					for (int nBlock = 0; nBlock < blocks.Count; nBlock ++)
					{
						CProcessBlock block = blocks[nBlock];
						if (block != null)
						{
							bool nOk = false;
							if (regType == CProcessBlock.eRegType.rtTag)
							{
								nOk = block.Deregister(names, trigger);
							}
							else
							{
								if (names != null && names.Length == 1)
								{
									nOk = block.Deregister(names[0], regType, trigger);
								}
							}

							if (nOk)
							{
								m_State.Set((int)eState.pmsNotifyChange);
							}

						}
					}

					// Notification
					if (nRet)
					{
						if (notify)
						{
							if (m_CyclicReadOrder.IsNotProcessed)
							{
								NotifyChange(m_CyclicReadOrder);
							}
							else
							{
								m_State.Set((int)eState.pmsMadeUpNotify);
							}
						}
					}
				}
				catch (Exception ex)
				{
					CTraceLog.TraceErrorExceptionCC(this.EventLog, ex);
				}
			}
			return nRet;
		}


		// before using a server variable must be accepted from the server
		private IProcessTransId ReadTransId(CProcessBlock block)
		{
			CProcessTagList tagList = block.Tags;
			string transName = block.Name;
			// The result is the transaction id with the highest MirrorId, starting from
			// cMinTransID. Ids equal to cInvTransID are still stored in the tag, but they never
			// count as the maximum.
			IProcessTransId transId = CProcessTag.cMinTransID;

            for (int i = 0; i < tagList.Count; i++)
            {
                CProcessTag tag = tagList[i];
				if (tag != null)
				{
					IProcessTransId newTransId = tag.TransId;

					// make server transaction only for templates
					if (transName != string.Empty)
					{
						// get transaction ids from server
						string trnAddress = tag.Address;
						TypeCode trnDataType = tag.DataType;
						
						newTransId = m_Provider.GetTransId(transName, trnAddress, trnDataType, newTransId);
						if (newTransId.Equals(CProcessTag.cInvTransID))
						{
							CTraceLog.TraceWarningCC(this.EventLog, "TransactionID {0}.{1} (Type: {2}) not found\n",
								transName,
								tag.Name,
								block.Type);
						}
						// the new mirror id is the maximum
						else if (newTransId.MirrorId > transId.MirrorId)
						{
							transId = newTransId;
						}
					}				
					tag.TransId = newTransId;
				}
			}
			return transId;
		}


		// create all block instances from blocktable including tags

		private bool CreateBlocks(CProcessModelBase modelBase, CProcessBlockTable table, CProcessBlockList blocks)
		{
			// get nr of blocks
			int nBlocks = table.BlockCount;
			// create all block instances first
			bool nRet = true;
			for (int nIndex = 0; nIndex < nBlocks; nIndex++)
			{
				CProcessKey blockKey = CProcessKey.cEmptyKey;
				string blockType = string.Empty;

				table.GetBlockInfo(nIndex, ref blockKey, ref blockType);

				// can the block be created?	
				CProcessBlock block;
				if ((block = CreateBlock()) == null || !block.Create(modelBase, blockKey, blockType))
				{
					// Trace: error creating the block
					CTraceLog.TraceErrorCC(this.EventLog, "Error creating block {0} ({1})\n", blockKey.Name, blockType);
				}
				else
				{
					blocks.Add(block);
				}
			}
			return nRet;
		}


		private bool IsNotPostable
		{
			// Both conditions must hold: the mirror is inside DoProcessOrder and the provider
			// reports a nested transaction. Only then must orders be run synchronously.
			get { return m_Nested > 0 && m_Provider.IsNestedTransaction; }
		}


		private bool ReadTagValue(CProcessOrder order, CProcessTag tag, ref CProcessValue prcValue)
		{
			// on sign on nec
			order.ServerCallback = null;

			// read up sign on logon data
			bool nOk = ReadProcessOrder(order);
			// ok
			prcValue = order.GetProcessValue(0);
			if (tag != null && order.GetTransId(0).Equals(tag.TransId))
			{
				tag.SetValue(prcValue, false, m_Recorder);
			}
			return nOk;
		}


		private int ReadOrder(bool isAsync, bool isForcedSync, CProcessOrder readOrder)
		{
			if (readOrder == null)
				return 0;

			int nCount = 0;
			try
			{
				if (isAsync && !isForcedSync)
				{
					readOrder.ServerCallback = new CProcessOrder.ServerCallbackDelegate(this.AsyncCallbackProcessOrder);
					m_Provider.PostOrder(readOrder);
				}
				else
				{
					readOrder.ServerCallback = null;
					int nRet = ReadOrder(readOrder);
					if (nRet >= 0)
					{
						nCount = nRet;
					}
				}
			}
			catch (Exception ex)
			{
				CTraceLog.TraceErrorExceptionCC(this.EventLog, ex);
			}
			return nCount;
		}


		private int ReadTagList(CProcessTagList tagList, CProcessOrderClient client, object[] transArgs)
		{
			if (tagList == null)
				return 0;

			// create an order instance
			CProcessOrder order = m_Provider.GetReadOrder(null, transArgs);
			if (order == null)
				return 0;

			// on nested transactions the order isn't posted
			bool nForceSync = IsNotPostable;

			// Asynchronous ?
			bool nIsAsync = (client != null) && client.IsAsynchron;

			try
			{
				// build the order list from taglist
				tagList.BuildOrder(order);
				order.Client = client;

				return ReadOrder(nIsAsync, nForceSync, order);
			}
			catch (Exception ex)
			{
				CTraceLog.TraceErrorExceptionCC(this.EventLog, ex);
			}

			m_Provider.ReleaseOrder(order);

			return 0;
		}


		private int WriteOrder(bool isAsync, bool isForcedSync, CProcessOrder writeOrder)
		{
			if (writeOrder == null)
				return 0;

			int nCount = 0;
			try
			{
				if (isAsync && !isForcedSync)
				{
					writeOrder.ServerCallback = new CProcessOrder.ServerCallbackDelegate(this.AsyncCallbackProcessOrder);
					m_Provider.PostOrder(writeOrder);
				}
				else
				{
					writeOrder.ServerCallback = null;
					nCount = WriteOrder(writeOrder);
				}
			}
			catch (Exception ex)
			{
				CTraceLog.TraceErrorExceptionCC(this.EventLog, ex);
			}
			return nCount;
		}


		private int WriteTagList(CProcessTagList tagList, CProcessOrderClient client, object[] transArgs)
		{
			if (tagList == null)
				return 0;

			// create an order instance
			CProcessOrder order = m_Provider.GetWriteOrder(null, false, transArgs);
			if (order == null)
				return 0;

			// on nested transactions the order isn't posted
			bool nForceSync = IsNotPostable;

			// Asynchronous ?
			bool nIsAsync = (client != null) && client.IsAsynchron;

			try
			{
				// build the order list from taglist
				tagList.BuildOrder(order);
				order.Client = client;

				return WriteOrder(nIsAsync, nForceSync, order);
			}
			catch (Exception ex)
			{
				CTraceLog.TraceErrorExceptionCC(this.EventLog, ex);
			}

			m_Provider.ReleaseOrder(order);

			return 0;
		}


		// analog to WriteTags, but used for pickuping the actual values from process and launch event

		private int ResolveDepend(bool forced, ref int rsvCount)
		{
			// no reading by order
			int nCount = 0;

			// pickup connected tags from all blocks
			for (int nBlock = 0; nBlock < m_Blocks.Count; nBlock ++)
			{
				CProcessBlock block = m_Blocks[nBlock];
				nCount += block.ResolveDepend(forced, m_Recorder);
			}
			rsvCount += nCount;

			return nCount;
		}


		// notify the tags of the given transaction ids about deleted records

		private void NotifyRecorded(CProcessTransIdList transIds)
		{
			for (int nIndex = 0; nIndex < transIds.Count; nIndex++)
			{
				CProcessTag tag = this.GetTag(transIds[nIndex]);
				tag.NotifyRecorded();
			}
		}


		private bool DoProcessOrder(CProcessOrder order, CProcessMirror.DoProcessOrderDelegate pDelegate)
		{
			if (m_Provider == null || order == null)
				return false;

			// count up
			m_Nested++;

			bool nRet = false;
			try
			{
				// give the order to the server
				nRet = m_Provider.ConfirmProcessOrder(order);

				nRet = nRet && this.CompleteOrder(order);
			}
			catch (Exception ex)
			{
				CTraceLog.TraceErrorExceptionCC(this.EventLog, ex);
			}

			// The counter is lowered even after an exception, because the catch above swallows it;
			// a counter left raised would force every later order to run synchronously.
			m_Nested--;

			if (!nRet)
				return false;

			// done, if all tags are suspended
			if (order.Count == order.Suspended)
				return false;

			// state 
			order.SetSubmitted();

			// do it
			return pDelegate(order);
		}


		//
		// protected internal
		//


		protected internal void SetGlobalData(CProcessBlockList blocks)
		{
			for (int nBlock = 0; nBlock < blocks.Count; nBlock ++)
			{
				CProcessBlock block = blocks[nBlock];
				if (block != null)
				{
					block.GlobalData = this;
				}
			}
		}


		protected internal CProcessOrder.eState CancelOrder(CProcessOrder order)
		{
			if (order.IsCanceled)
				return CProcessOrder.eState.osCanceled;
			return m_Provider.CancelOrder(order);
		}


		protected internal int ReadOrder(CProcessOrder order)
		{
			if (order.Count == 0)
				return 0;

			// check the read/write flag
			if (IsReadProtect)
			{
				// The order is not read, so it goes back to the server here.
				if (m_CyclicReadOrder != order)
					m_Provider.ReleaseOrder(order);
				return 0;
			}

			if (!ReadProcessOrder(order))
			{
				if (this.CancelOrder(order) != CProcessOrder.eState.osCanceled)
					return -1;
			}
			else
			{
				// if synchron, it's done here
				if (order.IsSynchron)
				{
					if (order.IsSucceeded)
					{
						// done
						return this.CallbackProcessOrder(order);
					}
					else
					{
						// not ok, but done
						bool suspended = order.IsAnyFailed || order.IsAnyCanceled;

						// done
						order.Done();

						// no need for non 'normal' suspend state
						if (!suspended)
						{
							CTraceLog.TraceErrorCC(this.EventLog, "A synchronous order was not read synchronously");
							return -1;
						}
					}
				}
			}
			return 0;
		}


		protected internal int WriteOrder(CProcessOrder order)
		{
			if (order.Count == 0)
				return 0;

			if (!WriteProcessOrder(order))
			{
				if (this.CancelOrder(order) != CProcessOrder.eState.osCanceled)
					return -1;
			}
			else
			{
				// if synchron, it's done here
				if (order.IsSynchron)
				{
					if (order.IsSucceeded)
					{
						// done
						return this.CallbackProcessOrder(order);
					}
					else
					{
						// not ok, but done
						bool suspended = order.IsAnyFailed || order.IsAnyCanceled;

						// done
						order.Done();

						// no need for non 'normal' suspend state
						if (!suspended)
						{
							CTraceLog.TraceErrorCC(this.EventLog, "A synchronous order was not written synchronously");
							return -1;
						}
					}
				}
			}
			return 0;
		}


		// normal transactions may be asynchronous
		// nested transactions comes here only
		protected internal bool DoPostedOrder(CProcessOrder order)
		{
			bool nProcessable = order.IsProcessable;
			if (nProcessable)
			{
				try
				{
					int nCount = 0;
					if (order.IsWrite)
					{
						nCount = WriteOrder(order);
					}
					if (order.IsRead)
					{
						nCount = ReadOrder(order);
					}
					if (nCount >= 0)
					{
						return true;
					}
				}
				catch (Exception ex)
				{
					CTraceLog.TraceErrorExceptionCC(this.EventLog, ex);
				}
			}
			// not performed - delete the order
			m_Provider.ReleaseOrder(order);

			return false;
		}


		// if any order is posted ... do it

		protected internal int DoPostedOrders()
		{
			// no server - no waiting order
			if (m_Provider == null)
				return 0;

			int nCount = 0;
			try
			{
				// simultaneous orders are possible
				// but they must be for the same blocks

				// get state with each order			
				CProcessOrder order = m_Provider.GetPostedOrder();
				int nCtr = 0;
				while (order != null && order.Count > 0)
				{
					CProcessOrder.eState state = order.State;
					bool isReady = (state == CProcessOrder.eState.osReady);
					bool isCanceled = order.IsCanceled;
					bool isCompleted = order.IsCompleted;
					if (isReady)
					{
						if (this.DoPostedOrder(order))
							nCtr++;
					}

					else
					if (isCompleted)
					{
						if (CallbackProcessOrder(order) >= 0)
							nCtr ++;
					}

					else
					if (isCanceled)
					{
						CallbackProcessOrder(order);
					}

					else
					{
						m_Provider.ReleaseOrder(order);
					}
				
					// process up to all orders
					order = m_Provider.GetPostedOrder();
				}
				nCount = nCtr;
			}
			catch(Exception ex)
			{
				CTraceLog.TraceErrorExceptionCC(this.EventLog, ex);
			}

			return nCount;
		}


		// read from process now out of callback
		// called out of connector (server callback) or by application

		protected internal int CallbackReadOrder(CProcessOrder order)
		{
			if (!order.IsSucceeded)
				return -1;

			// outside lock
			OrderCompleted(order);

			// order accepted by application
			if (!ConfirmAcceptOrder(order))
				return 0;

			order.ClearCounter();

			int nCount = 0;

			lock(this)
			{
				try
				{
					// no registered blocks
					if (!order.IsSyncRegistered)
					{
						// read tag values
						for (int nBlockIndex = 0; nBlockIndex < m_Blocks.Count; nBlockIndex++)
						{
							CProcessBlock block = m_Blocks[nBlockIndex];
							if (block != null)
							{

								nCount += block.ReadTags(order, null);
							}
						}
					}
					// registered only
					else
					{
						// copy tag values
						for (int nRef = 0; nRef < m_Blocks.RefCount; nRef ++)
						{
							CProcessBlock block = m_Blocks.GetRefBlock(nRef);
							if (block != null)
							{

								nCount += block.ReadTags(order, null);
							}
						}
					}
				}
				catch (Exception ex)
				{
					CTraceLog.TraceErrorExceptionCC(this.EventLog, ex);
				}
			}
			if (order.Changed != 0)
			{
				CTraceLog.TraceCC(this.EventLog, "CallbackReadOrder: {0} changed, {1} triggered\n", order.Changed, order.Trigger);

				// outside lock
				this.ResolveTags(false);
			}

			// confirmation
			this.ResponseOrder(order);

			// mark as not suspended
			order.ResetSuspended();

			// no notify here
			order.Done();

			// cyclic order - start / stop server notification
			if (order == m_CyclicReadOrder)
			{
				// The reference block list is rebuilt under the lock, as in Register.
				lock(this)
				{
					NotifyChange(order);
				}
			}

			// counted tags
			return nCount;
		}


		// write to process now out of callback
		// called out of connector (server callback) or by application

		protected internal int CallbackWriteOrder(CProcessOrder order)
		{
			if (!order.IsSucceeded)
				return -1;

			// outside lock
			OrderCompleted(order);

			// confirmation
			this.ResponseOrder(order);

			// mark as not suspended
			order.ResetSuspended();

			// no notify here
			order.Done();

			// counted blocks
			return order.Count;
		}


		// complete order - up to count = 0

		protected internal int CallbackProcessOrder(CProcessOrder order)
		{
			int nCount = 0;
			try
			{
				if (order.IsSucceeded)
				{
					// read or write
					if (order.IsRead)
						nCount = CallbackReadOrder(order);
					else
						nCount = CallbackWriteOrder(order);
				}
				else
				{
					order.Done();
				}
			}
			catch (Exception ex)
			{
				CTraceLog.TraceErrorExceptionCC(this.EventLog, ex);
			}

			// cyclic read order is released down in Quit() only
			if (m_CyclicReadOrder != order)
				m_Provider.ReleaseOrder(order);
	
			return nCount;
		}


		// all tasks completed okay 

		protected internal bool AsyncCallbackProcessOrder(CProcessOrder order)
		{
			// processed inside server environment: server calls back within a nested transaction
			if (this.IsNotPostable)
				return (CallbackProcessOrder(order) >= 0);

			// else not complete
			return m_Provider.PostOrder(order);
		}

		// complete order - up to count = 0

		protected internal CProcessMirror.eRepResult CompleteOrder(CProcessOrder order, CProcessOrder additional, int retries)
		{
			// The additional order is cleared and pmDone is returned, so CompleteOrder(order)
			// leaves its retry loop after the first pass and adds no suspended tags back to the
			// order.
			additional.Clear();
			return CProcessMirror.eRepResult.pmDone;
		}


		//mainly for derived application classes: write additional tags read back etc ...
		protected internal bool CompleteOrder(CProcessOrder order)
		{
			// confirmation
			this.ConfirmOrder(order);

			// and loop while some work to do
			int nRetries = 0;
			CProcessOrder additional = order.CloneEmpty();
			// The loop repeats only while the overload returns pmAgain, the additional order still
			// holds tags and ConfirmOrder on it reports at least one suspended tag.
			for (CProcessMirror.eRepResult repResult = CProcessMirror.eRepResult.pmAgain; repResult == CProcessMirror.eRepResult.pmAgain;)
			{
				repResult = this.CompleteOrder(order, additional, nRetries++);
				if (repResult == CProcessMirror.eRepResult.pmCancel)
				{
					return false;
				}
				// can be completed in one step
				if (repResult == CProcessMirror.eRepResult.pmDone)
				{
					break;
				}
				// can be completed in one step
				if (additional.Count == 0)
				{
					break;
				}
				// A zero result means none of the additional tags is suspended, so no more work is
				// left.
				if (this.ConfirmOrder(additional) == 0)
				{
					repResult = CProcessMirror.eRepResult.pmDone;
					break;
				}
				// again
				additional.Clear();
			}

			// return suspended tags
			for (int nTag = 0; nTag < additional.Count; nTag++)
			{
				CProcessTag tag = this.GetTag(additional.GetTransId(nTag));
				order.AddTag(tag, false);
			}
			return true;
		}


		// blocks are contained in groups - groups not registered to server www ?
		// create by block instances passed from derived class

		protected bool Create(CProcessModelBase modelBase, CProcessBlockTable table)
		{
			//
			// create blocks
			//
			CTraceLog.TraceCC(this.EventLog, "Creating blocklist");
			if (!this.CreateBlockList(modelBase, table, m_Blocks))
			{
				// Trace: error creating the blocklist
				CTraceLog.TraceErrorCC(this.EventLog, "Error creating block list\n");
				return false;
			}
			// set global data in the blocks
			SetGlobalData(m_Blocks);

			// ok
			return true;
		}


		/// <summary>
		/// Returns a instance of a block by key
		/// </summary>
		/// <param name="blockKey"></param>
		/// <returns> a CProcessBlock with the blockname </returns>
		protected CProcessBlock GetBlock(CProcessKey blockKey)
		{
			return m_Blocks.GetBlock(blockKey);
		}


		/// <summary>
		/// Returns a instance of a tag by key
		/// </summary>
		/// <param name="blockKey"></param>
		/// <param name="tagName"></param>
		/// <returns> a CProcessTag with name tagname from block with name blockname </returns>
		protected CProcessTag GetTag(CProcessKey blockKey, string tagName)
		{
			return m_Blocks.GetTag(blockKey, tagName);
		}


		/// <summary>
		/// get a list of tags from a list with transaction ids from different blocks
		/// </summary>
		/// <param name="transIds"> list of transaction ids </param>
		/// <param name="compare"> find by transaction id or name </param>
		/// <returns> a list of tag's prefiltered by block </returns>
		protected CProcessTagList GetTagListFromTransIdList(CProcessTransIdList transIds, CProcessTagList.eCompare compare)
		{
			CProcessTagList resultList = new CProcessTagList();
			if (!resultList.Alloc(transIds.Count))
				return resultList;
			for (int nTransId = 0; nTransId < transIds.Count; nTransId++)
			{
				CProcessTag tag = m_Blocks.GetTag(transIds[nTransId], compare);
				if (tag != null)
				{
					resultList.Add(tag);
				}
			}
			return resultList;
		}


		/// <summary>
		/// group trees must be made descendet, recursive starting with rootgroup
		/// </summary>
		/// <returns> true, if ok </returns>
		protected bool MakeNavigationTrees(CProcessModelBase modelBase)
		{
			CTraceLog.TraceCC(this.EventLog, "Create navigation trees");
			bool nCreated = true;

			for (int nGroup = 0; nGroup < m_Groups.Count; nGroup ++)
			{
				CProcessGroup group = m_Groups[nGroup];
				if (group.IsRoot)
				{
					if (!group.MakeNavigationTree(modelBase, m_Groups, group.Type, null))
					{
						CTraceLog.TraceErrorCC(this.EventLog, "Error creating Grouptree {0}", group.Name);
						nCreated = false;
					}
					else
					{
						m_RootGroups.Add(group);
					}
				}
			}

			CTraceLog.TraceCC(this.EventLog, "{0} Navigation trees created", m_RootGroups.Count);
			return nCreated;
		}

		/// <summary>
		/// init all blocks after block list is created
		/// </summary>
		protected bool InitBlocks(CProcessModelBase modelBase, CProcessBlockList blocks)
		{
			bool nRet = true;
			// determine cyclic variables (active variables)
			// set global data in the blocks
			for (int nBlock = 0; nBlock < blocks.Count; nBlock ++)
			{
				CProcessBlock block = blocks[nBlock];
				if (block != null)
				{
					nRet &= block.Init(modelBase);
				}
			}
			return nRet;
		}

		/// <summary>
		/// Access with blockname and tagname structures
		/// </summary>
		/// <param name="blockKey"></param>
		/// <param name="tagName"></param>
		/// <returns> a tags value by blockname and tagname </returns>
		protected CProcessValue GetValue(CProcessKey blockKey, string tagName)
		{
			CProcessValue nValue = CProcessValue.Empty;
			if (blockKey.IsEmpty || tagName == "")
			{
				CTraceLog.TraceErrorCC(this.EventLog, "Invalid tag or blockname");
				return nValue;
			}
			// get block
			CProcessBlock block = m_Blocks.GetBlock(blockKey);
			// get tag
			CProcessTag tag = (block == null) ? null : block.GetTag(tagName);

			if (tag != null)
			{
				string blockName = block.Name;
				string blockType = block.Type;

				if (!tag.IsAcquired)
					CTraceLog.TraceErrorCC(this.EventLog, "Tag {0}.{1} ({2}) is not acquired", blockName, tagName, blockType);

				nValue = tag.Value;
			}
			return nValue;
		}


		/// <summary>
		/// Access with blockname and tagname structures
		/// </summary>
		/// <param name="blockKey"></param>
		/// <param name="tagName"></param>
		/// <param name="prcValue"></param>
		/// <returns> true, if ok </returns>
		protected bool SetValue(CProcessKey blockKey, string tagName, CProcessValue prcValue)
		{
			if (blockKey.IsEmpty || tagName == "")
			{
				CTraceLog.TraceErrorCC(this.EventLog, "Invalid tag or blockname");
				return false;
			}
			// get block
			CProcessBlock block = m_Blocks.GetBlock(blockKey);
			// get tag
			CProcessTag tag = (block == null) ? null : block.GetTag(tagName);

			if (tag != null)
			{
				string blockName = block.Name;
				string blockType = block.Type;

				if (!tag.IsAcquired)
					CTraceLog.TraceErrorCC(this.EventLog, "Tag {0}.{1} ({2}) is not acquired", blockName, tagName, blockType);

				return tag.SetValue(prcValue, true, m_Recorder);
			}
			return false;
		}


		/// <summary>
		/// Set value with tag direct
		/// </summary>
		/// <param name="tag"> tag instance </param>
		/// <param name="prcValue"> value at [in] </param>
		/// <returns> true, if ok </returns>
		protected bool SetValue(CProcessTag tag, CProcessValue prcValue)
		{
			CProcessTag theTag = GetTag(tag.TransId);
			return (theTag != null && theTag.SetValue(prcValue, true, m_Recorder));
		}


		/// <summary>
		/// GroupCount - number of groups other by type
		/// </summary>
		/// <param name="groupType"> empty string is all groups, else the specified type </param>
		/// <returns> the requested group count </returns>
		protected int GroupCount(string groupType)
		{
			if (groupType == string.Empty)
				return m_Groups.Count;

			int nIndex = 0;
			for (nIndex = 0; nIndex < m_RootGroups.Count; nIndex++)
			{
				if (m_RootGroups[nIndex].Type == groupType)
					break;
			}
			// If no root group has this type, the count is 0 even when ordinary groups of the type
			// exist.
			if (nIndex == m_RootGroups.Count)
				return 0;

			int nCount = 0;
			for (nIndex = 0; nIndex < m_Groups.Count; nIndex++)
			{
				if (m_Groups[nIndex].Type == groupType)
					nCount++;
			}
			return nCount;
		}


		// return a clone of (sub)groups with type = "groupType" beginning with RootGroup

		protected CProcessGroupList GetGroups(string groupType)
		{
			// count first
			int nCount = GroupCount(groupType);
			// init result list
			CProcessGroupList result = new CProcessGroupList();
			// The result list is sized from GroupCount, so it follows the same root-group rule for
			// types.
			result.Alloc(nCount, false);
			// no groups - ready
			if (nCount == 0)
				return result;

			// copy generation
			for (int nIndex = 0; nIndex < m_Groups.Count; nIndex++)
			{
				// all groups may be read or within tree
				if (groupType == string.Empty || groupType == m_Groups[nIndex].Type)
				{
					result.Add(m_Groups[nIndex]);
				}
			}
			return result;
		}


		//
		// Overridables
		//

		/// <summary>
		/// number of blocks
		/// </summary>
		protected int BlockCount
		{
			get { return m_Blocks.Count; }
		}

		/// <summary>
		/// blocklist
		/// </summary>
		protected CProcessBlockList Blocks
		{
			get { return m_Blocks; }
		}

		protected virtual string GetGenericBlockName(string name)
		{
			return name;
		}

		/// <summary>
		/// Confirm blocks/groups to create
		/// </summary>
		protected virtual bool ConfirmCreate(CProcessModelBase modelBase)
		{
			return true;
		}

		/// <summary>
		/// Create completed - b.e. to call options
		/// </summary>
		protected virtual bool CreateCompleted(CProcessModelBase modelBase)
		{
			return true;
		}

		/// <summary>
		/// Confirm blocks/groups to init
		/// </summary>
		protected virtual bool ConfirmInit(CProcessModelBase modelBase)
		{
			return true;
		}

		/// <summary>
		/// Init completed - b.e. to call options
		/// </summary>
		protected virtual bool InitCompleted(CProcessModelBase modelBase)
		{
			return true;
		}

		/// <summary>
		/// accept a tag you need that's not registered
		/// optimized cfc blocks for example
		/// !! done inside a lock
		/// </summary>
		protected virtual bool ConfirmAcceptOrder(CProcessOrder order)
		{
			return true;
		}

		/// <summary>
		/// NotifyChange acquires the tags registered for a mirror, CComSource/CComSink - Architecture
		/// </summary>
		protected virtual int NotifyChange(CProcessOrder order)
		{
			if (order == null || !m_State.IsSet((int)eState.pmsNotifyChange))
				return 0;

			// write before unacquire
			if (m_Blocks.RefCount > 0)
				WriteTags(true, false);

			// stop cyclical read order
			CTraceLog.TraceDebugCC(this.EventLog, "Stop data acquisition ...");
			m_Provider.StopAcquisition(order);

			// no blocks and tags registered - will be killed
			order.Clear();

			// list of clients
			int nCount = 0;
			// The reference list is rebuilt from scratch; only blocks that report IsAcquired after
			// NotifyChange are referenced again.
			m_Blocks.ClearRef();

			// loop through the blocklist
			for (int nBlock = 0; nBlock < m_Blocks.Count; nBlock ++)
			{
				CProcessBlock block = m_Blocks[nBlock];

				// pickup tag states
				nCount += block.NotifyChange(order);

				// block list for data transfer
				if (block.IsAcquired)
					m_Blocks.AddRef(nBlock);
			}
			// reset roots
			m_State.Reset((int)eState.pmsNotifyChange);
			// pmsMadeUpNotify was set while the cyclic order was busy; this rebuild covers the
			// deferred request, so both flags are cleared together.
			m_State.Reset((int)eState.pmsMadeUpNotify);

			// the cyclic read order is counted up
			order.SetReady();

			// restart cyclical read order with new list
			if (m_Provider.StartAcquisition(order))
			{
				CTraceLog.TraceDebugCC(this.EventLog, "Data acquisition started, acquire {0} tags", nCount);
				return nCount;
			}

			// trace error starting data acquisition
			CTraceLog.TraceErrorCC(this.EventLog, "Error starting data acquisition");

			return -1;
		}


		/// <summary>
		/// start process data cycle
		/// </summary>
		protected virtual int PickUpWriteTags(CProcessOrder order, bool forced)
		{
			// no reading by order
			order.Clear();
			int nCount = 0;

			// pickup changed tags from all regered blocks
			for (int nBlock = 0; nBlock < m_Blocks.RefCount; nBlock ++)
			{
				CProcessBlock block = m_Blocks.GetRefBlock(nBlock);
				if (block != null)
				{
					nCount += block.PickUpWriteTags(order, forced);
				}
			}

			// Block are counted in order
			order.SetReady();

			return nCount;
		}

		// pickup write tags wait

		protected virtual int PickUpWriteTagsWait(CProcessOrder order, bool forced)
		{
			int nCount = 0;

			// synchronize thread - lock m_Blocks.RefCount and m_Blocks.GetRefBlock()
			lock(this)
			{
				// pickup changed tags from all regered blocks
				try
				{
					// pickup write tags called within lock - not in derived class
					nCount = PickUpWriteTags(order, forced);
				}
				catch (Exception ex)
				{
					CTraceLog.TraceErrorExceptionCC(this.EventLog, ex);
				}
			}
			return nCount;
		}

		/// <summary>
		/// cyclic read tags from cyclic aspect order, triggers register blocks
		/// </summary>
		protected virtual int CyclicReadTags(bool forceJoin)
		{
			// no reading by order
			if (IsReadProtect)
				return 0;

			// must have one
			if (m_CyclicReadOrder == null)
				return 0;

			// no change since last read operation
			int nCount = 0;

			// synchronize thread
			lock(this)
			{
				try
				{
					// counts changed tags
					nCount = m_CyclicReadOrder.Count;
					// The order is marked ready only if it holds tags; an empty cyclic order is
					// never sent to the server.
					if (nCount > 0)
					{
						m_CyclicReadOrder.SetReady();
						m_CyclicReadOrder.ServerCallback = null;
						m_CyclicReadOrder.SyncAcquired = true;
					}
				}
				catch (Exception ex)
				{
					CTraceLog.TraceErrorExceptionCC(this.EventLog, ex);
				}
			}

			// any tags
			if (nCount == 0)
				return 0;

			// triggers also
			nCount = ReadOrder(m_CyclicReadOrder);

			// count
			return nCount;
		}


		/// <summary>
		/// write all tags to server
		/// </summary>
		protected virtual int WriteTags(bool syncAcquired, bool forced)
		{
			// write protected
			if (IsWriteProtect)
				return 0;

			// create an order instance
			CProcessOrder order = m_Provider.GetWriteOrder(null, false, null);
			if (order == null)
				return 0;

			int nWritten =0;
			try
			{
				// GetWriteOrder returns the block
				order.SyncAcquired = true;
				// pickup changed values and conditions
				nWritten = PickUpWriteTagsWait(order, forced);
				// okay
				if (nWritten > 0)
				{
					// synchronous write
					order.ServerCallback = null;
					nWritten = WriteOrder(order);
					// a failed write is released below
					if (nWritten >= 0)
						return nWritten;
				}
				// no writes at all
				order.Done();
			}
			catch (Exception ex)
			{
				CTraceLog.TraceErrorExceptionCC(this.EventLog, ex);
			}
			// nothing to write, or error - release order
			m_Provider.ReleaseOrder(order);
			return (nWritten == 0) ? 0 : -1;
		}


		/// <summary>
		/// write to process, event when server event are allowed
		/// </summary>
		protected virtual bool ResolveTags(bool forced)
		{
			// write is protected
			this.IsReadWriteProtect = true;

			// resolve
			int nCount = 0;
			// Resolution repeats until a pass resolves nothing, because resolving one tag can make
			// others resolvable; nCount collects the total over all passes.
			do
			{
			} while (this.ResolveDepend(forced, ref nCount) > 0);

			// write back direct
			bool nOk = true;
			if (nCount != 0)
			{
				// get a write order
				CProcessOrder order = m_Provider.GetWriteOrder(null, false, null);
				if (order == null)
				{
					// The protection is lifted on every return path; if it stayed set,
					// CyclicReadTags and WriteTags would return 0 from then on.
					this.IsReadWriteProtect = false;
					return true;
				}
				// if synchron, it's done here
				try
				{
					order.Clear();

					int nSuspended = 0;
					for (int nBlock = 0; nBlock < m_Blocks.Count; nBlock ++)
					{
						CProcessBlock block = m_Blocks[nBlock];
						if (block != null)
						{
							nSuspended += block.PickUpResolvedTags(order);
						}
					}

					// The order is written only if a block handed over resolved tags; it is then
					// released on every path.
					if (nSuspended != 0)
					{
						nOk = WriteProcessOrder(order);
					}
				}
				catch (Exception ex)
				{
					CTraceLog.TraceErrorExceptionCC(this.EventLog, ex);
				}
				// error - release order
				m_Provider.ReleaseOrder(order);
			}
			this.IsReadWriteProtect = false;
			return nOk;
		}

		/// <summary>
		/// write to process, event when server event are allowed
		/// </summary>
		protected bool ResolveTagsWait(bool forced)
		{
			// synchronize thread - lock m_Blocks.RefCount and m_Blocks.GetRefBlock()
			bool nOk = false;
			lock(this)
			{
				// pickup changed tags from all regered blocks
				try
				{
					// pickup resolve tags called within lock - not in derived class
					nOk = ResolveTags(forced);
				}
				catch (Exception ex)
				{
					CTraceLog.TraceErrorExceptionCC(this.EventLog, ex);
				}
			}
			return nOk;
		}

		/// <summary>
		/// confirm a asynchronous/nested order
		/// </summary>
		protected virtual int ConfirmOrder(CProcessOrder order)
		{
			for (int nTag = 0; nTag < order.Count; nTag++)
			{
				// to derived classes itself
				IProcessTransId transId = order.GetTransId(nTag);
				CProcessTag tag = this.GetTag(transId);

				// suspend if not confirmed
				order.Suspend(nTag, !tag.ConfirmOrder(order, nTag));
			}

			// idle count
			return order.Suspended;
		}

		/// <summary>
		/// complete an asynchronous/nested order, to derived classes itself
		/// </summary>
		protected virtual void OrderCompleted(CProcessOrder order)
		{
			for (int nTag = 0; nTag < order.Count; nTag++)
			{
				// to derived classes itself
				IProcessTransId transId = order.GetTransId(nTag);
				CProcessTag tag = this.GetTag(transId);
				tag.OrderCompleted(order, nTag);
			}
		}

		/// <summary>
		/// post Asynchron orders
		/// </summary>
		protected virtual bool PostOrder(CProcessOrder order)
		{
			if (!order.IsAsynchron)
				return false;

			bool forceSync = this.IsNotPostable;
			if (order.IsRead)
			{
				// The asynchronous path is taken unless the order is nested, in which case it is
				// forced to run synchronously.
				return (ReadOrder(true, forceSync, order) >= 0);
			}
			else
			{
				return (WriteOrder(true, forceSync, order) >= 0);
			}
		}

		//
		//Further implementations
		//

		/// <summary>
		/// execute tag trigger for a mirror and all nonzero register blocks
		/// </summary>
		protected virtual void Trigger(CProcessTriggerOrder triggerOrder)
		{
			lock(this)
			{
				// trigger them by tag and block
				try
				{
					for (int nRef = 0; nRef < m_Blocks.RefCount; nRef ++)
					{
						CProcessBlock block = m_Blocks.GetRefBlock(nRef);
						if (block != null)
						{
							block.Trigger(triggerOrder);
						}
					}
					// then trigger block are called excute ...
					for (int nRef = 0; nRef < m_Blocks.RefCount; nRef ++)
					{
						CProcessBlock block = m_Blocks.GetRefBlock(nRef);
						if (block != null)
						{
							block.NotifyTriggered();
						}
					}
				}
				catch (Exception ex)
				{
					CTraceLog.TraceErrorExceptionCC(this.EventLog, ex);
				}
			}
		}

		/// <summary>
		/// confirm order after read or write to process
		/// </summary>
		protected virtual void ResponseOrder(CProcessOrder order)
		{
			for (int nTag = 0; nTag < order.Count; nTag++)
			{
				// to derived classes itself
				IProcessTransId transId = order.GetTransId(nTag);
				CProcessTag tag = this.GetTag(transId);
				tag.ResponseOrder(order, nTag);
			}
		}
		// context of callback requests may call understanding (dcom)
		protected virtual LANTAVIA.Libraries.EventLog.IEventLog EventLog
		{
			get { return null; }
		}

		//
		// internal declarations
		//

		internal bool IsReadProtect
		{
			get { return m_State.IsSet((int)eState.pmsReadProtect); }
			set { m_State.Set((int)eState.pmsReadProtect, value); }
		}

		internal bool IsWriteProtect
		{
			get { return m_State.IsSet((int)eState.pmsWriteProtect); }
			set { m_State.Set((int)eState.pmsWriteProtect, value); }
		}
		
		internal bool IsReadWriteProtect
		{
			get { return m_State.IsSet((int)eState.pmsReadProtect) && m_State.IsSet((int)eState.pmsWriteProtect); }
			set
			{
				m_State.Set((int)eState.pmsReadProtect, value);
				m_State.Set((int)eState.pmsWriteProtect, value);
			}
		}


		internal int ReadBlock(CProcessBlock block, string aspect, CProcessOrderClient.CallbackDelegate pCallback, object[] transArgs)
		{
			if (block == null)
				return 0;

			CProcessTagList tagList = new CProcessTagList();
			block.BuildTagList(aspect, tagList);
			if (tagList.Count == 0)
				return 0;

			return ReadTagList(tagList, new CProcessOrderClient(block, pCallback), transArgs);
		}


		internal int WriteBlock(CProcessBlock block, string aspect, CProcessOrderClient.CallbackDelegate pCallback, object[] transArgs)
		{
			if (block == null)
				return 0;
			
			CProcessTagList tagList = new CProcessTagList();
			block.BuildTagList(aspect, tagList);
			if (tagList.Count == 0)
				return 0;

			return WriteTagList(tagList, new CProcessOrderClient(block, pCallback), transArgs);
		}


		internal int ReadGroup(CProcessGroup group, string aspect, bool readChilds, CProcessOrderClient.CallbackDelegate pCallback, object[] transArgs)
		{
			if (group == null)
				return 0;

			CProcessTagList tagList = new CProcessTagList();
			group.BuildTagList(aspect, readChilds, tagList);
			if (tagList.Count == 0)
				return 0;

			return ReadTagList(tagList, new CProcessOrderClient(group, pCallback), transArgs);
		}


		internal int WriteGroup(CProcessGroup group, string aspect, bool writeChilds, CProcessOrderClient.CallbackDelegate pCallback, object[] transArgs)
		{
			if (group == null)
				return 0;

			CProcessTagList tagList = new CProcessTagList();
			group.BuildTagList(aspect, writeChilds, tagList);
			if (tagList.Count == 0)
				return 0;

			return WriteTagList(tagList, new CProcessOrderClient(group, pCallback), transArgs);
		}


		internal int ReadTagList(CProcessTagList tagList)
		{
			return ReadTagList(tagList, null, null);
		}


		internal int WriteTagList(CProcessTagList tagList)
		{
			return WriteTagList(tagList, null, null);
		}


		internal bool WriteTagDirect(CProcessTag tag, CProcessValue prcValue, bool syncAcquired)
		{
			if (tag == null)
				return false;

			// create an order instance
			CProcessOrder order = null;
			bool nResult = false;

			order = m_Provider.GetWriteOrder(null, false, null);
			if (order == null)
				return false;

			// if synchron, it's done here
			try
			{
				order.Clear();
				order.AddTagValue(tag, prcValue, false);
				order.SyncAcquired = syncAcquired;
				order.SetReady();
				// This write goes past the read/write protection flags, because WriteProcessOrder
				// does not check them.
				nResult = WriteProcessOrder(order);
				order.Done();
			}
			catch (Exception ex)
			{
				CTraceLog.TraceErrorExceptionCC(this.EventLog, ex);
			}

			// error - release order
			m_Provider.ReleaseOrder(order);
			return nResult;
		}


		internal bool ReadProcessOrder(CProcessOrder order)
		{
			return DoProcessOrder(order, m_Provider.ReadProcessOrder);
		}


		internal bool WriteProcessOrder(CProcessOrder order)
		{
			return DoProcessOrder(order, m_Provider.WriteProcessOrder);
		}


		//
		// public declarations
		//


		// create
		public bool Create(CProcessModelBase modelBase)
		{
			if (!modelBase.IsOpen)
			{
				CTraceLog.TraceErrorCC(this.EventLog, "Model database {0} not opened at create", modelBase.Name);
				return false;
			}
			// prepare data
			bool created = this.ConfirmCreate(modelBase);
			if (!created)
			{
				CTraceLog.TraceErrorCC(this.EventLog, "Error preparing data before initialize\n");
				return false;
			}

			// table
			CProcessGroupTable grouptable = modelBase.GetGroupTable();
			if (!grouptable.Open())
			{
				CTraceLog.TraceErrorCC(this.EventLog, "Error opening group table {0}\n", grouptable.Name);
				return false;
			}

			// create block instances first
			CProcessBlockTable blocktable = modelBase.CreateBlockTable(grouptable);
			// Blocks are created before the groups, because group.Create receives m_Blocks.
			created = this.Create(modelBase, blocktable);

			if (created)
			{
				created &= CreateGroups(modelBase, grouptable);
			}
			if (created)
			{
				created &= CreateCompleted(modelBase);
			}
			// The recorder is created even when creation fails, so the history calls can still
			// reach it.
			grouptable.Close();

			// recorder
			m_Recorder = new CProcessRecorder();

			return created;
		}


		// initialize
		public bool Init(CProcessModelBase modelBase)
		{
			if (!modelBase.IsOpen)
			{
				CTraceLog.TraceErrorCC(this.EventLog, "Model database {0} not opened at init", modelBase.Name);
				return false;
			}
			// prepare data
			bool inited = this.ConfirmInit(modelBase);
			if (!inited)
			{
				CTraceLog.TraceErrorCC(this.EventLog, "Error preparing data before initialize\n");
				return false;
			}

			//
			// init blocks
			//
			inited = InitBlocks(modelBase, m_Blocks);

			// determine cyclic variables (active variables)
			if (inited)
			{
				// initialize transaction ids
				CProcessTransId.Init();

				// read transaction ids from server
				ReadServerTransId();
			}
			// groups for tree
			if (inited && m_Groups.Count > 0)
			{
				// groups are available -- build trees of groups
				MakeNavigationTrees(modelBase);
			}

			// custom init done?
			if (inited)
			{
				inited = InitCompleted(modelBase);
				if (!inited)
				{
					CTraceLog.TraceErrorCC(this.EventLog, "Error processing data after initialize\n");
				}
			}
			// order exists always
			m_CyclicReadOrder = m_Provider.CreateProcessOrder();
			m_CyclicReadOrder.Init();

			// mark as cyclic read operation
			m_CyclicReadOrder.Read = true;
			m_CyclicReadOrder.Cyclic = true;
			m_CyclicReadOrder.SyncAcquired = true;

			if (!inited)
			{
				return false;
			}

			// ok
			if (inited)
			{
				CTraceLog.TraceCC(this.EventLog, "ProcessMirror initialized");
			}
			else
			{
				CTraceLog.TraceErrorCC(this.EventLog, "Error initializing ProcessMirror");
			}
			return true;
		}

		/// <summary>
		/// init tags from praye variables
		/// </summary>
		public bool Synchronize(bool write, bool read)
		{
			// force changes
			bool nRet = this.RegisterAll();

			if (nRet)
			{
				if (write)
				{
					CTraceLog.TraceCC(this.EventLog, "Write values for each group into process");
					nRet = (this.WriteTags(true, true) != -1);
				}

				if (read)
				{
					CTraceLog.TraceCC(this.EventLog, "Read actual values for each group from process");
					nRet &= (this.CyclicReadTags(false) != -1);
				}
			}
			// Synchronize registers all tags only for this one write or read pass and releases
			// them again afterwards, whether the pass succeeded or not.
			this.DeregisterAll();

			// ok
			if (nRet)
			{
				CTraceLog.TraceCC(this.EventLog, "ProcessMirror initialized");
			}
			else
			{
				CTraceLog.TraceErrorCC(this.EventLog, "Error initializing ProcessMirror");
			}

			// Read and write failures are reported to the caller only when pmsCancelOnRWFails is
			// set; otherwise Synchronize always returns true.
			if (m_State.IsSet((int)eState.pmsCancelOnRWFails))
				return nRet;

			return true;
		}


		/// <summary>
		/// accept server transactions and fill transaction id list with current ids
		/// </summary>
		/// <returns> returns highest transaction id </returns>
		public IProcessTransId ReadServerTransId()
		{
			IProcessTransId transId = CProcessTag.cMinTransID;

			// loop through the blocklist
			for (int nBlock = 0; nBlock < m_Blocks.Count; nBlock ++)
			{
				// read transaction id from server
				CProcessBlock block = m_Blocks[nBlock];
				if (block != null)
				{
					// accept transids
					IProcessTransId newTransId = this.ReadTransId(block);
					// maximum index of transaction ids
					m_Blocks.MaxTransId = newTransId;
					// new maximum
					if (newTransId.MirrorId > transId.MirrorId)
					{
						transId = newTransId;
					}
				}
			}
			return transId;
		}

		// invalidate old transaction ids
		public void ClearServerTransId()
		{
			// loop through the blocklist
			for (int nBlock = 0; nBlock < m_Blocks.Count; nBlock ++)
			{
				CProcessBlock block = m_Blocks[nBlock];
				block.ClearServerTransId();
			}
		}


		/// <summary>
		/// returns the current max transaction id
		/// </summary>
		public IProcessTransId MaxTransId
		{
			get { return m_Blocks.MaxTransId; }
		}


		public bool Register(CProcessKey blockKey, CProcessTrigger trigger, bool notify)
		{
			return Register(new CProcessKey[] {blockKey}, null, CProcessBlock.eRegType.rtTag, trigger, notify);
		}


		public bool Register(CProcessKey blockKey, string tagName, CProcessTrigger trigger, bool notify)
		{
			return Register(new CProcessKey[] {blockKey}, new string[] {tagName}, CProcessBlock.eRegType.rtTag, trigger, notify);
		}


		public bool Register(CProcessKey blockKey, string[] tagNames, CProcessTrigger trigger, bool notify)
		{
			return Register(new CProcessKey[] {blockKey}, tagNames, CProcessBlock.eRegType.rtTag, trigger, notify);
		}


		public bool RegisterAspect(CProcessKey blockKey, string aspect, CProcessTrigger trigger, bool notify)
		{
			return Register(new CProcessKey[] {blockKey}, new string[] {aspect}, CProcessBlock.eRegType.rtAspect, trigger, notify);
		}


		// register grou/aspect

		public bool RegisterGroup(string groupId, string aspect, CProcessTrigger trigger, bool notify)
		{
			bool nRet = true;
			lock(this)
			{
				try
				{
					int groupIndex = m_Groups.FindById(groupId);
					if (groupIndex != -1)
					{
						nRet = m_Groups[groupIndex].Register(aspect, CProcessBlock.eRegType.rtAspect, trigger);
						m_State.Set((int)eState.pmsNotifyChange); 
					}
					else
					{
						CTraceLog.TraceErrorCC(this.EventLog, "Group {0} not found at register", groupId);
						nRet = false;
					}
					if (notify)
					{
						if (m_CyclicReadOrder.IsNotProcessed)
						{
							NotifyChange(m_CyclicReadOrder);
						}
						else
						{
							m_State.Set((int)eState.pmsMadeUpNotify);
						}
					}
				}
				catch (Exception ex)
				{
					CTraceLog.TraceErrorExceptionCC(this.EventLog, ex);
				}
			}
			return nRet;
		}

		public bool RegisterAll()
		{
			return Register(null, null, CProcessBlock.eRegType.rtTag, null, true);
		}


		public bool Deregister(CProcessKey blockKey, CProcessTrigger trigger, bool notify)
		{
			return Deregister(new CProcessKey[] {blockKey}, null, CProcessBlock.eRegType.rtTag, trigger, notify);
		}


		public bool Deregister(CProcessKey blockKey, string tagName, CProcessTrigger trigger, bool notify)
		{
			return Deregister(new CProcessKey[] {blockKey}, new string[] {tagName}, CProcessBlock.eRegType.rtTag, trigger, notify);
		}


		public bool Deregister(CProcessKey blockKey, string[] tagNames, CProcessTrigger trigger, bool notify)
		{
			return Deregister(new CProcessKey[] {blockKey}, tagNames, CProcessBlock.eRegType.rtTag, trigger, notify);
		}


		public bool DeregisterAspect(CProcessKey blockKey, string aspect, CProcessTrigger trigger, bool notify)
		{
			return Deregister(new CProcessKey[] {blockKey}, new string[] {aspect}, CProcessBlock.eRegType.rtAspect, trigger, notify);
		}


		// deregister grou/aspect

		public bool DeregisterGroup(string groupId, string aspect, CProcessTrigger trigger, bool notify)
		{
			bool nRet = true;
			lock(this)
			{
				try
				{
					int groupIndex = m_Groups.FindById(groupId);
					if (groupIndex != -1)
					{
						nRet = m_Groups[groupIndex].Deregister(aspect, CProcessBlock.eRegType.rtAspect, trigger);
						m_State.Set((int)eState.pmsNotifyChange); 
					}
					else
					{
						CTraceLog.TraceErrorCC(this.EventLog, "Group {0} not found at deregister", groupId);
						nRet = false;
					}
					if (notify)
					{
						// Unlike DeregisterAspect and the other deregister calls, this tests for
						// the osReady state rather than IsNotProcessed.
						if (m_CyclicReadOrder.State == CProcessOrder.eState.osReady)
						{
							NotifyChange(m_CyclicReadOrder);
						}
						else
						{
							m_State.Set((int)eState.pmsMadeUpNotify);
						}
					}
				}
				catch (Exception ex)
				{
					CTraceLog.TraceErrorExceptionCC(this.EventLog, ex);
				}
			}
			return nRet;
		}

		/// <summary>
		/// deregister all tags on server
		/// </summary>
		public bool DeregisterAll()
		{
			return Deregister(null, null, CProcessBlock.eRegType.rtTag, null, true);
		}


		/// <summary>
		/// call all triggers in the list
		/// </summary>
		public void PanicDeregister(CProcessTriggerList triggerList)
		{
			for (int nIndex = 0; nIndex < triggerList.Count; nIndex ++)
			{
				this.Deregister(null, null, CProcessBlock.eRegType.rtTag, triggerList[nIndex], true);
			}
		}


		public CProcessTransIdArray TransIdArray
		{
			get
			{
				CProcessTransIdArray array = new CProcessTransIdArray(m_Blocks.MaxTransId);
				for (int iBlock = 0; iBlock < m_Blocks.Count; iBlock++)
				{
					CProcessBlock block = m_Blocks[iBlock];
					array.AddList(block.TransIdList);
				}
				return array;
			}
		}

		public string GetBlockType(CProcessKey blockKey, bool config)
		{
			int blockIndex = m_Blocks.Find(blockKey);
			if (blockIndex == -1)
				return string.Empty;
			return m_Blocks[blockIndex].Type;
		}


		public string GetBlockType(CProcessKey blockKey)
		{
			return GetBlockType(blockKey, false);
		}


		/// <summary>
		/// Access with blockname and tagname structures
		/// </summary>
		/// <param name="blockKey"> the blockname </param>
		/// <param name="tagName"> the tagname </param>
		/// <returns> a value object by blockname and tagname </returns>
		public CProcessValue GetValueWait(CProcessKey blockKey, string tagName)
		{
			CProcessValue value = CProcessValue.Empty;
			// synchronize thread - lock m_Blocks.RefCount and m_Blocks.GetRefBlock()
			lock(this)
			{
				// pickup changed tags from all regered blocks
				value = GetValue(blockKey, tagName);
			}
			return value;
		}

		public CProcessValue GetValueWait(CProcessTag tag)
		{
			CProcessValue value = CProcessValue.Empty;
			// synchronize thread - lock m_Blocks.RefCount and m_Blocks.GetRefBlock()
			lock(this)
			{
				CProcessTag theTag = GetTag(tag.TransId);
				if (theTag != null)	
					value = theTag.Value;
			}
			return value;
		}


		public void SetValueWait(CProcessKey blockKey, string tagName, CProcessValue prcValue)
		{
			// synchronize thread - lock m_Blocks.RefCount and m_Blocks.GetRefBlock()
			lock(this)
			{
				// pickup changed tags from all regered blocks
				try
				{
					// direct call of SetValue
					SetValue(blockKey, tagName, prcValue);
				}
				catch (Exception ex)
				{
					CTraceLog.TraceErrorExceptionCC(this.EventLog, ex);
				}
			}
		}


		public void SetValueWait(CProcessKey blockKey, string tagName, CProcessValue prcValue, bool forced)
		{
			// With forced set, the value is written straight to the process first, and then it is
			// also stored in the mirror.
			if (forced)
				WriteTagDirect(m_Blocks.GetTag(blockKey, tagName), prcValue, true);

			SetValueWait(blockKey, tagName, prcValue);
		}


		/// <summary>
		/// SetValue with waiting for process blocks etc. - no lock, called within CProcessTag.Trigger - !!
		/// </summary>
		/// <param name="tag"> tag [in] </param>
		/// <param name="prcValue"> value [in] </param>
		/// <returns> true if ok </returns>
		public bool SetValueWait(CProcessTag tag, CProcessValue prcValue)
		{
			bool nRet = false;

			// synchronize thread - lock m_Blocks.RefCount and m_Blocks.GetRefBlock()
			lock(this)
			{
				// pickup changed tags from all regered blocks
				try
				{
					// directly
					nRet = SetValue(tag, prcValue);
				}
				catch (Exception ex)
				{
					CTraceLog.TraceErrorExceptionCC(this.EventLog, ex);
				}
			}
			return nRet;
		}


		/// <summary>
		/// SetValue with waiting for process blocks etc. - no lock, called within CProcessTag.Trigger - !!
		/// </summary>
		/// <param name="tag"> tag [in] </param>
		/// <param name="prcValue"> value [in] </param>
		/// <param name="forced"> write forced to process </param>
		/// <returns> true if ok </returns>
		public bool SetValueWait(CProcessTag tag, CProcessValue prcValue, bool forced)
		{
			if (forced)
				WriteTagDirect(tag, prcValue, true);

			return SetValueWait(tag, prcValue);
		}


		/// <summary>
		/// get a groupinstance by type and ident - use it for trees
		/// </summary>
		/// <param name="groupType"> the grouptype </param>
		/// <param name="groupId"> the groupident </param>
		/// <returns> a group with the type gorupType beginning with root group </returns>
		public CProcessGroup GetRootGroup(string groupType, string groupId)
		{
			// count first
			int groupIndex = m_RootGroups.FindByType(groupType, groupId);
			if (groupIndex == -1)
			{
				CTraceLog.TraceErrorCC(this.EventLog, "RootGroup {0} ({1}) not found", groupType, groupId);
				return null;
			}

			// check next
			return m_RootGroups[groupIndex];
		}


		/// <summary>
		/// Get the root group by type
		/// </summary>
		/// <param name="groupType"> the grouptype </param>
		/// <returns> a group with the type gorupType beginning with root group </returns>
		public CProcessGroup GetRootGroup(string groupType)
		{
			return GetRootGroup(groupType, string.Empty);
		}


		/// <summary>
		/// Get a if by id and type
		/// </summary>
		/// <param name="groupId"> the groupid </param>
		/// <param name="groupType"> the grouptype </param>
		/// <returns> a group with the type goupType and id groupId </returns>
		public CProcessGroup GetGroup(string groupId, string groupType)
		{
			// count first
			int groupIndex = m_Groups.FindById(groupId, groupType);
			if (groupIndex == -1)
			{
				CTraceLog.TraceErrorCC(this.EventLog, "Group {0} ({1}) not found", groupId, groupType);
				return null;
			}

			return m_Groups[groupIndex];
		}


		/// <summary>
		/// Gey a group by its id
		/// </summary>
		/// <param name="groupId"> groupId </param>
		/// <returns> a group with groupId </returns>
		public CProcessGroup GetGroup(string groupId)
		{
			return GetGroup(groupId, string.Empty);
		}


		// read tag - bypassing

		public bool ReadTagDirect(CProcessTag tag, ref CProcessValue prcValue)
		{
			if (tag == null)
				return false;

			// create an order instance
			bool nResult = false;

			// create an order instance
			CProcessOrder order = m_Provider.GetReadOrder(null, null);
			if (order == null)
				return false;

			// if synchron, it's done here
			try
			{
				order.Clear();
				order.AddTag(tag, false);
				nResult = ReadTagValue(order, null, ref prcValue);
			}
			catch (Exception ex)
			{
				CTraceLog.TraceErrorExceptionCC(this.EventLog, ex);
			}

			// error - release order
			m_Provider.ReleaseOrder(order);
			return nResult;
		}

		public bool ReadTagDirect(CProcessKey blockKey, string tagName, ref CProcessValue prcValue)
		{
			return ReadTagDirect(m_Blocks.GetTag(blockKey, tagName), ref prcValue);
		}


		// write tag - bypassing

		public bool WriteTagDirect(CProcessTag tag, CProcessValue prcValue)
		{
			return WriteTagDirect(tag, prcValue, false);
		}


		public bool WriteTagDirect(CProcessKey blockKey, string tagName, CProcessValue prcValue)
		{
			return WriteTagDirect(m_Blocks.GetTag(blockKey, tagName), prcValue);
		}


		// async read/write from process by tag - data will be accepted by callbacks in taglist URGENT

		public bool AsyncReadTagList(CProcessTagList tagList, CProcessOrderClient client, object[] transArgs)
		{
			if (client == null || client.IsSynchron)
				return false;

			// if synchron, it's done here
			return (this.ReadTagList(tagList, client, transArgs) >= 0);
		}


		public bool AsyncWriteTagList(CProcessTagList tagList, CProcessOrderClient client, object[] transArgs)
		{
			if (client == null || client.IsSynchron)
				return false;

			// if synchron, it's done here
			return (this.WriteTagList(tagList, client, transArgs) >= 0);
		}


		// get an async order

		public CProcessOrder GetAsyncReadOrder(CProcessTagList tagList, CProcessOrderClient client, object[] transArgs)
		{
			if (tagList == null || client == null)
				return null;

			if (client.IsSynchron)
				return null;

			// create an order from the pool
			CProcessOrder order = m_Provider.GetReadOrder(null, transArgs);
			if (order == null)
				return null;

			try
			{
				// build the order list from taglist
				tagList.BuildOrder(order);
				order.ServerCallback = new CProcessOrder.ServerCallbackDelegate(this.AsyncCallbackProcessOrder);
				order.Client = client;
				order.Cyclic = false;
				return order;
			}
			catch (Exception ex)
			{
				CTraceLog.TraceErrorExceptionCC(this.EventLog, ex);
			}

			m_Provider.ReleaseOrder(order);
			return null;
		}


		// get an async order

		public CProcessOrder GetAsyncWriteOrder(CProcessTagList tagList, CProcessOrderClient client, object[] transArgs)
		{
			if (tagList == null || client == null)
				return null;

			if (client.IsSynchron)
				return null;

			// create an order from the pool
			CProcessOrder order = m_Provider.GetWriteOrder(null, false, transArgs);
			if (order == null)
				return null;

			try
			{
				// build the order list from taglist
				tagList.BuildOrder(order);
				order.ServerCallback = new CProcessOrder.ServerCallbackDelegate(this.AsyncCallbackProcessOrder);
				order.Client = client;
				order.Cyclic = false;
				return order;
			}
			catch (Exception ex)
			{
				CTraceLog.TraceErrorExceptionCC(this.EventLog, ex);
			}

			m_Provider.ReleaseOrder(order);
			return null;
		}


		//
		// parameter History
		//

		public virtual void StartRecording(string name)
		{
			// start recording of tag events
			m_Recorder.Register(name);
		}

		public virtual void StopRecording(string name, bool delete)
		{
			if (delete)
			{
				ArrayList transList = null;
				// clear all
				if (name == string.Empty)
				{
					transList = m_Recorder.Delete();
				}
				// clear one
				else
				{
					transList = m_Recorder.Delete(name);
				}
				// notify tag
				NotifyRecorded(new CProcessTransIdList(transList));
			}
			else
			{
				// stop recording of tag events
				m_Recorder.Deregister();
			}
		}

		// restore/write last recorded values back
		public virtual int RestoreRecorded(string name)
		{
			if (!m_Recorder.IsRecorded(name))
				return 0;

			int count = 0;

			lock(this)
			{
				// create an order from the pool
				CProcessOrder order = m_Provider.GetWriteOrder(null, false, null);
				try
				{
					// build the order list from taglist
					if (m_Recorder.RestoreValue(name, order))
					{
						// write back to process
						bool syncResult = false;
						// not ok
						if (syncResult)
						{
							order.ServerCallback = null;
							count = WriteOrder(order);
						}
						else
						{
							// direct set back
							for (count = 0; count < order.Count; count++)
							{
								CProcessTag tag = GetTag(order.GetTransId(count));
								tag.SetValue(order.GetProcessValue(count), true/*...to process!!)*/, null);
							}
						}
						// done
					}
					order.Done();
				}
				catch (Exception ex)
				{
					CTraceLog.TraceErrorExceptionCC(this.EventLog, ex);
				}
				m_Provider.ReleaseOrder(order);
			}

			return count;
		}

		/// <summary>
		/// regular call back from control thread
		/// </summary>
		public override bool DoWork(CProcessTriggerOrder triggerOrder)
		{
			// do posted orders
			int count = DoPostedOrders();

			// cyclic read operation for read aspect (lock inside)
			count = CyclicReadTags(false);
			// A failed read ends the cycle only when pmsCancelOnRWFails is set; otherwise the
			// cycle goes on to trigger and write.
			if (m_State.IsSet((int)eState.pmsCancelOnRWFails) && count == -1)
			{
				// not ok
				return false;
			}

			// is triggered yet
			bool ok = true;

			// outside this lock
			if (count > 0 && triggerOrder != null)
			{
				// call tag triggers ...
				Trigger(triggerOrder);
			}

			int written = WriteTags(true, false);
			return (ok && (!m_State.IsSet((int)eState.pmsCancelOnRWFails) || !(written < 0)));
		}

		// value tolerance
		public virtual CValueInterval ValueTolerance
		{
			get { return CProcessTag.cInterval; }
		}


		// range tolerance
		public virtual CValueInterval RangeTolerance
		{
			get { return CProcessTag.cInterval; }
		}


		// parameter history
		public IProcessHistory ParamHistory
		{
			get { return m_Recorder; }
		}


		public virtual object GetGlobalUnkown(string key)
		{
			return null;
		}

	}
}
