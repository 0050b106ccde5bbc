/*
 * Process-wide message bus. Handlers are kept as delegates in one static ConcurrentDictionary
 * keyed by recipient and optional context. Send calls every stored Action<T> whose key context
 * matches, synchronously on the sender's thread. A null context reaches only handlers registered
 * without one; a non-null context reaches only handlers with an equal context, whatever their
 * recipient. Default lazily creates the single instance.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace sing_broadcast
{
    public class Messenger
    {
        private static Messenger _instance;

        public static Messenger Default
        {
            get
            {
                if (_instance == null)
                {
                    // Double-checked locking: the outer test skips the lock once the instance
                    // exists, and the inner test stops two threads that both saw null from each
                    // creating one.
                    lock (CreationLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new Messenger();
                        }
                    }
                }
                return _instance;
            }
        }

        private Messenger()
        {
        }

        private static readonly object CreationLock = new object();

        private static readonly ConcurrentDictionary<MessengerKey, Object> Dictionary =
            new ConcurrentDictionary<MessengerKey, Object>();
        /// <summary>
        /// Keys compare Recipient and Context by object.Equals, so registering the same pair again
        /// finds the existing entry.
        /// </summary>
        protected class MessengerKey
        {
            public MessengerKey(object recipient, object context)
            {
                Recipient = recipient;
                Context = context;
            }

            public object Recipient { get; private set; }
            public object Context { get; private set; }

            protected bool Equals(MessengerKey other)
            {
                return Equals(Recipient, other.Recipient) &&
                       Equals(Context, other.Context);
            }

            public override bool Equals(Object obj)
            {
                if (ReferenceEquals(null, obj)) return false;
                if (ReferenceEquals(this, obj)) return true;
                // Requires the exact same type, so a key of a derived type never equals a base
                // key.
                if (obj.GetType() != GetType()) return false;
                return Equals((MessengerKey) obj);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    // Mixes the two hashes by multiplying by 397 and XOR-ing, counting a null part
                    // as 0; unchecked lets the multiply wrap instead of throwing. Example: hashes
                    // 1 and 2 give 397 ^ 2 = 399.
                    return ((Recipient != null ? Recipient.GetHashCode() : 0)*397) ^
                           (Context != null ? Context.GetHashCode() : 0);
                }
            }
        }

        public void Register<T>(object recipient, Action<T> action)
        {
            Register(recipient, action, null);
        }

        public void Register<T>(object recipient, Action<T> action, object context)
        {
            // TryAdd keeps the first action for a recipient and context, so a second Register with
            // the same pair is ignored, even for a different T.
            var key = new MessengerKey(recipient, context);
            Dictionary.TryAdd(key, action);
        }

        public void Unregister(object recipient)
        {
            Unregister(recipient, null);
        }

        /// <summary>
        /// Removes the one action stored for this recipient and context. Nothing happens if none is
        /// stored.
        /// </summary>
        public void Unregister(object recipient, object context)
        {
            object o;
            var key = new MessengerKey(recipient, context);
            Dictionary.TryRemove(key, out o);
        }

        public void Send<T>(T message)
        {
            Send(message, null);
        }

        public void Send<T>(T message, object context)
        {
            // Contexts are compared with Equals, so two equal strings match even when they are
            // different objects.
            var strings = context == null
                ? from r in Dictionary where r.Key.Context == null select r
                : from r in Dictionary where r.Key.Context != null && r.Key.Context.Equals(context) select r;
            var fits = from x in strings select x.Value;
            // OfType skips actions registered for other message types under the same context.
            // Matching actions run one after another, and an exception from one stops the rest.
            foreach (var action in fits.OfType<Action<T>>())
            {
                action(message);
            }
        }
    }
}
