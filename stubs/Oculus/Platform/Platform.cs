// Stand-in for the Oculus Platform SDK: no sign-in or store service here. Core only marks the SDK ready; Users answers with a
// local stand-in user and the friends the host added; IAP answers unpaid. Each request's answer comes as a Message on a later frame, on the main thread.
using System;
using System.Collections.Generic;
using System.Linq;
using Oculus.Platform.Models;
using UnityEngine;

namespace Oculus.Platform
{
    public enum UserPresenceStatus { Unknown, Online }

    public static class Core
    {
        private static bool _initialized;

        public static void Initialize(string appId = null)
        {
            _initialized = true;
        }

        public static bool IsInitialized() => _initialized;
    }

    public class Message<T>
    {
        internal Message(T data, bool isError = false)
        {
            Data = data;
            IsError = isError;
        }

        public bool IsError { get; }
        public T Data { get; }
        public ProductList GetProductList() => (object)Data as ProductList;
        public PurchaseList GetPurchaseList() => (object)Data as PurchaseList;
    }

    public class Request<T>
    {
        private readonly Func<Message<T>> _answer;

        internal Request(Func<Message<T>> answer)
        {
            _answer = answer;
        }

        public Request<T> OnComplete(Action<Message<T>> callback)
        {
            MessageQueue.Post(() => callback(_answer()));
            return this;
        }
    }

    // The SDK's message queue: runs each answer on the first frame after its request, from a hidden object made on first use.
    // Answers still pending when that object goes (the engine's reset) belonged to the old world and are dropped.
    internal class MessageQueue : MonoBehaviour
    {
        private static readonly Queue<(int frame, Action run)> Pending = new Queue<(int, Action)>();
        private static MessageQueue _pump;

        internal static void Post(Action run)
        {
            if (!_pump)
            {
                Pending.Clear();
                var host = new GameObject("Oculus Platform Messages");
                host.hideFlags = HideFlags.HideAndDontSave;
                DontDestroyOnLoad(host);
                _pump = host.AddComponent<MessageQueue>();
            }
            Pending.Enqueue((Time.frameCount, run));
        }

        private void Update()
        {
            while (Pending.Count > 0 && Pending.Peek().frame != Time.frameCount)
                Pending.Dequeue().run();
        }
    }

    public static class Users
    {
        private static readonly User LoggedIn = CreateLocalUser();

        public static Request<User> GetLoggedInUser() => new Request<User>(() => new Message<User>(LoggedIn));
        private static readonly UserArray Friends = new UserArray();

        public static Request<UserArray> GetLoggedInUserFriends() => new Request<UserArray>(() =>
        {
            var copy = new UserArray();
            copy.AddRange(Friends);
            return new Message<UserArray>(copy);
        });

        // Host-facing: stands in for a friend on the signed-in account (the platform's friends list is not rebuilt); the same
        // id again replaces that friend.
        public static void AddFriend(ulong id, string oculusID, string displayName)
        {
            Friends.RemoveAll(f => f.ID == id);
            Friends.Add(new User(id, oculusID, displayName, "", UserPresenceStatus.Online, ""));
        }

        // This machine's user name, with a stable id hashed from it.
        private static User CreateLocalUser()
        {
            string name = string.IsNullOrEmpty(Environment.UserName) ? "Player" : Environment.UserName;
            ulong id = 14695981039346656037UL;
            foreach (char c in name) id = (id ^ c) * 1099511628211UL;
            return new User(id, name, name, "", UserPresenceStatus.Online, "");
        }
    }

    // A billing stand-in that answers unpaid: it knows only the products and purchases a test's own AddProduct / RecordPurchase
    // calls put there (nothing in the game calls them; Clear forgets them), and a checkout fails unless its purchase was so recorded.
    public static class IAP
    {
        private static readonly Dictionary<string, Product> Products = new Dictionary<string, Product>();
        private static readonly Dictionary<string, Purchase> Purchases = new Dictionary<string, Purchase>();

        public static void AddProduct(string sku, string formattedPrice) => Products[sku] = new Product(sku, formattedPrice);
        public static void RecordPurchase(string sku) => Purchases[sku] = new Purchase(sku);

        public static void Clear()
        {
            Products.Clear();
            Purchases.Clear();
        }

        public static Request<ProductList> GetProductsBySKU(string[] skus) =>
            new Request<ProductList>(() => new Message<ProductList>(new ProductList(skus.Distinct().Where(Products.ContainsKey).Select(s => Products[s]))));

        public static Request<PurchaseList> GetViewerPurchases() =>
            new Request<PurchaseList>(() => new Message<PurchaseList>(new PurchaseList(Purchases.Values)));

        public static Request<Purchase> LaunchCheckoutFlow(string sku) =>
            new Request<Purchase>(() => Purchases.TryGetValue(sku, out var p) ? new Message<Purchase>(p) : new Message<Purchase>(null, true));
    }
}
