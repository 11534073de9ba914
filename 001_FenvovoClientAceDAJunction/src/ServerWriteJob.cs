/*
 * Holds the parts of one server write: a DaServerMgt and two untyped lists, one for item IDs and
 * one for values. Both lists start empty and the server starts null.
 */
using System.Windows.Forms;

using Fenvovo.ClientAce.OpcCmn;

using Fenvovo.ClientAce.OpcDaClient;

using System.Collections;

namespace Fenvovo.ClientAce.DA_Junction {
	public class ServerWriteJob {
		
		#region Public Properties

		public ArrayList ItemIds {
											get	{	return m_itemIds;			}
											set	{	m_itemIds = value;			}
										}

		/// <summary>
		/// Nothing in this class ties a value to an item ID or checks that the two lists have the
		/// same length.
		/// </summary>
		public ArrayList Values {
											get	{	return m_values;	}
											set	{	m_values = value;	}
										}

		public DaServerMgt Server	{
											get	{	return m_Server;			}
											set	{	m_Server = value;			}
									}

		#endregion

		#region Private Fields

		private	DaServerMgt	m_Server;
		private ArrayList	m_itemIds;
		private ArrayList	m_values;

		#endregion
		
		#region Constructor
		public ServerWriteJob() {
			m_itemIds = new ArrayList();
			m_values = new ArrayList();
			m_Server = null;
		}
		#endregion
	}
}
