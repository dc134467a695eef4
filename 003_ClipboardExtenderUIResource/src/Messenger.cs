/*
 * Routes model messages to registered callbacks through one process-wide instance. Register wraps
 * each typed callback in an object-taking delegate that checks the payload type, and stores it
 * under its message in registration order. SendMessage calls every stored delegate for that
 * message at once, and does nothing when none is registered.
 */
using System;
using System.Collections.Generic;

namespace ClipboardExtenderUIResource
{
    public enum ModelMessages
    {
        AllowClipboardIntercept,
        PasteContent,
        ClearSelectedQueueIndex,
        SelectedQueueIndexChanged,
        OpenMainWindow,
        DeactivateWindows,
        MinimizeWindows,
        ReactivateWindows,
        ExitMainWindow,
        OpenKeySetup,
        OpenQuickView,
        ToggleSuspend,
        ToggleLockHistory,
        QuickViewClose,
        ManualModeTriggered,
        UpdateSelectedOrClipboardFromViewEnabled,
    }

    public class Messenger
    {
        private static Messenger _instance = new Messenger();

        private Messenger()
        { }

        public static Messenger Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Handlers for each message in registration order; a message gets its list on its first
        /// Register.
        /// </summary>
        Dictionary<ModelMessages, List<Action<object>>> _actionMessages = new Dictionary<ModelMessages, List<Action<object>>>();

        public void Register<T>(ModelMessages message, Action<T> action)
        {
            if (!_actionMessages.ContainsKey(message))
            {
                _actionMessages.Add(message, new List<Action<object>>());
            }

            _actionMessages[message].Add((o) =>
                {
                    // A null payload is accepted for any T. A payload of another type raises an
                    // exception, which ends the loop in SendMessage, so later handlers for that
                    // message are not called.
                    if (o == null || o is T)
                    {
                        action((T)o);
                        return;
                    }
                    throw new Exception(string.Concat("Message "  + message, ": invalid input type: " + o));
                });
        }

        public void Register(ModelMessages message, Action action)
        {
            // The payload is dropped; as T is object here, any payload passes the type check.
            Register<object>(message, (o) => { action(); });
        }

        public void SendMessage(ModelMessages message)
        {
            // Sends a null payload, which every typed handler accepts.
            SendMessage<object>(message, null);           
        }

        public void SendMessage<T>(ModelMessages message, T data)
        {

            if (_actionMessages.ContainsKey(message))
            {
                // Handlers run in the caller's thread, in the order they were registered, before
                // SendMessage returns.
                foreach (var action in _actionMessages[message])
                {
                    action(data);
                }
            }
        }
    }

    public class ActionMessage
    {
        public Type InputType { get; set; }
        public Action<object> Action { get; set; }
    }
}
