using System;
using System.Collections;

namespace Fenvovo.ClientAce.DA_Junction
{
	/// <summary>
	/// The list of connections that the connector runs and the editor's grid binds to.
	/// </summary>
	internal class Connections : CollectionBase
	{
		public Connection this[int index]
		{
			get { return (Connection)List[index]; }
			set { List[index] = value; }
		}

		public int Add(Connection connection)
		{
			return List.Add(connection);
		}

		public void Remove(Connection connection)
		{
			List.Remove(connection);
		}

		public bool Contains(Connection connection)
		{
			return List.Contains(connection);
		}

		public void Sort(IComparer comparer)
		{
			InnerList.Sort(comparer);
		}
	}
}
