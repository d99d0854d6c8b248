using System;

namespace Besst.Extensions
{
    public static class EventHandlerExtensions
    {
        /// <summary>
        /// Raises the event; nothing happens when no one subscribes.
        /// </summary>
        public static void Raise<T>(this EventHandler<T> handler, object sender, T e)
        {
            handler?.Invoke(sender, e);
        }
    }
}
