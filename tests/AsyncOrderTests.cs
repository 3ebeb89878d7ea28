/*
 * Checks asynchronous reads and writes of a tag list through the plant mirror: the calls only
 * queue an order, and the next DoWork completes it and calls the client's callback once. The class
 * records each completed order together with the tag value seen at callback time, so a test can
 * tell whether the value was taken over before the client ran. Orders can also be built with
 * GetAsyncReadOrder or GetAsyncWriteOrder and posted to the server by the caller. xUnit creates a
 * new instance for each test, so the lists start empty.
 */
using System;
using System.Collections.Generic;
using LANTAVIA.Libraries.ProcessModel.Example;
using Xunit;

namespace LANTAVIA.Libraries.ProcessModel.Tests
{
	public class AsyncOrderTests
	{
		private static readonly CProcessKey M1 = PlantModel.Motor1;
		private static readonly CProcessValue Value = new CProcessValue(77.0, TypeCode.Double);

		private readonly List<CProcessValue> m_Seen = new List<CProcessValue>();
		private readonly List<CProcessOrder> m_Orders = new List<CProcessOrder>();
		private CProcessTag m_Tag;

		private CProcessOrderClient Client()
		{
			// The callback records the order and the tag's current value; the first constructor
			// argument is left null.
			return new CProcessOrderClient(null, order => { m_Orders.Add(order); m_Seen.Add(m_Tag.Value); });
		}

		/// <summary>
		/// Builds a one-tag list for M1 Speed and keeps the tag in m_Tag, which the callback reads,
		/// so this must run before any order completes.
		/// </summary>
		private CProcessTagList List(Plant plant)
		{
			m_Tag = plant.Tag(M1, "Speed");
			CProcessTagList list = new CProcessTagList();
			list.Alloc(1);
			list.Add(m_Tag);
			return list;
		}

		[Fact]
		public void AsyncReadIsCompletedByDoWorkAndCallsTheClientOnce()
		{
			using Plant plant = new Plant();
			CProcessTagList list = List(plant);
			object[] args = new object[] {"read"};
			Assert.True(plant.Mirror.WriteTagDirect(M1, "Speed", Value));

			Assert.True(plant.Mirror.AsyncReadTagList(list, Client(), args));
			// Until DoWork runs, no callback has fired and the mirror tag does not yet hold the
			// process value 77.
			Assert.Empty(m_Orders);
			Assert.NotEqual(Value, m_Tag.Value);

			plant.Mirror.DoWork(new CProcessTriggerOrder());
			Assert.Equal(new CProcessValue[] {Value}, m_Seen);
			Assert.Same(args, m_Orders[0].TransArgs);
			// A second DoWork must not call the client again.
			plant.Mirror.DoWork(new CProcessTriggerOrder());
			Assert.Single(m_Orders);
		}

		[Fact]
		public void AsyncWriteIsCompletedByDoWork()
		{
			using Plant plant = new Plant();
			CProcessTagList list = List(plant);
			// The value is set in the mirror first; the async write carries it to the process
			// during DoWork.
			Assert.True(plant.Mirror.SetValueWait(m_Tag, Value));

			Assert.True(plant.Mirror.AsyncWriteTagList(list, Client(), null));
			Assert.Empty(m_Orders);
			Assert.NotEqual(Value, plant.Process(M1, "Speed"));

			plant.Mirror.DoWork(new CProcessTriggerOrder());
			Assert.Single(m_Orders);
			Assert.Equal(Value, plant.Process(M1, "Speed"));
		}

		[Fact]
		public void OrdersPostedByTheCallerAreCompletedByDoWork()
		{
			using Plant plant = new Plant();
			CProcessTagList list = List(plant);
			object[] args = new object[] {1};
			Assert.True(plant.Mirror.WriteTagDirect(M1, "Speed", Value));

			CProcessOrder read = plant.Mirror.GetAsyncReadOrder(list, Client(), args);
			Assert.Same(args, read.TransArgs);
			Assert.True(plant.Server.PostOrder(read));
			plant.Mirror.DoWork(new CProcessTriggerOrder());
			Assert.Equal(new CProcessValue[] {Value}, m_Seen);

			CProcessValue other = new CProcessValue(33.0, TypeCode.Double);
			// The write order sends the mirror's 33 to the process, giving two completed orders in
			// all.
			Assert.True(plant.Mirror.SetValueWait(m_Tag, other));
			CProcessOrder write = plant.Mirror.GetAsyncWriteOrder(list, Client(), args);
			Assert.Same(args, write.TransArgs);
			Assert.True(plant.Server.PostOrder(write));
			plant.Mirror.DoWork(new CProcessTriggerOrder());
			Assert.Equal(2, m_Orders.Count);
			Assert.Equal(other, plant.Process(M1, "Speed"));
		}

		[Fact]
		public void AClientWithoutCallbackIsRefused()
		{
			using Plant plant = new Plant();
			CProcessTagList list = List(plant);
			// A client with a null callback, or no client at all, is refused: the async calls
			// return false and the order getters return null, as they also do for a null tag list.
			CProcessOrderClient sync = new CProcessOrderClient(null, null);
			Assert.False(plant.Mirror.AsyncReadTagList(list, sync, null));
			Assert.False(plant.Mirror.AsyncWriteTagList(list, sync, null));
			Assert.False(plant.Mirror.AsyncReadTagList(list, null, null));
			Assert.Null(plant.Mirror.GetAsyncReadOrder(list, sync, null));
			Assert.Null(plant.Mirror.GetAsyncWriteOrder(list, sync, null));
			Assert.Null(plant.Mirror.GetAsyncReadOrder(null, Client(), null));
		}
	}
}
