/*
 * Event arguments that carry the affected item and the kind of collection action, both set once in
 * the constructor and then read-only.
 */
#region Using Directives
using System;

using NLog;
using Renrerio.ClassLibrary.SysCoreLib;

#endregion Using Directives

namespace Renrerio.ClassLibrary.SLDataStore
{
    public class CollectionChangeEventArg : EventArgs
    {
        public CollectionChangeEventArg(object item, ActionEventType type)
        {
            EventType = type;
            ActionItem = item;
        }

        public ActionEventType EventType { get; }
        public object ActionItem { get; }

    }
}
