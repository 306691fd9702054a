/*
 * Turns one install-event dictionary into display text, preferring the event's message and
 * otherwise naming the action it failed in.
 */
using ValneMex;
using SecurityUpdateStatus.res;
using System;
using System.Collections.Generic;

namespace SecurityUpdateStatus
{
    public class InstallEvent
    {
        public InstallEvent(Dictionary<string, object> eventDict)
        {
            Action = Value.AsString(Value.Get(eventDict, "action"));
            Message = Value.AsString(Value.Get(eventDict, "message"));
        }

        public override string ToString()
        {
            // An empty message falls through to the action. With both empty the result is "",
            // which the callers skip.
            if (Message != "")
            {
                return Message;
            }
            if (Action != "")
            {
                return string.Format(Resources.InstallDetail_FailedInAction, Action);
            }
            return "";
        }

        protected string Action = "";
        protected string Message = "";
    }
}
