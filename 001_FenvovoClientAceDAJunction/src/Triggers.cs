using System;
using System.Collections;

namespace Fenvovo.ClientAce.DA_Junction
{
	/// <summary>
	/// Enumerates the triggers of a connection.
	/// </summary>
	internal interface ITriggerEnumerator : IEnumerator
	{
		new Trigger Current { get; }
	}

	/// <summary>
	/// The triggers of one connection, each of which writes the connection's value.
	/// </summary>
	internal class Triggers : CollectionBase
	{
		public Triggers()
		{
		}

		public Triggers(int capacity) : base(capacity)
		{
		}

		public Trigger this[int index]
		{
			get { return (Trigger)List[index]; }
			set { List[index] = value; }
		}

		public int Add(Trigger trigger)
		{
			return List.Add(trigger);
		}

		public new ITriggerEnumerator GetEnumerator()
		{
			return new Enumerator(InnerList.GetEnumerator());
		}

		private class Enumerator : ITriggerEnumerator
		{
			private readonly IEnumerator m_Inner;

			public Enumerator(IEnumerator inner)
			{
				m_Inner = inner;
			}

			public Trigger Current { get { return (Trigger)m_Inner.Current; } }
			object IEnumerator.Current { get { return m_Inner.Current; } }
			public bool MoveNext() { return m_Inner.MoveNext(); }
			public void Reset() { m_Inner.Reset(); }
		}
	}
}
