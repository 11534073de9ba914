/*
 * Converts a trigger list to and from a small XML form: a triggers root with one trigger element
 * per entry, each holding control, event and condition children. Both directions work on the
 * single XmlDocument m_XmlDoc, which CreateXmlDoc resets to an empty root, so every call replaces
 * its content.
 */
using System;
using System.Xml;
using System.IO;
using System.Text;
using System.Windows.Forms;

using Fenvovo.ClientAce.BrowseControls;

namespace Fenvovo.ClientAce.DA_Junction
{
  internal class TriggerSerialization
  {
    #region Public Methods

    public string Serialize(Triggers triggers)
    {
      // Starts from an empty triggers root, so the output never carries over content from an
      // earlier call.
      CreateXmlDoc();

      try
      {
        foreach (Trigger trig in triggers)
        {
          XmlNodeList lists = m_XmlDoc.GetElementsByTagName("triggers");
          XmlNode trigger = m_XmlDoc.CreateNode(XmlNodeType.Element, "trigger", null);
          lists[0].AppendChild(trigger);
          XmlNode eventCtlName = m_XmlDoc.CreateNode(XmlNodeType.Element, "control", null);
          trigger.AppendChild(eventCtlName);
          XmlNode eventName = m_XmlDoc.CreateNode(XmlNodeType.Element, "event", null);
          trigger.AppendChild(eventName);
          XmlNode eventCondition = m_XmlDoc.CreateNode(XmlNodeType.Element, "condition", null);
          trigger.AppendChild(eventCondition);
          eventCtlName.InnerText = trig.ControlName;
          eventName.InnerText = trig.Event;
          // A null Condition leaves an empty condition element. Otherwise ToString of a Keys value
          // gives its name, so Keys.Enter is written as Enter, which Deserialize can parse back.
          if (trig.Condition != null)
          {
            eventCondition.InnerText = trig.Condition.ToString();
          }
        }
      }
      catch (Exception exc)
      {
        // If a step fails, the error is traced and the entries built so far are still returned.
        CustomTrace.GetInstance().TraceCode(CustomTrace.OpcConnector, System.Diagnostics.TraceEventType.Error, 0, "TriggerSerialization::Serialize", "{0} ex.Message : {1} , ex.StackTrace : {2} , InnerException {3} InnerException.Message : {4} , InnerException.StackTrace : {5}", exc.GetType().Name, exc.Message, exc.StackTrace, exc.InnerException == null ? "" : exc.InnerException.GetType().Name, exc.InnerException == null ? "" : exc.InnerException.Message, exc.InnerException == null ? "" : exc.InnerException.StackTrace);
      }
      // Removes the declaration that CreateXmlDoc writes, so the returned string starts at the
      // triggers element.
      return m_XmlDoc.InnerXml.Replace("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"no\"?>", "");
    }

    public Triggers Deserialize(string input)
    {
      Triggers triggers = new Triggers();
      try
      {
        // With a null resolver, external DTDs or entities named in the input are not fetched.
        m_XmlDoc.XmlResolver = null;
        m_XmlDoc.LoadXml(input);
        // The path requires triggers to be the root element. Any other root yields no nodes and
        // therefore an empty list.
        XmlNodeList nodes = m_XmlDoc.SelectNodes("triggers/trigger");
        if (nodes != null)
        {
          foreach (XmlNode node in nodes)
          {
            Trigger trigger = new Trigger();
            XmlNode childNode;

            childNode = node.SelectSingleNode("control");
            if (childNode != null)
            {
              trigger.ControlName = childNode.InnerText;
            }

            childNode = node.SelectSingleNode("event");
            if (childNode != null)
            {
              trigger.Event = childNode.InnerText;
            }

            childNode = node.SelectSingleNode("condition");
            if (childNode != null && !String.IsNullOrEmpty(childNode.InnerText))
            {
              try
              {
                if (childNode.InnerText == "<All Keys>")
                {
                  trigger.Condition = "<All Keys>";
                }
                else
                {
                  // Parsing ignores case, so "enter" gives Keys.Enter. Comma-separated names
                  // combine, so "Control, A" gives Keys.Control | Keys.A.
                  trigger.Condition = Enum.Parse(typeof(System.Windows.Forms.Keys), childNode.InnerText, true);
                }
              }
              catch (Exception)
              {
                // An unknown key name becomes an empty string instead of failing the whole load.
                trigger.Condition = String.Empty;
              }
            }
            triggers.Add(trigger);
          }
        }
      }
      catch (Exception)
      {
        // For input that fails to load, any triggers already read are dropped and one default
        // Trigger is returned, and the shared document is reset to an empty root.
        triggers.Clear();
        triggers.Add(new Trigger());
        CreateXmlDoc();
      }
      return triggers;
    }
    #endregion

    #region Private Methods

    private void CreateXmlDoc()
    {
      MemoryStream mStream = new MemoryStream();
      XmlTextWriter aWriter = new XmlTextWriter(mStream, Encoding.UTF8);
      aWriter.WriteStartDocument(false);
      aWriter.Formatting = Formatting.Indented;
      aWriter.Indentation = 4;
      aWriter.WriteStartElement("triggers");
      aWriter.WriteEndElement();
      aWriter.Flush();
      // The stream must be rewound before Load, because at its end position Load would find
      // nothing to read.
      mStream.Position = 0;
      m_XmlDoc.Load(mStream);
    }
    #endregion

    #region Private Fields

    private readonly XmlDocument m_XmlDoc = new XmlDocument();

    #endregion
  }
}
