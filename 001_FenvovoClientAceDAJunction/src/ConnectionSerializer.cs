/*
 * Converts a list of OPC connections to an XML text with a Configuration root holding one
 * Connection element per entry, and parses such text back into Connection objects. Both directions
 * work on the one XmlDocument field, so each call replaces whatever an earlier call left in it.
 * Serialize first resets that document to an empty root, then appends application, OPC server and
 * item elements for each connection. Deserialize loads the input into the same document and reads
 * each Configuration/Connection node back, with defaults for missing UA settings. Triggers are
 * handed to a separate TriggerSerialization object in both directions.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Fenvovo.ClientAce.BrowseControls;
using Fenvovo.ClientAce.OpcDaClient;

namespace Fenvovo.ClientAce.DA_Junction
{
    class ConnectionSerializer
    {
        /// <summary>
        /// Shared working document: CreateXmlDoc replaces its content with an empty Configuration
        /// root, and LoadXml in Deserialize replaces it with the input text.
        /// </summary>
        private readonly XmlDocument m_XmlDoc = new XmlDocument();
        /// <summary>
        /// Produces and consumes the triggers fragment stored inside each Connection element.
        /// </summary>
        private readonly TriggerSerialization m_TriggerSerializer = new TriggerSerialization();

        /// <summary>
        /// Returns the document's markup. When serializeLastConnection is false the final entry is
        /// skipped, so with 3 connections only indices 0 and 1 are written. If an exception occurs
        /// it is traced and the partially built document is still returned.
        /// </summary>
        public string Serialize(Connections connections, bool serializeLastConnection)
        {
            try
            {
                // Resets the document so connections from an earlier Serialize or a loaded input
                // are not carried into this output.
                CreateXmlDoc();
                
                int count = connections.Count; 

                if (! serializeLastConnection ) // the last connection is the empty connection use to add a connection 
                {
                    // Example: 3 connections gives count 2; an empty collection gives -1, so the
                    // loop body never runs and an empty Configuration is returned.
                    count--;
                }

                for (int n = 0; n < count; n++)
                {
                    Connection connection = connections[n];

                    // Configuration 
                    XmlNodeList configNodeList = m_XmlDoc.GetElementsByTagName("Configuration");
                    
                    // Connection
                    XmlElement connectionElement = m_XmlDoc.CreateElement("Connection");
                    // Index 0 is the single Configuration root made by CreateXmlDoc; every
                    // connection is appended under it in collection order.
                    configNodeList[0].AppendChild(connectionElement);

                    // Name - Attr
                    connectionElement.SetAttribute("Name", connection.Name);
                    
                    // IsActive - Attr
                    connectionElement.SetAttribute("IsActive", connection.IsActive.ToString().ToLower());

                    // DisableDataChangeOnFocus-Attr
                    connectionElement.SetAttribute("DisableDataChangeOnFocus", connection.DisableDataChangeOnFocus.ToString().ToLower());

                    // Access  - Attr
                    connectionElement.SetAttribute("Access",connection.Direction.ToString());
                    
                    // Client's update rate  - Attr
                    if (connection.Direction == Direction.READ || connection.Direction == Direction.READWRITE)
                    {
                        // Only READ and READWRITE connections get an UpdateRate attribute, so on
                        // reading other directions keep the Connection's own default
                        // UpdateRateString.
                        connectionElement.SetAttribute("UpdateRate", connection.UpdateRateString);
                    }

                    // Application
                    XmlElement applicationElement = m_XmlDoc.CreateElement("Application");
                    connectionElement.AppendChild(applicationElement);
                    
                    // Control
                    XmlElement controlElement = m_XmlDoc.CreateElement("Control");
                    applicationElement.AppendChild(controlElement);
                    // InnerText escapes markup characters, so control and property names with
                    // angle brackets or ampersands still give well-formed XML.
                    controlElement.InnerText = connection.ControlName;
                    
                    // Property
                    XmlElement propertyElement = m_XmlDoc.CreateElement("Property");
                    applicationElement.AppendChild(propertyElement);
                    propertyElement.InnerText = connection.PropertyName;
                
                    // Opc
                    XmlElement opcElement = m_XmlDoc.CreateElement("Opc");
                    connectionElement.AppendChild(opcElement);
                    
                    // Server
                    XmlElement serverElement = m_XmlDoc.CreateElement("Server");
                    opcElement.AppendChild(serverElement);
                    serverElement.InnerText = connection.Server.Url;

                    // The server name, security policy, security mode and identity elements are
                    // written only for UA servers; Deserialize reads them back under the same UA
                    // check.
                    if (connection.Server.Type == OpcType.UA)
                    {
                        // Server Name
                        XmlElement serverNameElement = m_XmlDoc.CreateElement("ServerName");
                        opcElement.AppendChild(serverNameElement);
                        serverNameElement.InnerText = connection.Server.ProgID;

                        // Server SecurityPolicyUri
                        XmlElement securityPolicyUriElement = m_XmlDoc.CreateElement("SecurityPolicyUri");
                        opcElement.AppendChild(securityPolicyUriElement);
                        securityPolicyUriElement.InnerText = connection.Server.SecurityPolicyUri;

                        // Server MessageSecurityMode
                        XmlElement messageSecurityModeElement = m_XmlDoc.CreateElement("MessageSecurityMode");
                        opcElement.AppendChild(messageSecurityModeElement);
                        // Written with ToString and read back with Convert.ToByte, so the round
                        // trip expects this text to be a decimal number.
                        messageSecurityModeElement.InnerText = connection.Server.MessageSecurityMode.ToString();

                        // User Identity Token Type
                        XmlElement userIdentityTypeElement = m_XmlDoc.CreateElement("UserIdentityType");
                        opcElement.AppendChild(userIdentityTypeElement);
                        // The enum name written here is matched by exact, case-sensitive string
                        // comparison in Deserialize to choose the token class.
                        userIdentityTypeElement.InnerText = connection.Server.UserIdentity.TokenType.ToString();

                        // Only the user name is stored for UserName tokens; no password element is
                        // written.
                        if (connection.Server.UserIdentity.TokenType == UserTokenType.UserName)
                        {
                            // User Name
                            UserIdentityTokenUserPassword userPasswordToken = connection.Server.UserIdentity as UserIdentityTokenUserPassword;
                            XmlElement userNameElement = m_XmlDoc.CreateElement("UserName");
                            opcElement.AppendChild(userNameElement);
                            userNameElement.InnerText = userPasswordToken.UserName;
                        }
                    }

                    // ItemName
                    XmlElement itemNameElement = m_XmlDoc.CreateElement("ItemName");
                    opcElement.AppendChild(itemNameElement);
                    itemNameElement.InnerText = connection.ItemName;
                
                    // ItemPath
                    XmlElement itemPathElement = m_XmlDoc.CreateElement("ItemPath");
                    opcElement.AppendChild(itemPathElement);
                    itemPathElement.InnerText = connection.ItemPath;
                
                    // ItemType
                    XmlElement itemTypeElement = m_XmlDoc.CreateElement("ItemType");
                    opcElement.AppendChild(itemTypeElement);
                    // A null ItemType leaves an empty element, which Deserialize skips, so
                    // ItemType is then left at its default.
                    if (connection.ItemType!=null)
                    {
                        // Type.ToString writes the type name without an assembly name; Deserialize
                        // resolves it with Type.GetType.
                        itemTypeElement.InnerText = connection.ItemType.ToString();
                    }                    
                    
                    // ItemAccessRights
                    XmlElement itemAccessRightsElement = m_XmlDoc.CreateElement("ItemAccessRights");
                    opcElement.AppendChild(itemAccessRightsElement);
                    itemAccessRightsElement.InnerText = connection.ItemAccessRights.ToString();
                    
                    // Triggers
                    connectionElement.InnerXml += (m_TriggerSerializer.Serialize(connection.Triggers)); 

                }
            }
            catch (Exception ex)
            {
                // Logs the exception type, message and stack trace, plus those of the inner
                // exception or empty strings if there is none; the exception is not rethrown.
                CustomTrace.GetInstance().TraceCode(
                     CustomTrace.OpcConnector,
                     System.Diagnostics.TraceEventType.Error,
                     0,
                     "ConnectionSerializer::Serialize",
                     "{0} ex.Message : {1} , ex.StackTrace : {2} , InnerException {3} InnerException.Message : {4} , InnerException.StackTrace : {5}",
                     ex.GetType().Name, ex.Message, ex.StackTrace,
                     ex.InnerException == null ? "" : ex.InnerException.GetType().Name,
                     ex.InnerException == null ? "" : ex.InnerException.Message,
                     ex.InnerException == null ? "" : ex.InnerException.StackTrace);
            }

            // InnerXml includes the XML declaration written by CreateXmlDoc along with the
            // Configuration element.
            return m_XmlDoc.InnerXml;
        }

        /// <summary>
        /// Null or empty input gives an empty collection without touching the document. Any
        /// exception while parsing discards every connection read so far and also gives an empty
        /// collection.
        /// </summary>
        public Connections Deserialize(string input)
        {
            Connections connections = new Connections();

            if (string.IsNullOrEmpty(input))
            {
                return (connections);
            }

            try
            {
                // With no resolver, external DTDs or entities referenced by the input are not
                // fetched during LoadXml.
                m_XmlDoc.XmlResolver = null;
                m_XmlDoc.LoadXml(input);

                // The path is relative to the document node, so the root must be named
                // Configuration; any other root yields no nodes and an empty result.
                XmlNodeList connectionsNodeList = m_XmlDoc.SelectNodes("Configuration/Connection");
                if (connectionsNodeList != null)
                {
                    Connection connection;
                    XmlAttribute xmlAttribute;
                    int pos;
                    XmlNode node;

                    foreach (XmlNode connectionNode in connectionsNodeList)
                    {
                        connection = new Connection();

                        // isActive 

                        xmlAttribute = connectionNode.Attributes["IsActive"];
                        if (xmlAttribute != null)
                        {
                            // Boolean.Parse ignores case, so the lowercase text from Serialize is
                            // accepted; any other text throws and the whole result is cleared.
                            connection.IsActive = Boolean.Parse(xmlAttribute.Value);
                        }

                        // DisableDataChangeOnFocus

                        xmlAttribute = connectionNode.Attributes["DisableDataChangeOnFocus"];
                        if (xmlAttribute != null)
                        {
                            connection.DisableDataChangeOnFocus = Boolean.Parse(xmlAttribute.Value);
                        }

                        // Direction

                        xmlAttribute = connectionNode.Attributes["Access"];
                        if ((xmlAttribute !=null)  && !string.IsNullOrEmpty(xmlAttribute.Value))
                        {
                            // Case-insensitive; an unknown name throws and clears the whole
                            // result. A missing or empty attribute keeps the Connection's default
                            // Direction.
                            connection.Direction = (Direction) Enum.Parse(typeof(Direction), xmlAttribute.Value, true);
                        }

                        // UPdate rate

                        xmlAttribute = connectionNode.Attributes["UpdateRate"];
                        if (xmlAttribute != null)
                        {
                            connection.UpdateRateString = xmlAttribute.Value;
                        }

                        // Triggers

                        pos = connectionNode.InnerXml.IndexOf("<triggers>");
                        // A plain string search on the inner markup: the tag must appear exactly
                        // as lowercase "<triggers>", and everything from it to the end of the
                        // connection's inner XML is passed to the trigger deserializer.
                        if (pos!=-1)
                        {
                            connection.Triggers = m_TriggerSerializer.Deserialize(connectionNode.InnerXml.Substring(pos));
                        }
           
                        // Application Control

                        node = connectionNode.SelectSingleNode("Application/Control");
                        if (node != null)
                        {
                            connection.ControlName = node.InnerText;
                        }
               
                        // Application Property

                        node = connectionNode.SelectSingleNode("Application/Property");
                        if (node != null)
                        {
                            connection.PropertyName = node.InnerText;
                        }

                        // Server Name Url

                        node = connectionNode.SelectSingleNode("Opc/Server");
                        if (node != null)
                        {
                            // The URL text is parsed by OpcUrl, whose Type then decides whether
                            // the UA-only elements below are read.
                            connection.Server = new OpcUrl(node.InnerText);
                        }

                        // Uses connection.Server even when no Opc/Server element exists, relying
                        // on whatever Server the new Connection already holds.
                        if (connection.Server.Type == OpcType.UA)
                        {
                            // Server Name

                            node = connectionNode.SelectSingleNode("Opc/ServerName");
                            if ((node != null) && (node.InnerText != null))
                            {
                                connection.Server.ProgID = node.InnerText;
                                
                            }


                            // Server SecurityPolicyUri

                            node = connectionNode.SelectSingleNode("Opc/SecurityPolicyUri");
                            // A missing or empty element falls back to the None security policy
                            // URI.
                            if ((node == null) || (node.InnerText == null) || (node.InnerText.Length == 0))
                            {
                                connection.Server.SecurityPolicyUri = "http://opcfoundation.org/UA/SecurityPolicy#None";
                            }
                            else
                            {
                                connection.Server.SecurityPolicyUri = node.InnerText;
                            }


                            // Server MessageSecurityMode

                            node = connectionNode.SelectSingleNode("Opc/MessageSecurityMode");
                            if ((node == null) || (node.InnerText == null) || (node.InnerText.Length == 0))
                            {
                                // A missing or empty element defaults the mode to 1.
                                connection.Server.MessageSecurityMode = 1;
                            }
                            else
                            {
                                // Convert.ToByte accepts decimal text from 0 to 255; anything else
                                // throws and clears the whole result.
                                connection.Server.MessageSecurityMode = Convert.ToByte(node.InnerText);
                            }

                            // User Identity Token Type

                            node = connectionNode.SelectSingleNode("Opc/UserIdentityType");
                            // Chooses the token class by the stored enum name; a missing element
                            // or an unrecognised name both give a plain UserIdentityToken.
                            if ((node == null) || (node.InnerText == null) || (node.InnerText.Length == 0))
                            {
                                connection.Server.UserIdentity = new UserIdentityToken();
                            }
                            else if (node.InnerText == UserTokenType.UserName.ToString())
                            {
                                UserIdentityTokenUserPassword userPasswordToken = new UserIdentityTokenUserPassword();
                                // User Name
                                node = connectionNode.SelectSingleNode("Opc/UserName");
                                // An absent or empty UserName element leaves the token's user name
                                // at its default.
                                if ((node != null) && (node.InnerText != null) && (node.InnerText.Length > 0))
                                {
                                    userPasswordToken.UserName = node.InnerText;
                                }
                                connection.Server.UserIdentity = userPasswordToken;
                            }
                            else if (node.InnerText == UserTokenType.Certificate.ToString())
                            {
                                connection.Server.UserIdentity = new UserIdentityTokenCertificate();
                            }
                            else if (node.InnerText == UserTokenType.IssuedToken.ToString())
                            {
                                connection.Server.UserIdentity = new UserIdentityTokenIssuedToken();
                            }
                            else
                            {
                                connection.Server.UserIdentity = new UserIdentityToken();
                            }


                        }

                        // Item Name

                        node = connectionNode.SelectSingleNode("Opc/ItemName");
                        if (node != null)
                        {
                            connection.ItemName = node.InnerText;
                        }

                        // Item Path

                        node = connectionNode.SelectSingleNode("Opc/ItemPath");
                        if (node != null)
                        {
                            connection.ItemPath = node.InnerText;
                        }

                        // Item Type

                        node = connectionNode.SelectSingleNode("Opc/ItemType");
                        if (node != null && !String.IsNullOrEmpty(node.InnerText))
                        {
                            // Type.GetType returns null for a name it cannot resolve, so ItemType
                            // may end up null without an exception.
                            connection.ItemType = Type.GetType(node.InnerText);
                        }
    
                       
                        // Item AccessRights

                        node = connectionNode.SelectSingleNode("Opc/ItemAccessRights");
                        if (node != null && !String.IsNullOrEmpty(node.InnerText))
                        {
                            // Case-insensitive parse; an unknown value throws and clears every
                            // connection.
                            connection.ItemAccessRights = (AccessRights) Enum.Parse(typeof(AccessRights), node.InnerText, true);
                        }


                        // A connection is added only after all its fields are read, but a later
                        // failure still empties the collection in the catch block.
                        connections.Add(connection);
                    }

                }

            }
            catch (Exception)
            {
                // Leaves the document as an empty Configuration root instead of partly loaded
                // input.
                CreateXmlDoc();
                connections.Clear();
            }

            return (connections);
       }

          
 
        /// <summary>
        /// Replaces the shared document's content with an XML declaration marked standalone="no"
        /// and one empty Configuration element, written to a memory stream as UTF-8 and then
        /// loaded.
        /// </summary>
        private void CreateXmlDoc()
        {
            MemoryStream memoryStream = new MemoryStream();
            XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);

            xmlTextWriter.WriteStartDocument(false);
            xmlTextWriter.Formatting = Formatting.Indented;
            xmlTextWriter.Indentation = 4;

            xmlTextWriter.WriteStartElement("Configuration");
            xmlTextWriter.WriteEndElement();

            xmlTextWriter.Flush();
            // Rewinds the stream so Load reads from the start of what the writer flushed.
            memoryStream.Position = 0;
            m_XmlDoc.Load(memoryStream);

        }

    }
}
