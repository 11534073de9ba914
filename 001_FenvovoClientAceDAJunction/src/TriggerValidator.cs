using System;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace Fenvovo.ClientAce.DA_Junction
{
	internal sealed class TriggerValidator 
   {
      public const string DefaultControlName  = "Select a control.";
      public const string DefaultEventName    = "Select an event.";

      #region Private Member

      private const string m_InvalidControl        = "Invalid Control.";
      private const string m_InvalidControlName    = "Invalid controlname.";
      private const string m_EventNotSet           = "Event not set.";
      private const string m_InvalidEvent          = "Invalid event.";
      private const string m_MissingCondition      = "Missing condition.";

      #endregion

      /// <summary>
      /// Collects one line per problem and reports the most severe state found. The builder is
      /// local, so messages never carry over between calls. Reads trigger.Control, so a null
      /// trigger throws. As a side effect it overwrites trigger.EventInfo whenever an event name is
      /// present.
      /// </summary>
      public void ValidateTrigger(Trigger trigger, out string errors, out TriggerState state)
      {
         // create a new StringBuilder for the errors - this has to be in this method because otherwise it will grow with
         // every election of the item and with every run of the test
         StringBuilder builder = new StringBuilder();

         // Start at VALID; each failed check can only raise the state through SetState, never
         // lower it.
         state = TriggerState.VALID;
         // first check control:
         if (trigger.Control == null)
         {
            builder.Append(m_InvalidControl);
            builder.Append(Environment.NewLine);
            state = SetState(state, TriggerState.MISSINGELEMENT);
         }

         else // control is valid
         {
            // check control name:
            if (trigger.ControlName == null || (trigger.ControlName == DefaultControlName) || trigger.ControlName == string.Empty)
            {
               builder.Append(m_InvalidControlName);
               builder.Append(Environment.NewLine);
               state = SetState(state, TriggerState.MISSINGELEMENT);
            }

            // check that event exists        
            if (trigger.Event == null || (trigger.Event == DefaultEventName) || trigger.Event == string.Empty)
            {
               builder.Append(m_EventNotSet);
               builder.Append(Environment.NewLine);
               state = SetState(state, TriggerState.MISSINGELEMENT);
            }

            // if so, check that the event is valid:
            else
            {
               // Resolves the event by reflection on the control's runtime type, so the name must
               // match a public event exactly, including case.
               trigger.EventInfo = trigger.Control.GetType().GetEvent(trigger.Event);
               if (trigger.EventInfo == null)
               {
                  builder.Append(m_InvalidEvent);
                  builder.Append(Environment.NewLine);
                  state = SetState(state, TriggerState.INVALIDELEMENT);
               }

               // do the thing with the keypress, if necessary:
               else if (trigger.EventInfo.EventHandlerType == typeof(KeyEventHandler))
               {
                  // Key events need a condition that is either a Keys value or something whose
                  // ToString() is the "<All Keys>" marker; any other object counts as missing.
                  if (trigger.Condition == null || (trigger.Condition.GetType() != typeof(Keys) && trigger.Condition.ToString() != "<All Keys>"))
                  {
                     builder.Append(m_MissingCondition);
                     builder.Append(Environment.NewLine);
                     state = SetState(state, TriggerState.MISSINGELEMENT);
                  }
               }
            }
         }
         // Each message ends with Environment.NewLine, so the text is never left with a trailing
         // line break.
         errors = builder.ToString();

         // finally, cut off the last newline from errors
         if (errors != string.Empty)
         {
            errors = errors.Substring(0, errors.Length - Environment.NewLine.Length);
         }
      }

      /// <summary>
      /// Assigns the new state in case it is a more severe problem.
      /// </summary>
      /// <param name="currentState">Current state of the validation process.</param>
      /// <param name="newState">The new state which should be validated as the new current state.</param>
      /// <returns>The more severe of both states.</returns>
      private TriggerState SetState(TriggerState currentState, TriggerState newState)
      {
         // if there's already an Invalid Element, MissingElement is no update
         if (newState > currentState)
         {
            // Relies on the TriggerState enum values being ordered by severity, so a later, milder
            // problem cannot hide an earlier, worse one.
            return newState;
         }
         // everything stays the same:
         return currentState;
      }
   }
}
