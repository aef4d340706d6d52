// Stand-in for the host's event platform: publish/subscribe channels shared by the host and its
// widgets, and the messages sent on them.
using System;
using System.Collections.Generic;
using Puzzle.Predefine.Domains;
using Puzzle.Predefine.Domains.Services.Order;
using Puzzle.Predefine.Enum;

namespace I4EventPlatform
{
    public interface IEventPlatform
    {
        void Subscribe(Action<object> handler);

        void Unsubscribe(Action<object> handler);

        void Publish(EventPlatformArgs args);
    }

    public interface IEventPlatformFactory
    {
        IEventPlatform FetchEventPlatform(EventPlatformChannelEnum channel);
    }

    /// <summary>
    /// One channel: Publish hands the message to every handler subscribed at that moment.
    /// </summary>
    public class EventPlatform : IEventPlatform
    {
        private readonly List<Action<object>> handlers = new List<Action<object>>();

        public void Subscribe(Action<object> handler)
        {
            lock (handlers)
            {
                handlers.Add(handler);
            }
        }

        public void Unsubscribe(Action<object> handler)
        {
            lock (handlers)
            {
                handlers.Remove(handler);
            }
        }

        public void Publish(EventPlatformArgs args)
        {
            Action<object>[] current;
            lock (handlers)
            {
                current = handlers.ToArray();
            }
            foreach (Action<object> handler in current)
            {
                handler(args);
            }
        }
    }

    /// <summary>
    /// Gives one shared platform per channel.
    /// </summary>
    public class EventPlatformFactory : IEventPlatformFactory
    {
        private readonly Dictionary<EventPlatformChannelEnum, IEventPlatform> platforms = new Dictionary<EventPlatformChannelEnum, IEventPlatform>();

        public IEventPlatform FetchEventPlatform(EventPlatformChannelEnum channel)
        {
            lock (platforms)
            {
                IEventPlatform platform;
                if (!platforms.TryGetValue(channel, out platform))
                {
                    platform = new EventPlatform();
                    platforms[channel] = platform;
                }
                return platform;
            }
        }
    }
}

namespace Puzzle.Predefine.Enum
{
    /// <summary>
    /// Channels of the event platform (EP_*) and the kinds of message sent to a widget's channel.
    /// </summary>
    public enum EventPlatformChannelEnum
    {
        EP_CHANGE_SYMBOL,
        EP_ORDER_TYPE_MATRIX,
        ChangeSymbol,
        TradingAccountSelected,
        SetSyncSymbol
    }
}

namespace Puzzle.Predefine.Domains
{
    /// <summary>
    /// A message on the event platform: Guid is the channel of the widget it concerns,
    /// EventPlatformChannel its kind, Args its payload.
    /// </summary>
    public class EventPlatformArgs
    {
        public EventPlatformArgs(object sender, Guid guid)
        {
            Guid = guid;
        }

        public Guid Guid { get; private set; }

        public EventPlatformChannelEnum EventPlatformChannel { get; set; }

        public object Args { get; set; }
    }

    /// <summary>
    /// A symbol for the widget: AddType 0 works on tabs of its MDI window, 1 on MDI children;
    /// IsAddNewTab adds a tab instead of switching the widget's symbol.
    /// </summary>
    public class AddNewTabEventPlatformArgs : EventPlatformArgs
    {
        public AddNewTabEventPlatformArgs(object sender, Guid guid) : base(sender, guid)
        {
            EventPlatformChannel = EventPlatformChannelEnum.ChangeSymbol;
        }

        public int AddType { get; set; }

        public bool IsAddNewTab { get; set; }
    }

    /// <summary>
    /// Whether the widget follows the host's symbol changes.
    /// </summary>
    public class SetSyncSymbolEventPlatformArgs : EventPlatformArgs
    {
        public SetSyncSymbolEventPlatformArgs(object sender, Guid guid) : base(sender, guid)
        {
            EventPlatformChannel = EventPlatformChannelEnum.SetSyncSymbol;
        }

        public bool IsSync { get; set; }
    }

    /// <summary>
    /// The account the widget trades with.
    /// </summary>
    public class AccountApplyEventPlatformArgs : EventPlatformArgs
    {
        public AccountApplyEventPlatformArgs(object sender, Guid guid) : base(sender, guid)
        {
        }

        public TradingAccount TradingAccount { get; set; }
    }

    /// <summary>
    /// The widget locked or unlocked its account.
    /// </summary>
    public class AccountLockEventPlatformArgs : EventPlatformArgs
    {
        public AccountLockEventPlatformArgs(object sender, Guid guid) : base(sender, guid)
        {
        }

        public bool LockAccount { get; set; }

        public string LockBrokerID { get; set; }

        public string LockAccountID { get; set; }
    }
}
