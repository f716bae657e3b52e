// Stand-in for the CMC relay test set: one client connection, as its network engine keeps it (who it is, its
// watchdog, its notification subscriptions and resource registration).
namespace CmcDevice
{
    public sealed class Session
    {
        readonly Action<string> push;

        /// <param name="macs">HelloInit's MAC list ("AA-BB-..,.."); the first names the client.</param>
        /// <param name="push">Sends a JSON notification to this client.</param>
        public Session(string macs, string user, string host, Action<string> push)
        {
            var first = macs.Split(',')[0].Trim();
            Client = new Association(first.Length > 0 ? first : host, user, host);
            this.push = push;
        }

        /// <summary>
        /// The client's identity; its Id is what association lists.
        /// </summary>
        public Association Client { get; }

        /// <summary>
        /// Milliseconds without a request after which the device drops the connection; 0 = none.
        /// </summary>
        public int Watchdog { get; set; }

        public HashSet<string> Subscriptions { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The last sys:chlg? value; 0 until asked.
        /// </summary>
        public int Challenge { get; set; }

        /// <summary>
        /// Set by sys:set: the client's resource registration, which locking needs.
        /// </summary>
        public bool Registered { get; set; }

        /// <summary>
        /// Pushes {"name": json} when the client has subscribed to name.
        /// </summary>
        public void Notify(string name, string json)
        {
            if (Subscriptions.Contains(name))
            {
                push($"{{\"{name}\":{json}}}");
            }
        }
    }
}
